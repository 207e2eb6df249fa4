using TalreLio.LorvoLor;
using System;
using System.Drawing.Design;
using System.ComponentModel;

using TalreLio.GhostDoc;

namespace TalreLio.GhostDoc.Rules
{

    /// <summary>
    /// Matches a property with the name ending on a word triggering an "of the"
    /// reordering.
    /// </summary>
    [
        Rule(DisplayText = "Last word triggers an \"of the\" reordering"),
        SingleInstance("{461D0410-142A-47a9-9F97-3611FFA297A2}"),
        Description("Matches a property with the name ending on a word "
            + "triggering an \"of the\" reordering.")
    ]
    public class OfTheSuffixPropertyRule :
        PropertyRule
    {

        // private fields

        private const string _ValueTemplate =
            "$(PropertyName.Words.TheAndAllAsSentence).";
        /// <summary>
        /// This defaults to false, matching the DefaultValue(false) on UseValueTemplate, so the
        /// built-in reordered sentence is used until the flag is set.
        /// </summary>
        private bool m_bUseValueTemplate;
        /// <summary>
        /// The initializer must stay equal to the DefaultValue text on ValueTemplate; otherwise a
        /// setting that looks unchanged would still differ from what this rule produces.
        /// </summary>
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

            // The trailing 0 is passed through unchanged to OfTheReordering.IsPossible; the rule
            // matches only when the property's name words allow an "of the" reordering.
            return OfTheReordering.IsPossible(args.Configuration,
                args.PropertyName.Words, 0);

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

            // The access text, such as a "Gets" or "Gets or sets" phrase, is handed to the
            // reordering so that it opens the summary sentence.
            return OfTheReordering.GetSentence(args.Configuration,
                args.PropertyName.Words, args.PropertyAccessText);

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

            // The template is used only when the flag is set; a template edited while the flag is
            // off has no effect on the output.
            if (UseValueTemplate)
            {

                // TrimStart runs before sentence casing so that the first visible character is the
                // one capitalized, even when the expanded template begins with a space.
                return Words.ToSentenceCase(Rule.GetText(this, args,
                    m_strValueTemplate).TrimStart());

            }
            else
            {

                // Make sure the leading spaces are removed; happens only in
                // special case (starting with "$The ...").
                return Words.ToSentenceCase(OfTheReordering.GetSentence(
                    args.Configuration, args.PropertyName.Words, "")
                    .TrimStart());

            }

        }

        /// <summary>
        /// Gets or sets the flag indicating the value tag template is to be
        /// used.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the value tag template is to be used;
        /// otherwise, <see langword="false"/>.
        /// </value>
        /// <remarks>
        /// Set to <see langword="true"/> if you don't want to use the built-in
        /// default of the rule and want to use a different text for the value
        /// tag.
        /// </remarks>
        [
            Setting(DisplayText = "Flag: Use value tag template?"),
            Description("Set to true if you don't want to use the built-in "
                + "default of the rule and want to use a different text for the "
                + "value tag."),
            DefaultValue(false)
        ]
        public bool UseValueTemplate
        {

            // Only the stored flag is returned; no other state depends on it.
            get
            {

                return m_bUseValueTemplate;

            }
            set
            {

                m_bUseValueTemplate = value;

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
            Description("The template to be used for the value tag (only "
                + "active if the \"use value tag template\" flag is set to "
                + "\"true\")."),
            DefaultValue("$(PropertyName.Words.TheAndAllAsSentence)."),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
                typeof(UITypeEditor))
        ]
        public string ValueTemplate
        {

            // The value is returned as stored, with no check here; validation is left to the
            // TemplateStringSettingValidator named on this property.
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
