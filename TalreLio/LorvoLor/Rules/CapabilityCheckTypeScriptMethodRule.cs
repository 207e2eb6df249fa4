using TalreLio.GhostDoc;
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing.Design;

namespace TalreLio.LorvoLor.Rules
{
    /// <summary>
    /// This rule generates documentation for a method that checks a capability of the
    /// underlying class.
    /// </summary>
    [Rule(DisplayText="Capability check (Can...)")]
    [Description("Matches a TypeScript method")]
    [SingleInstance("{20DCCF35-570C-4689-9386-38E308DC0DCC}")]
    public class CapabilityCheckTypeScriptMethodRule : TypeScriptMethodRule
    {
        /// <summary>
        /// Used when the method has parameters and its Words count is two, the trigger word plus
        /// one more. The method-name words and the first parameter's words are inserted as they
        /// are.
        /// </summary>
        private const string _SummaryTemplateWithParametersSingleWord = "Determines whether this instance " +
            "$(MethodName.Words.All) the specified $(Parameters.First.Name.Words.All).";
        /// <summary>
        /// Used when the method has parameters and the name has any other number of words. The
        /// method-name words follow an $(End) marker inside brackets.
        /// </summary>
        private const string _SummaryTemplateWithParametersMultipleWords = "Determines whether this instance " +
            "$(End)[$(MethodName.Words.All)] the specified $(Parameters.First.Name.Words.All).";
        /// <summary>
        /// Used when there are no parameters and the Words count is two.
        /// </summary>
        private const string _SummaryTemplateNoParameterSingleWord = "Determines whether this instance " +
            "$(MethodName.Words.All).";
        /// <summary>
        /// Used when there are no parameters and the Words count is anything other than two.
        /// </summary>
        private const string _SummaryTemplateNoParameterMultipleWords = "Determines whether this instance " +
            "$(End)[$(MethodName.Words.All)].";
        private string m_strSummaryTemplateWithParametersSingleWord =
            _SummaryTemplateWithParametersSingleWord;
        private string m_strSummaryTemplateWithParametersMultipleWords =
            _SummaryTemplateWithParametersMultipleWords;
        private string m_strSummaryTemplateNoParameterSingleWord =
            _SummaryTemplateNoParameterSingleWord;
        private string m_strSummaryTemplateNoParameterMultipleWords =
            _SummaryTemplateNoParameterMultipleWords;
        /// <summary>
        /// This list object stays the same for the life of the rule. The TriggerWords setter
        /// refills it rather than replacing it.
        /// </summary>
        private ArrayList m_lstTriggerWords = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the CapabilityCheckTypeScriptMethodRule
        /// class.
        /// </summary>
        public CapabilityCheckTypeScriptMethodRule() : base()
        {
            // "can" is added at construction, so a new rule fires on methods whose first name word
            // is "can".
            this.TriggerWords.Add("can");
        }

