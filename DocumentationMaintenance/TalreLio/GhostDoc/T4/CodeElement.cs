/*
 * Wraps one code-model object for templates (a parser-model element, an EnvDTE element, a script
 * or TypeScript element, or a Roslyn-backed comment generator) and exposes uniform facts about it:
 * name, modifiers, access, parameters, type parameters, attributes, return type, base types and
 * accessors. The constructor tests the wrapped object against each supported type in turn and
 * copies what it finds into private fields. For members it also builds a parent CodeElement
 * recursively. Most properties test the runtime type again when read: Roslyn elements answer from
 * a modifier bit mask, and EnvDTE elements from a stored access value. Base type lists are
 * resolved through the ProjectFileContext and cached in its parameter cache by type name, while
 * attributes are built on first read and then kept.
 */
namespace TalreLio.GhostDoc.T4
{
	using System;
	using System.Collections.Generic;
	using global::DocumentationMaintenance;
	using EnvDTE;
	using EnvDTE80;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.ExceptionHandling;

	/// <summary>
	/// Class for specifying code elements in templates.
	/// </summary>
	public class CodeElement
	{
		#region Fields

		/// <summary>
		/// Bit values are tested against the Roslyn modifier mask. ModifierStatic, ModifierConst
		/// and ModifierAsync are also tested against TypeScript or parser modifier values cast to
		/// int. A flag counts as set only when every bit of its constant is present in the tested
		/// value.
		/// </summary>
		private const int ModifierNew = 1;
		private const int ModifierPublic = 2;
		private const int ModifierProtected = 4;
		private const int ModifierInternal = 8;
		/// <summary>
		/// 12 is ModifierProtected (4) plus ModifierInternal (8), so IsProtectedInternal for a
		/// Roslyn element needs both bits. A mask holding 4 alone makes IsProtected true and
		/// IsProtectedInternal false.
		/// </summary>
		private const int ModifierProtectedInternal = 12;
		private const int ModifierPrivate = 16;
		private const int ModifierAbstract = 32;
		private const int ModifierSealed = 64;
		private const int ModifierStatic = 128;
		private const int ModifierVirtual = 512;
		/// <summary>
		/// 32896 is 32768 plus 128, which is the ModifierStatic bit. A const test therefore passes
		/// only when both bits are set, so a mask holding 32768 without 128 is not reported as
		/// const.
		/// </summary>
		private const int ModifierConst = 32896;
		private const int ModifierAsync = 134217728;

		/// <summary>
		/// Splitting on both comma and space, with empty entries removed, turns "T, U" into the two
		/// names "T" and "U" rather than "T" and " U".
		/// </summary>
		private static readonly char[] TypeParameterSeparators = new[] {',', ' '};

		/// <summary>
		/// Built by the constructor from the member's parent object, which itself runs through the
		/// constructor. Reading Parent.Parent therefore walks outward through containing elements.
		/// It stays null when no branch that sets a parent matched.
		/// </summary>
		private CodeElement parent;
		/// <summary>
		/// The wrapped object. Its runtime type picks the branch taken in the constructor and in
		/// nearly every property.
		/// </summary>
		private object codeElementInfo;
		private Parameter[] parameters;
		private TypeParameter[] typeParameters;
		private Attribute[] attributes;
		private string[] baseTypes;
		private bool isExtension;
		private ReturnType returnType;

		/// <summary>
		/// Modifier bit mask of a Roslyn element, copied from LineIndex in the constructor and
		/// tested with the Modifier constants. It stays zero for every other element.
		/// </summary>
		private int modifiers;
		/// <summary>
		/// Name of a Roslyn element, copied from Identifier. Name returns it only after all
		/// parser-model type tests have failed.
		/// </summary>
		private string roslynName;
		
		/// <summary>
		/// Access of an EnvDTE element, set only by the EnvDTE branches of the constructor. When
		/// none of them matched, its zero default makes each EnvDTE access test in the access
		/// properties false.
		/// </summary>
		private vsCMAccess ccAccess;
		/// <summary>
		/// isAbstract, isStatic, isNew and isConst answer IsAbstract, IsStatic, IsNew and IsConst
		/// for non-Roslyn elements. Roslyn elements answer from modifiers instead.
		/// </summary>
		private bool isAbstract;
		private bool isStatic;
		private bool isNew;
		private bool isConst;
		/// <summary>
		/// Accessor kind of an EnvDTE property, computed once in the constructor and read by HasGet
		/// and HasSet.
		/// </summary>
		private Accessors propGetSetKind;
		private IProjectFile projectFile;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the CodeElement class.
		/// </summary>
		public CodeElement()
		{
			// Gives an element with no wrapped object. Parameters and TypeParameters become empty
			// arrays, Name returns an empty string, every type test is false, ReturnType is an
			// empty ReturnType, and BaseTypes and Attributes are null.
			codeElementInfo = null;

			if (parameters == null)
			{
				parameters = new Parameter[0];
			}

			if (typeParameters == null)
			{
				typeParameters = new TypeParameter[0];
			}
		}

