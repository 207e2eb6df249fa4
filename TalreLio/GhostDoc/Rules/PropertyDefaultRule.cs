using TalreLio.LorvoLor;
using System.Drawing.Design;
using System.ComponentModel;

using TalreLio.GhostDoc;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Matches any property.
    /// </summary>
    [
        Rule(DisplayText = "Default documentation"),
        SingleInstance("{DE8FCA4F-8CB0-49fa-8A2F-C9498820B358}"),
        Description("Matches any property.")
    ]
    public class PropertyDefaultRule :
        PropertyRule
    {

        // private fields

        private const string _SummaryTemplate =
            "$(PropertyAccessText) $(PropertyName.Words.TheAndAll).";
        /// <summary>
        /// This constant and the field initializer below it hold the same text as the DefaultValue
        /// attribute on ValueTemplate; all three must be kept in step.
        /// </summary>
        private const string _ValueTemplate =
            "$(PropertyName.Words.TheAndAllAsSentence).";
        /// <summary>
        /// With the default text, a read-only property named "BackColor" would read roughly "Gets
        /// the back color." once the placeholders are expanded.
        /// </summary>
        private string m_strSummaryTemplate =
            "$(PropertyAccessText) $(PropertyName.Words.TheAndAll).";
        private string m_strValueTemplate =
            "$(PropertyName.Words.TheAndAllAsSentence).";

        /// <summary>
        /// Performs the actual matching.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// A value indicating whether the property matches.
        /// </returns>
        protected override bool DoMatch(
            PropertyRuleArgs args)
        {

            // Every property matches here, so this rule acts as the catch-all when no more
            // specific rule applies.
            return true;

        }

        /// <summary>
        /// Called to get the text for the summary tag of a property.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// The text for the property's summary tag.
        /// </returns>
        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {

            // The field is read directly, bypassing the property; both hold the same value because
            // the setter only assigns the field.
            return Rule.GetText(this, args, m_strSummaryTemplate);

        }

        /// <summary>
        /// Called to get the text for the value tag of a property.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// The text for the property's value tag.
        /// </returns>
        protected override string DoGetValueTagText(
            PropertyRuleArgs args)
        {

            // Unlike the "of the" rule, this result gets no TrimStart and no sentence casing
            // beyond what the template itself produces.
            return Rule.GetText(this, args, m_strValueTemplate);

        }

        /// <summary>
        /// Gets or sets the template for the summary tag.
        /// </summary>
        /// <value>
        /// The template for the summary tag.
        /// </value>
        [
            Setting(DisplayText = "<summary>"),
            Description("The template to be used for the summary tag."),
            DefaultValue("$(PropertyAccessText) $(PropertyName.Words.TheAndAll)."),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
                typeof(UITypeEditor))
        ]
        public string SummaryTemplate
        {

            // The template is returned as stored; an edited value is used on the next call without
            // any further step.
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
        /// Gets or sets the template for the value tag.
        /// </summary>
        /// <value>
        /// The template for the value tag.
        /// </value>
        [
            Setting(DisplayText = "<value>"),
            Description("The template to be used for the value tag."),
            DefaultValue("$(PropertyName.Words.TheAndAllAsSentence)."),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
                typeof(UITypeEditor))
        ]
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

    }

}
