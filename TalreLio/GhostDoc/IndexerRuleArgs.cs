using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.GhostDoc
{
    /// <summary>
    /// <see cref="RuleArgs"/> subclass for indexer specific data.
    /// </summary>
    public class IndexerRuleArgs : MemberRuleArgs
    {
        #region fields (8) 

        /// <summary>
        /// ReturnTypeName and IndexerTypeName both return this one field, so the two properties
        /// always yield the same object.
        /// </summary>
        private TypeName m_objIndexerTypeName;
        private ParameterRuleArgsList m_lstParameters;
        private Accessors m_eIndexerAccessors;
        private string m_strIndexerAccessText;

        private string p_strExistingValueTagText;
        private string p_strInheritedValueTagText;

        private string p_strExistingReturnsTagText;
        private string p_strInheritedReturnsTagText;

        #endregion fields 

        #region properties (6) 

        /// <summary>
        /// Returns the return type (of type <see cref="TypeName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the return type in multiple variations.")]
        public TypeName ReturnTypeName
        {
            get
            {
                return m_objIndexerTypeName;
            }
        }

        /// <summary>
        /// Returns the indexer type (of type <see cref="TypeName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the indexer's type in multiple variations.")]
        public TypeName IndexerTypeName
        {
            get
            {
                return m_objIndexerTypeName;
            }
        }

        /// <summary>
        /// Returns a value indicating which of the indexer's accessors are implemented.
        /// </summary>
        public Accessors IndexerAccessors
        {
            get
            {
                return m_eIndexerAccessors;
            }
        }

        /// <summary>
        /// Returns a textual form of the indexer's accessors.
        /// </summary>
        [Discoverable]
        [Description("Textual description of the access to the indexer.")]
        public string IndexerAccessText
        {
            get
            {
                // The access text is worked out once and cached, so later reads skip the switch.
                if (m_strIndexerAccessText == null)
                {
                    switch (m_eIndexerAccessors)
                    {
                        case Accessors.Get:
                            m_strIndexerAccessText = "Gets";
                            break;

                        case Accessors.Set:
                            m_strIndexerAccessText = "Sets";
                            break;

                        case Accessors.GetAndSet:
                            m_strIndexerAccessText = "Gets or sets";
                            break;

                        // Any accessor value other than Get, Set or GetAndSet yields a bracketed
                        // error marker that ends up in the generated text rather than an
                        // exception.
                        default:
                            m_strIndexerAccessText = "[ERROR: Unknown indexer access]";
                            break;
                    }
                }

                return m_strIndexerAccessText;
            }
        }

        /// <summary>
        /// Returns a list that contains information about about the indexer's parameters.
        /// </summary>
        [Discoverable]
        [Description("Information about the parameters of the indexer.")]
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
                // Null marks "not yet looked up"; a missing tag is stored as an empty string, so
                // the lookup runs only once even when the tag is absent.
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
                // Same caching as the existing text, but read from the inherited member's
                // documentation.
                if (p_strInheritedReturnsTagText == null)
                {
                    p_strInheritedReturnsTagText = GetInheritedTagText("returns");
                    if (p_strInheritedReturnsTagText == null) { p_strInheritedReturnsTagText = String.Empty; }
                }

                return p_strInheritedReturnsTagText;
            }
        }

        /// <summary>
        /// Gets the text displayed in the &lt;value&gt; tag in the existing documentation.
        /// </summary>
        public string ExistingValueTagText
        {
            get
            {
                // A missing value tag becomes an empty string, which also stops a second lookup.
                if (p_strExistingValueTagText == null)
                {
                    p_strExistingValueTagText = GetExistingTagText("value");
                    if (p_strExistingValueTagText == null) { p_strExistingValueTagText = String.Empty; }
                }

                return p_strExistingValueTagText;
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
                if (p_strInheritedValueTagText == null)
                {
                    p_strInheritedValueTagText = GetInheritedTagText("value");
                    if (p_strInheritedValueTagText == null) { p_strInheritedValueTagText = String.Empty; }
                }

                return p_strInheritedValueTagText;
            }
        }

        #endregion properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexerRuleArgs"/> class.
        /// </summary>
        /// <param name="configuration">The rule configuration.</param>
        /// <param name="declaringTypeKind">The kind of the declaring type (class, interface etc).</param>
        /// <param name="declaringTypeName">The name of the declaring type (C# version).</param>
        /// <param name="declaringTypeTypeParameters">The declaring type's type parameters (if generic).</param>
        /// <param name="indexerAccessors">A value indicating which indexer accessors are implemented.</param>
        /// <param name="codeLanguage">A value indicatng the language of the source code(&lt;code lang="ghostdoc"&gt;).</param>
        public IndexerRuleArgs(RuleConfiguration configuration, string declaringTypeKind, string declaringTypeName,
            string[] declaringTypeTypeParameters, int memberModifiersValue, string indexerTypeName,
            bool isIndexerTypeNullable, ParameterRuleArgs[] parameters,
            Accessors indexerAccessors, string existingDocumentationXml,
            string inheritedDocumentationXml, CodeLanguage codeLanguage, System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<string>> exceptions)
            : base(configuration, declaringTypeKind, declaringTypeName, declaringTypeTypeParameters, (CodeObjectModel.Reflection.MemberModifiers)Enum.Parse(typeof(CodeObjectModel.Reflection.MemberModifiers), memberModifiersValue.ToString()), existingDocumentationXml,
                inheritedDocumentationXml, codeLanguage, exceptions)
        {
            // The type name and parameter list are built from the raw strings here; the accessors
            // are kept as given and turned into text only on first read.
            m_objIndexerTypeName = new TypeName(configuration, indexerTypeName, isIndexerTypeNullable, codeLanguage);
            // A null parameters array leaves the list without a backing store, so Count and the
            // indexer on that list would then throw.
            m_lstParameters = new ParameterRuleArgsList(configuration, parameters);
            m_eIndexerAccessors = indexerAccessors;
        }

        #endregion Constructors 

        #region methods (1) 

        /// <summary>
        /// Returns the text of the existing param tag whose name matches the parameter at the
        /// index, or an empty string when no such tag exists.
        /// </summary>
        public string GetExistingParamTagText(int index)
        {
            // An index at or past the end gets the shared error parameter, so the lookup searches
            // for a tag named "Error" instead of throwing; a negative index is passed through to
            // the list.
            ParameterRuleArgs @params = this.Parameters[index];
            var tagText = this.GetExistingTagText("param", "name", @params.Name.Name);
            if (tagText == null) { tagText = String.Empty; }

            return tagText;
        }

        #endregion methods 
    }
}
