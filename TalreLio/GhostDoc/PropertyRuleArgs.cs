using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// <see cref="RuleArgs"/> subclass for property specific data.
	/// </summary>
	public class PropertyRuleArgs : MemberRuleArgs
    {
        #region fields (6) 

        Accessors m_ePropertyAccessors;
        private PropertyName m_objPropertyName;
        private TypeName m_objPropertyTypeName;
        /// <summary>
        /// This is set only by the constructor that takes parameters; after the other constructor
        /// Parameters is null.
        /// </summary>
        private ParameterRuleArgsList m_lstParameters;
        private string m_strPropertyAccessText;

        private string p_strExistingValue;
        private string p_strInheritedValue;

        #endregion fields 

        #region properties (6) 

        /// <summary>
        /// Returns a textual representation of the documented property's accessor(s).
        /// </summary>
        [Discoverable]
        [Description("The textual description of the access to the property.")]
        public string PropertyAccessText
        {
            get
            {
                // The text is built once and cached; accessors other than Get, Set or GetAndSet
                // give a bracketed error marker.
                if (m_strPropertyAccessText == null)
                {
                    switch (m_ePropertyAccessors)
                    {
                        case Accessors.Get:
                            m_strPropertyAccessText = "Gets";
                            break;

                        case Accessors.Set:
                            m_strPropertyAccessText = "Sets";
                            break;

                        case Accessors.GetAndSet:
                            m_strPropertyAccessText = "Gets or sets";
                            break;

                        default:
                            m_strPropertyAccessText = "[ERROR: Unknown property access]";
                            break;
                    }
                }

                return m_strPropertyAccessText;
            }
        }

        /// <summary>
        /// Returns a list that contains information about about the properties's parameters.
        /// </summary>
        [Discoverable]
        [Description("Information about the parameters of the property.")]
        public ParameterRuleArgsList Parameters
        {
            get
            {
                return m_lstParameters;
            }
        }

        /// <summary>
        /// Returns information about the property's type (of type <see cref="TypeName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the property's type in multiple variations.")]
        public TypeName PropertyTypeName
        {
            get
            {
                return m_objPropertyTypeName;
            }
        }

        /// <summary>
        /// Returns information about the name of the property (of type <see cref="PropertyName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the property in multiple variations.")]
        public PropertyName PropertyName
        {
            get
            {
                return m_objPropertyName;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;value&gt; tag in the existing documentation.
        /// </summary>
        public string ExistingValueTagText
        {
            get
            {
                // An absent value tag is cached as an empty string, so the lookup runs only once
                // and null is never returned.
                if (p_strExistingValue == null)
                {
                    p_strExistingValue = GetExistingTagText("value");
                    if (p_strExistingValue == null) { p_strExistingValue = String.Empty; }
                }

                return p_strExistingValue;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;value&gt; tag in the
        /// documentation of the first inherited member.
        /// </summary>
        public string InheritedValueTagText
        {
            get
            {
                // Read from the first inherited member's documentation, with an empty string when
                // the tag is missing.
                if (p_strInheritedValue == null)
                {
                    p_strInheritedValue = GetInheritedTagText("value");
                    if (p_strInheritedValue == null) { p_strInheritedValue = String.Empty; }
                }

                return p_strInheritedValue;
            }
        }

        /// <summary>
        /// Returns a value indicating which of the property's accessors (get or set) are implemented.
        /// </summary>
        public Accessors PropertyAccessors
        {
            get
            {
                return m_ePropertyAccessors;
            }
        }

        #endregion properties 

        #region methods (1) 

        /// <summary>
        /// Using this on an instance made by the constructor without parameters throws, since the
        /// list is null.
        /// </summary>
        public string GetExistingParamTagText(int index)
        {
            ParameterRuleArgs @params = this.Parameters[index];
            var tagText = this.GetExistingTagText("param", "name", @params.Name.Name);
            if (tagText == null) { tagText = String.Empty; }

            return tagText;
        }

        #endregion methods 

        #region Constructors (2) 

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyRuleArgs"/> class.
        /// </summary>
        /// <param name="configuration">The rule configuration.</param>
        /// <param name="declaringTypeKind">The kind of the declaring type (class, interface etc).</param>
        /// <param name="declaringTypeName">The name of the declaring type (<see cref="TypeName"/> format).</param>
        /// <param name="declaringTypeTypeParameters">The declaring type's type parameters (if generic).</param>
        /// <param name="memberModifiersValue">The property's modifiers.</param>
        /// <param name="propertyTypeName">The name of the property's type (<see cref="TypeName"/> format).</param>
        /// <param name="propertyName">The property's name.</param>
        /// <param name="propertyAccessors">A value indicating the implemented property accessors.</param>
        /// <param name="codeLanguage">A value indicating the language of the source code.</param>
        /// <param name="exceptions">A dictionary of exceptions to the types that may be thrown as value and method parameter names as key.</param>
        public PropertyRuleArgs(RuleConfiguration configuration, string declaringTypeKind,
            string declaringTypeName, string[] declaringTypeTypeParameters, int memberModifiersValue,
            string propertyTypeName, bool isPropertyTypeNullable, string propertyName, Accessors propertyAccessors,
            string existingDocumentationXml, string inheritedDocumentationXml, CodeLanguage codeLanguage, System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<string>> exceptions)
            : base(configuration, declaringTypeKind, declaringTypeName, declaringTypeTypeParameters,
                (CodeObjectModel.Reflection.MemberModifiers)Enum.Parse(typeof(CodeObjectModel.Reflection.MemberModifiers), memberModifiersValue.ToString()),
                existingDocumentationXml, inheritedDocumentationXml, codeLanguage, exceptions)
        {
            // No parameter list is created here, so Parameters stays null for plain properties.
            this.m_objPropertyTypeName = new TypeName(configuration, propertyTypeName, isPropertyTypeNullable, codeLanguage);
            this.m_objPropertyName = new PropertyName(configuration, propertyName);
            this.m_ePropertyAccessors = propertyAccessors;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyRuleArgs"/> class.
        /// </summary>
        /// <param name="configuration">The rule configuration.</param>
        /// <param name="declaringTypeKind">The kind of the declaring type (class, interface etc).</param>
        /// <param name="declaringTypeName">The name of the declaring type (<see cref="TypeName"/> format).</param>
        /// <param name="declaringTypeTypeParameters">The declaring type's type parameters (if generic).</param>
        /// <param name="memberModifiersValue">The property's modifiers.</param>
        /// <param name="propertyTypeName">The name of the property's type (<see cref="TypeName"/> format).</param>
        /// <param name="propertyName">The indexer's name (probably &lt;c&gt;Item&lt;/c&gt;).</param>
        /// <param name="parameters">The indexer's parameters.</param>
        /// <param name="propertyAccessors">A value indicating the implemented property accessors.</param>
        /// <param name="codeLanguage">A value indicating the language of the source code.</param>
        /// <param name="exceptions">A dictionary of exceptions to the types that may be thrown as value and method parameter names as key.</param>
        public PropertyRuleArgs(RuleConfiguration configuration, string declaringTypeKind,
            string declaringTypeName, string[] declaringTypeTypeParameters, int memberModifiersValue,
            string propertyTypeName, bool isPropertyTypeNullable, string propertyName,
            ParameterRuleArgs[] parameters, Accessors propertyAccessors,
            string existingDocumentationXml, string inheritedDocumentationXml, CodeLanguage codeLanguage, System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<string>> exceptions)
            : base(configuration, declaringTypeKind, declaringTypeName, declaringTypeTypeParameters,
                (CodeObjectModel.Reflection.MemberModifiers)Enum.Parse(typeof(CodeObjectModel.Reflection.MemberModifiers), memberModifiersValue.ToString()),
                existingDocumentationXml, inheritedDocumentationXml, codeLanguage, exceptions)
        {
            this.m_objPropertyTypeName = new TypeName(configuration, propertyTypeName, isPropertyTypeNullable, codeLanguage);
            this.m_objPropertyName = new PropertyName(configuration, propertyName);
            this.m_ePropertyAccessors = propertyAccessors;
            // The indexer form also builds the parameter list, so First, Last and the param tag
            // lookups work.
            this.m_lstParameters = new ParameterRuleArgsList(configuration, parameters);
        }

        #endregion Constructors 
    }
}
