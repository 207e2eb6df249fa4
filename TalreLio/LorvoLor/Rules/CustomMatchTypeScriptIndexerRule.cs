using TalreLio.GhostDoc;
using System;
using System.ComponentModel;
using System.Drawing.Design;


namespace TalreLio.LorvoLor.Rules
{
    /// <summary>
    /// This rule generates documentation for an indexer based on its type name, value type,
    /// and parameters (regardless of their meaning).
    /// </summary>
    [Rule(DisplayText="Custom match of indexer")]
    [Description("Matches an indexer with")]
    [MultipleInstances]
    public class CustomMatchTypeScriptIndexerRule : TypeScriptIndexerRule
    {

        /// <summary>
        /// The text shown as the default for the three match conditions below, through their
        /// DefaultValue attributes; the fields themselves start as parameterless MatchCondition and
        /// ParameterCondition objects.
        /// </summary>
        private const string _MatchConditionAny = "<any>";
        private MatchCondition m_objValueTypeCondition = new MatchCondition();
        private ParameterCondition m_objParameterCondition = new ParameterCondition();
        private MatchCondition m_objReturnTypeCondition = new MatchCondition();
        /// <summary>
        /// Every template starts empty, so a new instance adds no text for any tag until the user
        /// enters a template.
        /// </summary>
        private string m_strSummaryTemplate = _SummaryTemplate;
        private string m_strValueTemplate = _ValueTemplate;
        private string m_strReturnsTemplate = _ReturnsTemplate;
        private string m_strInheritdocTemplate = _InheritdocTemplate;
        private string m_strAuthorTemplate = _AuthorTemplate;
        private string m_strRemarksTemplate = _RemarksTemplate;
        private const string _SummaryTemplate = "";

        private const string _ValueTemplate = "";
        private const string _ReturnsTemplate = "";
        private const string _InheritdocTemplate = "";
        private const string _AuthorTemplate = "";
        private const string _RemarksTemplate = "";

        /// <summary>
        /// Implements the matching functionality for this rule.
        /// </summary>
        /// <param name="args">The rule arguments.</param>
        /// <returns>Indicates if the rule can handle the arguments.</returns>
        protected override bool DoMatch(IndexerRuleArgs args)
        {
            // Each condition has to pass. The first one that fails rejects the indexer, and the
            // later checks are not run.
            if (!TypeName.IsMatch(args.IndexerTypeName, m_objReturnTypeCondition))
            {
                return false;
            }
            
            // This check takes the same type name as the return type check above. Both conditions
            // must accept that one name.
            if (!TypeName.IsMatch(args.IndexerTypeName, m_objValueTypeCondition))
            {
                return false;
            }

            // Only the first parameter is tested against the parameter condition. An indexer with
            // a null or empty parameter list passes this check whatever the condition says.
            if (args.Parameters != null && args.Parameters.Count > 0 &&
                !m_objParameterCondition.Match(args.Parameters[0]))
            {
                return false;
            }

            // Reached only when every configured condition accepted the indexer.
            return true;
        }

        /// <summary>
        /// Gets the text for the Summary tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The summary text.</returns>
        protected override string DoGetSummaryTagText(IndexerRuleArgs args)
        {
            // The current SummaryTemplate value is passed as is, so with the empty default the
            // summary gets no rule text.
            return Rule.GetText(this, args, SummaryTemplate);
        }

        /// <summary>
        /// Gets the text for the returns tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The returns text.</returns>
        protected override string OnGetReturnsTagText(IndexerRuleArgs args)
        {
            // Like the summary, this uses the live template value, which is empty by default.
            return Rule.GetText(this, args, ReturnsTemplate);
        }

        /// <summary>
        /// Gets the text for the <value> tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The value text.</returns>
        protected override string DoGetValueTagText(IndexerRuleArgs args)
        {
            // Uses the ValueTemplate property, which is empty by default.
            return Rule.GetText(this, args, ValueTemplate);
        }

        /// <summary>
        /// Gets the text for the <inheritdoc /> tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The <inheritdoc /> tag text.</returns>
        protected override string DoGetInheritdocTagText(MethodRuleArgs args)
        {
            // Unlike the other getters, this override takes MethodRuleArgs rather than
            // IndexerRuleArgs. By the setting's description, a single space is what makes the tag
            // appear.
            return Rule.GetText(this, args, InheritdocTemplate);
        }

