using System;
using System.Collections.Generic;
using DocumentationMaintenance;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.GhostDoc.T4
{
    /// <summary>
    /// The return type of a method, parameter, index parameter (for a property), etc.
    /// </summary>
    public class ReturnType
    {
        /// <summary>
        /// The <see cref="FullName"/> value backing field.
        /// </summary>
        private string _fullName;

        /// <summary>
        /// The <see cref="IsNullable"/> value backing field.
        /// </summary>
        private bool _isNullable;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReturnType"/> class.
        /// </summary>
        public ReturnType()
        {
            // These defaults keep FullName non-null, so callers never need a null check on it.
            _fullName = string.Empty;
            _isNullable = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReturnType"/> class.
        /// </summary>
        /// <param name="fullName">The fully qualified return type name.</param>
        /// <param name="isNullable">Defines wether this type is nullable or null.</param>
        public ReturnType(string fullName, bool isNullable)
            : this()
        {
            // A null name keeps the empty string set by the chained constructor.
            if (fullName != null)
            {
                _fullName = fullName;
            }

            _isNullable = isNullable;
        }

        /// <summary>
        /// Gets the fully qualified type name (with namespace).
        /// </summary>
        public string FullName {
            get { return _fullName; }
        }

        /// <summary>
        /// Gets the type is nullable or null.
        /// </summary>
        public bool IsNullable {
            get { return _isNullable; }
        }
    }

    /// <summary>
    /// Represents a method parameter.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// The <see cref="CodeParameter"/> value backing field.
        /// </summary>
        private object _codeParameter;
        
        /// <summary>
        /// Contains the value of the <see cref="Name"/> property for the current instance.
        /// </summary>
        [CLSCompliant(false)]
        private string _name;

        /// <summary>
        /// Contains the value of the <see cref="ReturnType"/> property for the current instance.
        /// </summary>
        [CLSCompliant(false)]
        private ReturnType _returnType;

        /// <summary>
        /// Contains the value of the <see cref="Index"/> property for the current instance.
        /// </summary>
        [CLSCompliant(false)]
        private int _index;

        /// <summary>
        /// Contains the value of the <see cref="ParameterKind"/> property for the current instance.
        /// </summary>
        [CLSCompliant(false)]
        private vsCMParameterKind _kind;

        /// <summary>
        /// Lazy generated parameter attributes.
        /// </summary>
        private Attribute[] _attributes;

        /// <summary>
        /// Initializes a new instance of the <see cref="Parameter"/> class.
        /// </summary>
        /// <param name="paramArgs">The parameter rule arguments.</param>
        /// <param name="index">The index of the parameter.</param>
        public Parameter(ParameterRuleArgs paramArgs, int index)
        {
            // With null arguments, the name and return type fall back to empty defaults below,
            // while index and kind keep their field defaults. No code parameter is stored here, so
            // Attributes always returns null for instances built by this constructor.
            if (paramArgs != null)
            {
                _name = paramArgs.Name.Name;
                _returnType = new ReturnType(
                    paramArgs.TypeName.FullName,
                    paramArgs.TypeName.IsNullable);
                // Unlike the other constructors, kind starts at None and each modifier is OR-ed
                // in, so several can combine. For example, In and Ref modifiers together yield In
                // | Ref.
                _kind = vsCMParameterKind.vsCMParameterKindNone;
                
                if ((paramArgs.Modifiers & (int)ParameterModifier.In) == (int)ParameterModifier.In)
                {
                    _kind |= vsCMParameterKind.vsCMParameterKindIn;
                }
                
                if ((paramArgs.Modifiers & (int)ParameterModifier.Ref) == (int)ParameterModifier.Ref)
                {
                    _kind |= vsCMParameterKind.vsCMParameterKindRef;
                }
                
                if ((paramArgs.Modifiers & (int)ParameterModifier.Out) == (int)ParameterModifier.Out)
                {
                    _kind |= vsCMParameterKind.vsCMParameterKindOut;
                }
                
                if ((paramArgs.Modifiers & (int)ParameterModifier.Optional) == (int)ParameterModifier.Optional)
                {
                    _kind |= vsCMParameterKind.vsCMParameterKindOptional;
                }
                
                if ((paramArgs.Modifiers & (int)ParameterModifier.Params) == (int)ParameterModifier.Params)
                {
                    _kind |= vsCMParameterKind.vsCMParameterKindParamArray;
                }

                _index = index;
            }
            
            // This covers a null argument as well as a parameter whose Name is null.
            if (_name == null)
            {
                _name = string.Empty;
            }
            
            if (_returnType == null)
            {
                _returnType = new ReturnType();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Parameter"/> class.
        /// </summary>
        /// <param name="parameterInfo">The parameter information.</param>
        /// <param name="index">The index of the parameter.</param>
        [CLSCompliant(false)]
        public Parameter(IParameter parameterInfo, int index)
        {
            // The parameter is stored even when null, so Attributes can build its list on first
            // access.
            _codeParameter = parameterInfo;
            
            if (parameterInfo != null)
            {
                _name = parameterInfo.Name;
                _kind = vsCMParameterKind.vsCMParameterKindIn;

				// Only one kind is chosen, with precedence ref, out, optional, then params. A
				// parameter matching none of them stays In.
				if (parameterInfo.IsRef)
				{
					_kind = vsCMParameterKind.vsCMParameterKindRef;
				}
				else if (parameterInfo.IsOut)
				{
					_kind = vsCMParameterKind.vsCMParameterKindOut;
				}
				else if (parameterInfo.IsOptional)
				{
					_kind = vsCMParameterKind.vsCMParameterKindOptional;
				}
				else if (parameterInfo.IsParams)
				{
					_kind = vsCMParameterKind.vsCMParameterKindParamArray;
				}
                
                // build return type
                string fullName = CodeElement.ResolveFullTypeName(parameterInfo.ReturnType);
                
                // When no type name can be resolved, the empty default ReturnType is assigned
                // below.
                if (fullName != null)
                {
                    _returnType = new ReturnType(
                        fullName,
                        parameterInfo.ReturnType != null ? parameterInfo.ReturnType.IsNullable : false);
                }

                _index = index;
            }
            
            if (_name == null)
            {
                _name = string.Empty;
            }
            
            if (_returnType == null)
            {
                _returnType = new ReturnType();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Parameter"/> class.
        /// </summary>
        /// <param name="parameter">The parameter information as <see cref="IScriptParameter"/>.</param>
        /// <param name="index">The index of the parameter.</param>
        [CLSCompliant(false)]
        public Parameter(IScriptParameter parameter, int index)
        {
            // Script parameters supply only a name, so the return type is always the empty
            // default.
            if (parameter != null)
            {
                _name = parameter.Name;
                _kind = vsCMParameterKind.vsCMParameterKindIn;
                _index = index;
            }

            if (_name == null)
            {
                _name = string.Empty;
            }
            
            if (_returnType == null)
            {
                _returnType = new ReturnType();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Parameter"/> class
        /// with a language parameter.
        /// </summary>
        /// <param name="parameterInfo">The parameter information.</param>
        /// <param name="index">The index of the parameter.</param>
        [CLSCompliant(false)]
        public Parameter(CodeParameter parameterInfo, int index)
            : this(parameterInfo, index, CodeLanguage.Unknown)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Parameter"/> class
        /// with a language parameter.
        /// </summary>
        /// <param name="parameterInfo">The parameter information.</param>
        /// <param name="index">The index of the parameter.</param>
        /// <param name="language">The code language.</param>
        [CLSCompliant(false)]
        public Parameter(CodeParameter parameterInfo, int index, CodeLanguage language)
        {
            _codeParameter = parameterInfo;
            
            if (parameterInfo != null)
            {
                _name = parameterInfo.Name;
                _kind = vsCMParameterKind.vsCMParameterKindIn;

                // Only CodeParameter2 exposes a kind, so a plain CodeParameter stays In.
                if (parameterInfo is CodeParameter2 parameter2)
                {
                    _kind = vsCMParameterKind.vsCMParameterKindIn;

                    // A code model that throws NotImplementedException for ParameterKind leaves
                    // the kind at In.
                    try
                    {
                        // Visual Basic parameters always report In here, whatever the code model
                        // says.
                        if (language != CodeLanguage.Basic)
                        {
                            _kind = parameter2.ParameterKind;
                        }
                    }
                    catch (System.NotImplementedException)
                    {
                    }
                }
                
                // build return type
                string fullName = CodeElement.ResolveFullTypeName(parameterInfo.Type);
                
                if (fullName != null)
                {
                    _returnType = new ReturnType(
                        fullName,
                        CodeDomHelper.IsNullableType(parameterInfo.Type));
                }

                _index = index;
            }
            
            if (_name == null)
            {
                _name = string.Empty;
            }
            
            if (_returnType == null)
            {
                _returnType = new ReturnType();
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Parameter"/> class.
        /// </summary>
        /// <param name="parameter">The parameter information as <see cref="ITypeScriptParameter"/>.</param>
        /// <param name="index">The index of the parameter.</param>
        [CLSCompliant(false)]
        public Parameter(ITypeScriptParameter parameter, int index)
        {
            if (parameter != null)
            {
                _name = parameter.Name;
                _index = index;
            }
            
            if (_name == null)
            {
                _name = string.Empty;
            }

            // When the type name is missing, empty or whitespace, the empty default ReturnType is
            // assigned below. The kind is never set and keeps its field default.
            var fullName = parameter != null && parameter.ReturnType != null ? parameter.ReturnType.FullName : String.Empty;
            if (!String.IsNullOrWhiteSpace(fullName))
            {
                // Nullability is not read from these parameters, so it is always false.
                _returnType = new ReturnType(fullName, false);
            }

            if (_returnType == null)
            {
                _returnType = new ReturnType();
            }
        }

        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        /// <value>The name of the object, or an empty string if no name has been set.</value>
        public string Name {
            get { return _name; }
        }

        /// <summary>
        /// Gets the return type of the event (without any compiler supported decoration).
        /// </summary>
        /// <value>An <see cref="ReturnType"/> instance which represents the return type.</value>
        public ReturnType ReturnType
        {
            get { return _returnType; }
        }
        
        /// <summary>
        /// Gets the attribute objects from the current method.
        /// </summary>
        /// <value>The attributes as new array.</value>
        public Attribute[] Attributes
        {
            get {
                // The list is built once and cached. When the stored object is neither type, the
                // result stays null and the checks repeat on every access.
                if (_attributes == null)
                {
                    if (_codeParameter is IParameter parameter)
                    {
                        _attributes = CodeElement.FillAttributes(parameter.Attributes);
                    }
                    
                    // This is checked after IParameter, so its result wins if an object matches
                    // both.
                    if (_codeParameter is CodeParameter codeParameter)
                    {
                        _attributes = CodeElement.FillAttributes(codeParameter.Attributes);
                    }
                }

                return _attributes;
            }

        }
        
        /// <summary>
        /// Gets the index of the parameter (0-based).
        /// </summary>
        /// <value>The zero-based index of the parameter.</value>
        public int Index {
            get { return _index; }
        }

        /// <summary>
        /// Gets the parameter kind (represents IN, OUT, etc.).
        /// </summary>
        /// <value>A <see cref="vsCMParameterKind"/> enumeration value.</value>
        public int ParameterKind {
            // The kind is exposed as an int, so combined flags from the rule-argument constructor
            // come through as their OR-ed value.
            get { return (int)_kind; }
        }
    }

    /// <summary>
    /// Represents a method attribute.
    /// </summary>
    public class Attribute
    {
        /// <summary>
        /// The <see cref="Name"/> value backing field.
        /// </summary>
        private string _name;

        /// <summary>
        /// The <see cref="Arguments"/> value backing field.
        /// </summary>
        private List<string> _arguments;

        /// <summary>
        /// Initializes a new instance of the <see cref="Attribute"/> class.
        /// </summary>
        public Attribute()
        {
        }

        /// <summary>
        /// Gets the attribute name (do not use Attribute suffixes).
        /// </summary>
        /// <value>The attribute name as as string.</value>
        public string Name {
            // Name and Arguments start as null, and this class never fills them itself.
            get { return _name; }
            set { _name = value; }
        }
        
        /// <summary>
        /// Gets the attribute arguments.
        /// </summary>
        /// <value>The arguments of the attribute.</value>
        public List<string> Arguments {
            get { return _arguments; }
            set { _arguments = value; }
        }
    }

    /// <summary>
    /// Represents a method type parameter provided by TypeScript methods e.g. <c>function cloneObject&lt;T&gt;(obj: T)</c>.
    /// </summary>
    public class TypeParameter
    {
        /// <summary>
        /// The <see cref="Name"/> value backing field.
        /// </summary>
        private string _name;

        /// <summary>
        /// The <see cref="Index"/> value backing field.
        /// </summary>
        private int _index;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeParameter"/> class.
        /// </summary>
        /// <param name="typeParameterName">The name of the type parameter.</param>
        /// <param name="index">The index of the type parameter.</param>
        public TypeParameter(string typeParameterName, int index)
        {
            // The index is only kept together with a name. A null name gives an empty name and
            // index 0.
            if (typeParameterName != null)
            {
                _name = typeParameterName;
                _index = index;
            }
            
            if (_name == null)
            {
                _name = string.Empty;
            }
        }

        /// <summary>
        /// Gets the name of the type parameter.
        /// </summary>
        /// <value>The name as string.</value>
        public string Name {
            get { return _name; }
        }

        /// <summary>
        /// Gets the index of the type parameter(0-based).
        /// </summary>
        /// <value>The zero-based index of the type parameter.</value>
        public int Index {
            get { return _index; }
        }
    }
}
