using TalreLio.GhostDoc;
using System.ComponentModel;
using System.Drawing.Design;

namespace TalreLio.LorvoLor.Rules
{
    /// <summary>
    /// Default rule for interfaces. It accepts every interface and writes only the summary.
    /// </summary>
    [Rule(DisplayText="Default documentation")]
    [SingleInstance("{40481317-0332-47E8-B1E9-2D8392F097F4}")]
    [Description("Matches any interface")]
    public class TypeScriptInterfaceDefaultRule : TypeScriptInterfaceRule
    {
        /// <summary>
        /// The default summary consists only of the $(End) placeholder and has no fixed wording.
        /// </summary>
        private const string _SummaryTemplate = "$(End)";

        private string m_strSummaryTemplate = _SummaryTemplate;

        /// <summary>
        /// Implements the matching functionality for this rule
        /// </summary>
        /// <param name="args">The rule arguments</param>
        /// <returns>flags wether the rule can handle the given arguments</returns>
        protected override bool DoMatch(InterfaceRuleArgs args)
        {
            // Always matches, so every interface is accepted and this rule serves as the fallback.
            return true;
        }

        /// <summary>
        /// Gets the text for the Summary tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The summary text.</returns>
        protected override string DoGetSummaryTagText(InterfaceRuleArgs args)
        {
            // Reads the field directly instead of the SummaryTemplate property. Both hold the same
            // value because the property's accessors only read and write this field.
            return Rule.GetText(this, args, m_strSummaryTemplate);
        }

        /// <summary>
        /// Gets or sets the template for the &t;summary&gt; tag.
        /// </summary>
        [Setting(DisplayText = "<summary>")]
        [Description("The template for the <summary> tag.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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
    }
}