        /// <summary>
        /// Gets the text for the author tag.
        /// </summary>
        /// <param name="args">The arguments/</param>
        /// <returns>The author tag.</returns>
        protected override string DoGetAuthorTagText(MemberRuleArgs args)
        {
            // Takes MemberRuleArgs, so the author text comes from the template alone and no
            // indexer-specific argument type is involved.
            return Rule.GetText(this, args, AuthorTemplate);
        }

        /// <summary>
        /// Gets the text for the <remarks> tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The <remarks> tag text.</returns>
        protected override string DoGetRemarksTagText(MemberRuleArgs args)
        {
            // Takes MemberRuleArgs, like the author getter.
            return Rule.GetText(this, args, RemarksTemplate);
        }

        /// <summary>
        /// Gets or sets the template for the &t;summary&gt; tag.
        /// </summary>
        [Setting(DisplayText="<summary>")]
        [Description("The template for the <summary> tag.")]
        [DefaultValue("")]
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
                // The value is stored without any check here. Checking the template is left to the
                // TemplateStringSettingValidator named in the attributes.
                m_strSummaryTemplate = value;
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

        /// <summary>
        /// Gets or sets the template for the &t;value&gt; tag.
        /// </summary>
        [Setting(DisplayText = "<value>")]
        [Description("The template for the <value> tag.")]
        [DefaultValue("")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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
        /// Gets or sets the template for the &t;inheritdoc /&gt; tag.
        /// </summary>
        [Setting(DisplayText = "<inheritdoc />")]
        [Description("The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
        [DefaultValue("")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
        public string InheritdocTemplate
        {
            get
            {
                return m_strInheritdocTemplate;
            }
            set
            {
                m_strInheritdocTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the template for the &t;author&gt; tag.
        /// </summary>
        [Setting(DisplayText = "<author>")]
        [Description("The template for the <author> tag.")]
        [DefaultValue("")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
        public string AuthorTemplate
        {
            get
            {
                return m_strAuthorTemplate;
            }
            set
            {
                m_strAuthorTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the template for the &t;remarks&gt; tag.
        /// </summary>
        [Setting(DisplayText = "<remarks>")]
        [Description("The template for the <remarks> tag.")]
        [DefaultValue("")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
        public string RemarksTemplate
        {
            get
            {
                return m_strRemarksTemplate;
            }
            set
            {
                m_strRemarksTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the return type of the condition.
        /// </summary>
        [Setting(DisplayText="return type {0}.", IsTrigger=true, Index=0)]
        [Description("The condition for the return type.")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
        [DefaultValue(_MatchConditionAny)]
        public MatchCondition ReturnTypeCondition
        {
            get
            {
                return m_objReturnTypeCondition;
            }
            set
            {
                // Stores a new MatchCondition built from the value instead of keeping the caller's
                // object, so later changes to that object are not seen by this rule.
                m_objReturnTypeCondition = new MatchCondition(value);
            }
        }

        /// <summary>
        /// Gets or sets the value type of the condition.
        /// </summary>
        [Setting(DisplayText = "value type {0}.", IsTrigger = true, Index = 0)]
        [Description("The condition for the value type.")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
        [DefaultValue(_MatchConditionAny)]
        public MatchCondition ValueTypeCondition
        {
            get
            {
                return m_objValueTypeCondition;
            }
            set
            {
                // Wrapped in a new MatchCondition in the same way as the return type condition.
                m_objValueTypeCondition = new MatchCondition(value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter condition.
        /// </summary>
        [Setting(DisplayText = "parameter: {0}.", IsTrigger = true, Index = 1)]
        [Description("The condition for the parameter.")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
        [DefaultValue(_MatchConditionAny)]
        public ParameterCondition ParameterCondition1
        {
            get
            {
                return m_objParameterCondition;
            }
            set
            {
                // Wrapped in a new ParameterCondition so this rule holds its own instance. Its
                // Index is 1, so it sits after the two type conditions, which both use Index 0.
                m_objParameterCondition = new ParameterCondition(value);
            }
        }
    }
}
