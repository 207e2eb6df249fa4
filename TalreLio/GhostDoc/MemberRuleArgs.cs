using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// <see cref="RuleArgs"/> subclass for members.
	/// </summary>
	public class MemberRuleArgs : RuleArgs
    {
        #region fields (8) 

        private string m_strDeclaringTypeKind;
        private TypeName m_objDeclaringTypeName;
        private EnvironmentInfo m_objEnvironment;
        private CodeObjectModel.Reflection.MemberModifiers m_eMemberModifiers;

        /// <summary>
        /// The p_ and lazy_ fields below stay null until first read and then hold the tag text, or
        /// an empty string when the tag is absent.
        /// </summary>
        private string p_strExistingSummaryTagText;
        private string p_strInheritedSummaryTagText;

        private string p_strInheritedRemarksTagText;

        /// <summary>
        /// Gets the text displayed in the &lt;author&gt; tag in the
        /// existing documentation.
        /// </summary>
        private string lazy_strExistingAuthorTagText;
        /// <summary>
        /// Gets the text displayed in the &lt;remarks&gt; tag in the
        /// existing documentation.
        /// </summary>
        private string lazy_strExistingRemarksTagText;

        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<string>> _exceptions;

        #endregion fields 

        #region properties (6) 

        /// <summary>
        /// Returns the kind of the type where this member is declared in.
        /// </summary>
        [Discoverable]
        [Description("The kind of type (class, struct, interface) containing the member.")]
        public string DeclaringTypeKind
        {
            get
            {
                return m_strDeclaringTypeKind;
            }
        }

        /// <summary>
        /// Returns information about the method's declaring type (of type <see cref="TypeName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the type containing the member is declared in multiple variations.")]
        public TypeName DeclaringTypeName
        {
            get
            {
                return m_objDeclaringTypeName;
            }
        }

        /// <summary>
        /// Returns information about the current environment (of type <see cref="EnvironmentInfo"/>).
        /// </summary>
        [Discoverable]
        [Description("Information about the current environment, e.g. date, user name, etc.")]
        public EnvironmentInfo Environment
        {
            get
            {
                return m_objEnvironment;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;summary&gt; tag in the existing documentation.
        /// </summary>
        public string ExistingSummaryTagText
        {
            get
            {
                // Tag text is looked up once; an absent tag is cached as an empty string, so
                // callers never get null.
                if (p_strExistingSummaryTagText == null)
                {
                    p_strExistingSummaryTagText = GetExistingTagText("summary");
                    if (p_strExistingSummaryTagText == null) { p_strExistingSummaryTagText = String.Empty; }
                }

                return p_strExistingSummaryTagText;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;summary&gt; tag in the
        /// documentation of the first inherited member.
        /// </summary>
        public string InheritedSummaryTagText
        {
            get
            {
                if (p_strInheritedSummaryTagText == null)
                {
                    p_strInheritedSummaryTagText = GetInheritedTagText("summary");
                    if (p_strInheritedSummaryTagText == null) { p_strInheritedSummaryTagText = String.Empty; }
                }

                return p_strInheritedSummaryTagText;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;remarks&gt; tag in the
        /// documentation of the first inherited member.
        /// </summary>
        public string InheritedRemarksTagText
        {
            get
            {
                if (p_strInheritedRemarksTagText == null)
                {
                    p_strInheritedRemarksTagText = GetInheritedTagText("remarks");
                    if (p_strInheritedRemarksTagText == null) { p_strInheritedRemarksTagText = String.Empty; }
                }

                return p_strInheritedRemarksTagText;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;author&gt; tag in the
        /// existing documentation.
        /// </summary>
        public string ExistingAuthorTagText
        {
            get
            {
                if (lazy_strExistingAuthorTagText == null)
                {
                    lazy_strExistingAuthorTagText = GetExistingTagText("author");
                    if (lazy_strExistingAuthorTagText == null) { lazy_strExistingAuthorTagText = String.Empty; }
                }

                return lazy_strExistingAuthorTagText;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;remarks&gt; tag in the
        /// existing documentation.
        /// </summary>
        public string ExistingRemarksTagText
        {
            get
            {
                if (lazy_strExistingRemarksTagText == null)
                {
                    lazy_strExistingRemarksTagText = GetExistingTagText("remarks");
                    if (lazy_strExistingRemarksTagText == null) { lazy_strExistingRemarksTagText = String.Empty; }
                }

                return lazy_strExistingRemarksTagText;
            }
        }

        /// <summary>
        /// The dictionary is kept as passed in, so it may be null and changes to it by the caller
        /// show through here.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<string>> Exceptions
        {
            get { return _exceptions; }
        }

        public CodeObjectModel.Reflection.MemberModifiers MemberModifiers
        {
            get { return m_eMemberModifiers; }
        }

        /// <summary>
        /// Returns a value indicating the language of the source code (used for &lt;code lang="ghostdoc"&gt; markup).
        /// </summary>
        public CodeLanguage CodeLanguage
        {
            // m_eCodeLanguage is not declared in this file and is set in the constructor below.
            get { return m_eCodeLanguage; }
        }

        #endregion properties 

        #region Constructors (1) 
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberRuleArgs"/> class.
        /// </summary>
        /// <param name="configuration">The rule configuration.</param>
        /// <param name="declaringTypeKind">The kind of the declaring type (class, interface etc).</param>
        /// <param name="declaringTypeName">The name of the declaring type (<see cref="TypeName"/> format).</param>
        /// <param name="declaringTypeTypeParameters">The declaring type's type parameters (if generic).</param>
        /// <param name="memberModifiers">The member's modifiers</param>
        /// <param name="codeLanguage">A value indicating the language of the source code (used for &lt;code&gt; markup).</param>
        /// <param name="exceptions">A dictonary of exceptions to the types that may be thrown as value and method parameter names as key.</param>
        public MemberRuleArgs(RuleConfiguration configuration, string declaringTypeKind,
            string declaringTypeName, string[] declaringTypeTypeParameters,
            CodeObjectModel.Reflection.MemberModifiers memberModifiers, string existingDocumentationXml,
            string inheritedDocumentationXml, CodeLanguage codeLanguage, System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<string>> exceptions)
            : base(configuration, existingDocumentationXml, inheritedDocumentationXml)
        {
            this.m_strDeclaringTypeKind = declaringTypeKind;
            // The declaring type is never treated as nullable, and its type parameters are kept so
            // generic names can be rendered.
            this.m_objDeclaringTypeName = new TypeName(configuration, declaringTypeName, false, declaringTypeTypeParameters, codeLanguage);
            this.m_eMemberModifiers = memberModifiers;

            // Each instance creates its own environment information when it is built.
            this.m_objEnvironment = new EnvironmentInfo();
            this.m_eCodeLanguage = codeLanguage;
            this._exceptions = exceptions;
        }
        #endregion Constructors 
        #region methods (1) 
        /// <summary>
        /// Gets the text of the existing exception tag whose cref matches the type; the index picks
        /// among several tags for the same type.
        /// </summary>
        public string GetExistingExceptionTagText(string exceptionType, int index)
        {
            return GetExistingTagText("exception", "cref", exceptionType, index);
        }
        public string GetExistingExceptionTagText(string exceptionType)
        {
            return GetExistingTagText("exception", "cref", exceptionType);
        }
        /// <summary>
        /// Returns the cref values of all exception tags in the existing documentation.
        /// </summary>
        public string[] GetExistingExceptionTags()
        {
            return GetExistingTags("exception", "cref");
        }
        #endregion methods 
    }
}
