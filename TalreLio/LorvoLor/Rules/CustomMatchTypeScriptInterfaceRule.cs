using TalreLio.GhostDoc;
using System;
using System.ComponentModel;
using System.Drawing.Design;


namespace TalreLio.LorvoLor.Rules
{
    /// <summary>
    /// This rule generates documentation for an interface based on its name, the
    /// implemented interfaces, its members, and its type parameters (regardless
    /// of their meaning).
    /// </summary>
    [Rule(DisplayText="Custom match of interface")]
    [Description("Matches a interface with")]
    [MultipleInstances]
    public class CustomMatchTypeScriptInterfaceRule : TypeScriptInterfaceRule
    {
        /// <summary>
        /// The default display text for the interface type condition; the field itself starts as a
        /// parameterless MatchCondition.
        /// </summary>
        private const string _MatchConditionAny = "<any>";
        private MatchCondition m_objInterfaceTypeCondition = new MatchCondition();
        /// <summary>
        /// All three templates start empty, so a new instance adds no text until it is configured.
        /// </summary>
        private string m_strSummaryTemplate = _SummaryTemplate;
        private string m_strAuthorTemplate = _AuthorTemplate;
        private string m_strRemarksTemplate = _RemarksTemplate;
        private const string _SummaryTemplate = "";

        private const string _AuthorTemplate = "";
        private const string _RemarksTemplate = "";

        /// <summary>
        /// Implements the matching functionality for this rule.
        /// </summary>
        /// <param name="args">The rule arguments.</param>
        /// <returns>Indicates if the rule can handle the arguments.</returns>
        protected override bool DoMatch(InterfaceRuleArgs args)
        {
            // This rule looks only at the interface's type name. Implemented interfaces, members
            // and type parameters are not checked.
            return TypeName.IsMatch(args.TypeName, m_objInterfaceTypeCondition);
        }

        /// <summary>
        /// Gets the text for the Summary tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The summary text.</returns>
        protected override string DoGetSummaryTagText(InterfaceRuleArgs args)
        {
            // Uses the current summary template, empty unless configured.
            return Rule.GetText(this, args, SummaryTemplate);
        }

        /// <summary>
        /// Gets the text for the author tag.
        /// </summary>
        /// <param name="args">The arguments/</param>
        /// <returns>The author tag.</returns>
        protected override string DoGetAuthorTagText(InterfaceRuleArgs args)
        {
            // Author text comes from the author template, empty by default.
            return Rule.GetText(this, args, AuthorTemplate);
        }

        /// <summary>
        /// Gets the text for the <remarks> tag.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The <remarks> tag text.</returns>
        protected override string DoGetRemarksTagText(InterfaceRuleArgs args)
        {
            // Remarks text comes from the remarks template, empty by default.
            return Rule.GetText(this, args, RemarksTemplate);
        }

        /// <summary>
        /// Gets or sets the template for the &t;summary&gt; tag.
        /// </summary>
        [Setting(DisplayText = "<summary>")]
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
                // Stored without a check. The validator named in the attributes is what checks the
                // template.
                m_strSummaryTemplate = value;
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
        /// Gets or sets the interface type condition.
        /// </summary>
        [Setting(DisplayText="type name {0}.", IsTrigger=true, Index=0)]
        [Description("The condition for the interface type name.")]
        [Editor("TalreLio.LorvoLor.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
        [DefaultValue(_MatchConditionAny)]
        public MatchCondition InterfaceTypeCondition
        {
            get
            {
                return m_objInterfaceTypeCondition;
            }
            set
            {
                // Stores a new MatchCondition built from the value rather than the passed-in
                // object.
                m_objInterfaceTypeCondition = new MatchCondition(value);
            }
        }
    }
}
