using TalreLio.LorvoLor;
using System.ComponentModel;
using System.Drawing.Design;

using TalreLio.GhostDoc.Rules;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Matches any struct
    /// </summary>
    [
        Rule(DisplayText = "Default documentation"),
        SingleInstance("{3229C00E-0C24-4E54-93E7-3A83E247FA0F}"),
        Description("Matches any struct")
    ]
    public class StructDefaultRule :
        StructRule
    {

        // private fields

        private const string _SummaryTemplate = "$(End)";
        /// <summary>
        /// This must match _SummaryTemplate, which the DefaultValue on SummaryTemplate uses, so the
        /// setting shows as unchanged by default.
        /// </summary>
        private string m_strSummaryTemplate = "$(End)";

        /// <summary>
        /// Performs the actual matching.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// A value indicating whether the struct matches.
        /// </returns>
        protected override bool DoMatch(
            StructRuleArgs args)
        {

            // Every struct matches, so this rule is the fallback when no custom struct rule
            // applies.
            return true;

        }

        /// <summary>
        /// Called to get the text for the summary tag of a struct.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// The text for the struct's summary tag.
        /// </returns>
        protected override string DoGetSummaryTagText(
            StructRuleArgs args)
        {

            // The field is read directly, and only the summary is produced; this rule defines no
            // author or remarks text.
            return Rule.GetText(this, args, m_strSummaryTemplate);

        }

        /// <summary>
        /// Gets or sets the template for the summary tag of a struct.
        /// </summary>
        /// <value>
        /// The template for the summary tag.
        /// </value>
        [
            Setting(DisplayText = "<summary>"),
            Description("The template for the <summary> tag."),
            DefaultValue(_SummaryTemplate),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))
        ]
        public string SummaryTemplate
        {

            // The template is returned as stored.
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