        /// <summary>
        /// Implements the matching functionality for this rule.
        /// </summary>
        /// <param name="args">The rule arguments.</param>
        /// <returns>Indicates if the rule can handle the arguments.</returns>
        protected override bool DoMatch(MethodRuleArgs args)
        {
            //---------------- Match trigger words - (At the moment only first word)
            if (!this.TriggerWords.Contains(args.MethodName.Words.First))
            {
                // Only the first word of the method name is tested. A trigger word found further
                // on in the name does not make the rule match.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the text for the Summary tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The summary text.</returns>
        protected override string DoGetSummaryTagText(MethodRuleArgs args)
        {
            // The code assumes Parameters is not null. Unlike the indexer rules, it has no null
            // check before reading Count.
            bool hasParams = (args.Parameters.Count != 0);
            // A Words count of exactly two means the trigger word plus one more word. Any other
            // count, including one or three and above, takes a multiple-words template.
            bool isSingleWord = (args.MethodName.Words.Count == 2);
            // The parameter test comes first, then the word count, which gives four templates in
            // all.
            if (hasParams)
            {
                if(isSingleWord)
                {
                    return Rule.GetText(this, args, this.SummaryTemplateWithParametersSingleWord);
                }
                else
                {
                    return Rule.GetText(this, args, this.SummaryTemplateWithParametersMultipleWords);
                }
            }
            else
            {
                if (isSingleWord)
                {
                    return Rule.GetText(this, args, this.SummaryTemplateNoParameterSingleWord);
                }
                else
                {
                    return Rule.GetText(this, args, this.SummaryTemplateNoParameterMultipleWords);
                }
            }
        }

        /// <summary>
        /// Gets or sets the template for the summary tag if the TypeScript method has parameters and has
        /// one word after the first one in the name.
        /// </summary>
        [Setting(DisplayText="With parameters, single word")]
        [Category("<summary> templates")]
        [Description("The template to be used for the <summary> tag if the TypeScript " +
            "method has at least one parameter and only one word follows the first word of " +
            "the name.")]
        [DefaultValue(_SummaryTemplateWithParametersSingleWord)]
        public string SummaryTemplateWithParametersSingleWord
        {
            get
            {
                return this.m_strSummaryTemplateWithParametersSingleWord;
            }
            set
            {
                // No validator attribute applies here, so any string is stored, including an empty
                // one.
                this.m_strSummaryTemplateWithParametersSingleWord = value;
            }
        }

        /// <summary>
        /// Gets or sets the template for the summary tag if the TypeScript method has parameters and has
        /// more than one word after the first one in the name.
        /// </summary>
        [Setting(DisplayText = "With parameters, multiple words")]
        [Category("<summary> templates")]
        [Description("The template to be used for the <summary> tag if the TypeScript " +
            "method has at least one parameter and multiple words follow the first word of " +
            "the name.")]
        [DefaultValue(_SummaryTemplateWithParametersMultipleWords)]
        public string SummaryTemplateWithParametersMultipleWords
        {
            get
            {
                return this.m_strSummaryTemplateWithParametersMultipleWords;
            }
            set
            {
                this.m_strSummaryTemplateWithParametersMultipleWords = value;
            }
        }

        /// <summary>
        /// Gets or sets the template for the summary tag if the TypeScript method has no parameters
        /// and has one word after the first one in the name.
        /// </summary>
        [Setting(DisplayText = "No parameters, single word")]
        [Category("<summary> templates")]
        [Description("The template to be used for the <summary> tag if the TypeScript " +
            "method has no parameters and only one word follows the first word of the name.")]
        [DefaultValue(_SummaryTemplateNoParameterSingleWord)]
        public string SummaryTemplateNoParameterSingleWord
        {
            get
            {
                return this.m_strSummaryTemplateNoParameterSingleWord;
            }
            set
            {
                this.m_strSummaryTemplateNoParameterSingleWord = value;
            }
        }

        /// <summary>
        /// Gets or sets the template for the summary tag if the TypeScript method has no parameters
        /// and has multiple words after the first word in the name.
        /// </summary>
        [Setting(DisplayText = "No parameters, multiple words")]
        [Category("<summary> templates")]
        [Description("The template to be used for the <summary> tag if the TypeScript " +
            "method has no parameters and multiple words follow the first word of " +
            "the name.")]
        [DefaultValue(_SummaryTemplateNoParameterMultipleWords)]
        public string SummaryTemplateNoParameterMultipleWords
        {
            get
            {
                return this.m_strSummaryTemplateNoParameterMultipleWords;
            }
            set
            {
                this.m_strSummaryTemplateNoParameterMultipleWords = value;
            }
        }

        /// <summary>
        /// Gets or sets the words that trigger this rule.
        /// </summary>
        [Setting(DisplayText="with {0} as the first word (indicating a check for a " +
            "capability)", IsTrigger=true)]
        [Description("The words that trigger this rule")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.StringListEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.LorvoLor.NonEmptyListSettingValidator")]
        public ArrayList TriggerWords
        {
            get
            {
                return this.m_lstTriggerWords;
            }
            set
            {
                // The list is cleared and refilled instead of being swapped out, so any reference
                // to the old list sees the new words. A null value throws when the foreach begins,
                // and by then the list has already been emptied.
                if (object.ReferenceEquals(value, this.m_lstTriggerWords))
                {
                    return;
                }
                this.m_lstTriggerWords.Clear();
                foreach (object wordAsObject in value)
                {
                    // Items are copied one at a time without removing duplicates or checking their
                    // type. Each item is later compared, through Contains, with the first word of
                    // the method name.
                    this.m_lstTriggerWords.Add(wordAsObject);
                }
            }
        }
    }
}
