using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Collections;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents a method checking a state.
    /// </summary>
    /// <code>
    /// /// <summary>
    /// /// Determines whether this instance is empty.
    /// /// </summary>
    /// /// <returns>
    /// /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
    /// /// </returns>
    /// bool IsEmpty();
    /// </code>
    [Rule(DisplayText = "State check (Is..., Has... )")]
    [SingleInstance("{3F878641-7C9E-46c8-A2E3-F384C8C3D6AC}")]
    [Description("Matches a method with a boolean return value")]
    public class StateCheckMethodRule : MethodRule
    {
        /// <summary>
        /// The state of the <see cref="SummaryTemplateWithParametersSingleWord"/> property if it was never been set.
        /// </summary>
        private const string _SummaryTemplateWithParametersSingleWord = "Determines whether the specified $(Parameters.First.Name.Words.All) $(MethodName.Words.All).";

        /// <summary>
        /// The state of the <see cref="SummaryTemplateWithParametersMultipleWords"/> property if it was never been set.
        /// </summary>
        private const string _SummaryTemplateWithParametersMultipleWords = "Determines whether $(End)[$(MethodName.Words.All)] [the specified $(Parameters.First.Name.Words.All)].";

        /// <summary>
        /// The state of the <see cref="SummaryTemplateNoParameterSingleWord"/> property if it was never been set.
        /// </summary>
        private const string _SummaryTemplateNoParameterSingleWord = "Determines whether this instance $(MethodName.Words.All).";

        /// <summary>
        /// The state of the <see cref="SummaryTemplateNoParameterMultipleWords"/> property if it was never been set.
        /// </summary>
        private const string _SummaryTemplateNoParameterMultipleWords = "Determines whether $(End)[$(MethodName.Words.All)].";

        /// <summary>
        /// The state of the <see cref="ReturnsBoolTemplateWithParametersSingleWord"/> property if it was never been set.
        /// </summary>
        private const string _ReturnsBoolTemplateWithParametersSingleWord = "$(True) if the specified $(Parameters.First.Name.Words.All) $(MethodName.Words.All); otherwise, $(False).";

        /// <summary>
        /// The state of the <see cref="ReturnsBoolTemplateWithParametersMultipleWords"/> property if it was never been set.
        /// </summary>
        private const string _ReturnsBoolTemplateWithParametersMultipleWords = "$(True) if [$(MethodName.Words.All)] [the specified $(Parameters.First.Name.Words.All)]; otherwise, $(False).";

        /// <summary>
        /// The state of the <see cref="ReturnsBoolTemplateNoParameterSingleWord"/> property if it was never been set.
        /// </summary>
        private const string _ReturnsBoolTemplateNoParameterSingleWord = "$(True) if this instance $(MethodName.Words.All); otherwise, $(False).";

        /// <summary>
        /// The state of the <see cref="ReturnsBoolTemplateNoParameterMultipleWords"/> property if it was never been set.
        /// </summary>
        private const string _ReturnsBoolTemplateNoParameterMultipleWords = "$(True) if [$(MethodName.Words.All)]; otherwise, $(False).";

        /// <summary>
        /// Matches if the first word of the method name is one of the trigger words.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns><c>true</c> if the first word is a trigger word; otherwise, <c>false</c>.</returns>
        protected override bool DoMatch(MethodRuleArgs args)
        {
            // The rule matches on the first word of the method name alone, so any return type can
            // match here; the boolean check happens only when the returns text is built.
            if (!TriggerWords.Contains(args.MethodName.Words.First))
            {
                //first word isn't a trigger word
                return false;
            }

            // Reaching this point means the first word is one of the trigger words, for example
            // "is" in IsEmpty.
            return true;
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>summary</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>summary</c> tag.</returns>
        protected override string DoGetSummaryTagText(MethodRuleArgs args)
        {
            // This reads HasParameters, while the returns tag counts Parameters directly; both
            // must agree, or the summary and returns text would pick different template variants
            // for the same method.
            bool bHasParameters = args.HasParameters;
            // A count of 2 means the trigger word plus exactly one more word, as in IsEmpty giving
            // "is" and "empty"; IsValidPath gives 3 words and takes the multiple-word template.
            bool bSingleWord = (args.MethodName.Words.Count == 2);

            // The four branches pick one of four settings, so each combination of parameters and
            // word count can be worded on its own.
            if (bHasParameters)
            {
                if (bSingleWord)
                {
                    // Single word with parameters: IsEmpty(Type tmpType) becomes "Determines
                    // whether the specified type is empty."
                    return Rule.GetText(this, args, SummaryTemplateWithParametersSingleWord);
                }
                else
                {
                    // The multiple-word template uses $(End) and bracketed groups, so the tokens
                    // it holds decide the word order, not this code.
                    return Rule.GetText(this, args, SummaryTemplateWithParametersMultipleWords);
                }
            }
            else
            {
                if (bSingleWord)
                {
                    // No parameters, so the sentence talks about "this instance" and not about a
                    // parameter.
                    return Rule.GetText(this, args, SummaryTemplateNoParameterSingleWord);
                }
                else
                {
                    // The multiple-word template without parameters holds no parameter token; the
                    // method name words alone fill the sentence.
                    return Rule.GetText(this, args, SummaryTemplateNoParameterMultipleWords);
                }
            }
        }

        /// <summary>
        /// Returns the text for the returns tag.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns>The returns tag text.</returns>
        protected override string OnGetReturnsTagText(MethodRuleArgs args)
        {
            // The three spellings cover the full framework name, the short type name and the C#
            // keyword, so a bool return is caught however the return type is written.
            if (!TypeName.IsEqual(args.ReturnTypeName, "System.Boolean") &&
                !TypeName.IsEqual(args.ReturnTypeName, "Boolean") &&
                !TypeName.IsEqual(args.ReturnTypeName, "bool"))
            {
                //not a boolean return value
                return string.Empty;
            }

            // This counts parameters directly, while the summary uses HasParameters; a method with
            // parameters should fall into the same branch in both places.
            bool bHasParameters = args.Parameters.Count != 0;
            // The single-word test is the same as in the summary, so the returns text always uses
            // the same variant as the summary.
            bool bSingleWord = (args.MethodName.Words.Count == 2);

            // The returns templates mirror the summary templates in the same four-way split.
            if (bHasParameters)
            {
                if (bSingleWord)
                {
                    // For IsEmpty(Type tmpType) this gives "true if the specified type is empty;
                    // otherwise, false", with $(True) and $(False) filled in for the language.
                    return Rule.GetText(this, args, ReturnsBoolTemplateWithParametersSingleWord);
                }
                else
                {
                    // Multiple words with parameters use the bracketed form; how the groups are
                    // reordered depends on the template tokens.
                    return Rule.GetText(this, args, ReturnsBoolTemplateWithParametersMultipleWords);
                }
            }
            else
            {
                if (bSingleWord)
                {
                    // No parameters and one word after the trigger: IsEmpty() becomes "true if
                    // this instance is empty; otherwise, false".
                    return Rule.GetText(this, args, ReturnsBoolTemplateNoParameterSingleWord);
                }
                else
                {
                    // No parameters and several words: only the method name words fill the
                    // brackets.
                    return Rule.GetText(this, args, ReturnsBoolTemplateNoParameterMultipleWords);
                }
            }
        }

        #region Options

        /// <summary>
        /// The state of the <see cref="SummaryTemplateWithParametersSingleWord"/> property if it was never been set.
        /// </summary>
        private string m_strSummaryTemplateWithParametersSingleWord = _SummaryTemplateWithParametersSingleWord;

        /// <summary>
        /// The state of the <see cref="SummaryTemplateWithParametersMultipleWords"/> property if it was never been set.
        /// </summary>
        private string m_strSummaryTemplateWithParametersMultipleWords = _SummaryTemplateWithParametersMultipleWords;

        /// <summary>
        /// The state of the <see cref="SummaryTemplateNoParameterSingleWord"/> property if it was never been set.
        /// </summary>
        private string m_strSummaryTemplateNoParameterSingleWord = _SummaryTemplateNoParameterSingleWord;

        /// <summary>
        /// The state of the <see cref="SummaryTemplateNoParameterMultipleWords"/> property if it was never been set.
        /// </summary>
        private string m_strSummaryTemplateNoParameterMultipleWords = _SummaryTemplateNoParameterMultipleWords;

        /// <summary>
        /// Gets or sets the template to be used if the method has at least one parameter and 
        /// the rest of the method name consists of a single word.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IMethodRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: Determines whether the specified $(Parameters.First.Name.Words.All) $(MethodName.Words.All).
        /// Language: C#
        /// Method: bool IsEmpty(Type tmpType);
        /// Output: Determines whether the specified type is empty.
        /// </example>
        [Setting(DisplayText = "With parameters, single word")]
        [Description("The template to be used if the method has at least one parameter and the rest of the method name consists of a single word.")]
        [System.ComponentModel.DefaultValue(_SummaryTemplateWithParametersSingleWord)]
        [Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("<summary> templates")]
        public string SummaryTemplateWithParametersSingleWord
        {
            // Returns the stored template as it is; the NonEmptyStringSettingValidator attribute
            // declares that an empty value is not accepted.
            get { return m_strSummaryTemplateWithParametersSingleWord; }
            // No check is made here, so any string set through code goes straight into the
            // template.
            set { m_strSummaryTemplateWithParametersSingleWord = value; }
        }

        /// <summary>
        /// Gets or sets the template to be used if the method has at least one parameter and 
        /// the rest of the method name consists of multiple words.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IMethodRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: Determines whether $(End)[$(MethodName.Words.All)] [the specified $(Parameters.First.Name.Words.All)].
        /// Language: C#
        /// Method: bool IsEmpty(Type tmpType);
        /// Output: Determines whether the specified type is empty.
        /// </example>
        [Setting(DisplayText = "With parameters, multiple words")]
        [Description("The template to be used if the method has at least one parameter and the rest of the method name consists of multiple words.")]
        [System.ComponentModel.DefaultValue(_SummaryTemplateWithParametersMultipleWords)]
        [Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("<summary> templates")]
        public string SummaryTemplateWithParametersMultipleWords
        {
            // Template for a method with parameters and more than one word after the trigger word.
            get { return m_strSummaryTemplateWithParametersMultipleWords; }
            // The value is stored without checks; the validator attribute applies to the settings
            // editor.
            set { m_strSummaryTemplateWithParametersMultipleWords = value; }
        }

        /// <summary>
        /// Gets or sets the template to be used if the method has no parameters and 
        /// the rest of the method name consists of a single word.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IMethodRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: Determines whether this instance $(MethodName.Words.All).
        /// Language: C#
        /// Method: bool IsEmpty();
        /// Output: Determines whether this instance is empty.
        /// </example>
        [Setting(DisplayText = "No parameters, single word")]
        [Description("The template to be used if the method has no parameters and the rest of the method name consists of a single word.")]
        [System.ComponentModel.DefaultValue(_SummaryTemplateNoParameterSingleWord)]
        [Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("<summary> templates")]
        public string SummaryTemplateNoParameterSingleWord
        {
            // Template for a method with no parameters and one word after the trigger word.
            get { return m_strSummaryTemplateNoParameterSingleWord; }
            // The value is stored as it is.
            set { m_strSummaryTemplateNoParameterSingleWord = value; }
        }

        /// <summary>
        /// Gets or sets the template to be used if the method has no parameters and 
        /// the rest of the method name consists of multiple words.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IMethodRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: Determines whether $(End)[$(MethodName.Words.All)].
        /// Language: C#
        /// Method: bool IsEmpty();
        /// Output: Determines whether the instance is empty.
        /// </example>
        [Setting(DisplayText = "No parameters, multiple words)")]
        [Description("The template to be used if the method has no parameters and the rest of the method name consists of multiple words.")]
        [System.ComponentModel.DefaultValue(_SummaryTemplateNoParameterMultipleWords)]
        [Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("<summary> templates")]
        public string SummaryTemplateNoParameterMultipleWords
        {
            // Template for a method with no parameters and several words after the trigger word.
            get { return m_strSummaryTemplateNoParameterMultipleWords; }
            // The value is stored as it is.
            set { m_strSummaryTemplateNoParameterMultipleWords = value; }
        }

        /// <summary>
        /// The state of the <see cref="ReturnsBoolTemplateWithParametersMultipleWords"/> property if it was never been set.
        /// </summary>
        private string m_strReturnsBoolTemplateWithParametersMultipleWords = _ReturnsBoolTemplateWithParametersMultipleWords;

        /// <summary>
        /// The state of the <see cref="ReturnsBoolTemplateWithParametersSingleWord"/> property if it was never been set.
        /// </summary>
        private string m_strReturnsBoolTemplateWithParametersSingleWord = _ReturnsBoolTemplateWithParametersSingleWord;

        /// <summary>
        /// The state of the <see cref="ReturnsBoolTemplateNoParameterSingleWord"/> property if it was never been set.
        /// </summary>
        private string m_strReturnsBoolTemplateNoParameterSingleWord = _ReturnsBoolTemplateNoParameterSingleWord;

        /// <summary>
        /// The state of the <see cref="ReturnsBoolTemplateNoParameterMultipleWords"/> property if it was never been set.
        /// </summary>
        private string m_strReturnsBoolTemplateNoParameterMultipleWords = _ReturnsBoolTemplateNoParameterMultipleWords;

        /// <summary>
        /// Gets or sets the template for the <c>returns</c> tag if the 
        /// method has at least one parameter and the rest of the method name consists of 
        /// a single word.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IMethodRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: <see langword="true"/> if the specified $(Parameters.First.Name.Words.All) $(MethodName.Words.All); otherwise, <see langword="false"/>.
        /// Language: C#
        /// Method: bool IsEmpty(Type tmpType);
        /// Output: <see langword="true"/> if the specified type is empty; otherwise, <see langword="false"/>.
        /// </example>
        [Setting(DisplayText = "With parameters, single word")]
        [Description("The template for the <returns> tag if the method has at least one parameter and the rest of the method name consists of a single word.")]
        [System.ComponentModel.DefaultValue(_ReturnsBoolTemplateWithParametersSingleWord)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("<returns> templates")]
        public string ReturnsBoolTemplateWithParametersSingleWord
        {
            // The returns templates use TemplateStringSettingValidator, whereas the summary
            // templates use the non-empty validator.
            get { return m_strReturnsBoolTemplateWithParametersSingleWord; }
            // The value is stored as it is.
            set { m_strReturnsBoolTemplateWithParametersSingleWord = value; }
        }

        /// <summary>
        /// Gets or sets the template for the <c>returns</c> tag if the 
        /// method has at least one parameter and the rest of the method name consists of 
        /// multiple words.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IMethodRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: <see langword="true"/> if [$(MethodName.Words.All)] [the specified $(Parameters.First.Name.Words.All)]; otherwise, <see langword="false"/>.
        /// Language: C#
        /// Method: bool IsEmpty(Type tmpType);
        /// Output: <see langword="true"/> if the specified type is empty; otherwise, <see langword="false"/>.
        /// </example>
        [Setting(DisplayText = "With parameters, multiple words")]
        [Description("The template for the <returns> tag if the method has at least one parameter and the rest of the method name consists of multiple words.")]
        [System.ComponentModel.DefaultValue(_ReturnsBoolTemplateWithParametersMultipleWords)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("<returns> templates")]
        public string ReturnsBoolTemplateWithParametersMultipleWords
        {
            // Returns the template for a method with parameters and multiple words.
            get { return m_strReturnsBoolTemplateWithParametersMultipleWords; }
            // The value is stored as it is.
            set { m_strReturnsBoolTemplateWithParametersMultipleWords = value; }
        }

        /// <summary>
        /// Gets or sets the template for the <c>returns</c> tag if the 
        /// method has no parameters and the rest of the method name consists of 
        /// a single word.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IMethodRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: <see langword="true"/> if this instance $(MethodName.Words.All); otherwise, <see langword="false"/>.
        /// Language: C#
        /// Method: bool IsEmpty();
        /// Output: <see langword="true"/> if this instance is empty; otherwise, <see langword="false"/>.
        /// </example>
        [Setting(DisplayText = "No parameters, single word")]
        [Description("The template for the <returns> tag if the method has no parameters and the rest of the method name consists of a single word.")]
        [System.ComponentModel.DefaultValue(_ReturnsBoolTemplateNoParameterSingleWord)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("<returns> templates")]
        public string ReturnsBoolTemplateNoParameterSingleWord
        {
            // Returns the template for a method with no parameters and a single word.
            get { return m_strReturnsBoolTemplateNoParameterSingleWord; }
            // The value is stored as it is.
            set { m_strReturnsBoolTemplateNoParameterSingleWord = value; }
        }

        /// <summary>
        /// Gets or sets the template for the <c>returns</c> tag if the 
        /// method has no parameters and the rest of the method name consists of 
        /// multiple words.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IMethodRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: <see langword="true"/> if [$(MethodName.Words.All)]; otherwise, <see langword="false"/>.
        /// Language: C#
        /// Method: bool IsEmpty();
        /// Output: <see langword="true"/> if the instance is empty; otherwise, <see langword="false"/>.
        /// </example>
        [Setting(DisplayText = "No parameters, multiple words")]
        [Description("The template for the <returns> tag if the method has no parameters and the rest of the method name consists of multiple words.")]
        [System.ComponentModel.DefaultValue(_ReturnsBoolTemplateNoParameterMultipleWords)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("<returns> templates")]
        public string ReturnsBoolTemplateNoParameterMultipleWords
        {
            // Returns the template for a method with no parameters and multiple words.
            get { return m_strReturnsBoolTemplateNoParameterMultipleWords; }
            // The value is stored as it is.
            set { m_strReturnsBoolTemplateNoParameterMultipleWords = value; }
        }

        /// <summary>
        /// The state of the <see cref="TriggerWords"/> property if it was never been set.
        /// </summary>
        private ArrayList m_lstTriggerWords = new ArrayList();

        /// <summary>
        /// Sets the initial values of the trigger words.
        /// </summary>
        public StateCheckMethodRule()
        {
            // The default trigger words are lower-case; matching compares them with
            // MethodName.Words.First through ArrayList.Contains, which uses object equality.
            TriggerWords.Add("is");
            // "has" makes methods such as HasChildren match as state checks.
            TriggerWords.Add("has");
            // "contains" makes methods such as ContainsKey match; it then counts as the first word
            // when words are counted.
            TriggerWords.Add("contains");
        }

        /// <summary>
        /// Gets or sets the words that trigger this rule.
        /// </summary>
        /// <value>The list to use.</value>
        [Setting(DisplayText = "with {0} as the first word (indicating a check for a state)", IsTrigger = true)]
        [Description("The words that trigger this rule")]
        [Validator("TalreLio.GhostDoc.NonEmptyListSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.StringListEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public System.Collections.ArrayList TriggerWords
        {
            // The live list is returned, so a caller who adds to it changes which methods match
            // right away.
            get 
            {
                // The same list instance lives for the whole life of the rule; the setter refills
                // it and never replaces it.
                return m_lstTriggerWords; 
            }
            // The setter copies the items into the existing list, so a reference taken earlier
            // from the getter stays valid and sees the new words.
            set 
            {
                // Clearing first means the new list replaces the old words entirely instead of
                // adding to them.
                if (object.ReferenceEquals(value, m_lstTriggerWords))
                {
                    return;
                }
                m_lstTriggerWords.Clear();
                // A null value throws here, after the list was already cleared, which leaves the
                // rule with no trigger words.
                foreach (object tmpWord in value)
                {
                    // Items are added as plain objects with no check for type or duplicates; a
                    // duplicate word only adds a repeat entry to the list.
                    m_lstTriggerWords.Add(tmpWord);
                }
            }
        }

        #endregion
    }
}
