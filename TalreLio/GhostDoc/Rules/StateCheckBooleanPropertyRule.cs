using TalreLio.LorvoLor;
using System;
using System.Collections;
using System.Drawing.Design;
using System.ComponentModel;

using TalreLio.GhostDoc.Rules;

namespace TalreLio.GhostDoc.Rules
{

    /// <summary>
    /// Matches a boolean property
    /// </summary>
    [
        Rule(DisplayText = "State check (e.g. Is..., Has...)"),
        SingleInstance("{60983C37-7345-4f23-93BA-709398D0FDFE}"),
        Description("Matches a boolean property")
    ]
    public class StateCheckBooleanPropertyRule :
        PropertyRule
    {

        // private fields

        private const string _SummaryTemplate =
            "$(PropertyAccessText) a value indicating whether this instance "
            + "$(PropertyName.Words.All).";
        /// <summary>
        /// This must equal the DefaultValue on ValueTemplate. For "HasChildren" it reads roughly
        /// "true if this instance has children; otherwise, false."
        /// </summary>
        private const string _ValueTemplate =
            "$(True) if this instance $(PropertyName.Words.All); otherwise, $(False).";
        /// <summary>
        /// With the default text, a read-only "IsEmpty" property yields roughly "Gets a value
        /// indicating whether this instance is empty."
        /// </summary>
        private string m_strSummaryTemplate =
            "$(PropertyAccessText) a value indicating whether this instance "
            + "$(PropertyName.Words.All).";
        private string m_strValueTemplate =
            "$(True) if this instance $(PropertyName.Words.All); otherwise, $(False).";
        /// <summary>
        /// The list is created once and never replaced; the setter refills it in place, so any
        /// reference obtained from the getter stays current.
        /// </summary>
        private ArrayList m_lstTriggerWords = new ArrayList();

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

            // The same three spellings of the boolean type are accepted here as in the single-word
            // rule.
            if (TypeName.IsEqual(args.PropertyTypeName, "System.Boolean")
                || TypeName.IsEqual(args.PropertyTypeName, "Boolean")
                || TypeName.IsEqual(args.PropertyTypeName, "bool"))
            {

                // ArrayList.Contains compares the first name word against the trigger words with
                // Equals, which is a case-sensitive string comparison, so the stored words must
                // match the case the name words arrive in.
                if (TriggerWords.Contains(args.PropertyName.Words.First))
                {

                    return true;

                }

            }

            // Boolean properties with any other first word, and all non-boolean properties, are
            // rejected here.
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

            // The summary always uses the template, since this rule has no built-in alternative
            // text.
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

            // The value tag likewise always uses the template.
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
            DefaultValue("$(PropertyAccessText) a value indicating whether "
                + "this instance $(PropertyName.Words.All)."),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
                typeof(UITypeEditor))
        ]
        public string SummaryTemplate
        {

            // The template is returned as stored, with no trimming or casing applied.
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
            DefaultValue("$(True) if this instance "
                + "$(PropertyName.Words.All); otherwise, $(False)."),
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

        /// <summary>
        /// Gets or sets a list of strings indicating the first words of a
        /// boolean property triggering this rule.
        /// </summary>
        /// <value>
        /// The (first) words of the boolean property.
        /// </value>
        [
            Setting(DisplayText = "with {0} as the first word "
                + "(indicating a check for a state)", IsTrigger = true),
            Description("The words that are one part of the trigger for this "
                + "rule (the other being the boolean return value)."),
            EditorBrowsable(EditorBrowsableState.Never),
            Editor("TalreLio.GhostDoc.Gui.Editors.StringListEditor", typeof(UITypeEditor)),
            Validator("TalreLio.GhostDoc.NonEmptyListSettingValidator")
        ]
        public ArrayList TriggerWords
        {

            // The live list is returned, so callers that add to or remove from it change what
            // matches directly.
            get
            {

                return m_lstTriggerWords;

            }
            set
            {

                // The list is cleared first and then filled, so the setter replaces the words
                // instead of appending. The list's own instance is left as it is.
                if (object.ReferenceEquals(value, m_lstTriggerWords))
                {
                    return;
                }
                m_lstTriggerWords.Clear();

                // A null value throws when enumerated after the clear has already run, which
                // leaves the list empty. Elements are copied as objects, with no type check.
                foreach (object objValue in value)
                {

                    m_lstTriggerWords.Add(objValue);

                }

            }

        }
        /// <summary>
        /// The defaults are added in the constructor rather than in a field initializer. Settings
        /// applied later through the TriggerWords setter replace these words instead of adding to
        /// them.
        /// </summary>
        public StateCheckBooleanPropertyRule()
            : base()
        {
            TriggerWords.Add("can");
            TriggerWords.Add("is");
            TriggerWords.Add("has");
        }
    }

}
