using TalreLio.GhostDoc;
using System.ComponentModel;
using System.Drawing.Design;

namespace TalreLio.LorvoLor.Rules
{
    /// <summary>
    /// This rule is the default rule for TypeScript indexers.
    /// </summary>
    [Rule(DisplayText="Default documentation")]
    [Description("Matches any indexer")]
    [SingleInstance("{9709EBD4-BCD9-44FF-B1C5-F10F8BD592A9}")]
    public class TypeScriptIndexerDefaultRule : TypeScriptIndexerRule
    {
        /// <summary>
        /// Used when the first parameter is not named "index". The template names that parameter,
        /// split into words.
        /// </summary>
        private const string _SummaryTemplateDefault = "$(IndexerAccessText) the $(IndexerTypeName.FullNameAsSee) " +
            "with the specified $(Parameters.First.Name.Words.All).";
        /// <summary>
        /// Used only when the first parameter is named "index" in any letter case. No parameter
        /// name is inserted, so the text reads "at the specified index".
        /// </summary>
        private const string _SummaryTemplateForIndexParameterDefault = "$(IndexerAccessText) the " +
            "$(IndexerTypeName.FullNameAsSee) at the specified index.";
        /// <summary>
        /// The value text names the indexer's type and nothing about its parameters.
        /// </summary>
        private const string _ValueTemplateDefault = "The $(IndexerTypeName.FullNameAsSee).";

        /// <summary>
        /// The returns template is empty by default, so no returns text is added unless a user sets
        /// one.
        /// </summary>
        private const string _ReturnsTemplate = "";
        private string m_strSummaryTemplate = _SummaryTemplateDefault;
        private string m_strSummaryTemplateForIndexParameter = _SummaryTemplateForIndexParameterDefault;
        private string m_strValueTemplate = _ValueTemplateDefault;
        private string m_strReturnsTemplate = _ReturnsTemplate;

        /// <summary>
        /// Implements the matching functionality for this rule.
        /// </summary>
        /// <param name="args">The rule arguments.</param>
        /// <returns>Indicates if the rule can handle the arguments.</returns>
        protected override bool DoMatch(IndexerRuleArgs args)
        {
            // Accepts every indexer. This makes the rule the fallback when no custom rule matched.
            return true;
        }

        /// <summary>
        /// Gets the text for the Summary tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The summary text.</returns>
        protected override string DoGetSummaryTagText(IndexerRuleArgs args)
        {
            // Compares without regard to case, so "Index" and "INDEX" also choose the index
            // template. A null or empty parameter list goes to the general template.
            if (args.Parameters != null && args.Parameters.Count > 0 &&
                string.Compare(args.Parameters[0].Name.Name, "index", true) == 0)
            {
                // Only the first parameter's name decides which template is used. Any further
                // parameters make no difference.
                return Rule.GetText(this, args, SummaryTemplateForIndexParameter);
            }
            // Used for a first parameter with any other name, and also when there are no
            // parameters.
            return Rule.GetText(this, args, SummaryTemplate);
        }

        /// <summary>
        /// Gets the text for the <value> tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The value text.</returns>
        protected override string DoGetValueTagText(IndexerRuleArgs args)
        {
            // Uses the value template whatever the parameters are.
            return Rule.GetText(this, args, ValueTemplate);
        }

        /// <summary>
        /// Gets the text for the returns tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The returns text.</returns>
        protected override string OnGetReturnsTagText(IndexerRuleArgs args)
        {
            // Returns template text, empty by default.
            return Rule.GetText(this, args, ReturnsTemplate);
        }

        /// <summary>
        /// Gets or sets the template for the summary tag.
        /// </summary>
        [Setting(DisplayText="Default summary")]
        [Category("<summary> templates")]
        [Description("The template for the generated text of the summary (default, indexer " +
            "parameter is not named \"index\").")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [DefaultValue(_SummaryTemplateDefault)]
        [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get
            {
                return m_strSummaryTemplate;
            }
            set
            {
                m_strSummaryTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the template for the summary tag if the parameter of the indexer
        /// is named "index".
        /// </summary>
        [Setting(DisplayText = "Summary if parameter is \"index\"")]
        [Category("<summary> templates")]
        [Description("The template for the generated text of the summary (if the parameter of " +
            "the indexer is named \"index\").")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [DefaultValue(_SummaryTemplateForIndexParameterDefault)]
        [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
        public string SummaryTemplateForIndexParameter
        {
            get
            {
                return m_strSummaryTemplateForIndexParameter;
            }
            set
            {
                m_strSummaryTemplateForIndexParameter = value;
            }
        }

        /// <summary>
        /// Gets or sets the value tag template.
        /// </summary>
        [Setting(DisplayText="<value>")]
        [Category("<value> templates")]
        [Description("The template to be used for the <value> tag.")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [DefaultValue(_ValueTemplateDefault)]
        [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
        public string ValueTemplate
        {
            get
            {
                return m_strValueTemplate;
            }
            set
            {
                m_strValueTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the template for the &t;returns&gt; tag.
        /// </summary>
        [Setting(DisplayText = "<returns>")]
        [Description("The template for the <returns> tag.")]
        [DefaultValue("")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
        public string ReturnsTemplate
        {
            get
            {
                return m_strReturnsTemplate;
            }
            set
            {
                m_strReturnsTemplate = value;
            }
        }

    }
}
