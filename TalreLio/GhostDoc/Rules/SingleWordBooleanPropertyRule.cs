using TalreLio.LorvoLor;
using System;
using System.Drawing.Design;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{

    /// <summary>
    /// Matches a boolean property with a name consisting of a single word.
    /// </summary>
    [
        Rule(DisplayText = "Boolean properties with a name consisting of a "
            + "single word"),
        SingleInstance("{1AFBB28C-17E3-46f9-99DE-F0D0ED27885D}"),
        Description("Matches a boolean property with a name consisting of a "
            + "single word.")
    ]
    public class SingleWordBooleanPropertyRule :
        PropertyRule
    {

        // private fields

        private const string _SummaryTemplate =
            "$(PropertyAccessText) a value indicating whether this "
            + "$(DeclaringTypeName.ShortNameAsSee) is $(PropertyName.Words.First).";
        private const string _ValueTemplate =
            "$(True) if $(PropertyName.Words.First); otherwise, $(False).";
        /// <summary>
        /// This text must match the DefaultValue on SummaryTemplate. For a bool property named
        /// "Visible" it reads roughly "... whether this &lt;type&gt; is visible."
        /// </summary>
        private string m_strSummaryTemplate =
            "$(PropertyAccessText) a value indicating whether this "
            + "$(DeclaringTypeName.ShortNameAsSee) is $(PropertyName.Words.First).";
        /// <summary>
        /// For the same "Visible" property, the value tag would read roughly "true if visible;
        /// otherwise, false."
        /// </summary>
        private string m_strValueTemplate =
            "$(True) if $(PropertyName.Words.First); otherwise, $(False).";

        /// <summary>
        /// Performs the actual matching.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// A value indicating whether the property matches.
        /// </returns>
        /// <remarks>
        /// A <see langword="bool"/> property with one word is always matched.
        /// </remarks>
        protected override bool DoMatch(
            PropertyRuleArgs args)
        {

            // The three spellings cover the full framework name, the short name, and the C#
            // keyword, because the property type arrives as written in source.
            if (TypeName.IsEqual(args.PropertyTypeName, "System.Boolean")
                || TypeName.IsEqual(args.PropertyTypeName, "Boolean")
                || TypeName.IsEqual(args.PropertyTypeName, "bool"))
            {

                // Only names of exactly one word match. Names such as "IsVisible" have more than
                // one word and fall through to other rules.
                if (args.PropertyName.Words.Count == 1)
                {

                    return true;

                }

            }

            // This is reached for non-boolean types and for boolean names made of several words.
            return false;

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

            // The template is read through the property getter, which returns the field unchanged.
            return Rule.GetText(this, args, SummaryTemplate);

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

            return Rule.GetText(this, args, ValueTemplate);

        }

        /// <summary>
        /// Gets or sets the template for the summary.
        /// </summary>
        /// <value>
        /// The template for the summary.
        /// </value>
        [
            Setting(DisplayText = "<summary>"),
            Description("The template to be used for the summary."),
            DefaultValue("$(PropertyAccessText) a value indicating whether this "
                + "$(DeclaringTypeName.ShortNameAsSee) is "
                + "$(PropertyName.Words.First)."),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
                typeof(UITypeEditor))
        ]
        public string SummaryTemplate
        {

            // The template is returned as stored; any edit takes effect on the next documentation
            // request.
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
            DefaultValue("$(True) if $(PropertyName.Words.First); "
                + "otherwise, $(False)."),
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
