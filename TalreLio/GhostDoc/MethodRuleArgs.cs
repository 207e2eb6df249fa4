using TalreLio.LorvoLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// <see cref="RuleArgs"/> subclass for methods.
	/// </summary>
	public class MethodRuleArgs : MemberRuleArgs
    {
        #region fields (8) 

        private TypeName m_objReturnTypeName;
        private MethodName m_objMethodName;
        private ParameterRuleArgsList m_lstParameters;

        private TypeParameterNameList m_lstTypeParameterNames;

        private string p_strExistingReturnsTagText;
        private string p_strInheritedReturnsTagText;

        #endregion fields 

        #region properties (7) 

        /// <summary>
        /// Returns the return type (of type <see cref="TypeName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the return type in multiple variations.")]
        public TypeName ReturnTypeName
        {
            get
            {
                return m_objReturnTypeName;
            }
        }

        /// <summary>
        /// Returns the name of the method (of type <see cref="MethodName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the method in multiple variations.")]
        public MethodName MethodName
        {
            get
            {
                return m_objMethodName;
            }
        }

        /// <summary>
        /// Returns a value indicating the method has actual parameters (i.e. excluding Extension methods)
        /// </summary>
        public bool HasParameters
        {
            get
            {
                // An extension method whose only parameter is the "this" one counts as having no
                // parameters.
                if (this.m_lstParameters.Count == 0)
                { return false; }
                else if (this.m_lstParameters.Count == 1 && this.m_lstParameters[0].HasThisModifier)
                { return false; }
                return true;
            }
        }

        /// <summary>
        /// Returns a list that contains information about about the method's parameters.
        /// </summary>
        [Discoverable]
        [Description("Information about the parameters of the method.")]
        public ParameterRuleArgsList Parameters
        {
            get
            {
                return m_lstParameters;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;returns&gt; tag in the existing documentation.
        /// </summary>
        public string ExistingReturnsTagText
        {
            get
            {
                if (p_strExistingReturnsTagText == null)
                {
                    p_strExistingReturnsTagText = GetExistingTagText("returns");
                    if (p_strExistingReturnsTagText == null) { p_strExistingReturnsTagText = String.Empty; }
                }

                return p_strExistingReturnsTagText;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;returns&gt; tag in the
        /// documentation of the first inherited member.
        /// </summary>
        public string InheritedReturnsTagText
        {
            get
            {
                if (p_strInheritedReturnsTagText == null)
                {
                    p_strInheritedReturnsTagText = GetInheritedTagText("returns");
                    if (p_strInheritedReturnsTagText == null) { p_strInheritedReturnsTagText = String.Empty; }
                }

                return p_strInheritedReturnsTagText;
            }
        }

        #endregion properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodRuleArgs"/> class.
        /// </summary>
        /// <param name="configuration">The rule configuration.</param>
        /// <param name="declaringTypeKind">The kind of the declaring type (class, interface etc).</param>
        /// <param name="declaringTypeName">The name of the declaring type (<see cref="TypeName"/> format).</param>
        /// <param name="declaringTypeTypeParameters">The declaring type's type parameters (if generic).</param>
        /// <param name="memberModifiersValue">The method modifiers</param>
        /// <param name="returnTypeName">The name of the method's return type (<see cref="TypeName"/> format).</param>
        /// <param name="methodName">The method's name.</param>
        /// <param name="typeParameterNames">The method's type parameters.</param>
        /// <param name="parameters">The method's parameters.</param>
        /// <param name="codeLanguage">A value indicating the language of the source code.</param>
        /// <param name="exceptions">A dictionary of exceptions to the types that may be thrown as value and method parameter names as key.</param>
        public MethodRuleArgs(RuleConfiguration configuration, string declaringTypeKind,
            string declaringTypeName, string[] declaringTypeTypeParameters, int memberModifiersValue,
            string returnTypeName, bool isReturnTypeNullable, string methodName, string[] typeParameterNames,
            ParameterRuleArgs[] parameters, string existingDocumentationXml, string inheritedDocumentationXml, CodeLanguage codeLanguage, Dictionary<string, System.Collections.Generic.ICollection<string>> exceptions)
            : base(configuration, declaringTypeKind, declaringTypeName, declaringTypeTypeParameters, (CodeObjectModel.Reflection.MemberModifiers)Enum.Parse(typeof(CodeObjectModel.Reflection.MemberModifiers), memberModifiersValue.ToString()), existingDocumentationXml,
                    inheritedDocumentationXml, codeLanguage, exceptions)
        {
            // The method's own type parameters are passed along so the return type can refer to
            // them.
            m_objReturnTypeName = new TypeName(configuration, returnTypeName, isReturnTypeNullable, typeParameterNames, codeLanguage);
            m_objMethodName = new MethodName(configuration, methodName);
            // The list is built from the raw array as given; its handling of null is not shown
            // here.
            m_lstTypeParameterNames = new TypeParameterNameList(typeParameterNames);
            m_lstParameters = new ParameterRuleArgsList(configuration, parameters);
        }

        #endregion Constructors 
        #region methods (5) 
        /// <summary>
        /// An index past the end finds the shared error parameter and looks for a tag named
        /// "Error", which normally yields an empty string.
        /// </summary>
        public string GetExistingParamTagText(int index)
        {
            ParameterRuleArgs @params = this.Parameters[index];
            var tagText = this.GetExistingTagText("param", "name", @params.Name.Name);
            if (tagText == null) { tagText = String.Empty; }

            return tagText;
        }

        public string GetInheritedParamTagText(int index)
        {
            ParameterRuleArgs @params = this.Parameters[index];
            var tagText = this.GetInheritedTagText("param", "name", @params.Name.Name);
            if (tagText == null) { tagText = String.Empty; }

            return tagText;
        }

        public string GetExistingTypeParamTagText(int index)
        {
            // Unlike the parameter lookups, no bounds check is shown here, so the behaviour for a
            // bad index depends on the type parameter list.
            var tagText = this.GetExistingTagText("typeparam", "name", m_lstTypeParameterNames[index]);
            if (tagText == null) { tagText = String.Empty; }

            return tagText;
        }

        public string GetInheritedTypeParamTagText(int index)
        {
            var tagText = this.GetInheritedTagText("typeparam", "name", m_lstTypeParameterNames[index]);
            if (tagText == null) { tagText = String.Empty; }

            return tagText;
        }

        #endregion methods 

        #region properties (2) 

        public TypeParameterNameList TypeParameterNames
        {
            get { return m_lstTypeParameterNames; }
        }

        /// <summary>
        /// Copies the names into a new array, so callers can change the result without touching the
        /// list; returns null when there is no list.
        /// </summary>
        public string[] TypeParameters
        {
            get
            {
                if (this.m_lstTypeParameterNames != null)
                {
                    int count = m_lstTypeParameterNames.Count;
                    var result = new string[count];
                    for (int i = 0; i < count; i++)
                    {
                        result[i] = m_lstTypeParameterNames[i];
                    }
                    return result;
                }
                return null;
            }
        }

        #endregion properties 
    }
}