		/// <summary>
		/// Creates a new instance of the CodeElement class.
		/// </summary>
		/// <param name="ctxtObj">The value of *Context*.</param>
		/// <param name="codeElementInfo">The object with information about the member or type.</param>
		/// <param name="codeLanguage">The language of the source code.</param>
		public CodeElement(object ctxtObj, object codeElementInfo, CodeLanguage codeLanguage)
		{
			// A ctxtObj that is not a ProjectFileContext leaves context null. That gives a null
			// projectFile and makes ResolveFullTypeNames return an empty array for every type, so
			// BaseTypes is empty.
			var context = ctxtObj as ProjectFileContext;
			if (context != null)
			{
				// The context's parameter cache is handed to IntelliSenseForParserBased before any
				// element data is read.
				if (context.GetParameterCache() != null)
					IntelliSenseForParserBased.OverwriteOverrides(context.GetParameterCache());
			}

			projectFile = context != null ? context.GetProjectFile() : null;
			this.codeElementInfo = codeElementInfo;

			// Each block below is a separate as-test, not an else chain. An object implementing
			// several of these types runs every matching block, and later blocks overwrite fields
			// set by earlier ones. For example, an object that is both IField and IConstant ends
			// with isStatic true from the IConstant block, whatever field.IsStatic said.
			if (codeElementInfo != null)
			{
				CommentGeneratorBase roslynContext = codeElementInfo as CommentGeneratorBase;
				if (roslynContext != null)
				{
					// The Roslyn modifier mask comes from LineIndex. IsStatic, IsAbstract, IsNew,
					// IsConst, IsVirtual, IsSealed, IsAsync and the access properties read it
					// instead of the bool fields.
					modifiers = roslynContext.LineIndex;
					roslynName = roslynContext.Identifier;

					CodeMemberComment roslynReturnType = codeElementInfo as CodeMemberComment;
					if (roslynReturnType != null)
					{
						// Return type and parent for a Roslyn member. The parent wraps the object
						// returned by GetCommentNode and is built with the same ctxtObj, so it
						// goes through this constructor with the same context.
						returnType = new ReturnType(roslynReturnType.GetReturnType(), roslynReturnType.IsReturnNullable2());
						parent = new CodeElement(ctxtObj, roslynReturnType.GetCommentNode(), codeLanguage);
					}

					MemberDocumentation roslynMethod = codeElementInfo as MemberDocumentation;
					if (roslynMethod != null)
					{
						isExtension = roslynMethod.IsExtension;
						// Roslyn methods get parameters from ParameterRules and type parameters
						// from TypeParameters2, each numbered by position.
						parameters = FillParameters(roslynMethod.ParameterRules);
						typeParameters = FillTypeParameters(roslynMethod.TypeParameters2);
					}

					// A Roslyn indexer gets only its parameters here. Its type parameters keep any
					// earlier value, or become the empty array at the end.
					var roslynIndexer = codeElementInfo as PropertyDocumentTemplate;
					if (roslynIndexer != null)
						parameters = FillParameters(roslynIndexer.GetParameterRules);

					var roslynProperty = codeElementInfo as CodeTypeElement;
					if (roslynProperty != null)
					{
						// Roslyn type elements get type parameter names and base types. Base types
						// stay empty without a ProjectFileContext.
						typeParameters = FillTypeParameters(roslynProperty.GetTypeParameterNames());
						baseTypes = ResolveFullTypeNames(context, roslynProperty);
					}

					var roslynDelegate = codeElementInfo as DelegateAdapter;
					if (roslynDelegate != null)
					{
						// The returnType set here and in the CodeMemberComment block is the value
						// ReturnType and HasReturnType use for Roslyn elements.
						parameters = FillParameters(roslynDelegate.GetParameters());
						returnType = new ReturnType(roslynDelegate.GetReturnType(), roslynDelegate.GetReturnsNullable());
					}
				}

				// Parser-model blocks follow. Each member block builds its parent from the
				// member's Parent through this constructor with the same context.
				IMethod method = codeElementInfo as IMethod;
				if (method != null)
				{
					isExtension = method.IsExtension;
					// For IMethod, the IParameters overload reads Parameters, and type parameter
					// names come from HelpTopicWriter.
					parameters = FillParameters(method);
					typeParameters = FillTypeParameters(HelpTopicWriter.GetTypeParameterNames(method));
					isAbstract = method.IsAbstract;
					isStatic = method.IsStatic;
					isNew = method.IsNew;
					parent = new CodeElement(context, method.Parent, codeLanguage);
				}

				IIndexer indexer = codeElementInfo as IIndexer;
				if (indexer != null)
				{
					isAbstract = indexer.IsAbstract;
					isStatic = indexer.IsStatic;
					isNew = indexer.IsNew;
					parameters = FillParameters(indexer);
					parent = new CodeElement(context, indexer.Parent, codeLanguage);
				}

				IProperty property = codeElementInfo as IProperty;
				if (property != null)
				{
					isAbstract = property.IsAbstract;
					isStatic = property.IsStatic;
					isNew = property.IsNew;
					// For IProperty, the IParameters overload reads DeclarationParameters rather
					// than Parameters.
					parameters = FillParameters(property);
					parent = new CodeElement(context, property.Parent, codeLanguage);
				}

				IEvent event_ = codeElementInfo as IEvent;
				if (event_ != null)
				{
					isAbstract = event_.IsAbstract;
					isStatic = event_.IsStatic;
					isNew = event_.IsNew;
					parent = new CodeElement(context, event_.Parent, codeLanguage);
					parameters = FillParameters(event_);
				}

				IField field = codeElementInfo as IField;
				if (field != null)
				{
					isStatic = field.IsStatic;
					// A field also counts as const when it is an IConstant or an ILocalConstant.
					isConst = field is IConstant || field is ILocalConstant;
					parent = new CodeElement(context, field.Parent, codeLanguage);
				}

				IConstant constant = codeElementInfo as IConstant;
				if (constant != null)
				{
					// Constants are always reported as static and const, whatever an earlier
					// IField block set.
					isStatic = true;
					isConst = true;
					parent = new CodeElement(context, constant.Parent, codeLanguage);
				}

				IEnumMember enumMember = codeElementInfo as IEnumMember;
				if (enumMember != null)
				{
					isStatic = enumMember.IsStatic;
					parent = new CodeElement(context, enumMember.Parent, codeLanguage);
				}

				IDelegate delegate_ = codeElementInfo as IDelegate;
				if (delegate_ != null)
				{
					// A delegate's parameters and type parameters come from its InvokeMethod. With
					// no InvokeMethod, both stay empty.
					if (delegate_.InvokeMethod != null)
					{
						parameters = FillParameters(delegate_.InvokeMethod);
						typeParameters = FillTypeParameters(HelpTopicWriter.GetTypeParameterNames(delegate_.InvokeMethod));
					}
				}

				IClass class_ = codeElementInfo as IClass;
				if (class_ != null)
				{
					typeParameters = FillTypeParameters(HelpTopicWriter.GetTypeParameterNames(class_));
					isAbstract = class_.IsAbstract;
					isStatic = class_.IsStatic;
					baseTypes = ResolveFullTypeNames(context, class_);
				}

				IStruct struct_ = codeElementInfo as IStruct;
				if (struct_ != null)
				{
					isAbstract = struct_.IsAbstract;
					typeParameters = FillTypeParameters(HelpTopicWriter.GetTypeParameterNames(struct_));
					baseTypes = ResolveFullTypeNames(context, struct_);
				}

				IInterface interface_ = codeElementInfo as IInterface;
				if (interface_ != null)
				{
					typeParameters = FillTypeParameters(HelpTopicWriter.GetTypeParameterNames(interface_));
					baseTypes = ResolveFullTypeNames(context, interface_);
				}

				// Parser enums are reported as static.
				if (codeElementInfo is IEnum)
				{
					isStatic = true;
				}

				// EnvDTE blocks start here. Besides the flags, they store the element's access in
				// ccAccess for the access properties.
				CodeFunction2 codeFunction = codeElementInfo as CodeFunction2;
				if (codeFunction != null)
				{
					isExtension = CodeDomHelper.IsExtensionMethod(codeFunction, codeLanguage);
					parameters = FillParameters(codeFunction, codeLanguage);
					// Type parameters are parsed from the FullName text by GetTypeParameters. That
					// returns null for a non-generic element, which FillTypeParameters turns into
					// an empty array.
					typeParameters = FillTypeParameters(GetTypeParameters(codeFunction, codeLanguage));
					isStatic = codeFunction.IsShared;
					isAbstract = codeFunction.MustImplement;
					ccAccess = codeFunction.Access;
					// isNew is true only when OverrideKind is exactly vsCMOverrideKindNew.
					isNew = codeFunction.OverrideKind == vsCMOverrideKind.vsCMOverrideKindNew;
					parent = new CodeElement(context, codeFunction.Parent, codeLanguage);
				}

				CodeProperty codeProperty = codeElementInfo as CodeProperty;
				if (codeProperty != null)
				{
					// IsShared and OverrideKind are read only through CodeProperty2. A plain
					// CodeProperty does not set isStatic or isNew.
					CodeProperty2 codeProperty2 = codeElementInfo as CodeProperty2;
					if (codeProperty2 != null)
					{
						isStatic = codeProperty2.IsShared;
						isNew = codeProperty2.OverrideKind == vsCMOverrideKind.vsCMOverrideKindNew;
					}

					// This overload collects only getter parameters, so an ordinary property gets
					// none and an indexer gets its index parameters.
					parameters = FillParameters(codeProperty, codeLanguage);
					ccAccess = codeProperty.Access;
					// The accessor kind is computed once here, so HasGet and HasSet do not query
					// the EnvDTE property again.
					propGetSetKind = FindGetSetKind(codeProperty);
					parent = new CodeElement(context, codeProperty.Parent, codeLanguage); 
				}

				CodeEvent codeEvent = codeElementInfo as CodeEvent;
				if (codeEvent != null)
				{
					isStatic = codeEvent.IsShared;
					isNew = codeEvent.OverrideKind == vsCMOverrideKind.vsCMOverrideKindNew;
					ccAccess = codeEvent.Access;
					parent = new CodeElement(context, codeEvent.Parent, codeLanguage);
				}

				CodeVariable2 codeVariable = codeElementInfo as CodeVariable2;
				if (codeVariable != null)
				{
					isStatic = codeVariable.IsShared;
					ccAccess = codeVariable.Access;
					// For EnvDTE variables, const comes from IsConstant.
					isConst = codeVariable.IsConstant;
					parent = new CodeElement(context, codeVariable.Parent, codeLanguage);
				}

				CodeDelegate codeDelegate = codeElementInfo as CodeDelegate;
				if (codeDelegate != null)
				{
					parameters = FillParameters(codeDelegate, codeLanguage);
					typeParameters = FillTypeParameters(GetTypeParameters(codeDelegate, codeLanguage));
					// EnvDTE delegates get parameters and type parameters parsed from FullName,
					// plus their access.
					ccAccess = codeDelegate.Access;
				}

				CodeClass2 codeClass = codeElementInfo as CodeClass2;
				if (codeClass != null)
				{
					typeParameters = FillTypeParameters(GetTypeParameters(codeClass, codeLanguage));
					isStatic = codeClass.IsShared;
					isAbstract = codeClass.IsAbstract;
					ccAccess = codeClass.Access;
					baseTypes = ResolveFullTypeNames(context, codeClass);
				}

				CodeStruct2 codeStruct = codeElementInfo as CodeStruct2;
				if (codeStruct != null)
				{
					typeParameters = FillTypeParameters(GetTypeParameters(codeStruct, codeLanguage));
					isAbstract = codeStruct.IsAbstract;
					ccAccess = codeStruct.Access;
					baseTypes = ResolveFullTypeNames(context, codeStruct);
				}

				CodeInterface2 codeInterface = codeElementInfo as CodeInterface2;
				if (codeInterface != null)
				{
					typeParameters = FillTypeParameters(GetTypeParameters(codeInterface, codeLanguage));
					ccAccess = codeInterface.Access;
					baseTypes = ResolveFullTypeNames(context, codeInterface);
				}

				CodeEnum codeEnum = codeElementInfo as CodeEnum;
				if (codeEnum != null)
				{
					// EnvDTE enums are reported as static, like parser enums.
					isStatic = true;
					ccAccess = codeEnum.Access;
				}

				IScriptFunction scriptFunction = codeElementInfo as IScriptFunction;
				if (scriptFunction != null)
				{
					// Script functions get parameters only. Name and IsPublic handle the rest when
					// read.
					parameters = FillParameters(scriptFunction);
				}

				ITypeScriptClass scriptClass = codeElementInfo as ITypeScriptClass;
				if (scriptClass != null)
				{
					// TypeScript classes and interfaces get type parameter names via
					// HelpTopicWriter and base types from their BaseTypes list.
					typeParameters = FillTypeParameters(HelpTopicWriter.GetTypeArgumentNames(scriptClass.TypeParameters));
					baseTypes = ResolveFullTypeNames(context, scriptClass);
				}

				ITypeScriptInterface scriptInterface = codeElementInfo as ITypeScriptInterface;
				if (scriptInterface != null)
				{
					typeParameters = FillTypeParameters(HelpTopicWriter.GetTypeArgumentNames(scriptInterface.TypeParameters));
					baseTypes = ResolveFullTypeNames(context, scriptInterface);
				}

				ITypeScriptMethod scriptMethod = codeElementInfo as ITypeScriptMethod;
				if (scriptMethod != null)
				{
					parameters = FillParameters(scriptMethod.Parameters);
					// TypeScript modifiers are cast to int and tested against the same bit
					// constants used for the Roslyn mask.
					isStatic = (((int)scriptMethod.Modifiers & ModifierStatic) == ModifierStatic);
					parent = new CodeElement(context, scriptMethod.Parent, codeLanguage);
				}

				ITypeScriptProperty scriptProperty = codeElementInfo as ITypeScriptProperty;
				if (scriptProperty != null)
				{
					isStatic = (((int)scriptProperty.Modifiers & ModifierStatic) == ModifierStatic);
					parent = new CodeElement(context, scriptProperty.Parent, codeLanguage);
				}

				ITypeScriptIndexer scriptIndexer = codeElementInfo as ITypeScriptIndexer;
				if (scriptIndexer != null)
				{
					parameters = FillParameters(scriptIndexer.Parameters);
					isStatic = (((int)scriptIndexer.Modifiers & ModifierStatic) == ModifierStatic);
					parent = new CodeElement(context, scriptIndexer.Parent, codeLanguage);
				}

				ITypeScriptMemberVariable scriptMemberVar = codeElementInfo as ITypeScriptMemberVariable;
				if (scriptMemberVar != null)
				{
					isStatic = (((int)scriptMemberVar.Modifiers & ModifierStatic) == ModifierStatic);
					// A TypeScript member variable is const only when both bits of ModifierConst
					// (32768 and 128) are set.
					isConst = (((int)scriptMemberVar.Modifiers & ModifierConst) == ModifierConst);
					parent = new CodeElement(context, scriptMemberVar.Parent, codeLanguage);
				}
			}

			// Whichever blocks ran, parameters and typeParameters are non-null after this point,
			// so Parameters and TypeParameters never return null.
			if (parameters == null)
			{
				parameters = new Parameter[0];
			}

			if (typeParameters == null)
			{
				typeParameters = new TypeParameter[0];
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a boolean value indicating whether the code element is a Roslyn element or a legacy element.
		/// </summary>
		public bool IsRoslynElement
		{
			// Decided by the wrapped object's type alone. When true, the modifier-based properties
			// read the mask, and ReturnType and HasReturnType use the stored returnType.
			get { return codeElementInfo is CommentGeneratorBase; }
		}

		/// <summary>
		/// Gets the parent element.
		/// </summary>
		public CodeElement Parent => parent;

		/// <summary>
		/// Gets the name of the code element.
		/// </summary>
		public string Name
		{
			get
			{
				// IOperator is tested before IMethod so operators get a keyword prefix. An
				// implicit conversion whose DisplayName is X yields "implicit operator X", and any
				// other operator yields "operator X".
				IOperator op = codeElementInfo as IOperator;
				if (op != null)
				{
					if (op.Cast == OperatorConversion.Explicit)
					{
						return "explicit operator " + op.DisplayName;
					}

					if (op.Cast == OperatorConversion.Implicit)
					{
						return "implicit operator " + op.DisplayName;
					}

					return "operator " + op.DisplayName;
				}

				IMethod method = codeElementInfo as IMethod;
				if (method != null)
				{
					return method.DisplayName;
				}

				// Parser types and class contents use DisplayName or Name before the Roslyn name
				// is considered.
				IType type = codeElementInfo as IType;
				if (type != null)
				{
					return type.DisplayName;
				}

				IClassContent classInterface = codeElementInfo as IClassContent;
				if (classInterface != null)
				{
					return classInterface.Name;
				}

				INamespaceDeclaration namespaceDeclaration = codeElementInfo as INamespaceDeclaration;
				if (namespaceDeclaration != null)
				{
					return namespaceDeclaration.Name;
				}

				// The Roslyn name is checked after the parser types and before the EnvDTE ones.
				if (IsRoslynElement)
				{
					return roslynName;
				}

				CodeFunction2 codeFunction = codeElementInfo as CodeFunction2;
				if (codeFunction != null)
				{
					return codeFunction.Name;
				}

				CodeProperty codeProperty = codeElementInfo as CodeProperty;
				if (codeProperty != null)
				{
					return codeProperty.Name;
				}

				CodeNamespace codeNamespace = codeElementInfo as CodeNamespace;
				if (codeNamespace != null)
				{
					return codeNamespace.Name;
				}

				CodeEvent codeEvent = codeElementInfo as CodeEvent;
				if (codeEvent != null)
				{
					return codeEvent.Name;
				}

				CodeVariable2 codeVar = codeElementInfo as CodeVariable2;
				if (codeVar != null)
				{
					return codeVar.Name;
				}

				CodeDelegate codeDelegate = codeElementInfo as CodeDelegate;
				if (codeDelegate != null)
				{
					return codeDelegate.Name;
				}

				CodeClass2 codeClass = codeElementInfo as CodeClass2;
				if (codeClass != null)
				{
					return codeClass.Name;
				}

				CodeStruct2 codeStruct = codeElementInfo as CodeStruct2;
				if (codeStruct != null)
				{
					return codeStruct.Name;
				}

				CodeInterface2 codeInterface = codeElementInfo as CodeInterface2;
				if (codeInterface != null)
				{
					return codeInterface.Name;
				}

				CodeEnum codeEnum = codeElementInfo as CodeEnum;
				if (codeEnum != null)
				{
					return codeEnum.Name;
				}

				IScriptVariable scriptVariable = codeElementInfo as IScriptVariable;
				if (scriptVariable != null)
				{
					return scriptVariable.Name;
				}

				IScriptFunction scriptFunction = codeElementInfo as IScriptFunction;
				if (scriptFunction != null)
				{
					return scriptFunction.Name;
				}

				ITypeScriptType scriptType = codeElementInfo as ITypeScriptType;
				if (scriptType != null)
				{
					return scriptType.Name;
				}

				ITypeScriptMember scriptMember = codeElementInfo as ITypeScriptMember;
				if (scriptMember != null)
				{
					return scriptMember.Name;
				}

				// An empty string is returned when no type matches, including when there is no
				// wrapped object.
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the list of the fully qualified type names of the base classes/interfaces implementned by the underlying code element.
		/// </summary>
		public string[] BaseTypes => baseTypes;

		/// <summary>
		/// Gets a boolean value indicating whether the current object represents a static member.
		/// </summary>
		public bool IsStatic
		{
			get
			{
				// A Roslyn mask of 130 (128 + 2) makes IsStatic true and also IsPublic true.
				if (IsRoslynElement)
					return (modifiers & ModifierStatic) == ModifierStatic;

				return isStatic;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the current object represents an abstract element.
		/// </summary>
		public bool IsAbstract
		{
			get
			{
				if (IsRoslynElement)
					return (modifiers & ModifierAbstract) == ModifierAbstract;

				return isAbstract;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the current object represents an element with the *new* modifier.
		/// </summary>
		public bool IsNew
		{
			get
			{
				if (IsRoslynElement)
					return (modifiers & ModifierNew) == ModifierNew;

				return isNew;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the current object represents a constant value or variable.
		/// </summary>
		public bool IsConst
		{
			get
			{
				if (IsRoslynElement)
					return (modifiers & ModifierConst) == ModifierConst;

				return isConst;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the underlying member represents a virtual member.
		/// </summary>
		public bool IsVirtual
		{
			get
			{
				// IDecoration elements answer directly. Otherwise only the Roslyn mask is
				// consulted, so EnvDTE, script and TypeScript elements report false.
				if (codeElementInfo is IDecoration)
					return (codeElementInfo as IDecoration).IsVirtual;

				return IsRoslynElement && (modifiers & ModifierVirtual) == ModifierVirtual;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the underlying member represents a public member.
		/// </summary>
		public bool IsPublic
		{
			get
			{
				if (codeElementInfo is IDecoration)
					return (codeElementInfo as IDecoration).IsPublic;

				// Script variables and functions count as public without any check.
				if (codeElementInfo is IScriptVariable || codeElementInfo is IScriptFunction)
					return true;

				if (IsRoslynElement)
					return (modifiers & ModifierPublic) == ModifierPublic;

				// EnvDTE fallback tests the access bit stored by the constructor.
				return (ccAccess & vsCMAccess.vsCMAccessPublic) == vsCMAccess.vsCMAccessPublic;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the underlying member represents a protected member.
		/// </summary>
		public bool IsProtected
		{
			get
			{
				if (codeElementInfo is IDecoration)
					return (codeElementInfo as IDecoration).IsProtected;

				if (IsRoslynElement)
					return (modifiers & ModifierProtected) == ModifierProtected;

				// The EnvDTE protected test looks only at its own bit, so an element with
				// protected internal access also reports IsProtected true.
				return (ccAccess & vsCMAccess.vsCMAccessProtected) == vsCMAccess.vsCMAccessProtected;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the underlying member represents an internal member.
		/// </summary>
		public bool IsInternal
		{
			get
			{
				if (codeElementInfo is IDecoration)
					return (codeElementInfo as IDecoration).IsInternal;

				if (IsRoslynElement)
					return (modifiers & ModifierInternal) == ModifierInternal;

				return (ccAccess & vsCMAccess.vsCMAccessProject) == vsCMAccess.vsCMAccessProject;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the underlying member represents a member with protected
		/// internal access.
		/// </summary>
		public bool IsProtectedInternal
		{
			get
			{
				if (codeElementInfo is IDecoration)
					return (codeElementInfo as IDecoration).IsProtectedInternal;

				if (IsRoslynElement)
					return (modifiers & ModifierProtectedInternal) == ModifierProtectedInternal;

				// EnvDTE elements count as protected internal when both the protected and project
				// bits are set, or when the AssemblyOrFamily bit is set.
				return (ccAccess & (vsCMAccess.vsCMAccessProtected | vsCMAccess.vsCMAccessProject)) ==
					(vsCMAccess.vsCMAccessProtected | vsCMAccess.vsCMAccessProject) ||
					(ccAccess & vsCMAccess.vsCMAccessAssemblyOrFamily) == vsCMAccess.vsCMAccessAssemblyOrFamily;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the underlying member represents a private member.
		/// </summary>
		public bool IsPrivate
		{
			get
			{
				if (codeElementInfo is IDecoration)
					return (codeElementInfo as IDecoration).IsPrivate;

				if (IsRoslynElement)
					return (modifiers & ModifierPrivate) == ModifierPrivate;

				// The private test follows the same IDecoration, Roslyn, then ccAccess order as
				// the other access properties.
				return (ccAccess & vsCMAccess.vsCMAccessPrivate) == vsCMAccess.vsCMAccessPrivate;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the current object represents an asynchronous method.
		/// </summary>
		public bool IsAsync
		{
			get
			{
				var method = codeElementInfo as IMethod;
				if (method != null)
				{
					// Parser methods test their Modifiers cast to int against ModifierAsync.
					// Otherwise only the Roslyn mask is used, so EnvDTE functions report false.
					if (((int)method.Modifiers & ModifierAsync) == ModifierAsync)
					{
						return true;
					}
				}

				return IsRoslynElement && (modifiers & ModifierAsync) == ModifierAsync;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the current object represents a sealed method.
		/// </summary>
		public bool IsSealed
		{
			get
			{
				// Sealed follows the same rule as IsVirtual: IDecoration first, then only the
				// Roslyn mask.
				if (codeElementInfo is IDecoration)
					return (codeElementInfo as IDecoration).IsSealed;

				return IsRoslynElement && (modifiers & ModifierSealed) == ModifierSealed;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the code element has parameters.
		/// </summary>
		public bool HasParameters => parameters != null && parameters.Length > 0;

		/// <summary>
		/// Gets the collection of parameter declarations associated with the code element.
		/// </summary>
		public Parameter[] Parameters => parameters;

		/// <summary>
		/// Gets the collection of type parameter declarations associated with the code element.
		/// </summary>
		public TypeParameter[] TypeParameters => typeParameters;

		/// <summary>
		/// Gets the collection of attributes associated with the code element.
		/// </summary>
		public Attribute[] Attributes
		{
			get
			{
				// Computed on the first read and cached. Parser types are tried in an if/else
				// chain where the first match wins, while EnvDTE types are tried by separate
				// tests. If nothing matches, the field stays null, the property returns null, and
				// the tests run again on the next read.
				if (attributes == null)
				{
					var member = codeElementInfo as IMember;
					if (member != null)
					{
						attributes = FillAttributes(member.Attributes);
					}
					else
					{
						var classBase = codeElementInfo as IClassBase;
						if (classBase != null)
						{
							attributes = FillAttributes(classBase.Attributes);
						}
						else
						{
							var typeDeclaration = codeElementInfo as ITypeDeclaration;
							// A type declaration whose parent is an IClassBase takes that parent's
							// attributes.
							if (typeDeclaration != null && typeDeclaration.Parent is IClassBase)
							{
								attributes = FillAttributes(((IClassBase) typeDeclaration.Parent).Attributes);
							}
							else
							{
								var parameter = codeElementInfo as IParameter;
								if (parameter != null)
								{
									attributes = FillAttributes(parameter.Attributes);
								}
								else
								{
									// The EnvDTE tests run only when no parser type matched. Each
									// FillAttributes call returns an array, never null.
									var codeFunction = codeElementInfo as CodeFunction;
									if (codeFunction != null)
									{
										attributes = FillAttributes(codeFunction.Attributes);
									}

									var codeProperty = codeElementInfo as CodeProperty;
									if (codeProperty != null)
									{
										attributes = FillAttributes(codeProperty.Attributes);
									}

									var codeEvent = codeElementInfo as CodeEvent;
									if (codeEvent != null)
									{
										attributes = FillAttributes(codeEvent.Attributes);
									}

									var codeParameter = codeElementInfo as CodeParameter;
									if (codeParameter != null)
									{
										attributes = FillAttributes(codeParameter.Attributes);
									}

									var codeDelegate = codeElementInfo as CodeDelegate;
									if (codeDelegate != null)
									{
										attributes = FillAttributes(codeDelegate.Attributes);
									}

									var codeClass = codeElementInfo as CodeClass2;
									if (codeClass != null)
									{
										attributes = FillAttributes(codeClass.Attributes);
									}

									var codeStruct = codeElementInfo as CodeStruct2;
									if (codeStruct != null)
									{
										attributes = FillAttributes(codeStruct.Attributes);
									}

									var codeInterface = codeElementInfo as CodeInterface2;
									if (codeInterface != null)
									{
										attributes = FillAttributes(codeInterface.Attributes);
									}

									var codeEnum = codeElementInfo as CodeEnum;
									if (codeEnum != null)
									{
										attributes = FillAttributes(codeEnum.Attributes);
									}

									var codeVariable = codeElementInfo as CodeVariable;
									if (codeVariable != null)
									{
										attributes = FillAttributes(codeVariable.Attributes);
									}
								}
							}
						}
					}
				}

				return attributes;
			}
		}

		/// <summary>
		/// Gets the return type of the code element.
		/// </summary>
		public ReturnType ReturnType
		{
			get
			{
				ReturnType ret = null;

				// For parser members, a void type or an unresolved return type produces no
				// ReturnType here. Nullability comes from the member's ReturnType.
				var member = codeElementInfo as IMember;
				if (member != null)
				{
					string typeName = ResolveFullTypeName(member.ReturnType);
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							// For an async member whose type name contains "Task`" (a generic
							// Task), the first generic argument replaces the type. For example, an
							// async method typed Task`1 of System.String gets "System.String". A
							// non-generic Task name has no backtick and is kept.
							if (((int)member.Modifiers & ModifierAsync) == ModifierAsync)
							{
								if (typeName.IndexOf("Task`", StringComparison.Ordinal) >= 0)
								{
									if (member.ReturnType.GenericArguments != null)
									{
										if (member.ReturnType.GenericArguments.Count > 0)
										{
											typeName =
												ResolveFullTypeName(member.ReturnType.GenericArguments[0]);
										}
									}
								}
							}

							ret = new ReturnType(typeName, member.ReturnType != null ? member.ReturnType.IsNullable : false);
						}
					}
				}

				// A parser delegate reports its InvokeMethod's return type, unless that is void.
				var delegate_ = codeElementInfo as IDelegate;
				if (delegate_ != null)
				{
					if (delegate_.InvokeMethod != null)
					{
						string typeName = ResolveFullTypeName(delegate_.InvokeMethod.ReturnType);
						if (typeName != null)
						{
							if (!typeName.Equals("System.Void"))
							{
								ret = new ReturnType(typeName,
									delegate_.InvokeMethod.ReturnType != null
										? delegate_.InvokeMethod.ReturnType.IsNullable
										: false);
							}
						}
					}
				}

				// Roslyn elements return the stored returnType, which takes precedence over any
				// ret computed above. It is null when neither the CodeMemberComment nor the
				// DelegateAdapter block set it.
				if (IsRoslynElement)
					return returnType;

				// EnvDTE functions, delegates, properties and variables resolve their CodeTypeRef
				// and take nullability from CodeDomHelper.IsNullableType. A void type leaves ret
				// unchanged.
				CodeFunction codeFunction = codeElementInfo as CodeFunction;
				if (codeFunction != null)
				{
					string typeName = ResolveFullTypeName(codeFunction.Type);
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							ret = new ReturnType(typeName, CodeDomHelper.IsNullableType(codeFunction.Type));
						}
					}
				}

				CodeDelegate codeDelegate = codeElementInfo as CodeDelegate;
				if (codeDelegate != null)
				{
					string typeName = ResolveFullTypeName(codeDelegate.Type);
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							ret = new ReturnType(typeName, CodeDomHelper.IsNullableType(codeDelegate.Type));
						}
					}
				}

				CodeProperty codeProperty = codeElementInfo as CodeProperty;
				if (codeProperty != null)
				{
					string typeName = ResolveFullTypeName(codeProperty.Type);
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							ret = new ReturnType(typeName, CodeDomHelper.IsNullableType(codeProperty.Type));
						}
					}
				}

				CodeVariable2 codeVariable = codeElementInfo as CodeVariable2;
				if (codeVariable != null)
				{
					string typeName = ResolveFullTypeName(codeVariable.Type);
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							ret = new ReturnType(typeName, CodeDomHelper.IsNullableType(codeVariable.Type));
						}
					}
				}

				ITypeScriptMember scriptMember = codeElementInfo as ITypeScriptMember;
				if (scriptMember != null)
				{
					// TypeScript members use their ReturnType's FullName, or an empty string, and
					// are never marked nullable.
					ret = new ReturnType(scriptMember.ReturnType != null ? scriptMember.ReturnType.FullName : String.Empty, false);
				}

				// Non-Roslyn elements always get a ReturnType object, which is empty when nothing
				// matched or the type is void.
				if (ret == null)
				{
					ret = new ReturnType();
				}

				return ret;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the code element is a class.
		/// </summary>
		public bool IsClass => codeElementInfo != null && (codeElementInfo is IClass || codeElementInfo is CodeClass || codeElementInfo is ClassDocumentation);

		/// <summary>
		/// Gets a boolean value indicating whether the code element is an interface.
		/// </summary>
		public bool IsInterface => codeElementInfo != null && (codeElementInfo is IInterface || codeElementInfo is CodeInterface || codeElementInfo is InterfaceDocumentation);

		/// <summary>
		/// Gets a boolean value indicating whether the code element is a struct.
		/// </summary>
		public bool IsStruct => codeElementInfo != null && (codeElementInfo is IStruct || codeElementInfo is CodeStruct || codeElementInfo is StructDocumentation);

		/// <summary>
		/// Gets a boolean value indicating whether the code element is a delegate.
		/// </summary>
		public bool IsDelegate => codeElementInfo != null && (codeElementInfo is IDelegate || codeElementInfo is CodeDelegate || codeElementInfo is DelegateAdapter);

		/// <summary>
		/// Gets a boolean value indicating whether the code element is an enumeration.
		/// </summary>
		public bool IsEnum => codeElementInfo != null && (codeElementInfo is IEnum || codeElementInfo is CodeEnum || codeElementInfo is EnumAdapter);

		/// <summary>
		/// Gets a boolean value indicating whether the current code element is a member.
		/// </summary>
		public bool IsMember => codeElementInfo != null && (codeElementInfo is IMember || codeElementInfo is CodeFunction ||codeElementInfo is CodeProperty || codeElementInfo is CodeEvent || codeElementInfo is CodeVariable2 || codeElementInfo is ITypeScriptMember || codeElementInfo is CodeMemberComment);

		/// <summary>
		/// Gets a boolean value indicating whether the code element is a method.
		/// </summary>
		public bool IsMethod => codeElementInfo != null && (codeElementInfo is IMethod || codeElementInfo is CodeFunction || codeElementInfo is IScriptFunction || codeElementInfo is ITypeScriptMethod || codeElementInfo is MemberDocumentation);

		/// <summary>
		/// Gets a boolean value indicating whether the code element is an extension method.
		/// </summary>
		public bool IsExtensionMethod => isExtension;

		/// <summary>
		/// Gets a boolean value indicating whether the code element is an operator.
		/// </summary>
		public bool IsOperator
		{
			get
			{
				// Parser operators are recognized by type. Roslyn elements count only as
				// MemberDocumentation with IsOperator set. EnvDTE functions are recognized by name
				// or by FunctionKind.
				if (codeElementInfo is IOperator)
					return true;

				if (IsRoslynElement)
				{
					var member = codeElementInfo as MemberDocumentation;
					return member != null && member.IsOperator;
				}

				var codeFunction = codeElementInfo as CodeFunction;
				if (codeFunction != null)
				{
					// The name must be longer than "operator " and start with it, so "operator +"
					// matches but a name that is exactly "operator " does not.
					if (codeFunction.Name.Length > "operator ".Length)
					{
						if (codeFunction.Name.StartsWith("operator "))
						{
							return true;
						}
					}

					// FunctionKind is read inside a try. Any exception is swallowed, and the
					// element falls through to false.
					try
					{
						if (codeFunction.FunctionKind == vsCMFunction.vsCMFunctionOperator)
						{
							return true;
						}
					}
					catch (Exception)
					{
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Gets a bolean value indicating whether the code element has a return type, for example
		/// whether a method has a value return type, a property has a getter and so on.
		/// </summary>
		public bool HasReturnType
		{
			get
			{
				var member = codeElementInfo as IMember;
				if (member != null)
				{
					// For parser members, the return type name is resolved first and may be
					// adjusted for async methods before the void test.
					string typeName = ResolveFullTypeName(member.ReturnType);
					try
					{
						var method = member as IMethod;
						if (method != null)
						{
							// An async method typed non-generic Task, under any of the four
							// spellings, counts as having no return value. The comparison ignores
							// case unless the project is case-sensitive. For example, "task" in a
							// case-insensitive project becomes "System.Void", so the result is
							// false.
							if (((int)method.Modifiers & ModifierAsync) == ModifierAsync)
							{
								if (string.Compare(typeName, "System.Threading.Tasks.Task", !method.ProjectFile.Project.CaseSensitive) == 0 ||
										string.Compare(typeName, "Threading.Tasks.Task", !method.ProjectFile.Project.CaseSensitive) == 0 ||
										string.Compare(typeName, "Tasks.Task", !method.ProjectFile.Project.CaseSensitive) == 0 ||
										string.Compare(typeName, "Task", !method.ProjectFile.Project.CaseSensitive) == 0)
								{
									typeName = "System.Void";
								}
							}
						}
					}
					catch(Exception ex)
					{
						// Any exception in the async check is logged, and typeName keeps the value
						// resolved before the try.
						UnhandledExceptionManager.LogExceptionHandler("HasReturnType: ", ex);
					}

					// A member whose return type resolves to null falls through to the later tests
					// instead of returning false at once.
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							return true;
						}
					}
				}

				var delegate_ = codeElementInfo as IDelegate;
				if (delegate_ != null)
				{
					if (delegate_.InvokeMethod != null)
					{
						string typeName = ResolveFullTypeName(delegate_.InvokeMethod.ReturnType);
						if (typeName != null)
						{
							if (!typeName.Equals("System.Void"))
							{
								return true;
							}
						}
					}
				}

				if (IsRoslynElement)
				{
					// A Roslyn element has a return type only when the stored returnType has a
					// non-empty FullName.
					return returnType != null && returnType.FullName != null && returnType.FullName.Length > 0;
				}

				CodeFunction codeFunction = codeElementInfo as CodeFunction;
				if (codeFunction != null)
				{
					// EnvDTE functions, delegates and properties count when their resolved type
					// name is not System.Void.
					string typeName = ResolveFullTypeName(codeFunction.Type);
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							return true;
						}
					}
				}

				CodeDelegate codeDelegate = codeElementInfo as CodeDelegate;
				if (codeDelegate != null)
				{
					string typeName = ResolveFullTypeName(codeDelegate.Type);
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							return true;
						}
					}
				}

				CodeProperty codeProperty = codeElementInfo as CodeProperty;
				if (codeProperty != null)
				{
					string typeName = ResolveFullTypeName(codeProperty.Type);
					if (typeName != null)
					{
						if (!typeName.Equals("System.Void"))
						{
							return true;
						}
					}
				}

				ITypeScriptMember scriptMember = codeElementInfo as ITypeScriptMember;
				if (scriptMember != null)
				{
					// A TypeScript member counts when its return type's FullName is non-empty.
					if (!String.IsNullOrEmpty(scriptMember.ReturnType != null ? scriptMember.ReturnType.FullName : String.Empty))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the code element has type parameters.
		/// </summary>
		public bool HasTypeParameters => typeParameters != null && typeParameters.Length > 0;

		/// <summary>
		/// Gets a boolean value indicating whether the code element has base types.
		/// </summary>
		public bool HasBaseTypes => baseTypes != null && baseTypes.Length > 0;

		/// <summary>
		/// Gets a value indicating whether the element is a property.
		/// </summary>
		public bool IsProperty => codeElementInfo != null && (codeElementInfo is IPropertyBase || codeElementInfo is CodeProperty || codeElementInfo is ITypeScriptProperty || codeElementInfo is PropertyDocumentTemplate);

		/// <summary>
		/// Gets a value indicating whether a property has a getter.
		/// </summary>
		public bool HasGet
		{
			get
			{
				if (codeElementInfo == null)
					return false;

				// Tests run in order: parser IPropertyBase uses CanGet, a Roslyn
				// PropertyDocumentTemplate uses IsReadable, an EnvDTE property uses the stored
				// accessor kind (Get or GetAndSet), and a TypeScript property uses CanGet.
				// Anything else gives false.
				var property = codeElementInfo as IPropertyBase;
				if (property != null)
				{
					return property.CanGet;
				}

				if (IsRoslynElement)
				{
					var roslyn = codeElementInfo as PropertyDocumentTemplate;
					if (roslyn != null)
					{
						return roslyn.IsReadable;
					}
				}

				if (codeElementInfo is CodeProperty)
				{
					return (propGetSetKind == Accessors.Get) || (propGetSetKind == Accessors.GetAndSet);
				}

				var scriptProperty = codeElementInfo as ITypeScriptProperty;
				if (scriptProperty != null)
				{
					return scriptProperty.CanGet;
				}

				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a property has a setter.
		/// </summary>
		public bool HasSet
		{
			get
			{
				if (codeElementInfo == null)
					return false;

				// HasSet mirrors HasGet, using CanSet, IsWritable, the accessor kinds Set or
				// GetAndSet, and the TypeScript CanSet.
				var property = codeElementInfo as IPropertyBase;
				if (property != null)
				{
					return property.CanSet;
				}

				if (IsRoslynElement)
				{
					var roslyn = codeElementInfo as PropertyDocumentTemplate;
					if (roslyn != null)
					{
						return roslyn.IsWritable;
					}
				}

				if (codeElementInfo is CodeProperty)
				{
					return (propGetSetKind == Accessors.Set) || (propGetSetKind == Accessors.GetAndSet);
				}

				var scriptProperty = codeElementInfo as ITypeScriptProperty;
				if (scriptProperty != null)
				{
					return scriptProperty.CanSet;
				}

				return false;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Converts an EnvDTE attribute collection into Attribute objects in collection order. Only
		/// CodeAttribute2 elements are taken, each with its name and the Value string of each
		/// argument. The result is empty, never null, for null input or when there are no
		/// attributes.
		/// </summary>
		internal static Attribute[] FillAttributes(CodeElements codeElements)
		{
			Attribute[] ret = new Attribute[0];

			List<Attribute> temp = new List<Attribute>();
			if (codeElements != null)
			{
				// An exception during enumeration is swallowed and the attributes collected so far
				// are kept. Because each attribute is added before its arguments are read, one
				// that failed midway keeps only part of its arguments.
				try
				{
					foreach (var codeElem in codeElements)
					{
						var codeAttribute = ((EnvDTE.CodeElement) codeElem) as CodeAttribute2;
						if (codeAttribute != null)
						{
							Attribute attr = new Attribute()
							{
								Name = codeAttribute.Name,
								Arguments = new List<string>()
							};

							temp.Add(attr);

							if (codeAttribute.Children != null)
							{
								foreach (CodeAttributeArgument codeAttrArg in codeAttribute.Children)
								{
									attr.Arguments.Add(codeAttrArg.Value);
								}
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}

			if (temp != null)
			{
				// Either the collected attributes or the initial empty array is returned.
				if (temp.Count > 0)
				{
					ret = temp.ToArray();
				}
			}

			return ret;
		}

		/// <summary>
		/// Flattens all attribute sections into one array in section order, skipping null sections
		/// and attributes. Only positional arguments are taken, each converted with
		/// Convert.ToString. For example, sections [A(1), B] and [C("x")] give A with ["1"], B with
		/// no arguments, and C with ["x"].
		/// </summary>
		internal static Attribute[] FillAttributes(AttributeSectionCollection codeElements)
		{
			Attribute[] ret = new Attribute[0];

			List<Attribute> temp = new List<Attribute>();
			if (codeElements != null)
			{
				for (int i = 0; i < codeElements.Count; ++i)
				{
					var codeAttribute = codeElements[i];
					if (codeAttribute != null)
					{
						if (codeAttribute.Attributes != null)
						{
							for (int j = 0; j < codeAttribute.Attributes.Count; ++j)
							{
								var attr = codeAttribute.Attributes[j];
								if (attr != null)
								{
									Attribute attribute = new Attribute() { Name = attr.Name, Arguments = new List<string>() };
									temp.Add(attribute);

									if (attr.PositionalArguments != null)
									{
										if (attr.PositionalArguments.Count > 0)
										{
											for (int k = 0; k < attr.PositionalArguments.Count; ++k)
											{
												IExpression codeAttrArg = attr.PositionalArguments[k];
												attribute.Arguments.Add(Convert.ToString(codeAttrArg.Value));
											}
										}
									}
								}
							}
						}
					}
				}
			}

			if (temp != null)
			{
				if (temp.Count > 0)
				{
					ret = temp.ToArray();
				}
			}

			return ret;
		}

		/// <summary>
		/// Looks up a type declaration keyed by fullName and returns its NamespaceDeclaration. The
		/// lookup uses the member's parent type, the type itself, or a parameter's grandparent. For
		/// a member with a parent, a miss returns null without trying the other cases.
		/// </summary>
		private static INamespaceDeclaration GetType(object codeElementInfo, string codeType, string fullName)
		{
			if (codeElementInfo is IMember && (codeElementInfo as IMember).Parent != null)
			{
				var type = (codeElementInfo as IMember).Parent;
				if (type != null && type.TypeDeclarations != null && type.TypeDeclarations.Count > 0)
				{
					var typeDeclarations = type.TypeDeclarations[fullName];
					if (typeDeclarations != null)
					{
						return typeDeclarations.NamespaceDeclaration;
					}
				}

				return null;
			}

			// An IType with declarations returns null on a miss. An IType with no declarations
			// falls through to the IParameter test.
			if (codeElementInfo is IType)
			{
				var type = (IType) codeElementInfo;
				if (type.TypeDeclarations != null)
				{
					if (type.TypeDeclarations.Count > 0)
					{
						var typeDeclarations = type.TypeDeclarations[fullName];
						if (typeDeclarations != null)
						{
							return typeDeclarations.NamespaceDeclaration;
						}

						return null;
					}
				}
			}

			if (codeElementInfo is IParameter)
			{
				var parameter = codeElementInfo as IParameter;
				if (parameter.Parent != null)
				{
					var type = parameter.Parent.Parent;
					if (type != null)
					{
						if (type.TypeDeclarations != null)
						{
							if (type.TypeDeclarations.Count > 0)
							{
								var typeDeclarations = type.TypeDeclarations[fullName];
								if (typeDeclarations != null)
								{
									return typeDeclarations.NamespaceDeclaration;
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Searches a namespace for an attribute type. A name longer than "attribute" that ends
		/// with it, in any case, is searched as given; otherwise "Attribute" is appended. So
		/// "Obsolete" becomes "ObsoleteAttribute", while "Attribute" itself, not being longer,
		/// becomes "AttributeAttribute". A null name searches "Attribute", since concatenation with
		/// null yields just the suffix.
		/// </summary>
		private static IType FindInNamespace(INamespaceDeclaration namespaceDeclaration, string codeType, bool caseSensitive)
		{
			IType ret = null;
			if (namespaceDeclaration != null)
			{
				if (codeType != null)
				{
					if (codeType.Length > "attribute".Length)
					{
						if (codeType.EndsWith("attribute", StringComparison.OrdinalIgnoreCase))
						{
							ret = namespaceDeclaration.SearchType(codeType, true, caseSensitive, false);
							return ret;
						}
					}
				}

				ret = namespaceDeclaration.SearchType(codeType + "Attribute", true, caseSensitive, false);
			}

			return ret;
		}

		/// <summary>
		/// Pairs each name with its zero-based position. A null array gives an empty one.
		/// </summary>
		private static TypeParameter[] FillTypeParameters(string[] codeElements)
		{
			if (codeElements != null)
			{
				int size = codeElements.Length;
				TypeParameter[] returnValue = new TypeParameter[size];

				for (int i = 0; i < size; i++)
				{
					var name = codeElements[i] as string;
					returnValue[i] = new TypeParameter(name, i);
				}

				return returnValue;
			}

			return new TypeParameter[0];
		}

		/// <summary>
		/// Only getter parameters are collected, which are the index parameters of an indexer. If
		/// reading Getter throws, the property gets no parameters. Languages other than C#, C++ and
		/// VB.NET give an empty array.
		/// </summary>
		private static Parameter[] FillParameters(CodeProperty prop, CodeLanguage codeLanguage)
		{
			var codeElements = new System.Collections.ArrayList();
			
			CodeFunction getter = null;
			try
			{
				getter = prop.Getter;
			}
			catch
			{
			}

			try
			{
				CodeFunction setter = prop.Setter;
			}
			catch
			{
			}

			// Parameters are numbered from zero in getter order.
			int i = 0;

			switch (codeLanguage)
			{
				case (CodeLanguage.CSharp):
				case (CodeLanguage.CPlusPlus):
				{
					if (getter != null)
					{
						foreach (
							CodeParameter codeElement
							in
							getter.Parameters)
						{
							codeElements.Add(new Parameter(codeElement, i, codeLanguage));
							++i;
						}
					}

					break;
				}

				case (CodeLanguage.Basic):
				{
					if (getter != null)
					{
						foreach (
							CodeParameter codeElement
							in
							getter.Parameters)
						{
							codeElements.Add(new Parameter(codeElement, i, codeLanguage));
							++i;
						}
					}

					break;
				}
			}

			// The collected parameters are copied into a typed array whose length equals the
			// number collected.
			var returnValue = new Parameter[codeElements.Count];
			codeElements.CopyTo(returnValue);

			return returnValue;
		}

		/// <summary>
		/// Numbers parser parameters by position. Properties use DeclarationParameters and
		/// everything else uses Parameters, and null input gives an empty array.
		/// </summary>
		private static Parameter[] FillParameters(IParameters parameters)
		{
			int size = 0;
			ParameterCollection parameterCollection = null;

			if (parameters != null)
			{
				if (parameters is IProperty)
				{
					parameterCollection = ((IProperty) parameters).DeclarationParameters;
					size = parameterCollection.Count;
				}
				else
				{
					parameterCollection = parameters.Parameters;
					size = parameterCollection.Count;
				}
			}

			if (parameterCollection != null)
			{
				Parameter[] returnValue = new Parameter[size];

				for (int i = 0; i < parameterCollection.Count; i++)
				{
					IParameter parameter = parameterCollection[i];
					returnValue[i] = new Parameter(parameter, i);
				}

				return returnValue;
			}

			return new Parameter[0];
		}

		/// <summary>
		/// Roslyn parameter rules become Parameters numbered by their array position. Null input
		/// gives an empty array.
		/// </summary>
		private static Parameter[] FillParameters(ParameterRuleArgs[] parameters)
		{
			if (parameters != null)
			{
				Parameter[] returnValue = new Parameter[parameters.Length];

				for (int i = 0; i < parameters.Length; i++)
				{
					ParameterRuleArgs parameter = parameters[i];

					returnValue[i] = new Parameter(parameter, i);
				}

				return returnValue;
			}

			return new Parameter[0];
		}

		/// <summary>
		/// Script function parameters are numbered by position. A null function gives an empty
		/// array.
		/// </summary>
		private static Parameter[] FillParameters(IScriptFunction function)
		{
			int size = 0;
			ScriptParameterCollection parameterCollection = null;

			if (function != null)
			{
				parameterCollection = function.Parameters;
				size = parameterCollection.Count;
			}

			if (parameterCollection != null)
			{
				Parameter[] returnValue = new Parameter[size];

				for (int i = 0; i < parameterCollection.Count; i++)
				{
					IScriptParameter parameter = parameterCollection[i];
					returnValue[i] = new Parameter(parameter, i);
				}

				return returnValue;
			}

			return new Parameter[0];
		}

		/// <summary>
		/// Reads the parameters of an EnvDTE function or delegate. EnvDTE collections are
		/// one-based, so the last element is Item(Count) and the i-th result comes from Item(i +
		/// 1).
		/// </summary>
		private static Parameter[] FillParameters(object codeElement, CodeLanguage codeLanguage)
		{
			int size = 0;
			CodeElements codeElements = null;

			var codeFunction = codeElement as CodeFunction;
			if (codeFunction != null)
			{
				codeElements = codeFunction.Parameters;
				size = codeElements.Count;
			}
			else
			{
				var codeDelegate = codeElement as CodeDelegate;
				if (codeDelegate != null)
				{
					codeElements = codeDelegate.Parameters;
					size = codeElements.Count;
				}
			}

			if (codeElements != null)
			{
				if (codeElements.Count > 0)
				{
					try
					{
						if (codeElements.Count > 0)
						{
							// A trailing C++ vararg marker is dropped by shrinking size. For
							// example, three parameters whose last is the unnamed "..." give two
							// Parameters. If the check throws, the exception is swallowed and all
							// parameters are kept.
							CodeParameter last = codeElements.Item(codeElements.Count) as CodeParameter;
							if (IsExtVBParam(last, codeLanguage))
							{
								size--;
							}
						}
					}
					catch (Exception)
					{
					}

					Parameter[] returnValue = new Parameter[size];

					for (int i = 0; i < size; i++)
					{
						CodeParameter parameter = codeElements.Item(i + 1) as CodeParameter;
						returnValue[i] = new Parameter(parameter, i, codeLanguage);
					}

					return returnValue;
				}
			}

			return new Parameter[0];
		}

		/// <summary>
		/// TypeScript parameters are numbered from zero. An empty collection gives an empty array.
		/// </summary>
		private static Parameter[] FillParameters(TypeScriptParameterCollection parameters)
		{
			int size = parameters.Count;
			if (parameters != null)
			{
				if (parameters.Count > 0)
				{
					Parameter[] returnValue = new Parameter[size];
					for (int i = 0; i < size; i++)
					{
						ITypeScriptParameter parameter = parameters[i];
						returnValue[i] = new Parameter(parameter, i);
					}

					return returnValue;
				}
			}

			return new Parameter[0];
		}

		/// <summary>
		/// Resolves the fully qualified name of the specified element type.
		/// </summary>
		/// <param name="typeRef">The type reference of the code element.</param>
		/// <returns>The name of the type of the element if successful; otherwise an empty string.</returns>
		internal static string ResolveFullTypeName(CodeTypeRef typeRef)
		{
			// Turns a C++ style name into dotted form, so "System::String^" becomes
			// "System.String". Arrays recurse on the element type and add "[]" at each level, so
			// an array of arrays ends in "[][]".
			if (typeRef != null)
			{
				if (typeRef.TypeKind != vsCMTypeRef.vsCMTypeRefArray)
				{
					return typeRef.AsFullName.Replace("::", ".").Replace("^", "").Trim();
				}

				return ResolveFullTypeName(typeRef.ElementType) + "[]";
			}

			// A null reference gives an empty string, not null, unlike the IReturnType overload.
			return String.Empty;
		}

		/// <summary>
		/// Resolves the fully qualified name of the specified element type.
		/// </summary>
		/// <param name="typeRef">The type reference of the code element.</param>
		/// <returns>The name of the type of the element if successful; otherwise <see langword="null" />.</returns>
		internal static string ResolveFullTypeName(IReturnType typeRef)
		{
			// A null reference gives null. Any non-zero ArrayCount appends a single "[]", so
			// ArrayCount 2 on "System.Int32" gives "System.Int32[]".
			if (typeRef == null)
				return null;

			if(typeRef.ArrayCount == 0)
				return typeRef.FullyQualifiedName;

			return typeRef.FullyQualifiedName + "[]";
		}

		private static string[] GetTypeParameters(CodeProperty2 codeElement, CodeLanguage codeLanguage)
		{
			// Non-generic elements give null. Generic ones have their type parameter names parsed
			// from FullName.
			if (!codeElement.IsGeneric)
				return null;
			return GetTypeParameters(codeElement.FullName, codeLanguage);
		}

		private static string[] GetTypeParameters(CodeFunction2 codeElement, CodeLanguage codeLanguage)
		{
			if (!codeElement.IsGeneric)
				return null;
			return GetTypeParameters(codeElement.FullName, codeLanguage);
		}

		private static string[] GetTypeParameters(CodeDelegate codeElement, CodeLanguage codeLanguage)
		{
			// Only a CodeDelegate2 can be reported as non-generic. Other delegates always have
			// their FullName parsed, which gives null when no bracket is found.
			CodeDelegate2 codeDelegate2 = codeElement as CodeDelegate2;
			if (codeDelegate2 != null)
				if (!codeDelegate2.IsGeneric)
					return null;
			return GetTypeParameters(codeElement.FullName, codeLanguage);
		}

		private static string[] GetTypeParameters(CodeClass2 codeElement, CodeLanguage codeLanguage)
		{
			if (!codeElement.IsGeneric)
				return null;
			return GetTypeParameters(codeElement.FullName, codeLanguage);
		}

		private static string[] GetTypeParameters(CodeStruct2 codeElement, CodeLanguage codeLanguage)
		{
			if (!codeElement.IsGeneric)
				return null;
			return GetTypeParameters(codeElement.FullName, codeLanguage);
		}

		private static string[] GetTypeParameters(CodeInterface2 codeElement, CodeLanguage codeLanguage)
		{
			if (!codeElement.IsGeneric)
				return null;
			return GetTypeParameters(codeElement.FullName, codeLanguage);
		}

		private static string[] GetTypeParameters(string fullName, CodeLanguage codeLanguage)
		{
			// C# names use angle brackets and every other language uses parentheses. Only the
			// first opening bracket and the first closing bracket after it are used.
			char start = codeLanguage == CodeLanguage.CSharp ? '<' : '(';
			char end = codeLanguage == CodeLanguage.CSharp ? '>' : ')';

			int i = fullName.IndexOf(start);
			if (i == -1)
				return null;

			int j = fullName.IndexOf(end, i);
			if (j == -1)
				return null;

			// For C#, "NS.Pair<K, V>" yields "K, V", which the split turns into ["K", "V"]. A name
			// with no brackets gives null.
			string result = fullName.Substring(i + 1, j - i - 1);
			if (codeLanguage == CodeLanguage.Basic)
			{
				result = result.Trim();
				// For VB, "NS.Pair(Of K, V)" yields "Of K, V". The leading "Of" is removed only
				// when whitespace follows it, so "OfType" is kept, and the split gives ["K", "V"].
				if (result.StartsWith("Of", StringComparison.OrdinalIgnoreCase))
				{
					if (result.Length > 2)
					{
						if (char.IsWhiteSpace(result[2]))
						{
							result = result.Substring(2);
						}
					}
				}
			}

			return result.Split(TypeParameterSeparators, StringSplitOptions.RemoveEmptyEntries);
		}

		private static Accessors FindGetSetKind(CodeProperty codeElement)
		{
			// Accessor detection is left to CodeDomHelper.GetPropertyAccessors.
			return CodeDomHelper.GetPropertyAccessors(codeElement);
		}

		private static bool IsExtVBParam(CodeParameter param, CodeLanguage codeLanguage)
		{
			// Returns true only for a C++ parameter with an empty name whose type resolves to
			// "...". That is the marker the EnvDTE FillParameters overload drops.
			if(param != null)
			{
				if (codeLanguage == CodeLanguage.CPlusPlus && codeLanguage == CodeLanguage.CPlusPlus)
				{
					if (string.IsNullOrEmpty(param.Name))
					{
						if (ResolveFullTypeName(param.Type).Equals("..."))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the base type names of a type, looked up by the type's name in the context's
		/// parameter cache first. A cache hit returns the stored array at once. A null context
		/// gives an empty array.
		/// </summary>
		private static string[] ResolveFullTypeNames(ProjectFileContext ctx, object type)
		{
			if (ctx == null)
				return new string[0];

			string name = null;
			IProjectFile projectFile = ctx.GetProjectFile();
			
			List<string> temp = new List<string>();
			List<string> explicitTypeParams = new List<string>();

			// Names from Context.GetExistingSeeAlsoTags are later removed from the result.
			string[] existingTags = Context.GetExistingSeeAlsoTags();
			if(existingTags != null)
				explicitTypeParams.AddRange(existingTags);

			var frameworkService = (ApiTopicWriter)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ApiTopicWriter));

			string[] baseTypes = null;
			// A string is taken as a type name, and its base types are read for the project file.
			if (type is string)
			{
				name = type as string;
				if (ctx.GetParameterCache().ContainsKey(name))
				{
					return ctx.GetParameterCache()[name];
				}

				baseTypes = CodeDomHelper.GetBaseTypeFullNames(projectFile.FullName, type as string);
			}
			else if (type is IClassInterface)
			{
				name = (type as IClassInterface).FullyQualifiedName;
				if (ctx.GetParameterCache().ContainsKey(name))
				{
					return ctx.GetParameterCache()[name];
				}

				IParserService ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));

				// A name that begins with the parser's global namespace is rewritten by project
				// language. C# strips the global prefix and its dot; VB replaces the global
				// namespace with the project's RootNamespace. For a global namespace G, "G.NS.Foo"
				// becomes "NS.Foo" in C# and "Root.NS.Foo" in VB when RootNamespace is Root.
				if (name.IndexOf(ps.GlobalNamespace) == 0)
				{
					if (ctx != null)
					{
						if (ctx.GetProjectFile() != null)
						{
							if (ctx.GetProjectFile().Project != null)
							{
								if (ctx.GetProjectFile().Project.Language == ProjectLanguage.CSharp)
								{
									name = name.Replace(ps.GlobalNamespace + ".", string.Empty);
								}
								else if (ctx.GetProjectFile().Project.Language == ProjectLanguage.VisualBasic)
								{
									name = name.Replace(ps.GlobalNamespace, ctx.GetProjectFile().Project.RootNamespace);
								}
							}
						}
					}
				}
				else if (name.StartsWith("."))
				{
					// A leading dot is dropped, so ".NS.Foo" becomes "NS.Foo". The cache key stays
					// the unmodified fully qualified name read above.
					name = name.Substring(1);
				}

				baseTypes = CodeDomHelper.GetBaseTypeFullNames(ctx.GetProjectFile().FullName, name);
			}
			else if (type is ITypeScriptType)
			{
				// TypeScript types use their own BaseTypes list. Because name stays null, the
				// result is not cached.
				baseTypes = (type as ITypeScriptType).BaseTypes != null ? (type as ITypeScriptType).BaseTypes.ToArray() : baseTypes;
			}
			else
			{
				// A CodeTypeElement is read only when the ApiTopicWriter service is registered and
				// a workspace is available. Its result is not cached either, since name stays
				// null.
				if (frameworkService != null && (WorkspaceAccess.IsWorkspaceAvailable() && type is CodeTypeElement))
				{
					baseTypes = (type as CodeTypeElement).GetBaseTypeNames();
				}
				else if (type is CodeClass2)
				{
					name = (type as CodeClass2).FullName;
					if (ctx.GetParameterCache().ContainsKey(name))
					{
						return ctx.GetParameterCache()[name];
					}

					// EnvDTE classes, interfaces and structs are cached by their FullName.
					baseTypes = CodeDomHelper.GetBaseTypeFullNames(type as CodeClass2);
				}
				else if (type is CodeInterface2)
				{
					name = (type as CodeInterface2).FullName;
					if (ctx.GetParameterCache().ContainsKey(name))
					{
						return ctx.GetParameterCache()[name];
					}

					baseTypes = CodeDomHelper.GetBaseTypeFullNames(type as CodeInterface2);
				}
				else if (type is CodeStruct2)
				{
					name = (type as CodeStruct2).FullName;
					if (ctx.GetParameterCache().ContainsKey(name))
					{
						return ctx.GetParameterCache()[name];
					}

					baseTypes = CodeDomHelper.GetBaseTypeFullNames(type as CodeStruct2);
				}
			}

			// Each see-also name removes one matching base type. For example, the tag
			// "IDisposable" with base types ["Base", "IDisposable", "IDisposable"] gives ["Base",
			// "IDisposable"], because the tag is used up by the first match.
			if (baseTypes != null)
			{
				if (baseTypes.Length > 0)
				{
					for (int i = 0; i < baseTypes.Length; i++)
					{
						string baseType = baseTypes[i];
						if (explicitTypeParams.Contains(baseType))
						{
							explicitTypeParams.Remove(baseType);

							continue;
						}

						temp.Add(baseType);
					}
				}
			}

			string[] ret = temp.ToArray();

			// The result is cached even when empty. Later calls with the same name return it
			// without reading the see-also tags again.
			if (name != null)
			{
				ctx.GetParameterCache()[name] = ret;
			}

			return ret;
		}
		#endregion
	}
}
