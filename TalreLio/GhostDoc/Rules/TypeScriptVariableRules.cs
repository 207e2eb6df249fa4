/*
 * Defines two rules for TypeScript variables, which receive their input as FieldRuleArgs. The
 * custom-match rule applies when the field's type name and name satisfy two configurable
 * conditions; the default rule accepts every variable. Both produce tag text by expanding template
 * strings with Rule.GetText. The custom rule has summary, inheritdoc, author and remarks templates
 * that all start empty, while the default rule has a single summary template whose constant is
 * also its DefaultValue.
 */
using TalreLio.LorvoLor;
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing.Design;

#endregion

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Configurable variable rule that may be added several times, each copy holding its own type
    /// and name conditions.
    /// </summary>
    [Rule(DisplayText = "Custom match of TypeScript variable")]
    [Description("Matches a TypeScript variable with")]
    [MultipleInstances()]
    public class CustomMatchTypeScriptVariableRule : TypeScriptVariableRule
    {
        #region Fields

        /// <summary>
        /// Condition on the field's type name, exposed as the EventTypeCondition setting.
        /// </summary>
        private MatchCondition m_objHandlerTypeCondition =
            new MatchCondition();
        private MatchCondition m_objFieldNameCondition =
            new MatchCondition();
        private string m_strSummaryTemplate = "";
        private string m_strInheritdocTemplate = "";
        private string m_strAuthorTemplate = "";
        private string m_strRemarksTemplate = "";

        #endregion

        #region Constants

        /// <summary>
        /// Display form of an unrestricted condition, used as the DefaultValue of both trigger
        /// settings.
        /// </summary>
        private const string _MatchConditionAny = "<any>";
        private const string _SummaryTemplate = "";
        private const string _InheritdocTemplate = "";
        private const string _AuthorTemplate = "";
        private const string _RemarksTemplate ="";

        #endregion

        #region Protected Methods

        /// <summary>
        /// Checks the type condition first and returns false as soon as one test fails, so
        /// FieldName.IsMatch runs only for fields whose type already matched; true means both held.
        /// </summary>
        protected override bool DoMatch(FieldRuleArgs args)
        {
            if (!TypeName.IsMatch(args.FieldTypeName,
                                  m_objHandlerTypeCondition))
            {
                return false;
            }
            if (!FieldName.IsMatch(args.FieldName, m_objFieldNameCondition))
            {
                return false;
            }
            return true;
        }

        protected override string DoGetSummaryTagText(
            FieldRuleArgs args)
        {
            return Rule.GetText(this, args, SummaryTemplate);
        }

        /// <summary>
        /// Inheritdoc, author and remarks text are expanded the same way as the summary, each from
        /// its own template and with the argument type its override receives.
        /// </summary>
        protected override string DoGetInheritdocTagText(MethodRuleArgs args)
        {
            return Rule.GetText(this, args, InheritdocTemplate);
        }

        protected override string DoGetAuthorTagText(MemberRuleArgs args)
        {
            return Rule.GetText(this, args, AuthorTemplate);
        }

        protected override string DoGetRemarksTagText(MemberRuleArgs args)
        {
            return Rule.GetText(this, args, RemarksTemplate);
        }

        #endregion

        #region Properties

        [Setting(DisplayText = "<summary>")]
        [Description("The template for the <summary> tag.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get { return m_strSummaryTemplate; }
            set { m_strSummaryTemplate = value; }
        }

        [Setting(DisplayText = "<inheritdoc />")]
        [Description("The template for the <inheritdoc " +
                     "/> tag. Enter one space to render the tag.")]
        [DefaultValue(_InheritdocTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string InheritdocTemplate
        {
            get { return m_strInheritdocTemplate; }
            set { m_strInheritdocTemplate = value; }
        }

        [Setting(DisplayText = "<author>")]
        [Description("The template for the <author> tag.")]
        [DefaultValue(_AuthorTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string AuthorTemplate
        {
            get { return m_strAuthorTemplate; }
            set { m_strAuthorTemplate = value; }
        }

        [Setting(DisplayText = "<remarks>")]
        [Description("The template for the <remarks> tag.")]
        [DefaultValue(_RemarksTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string RemarksTemplate
        {
            get { return m_strRemarksTemplate; }
            set { m_strRemarksTemplate = value; }
        }

        /// <summary>
        /// Trigger setting ordered first by Index 0, ahead of the field-name trigger at Index 1.
        /// </summary>
        [Setting(DisplayText = "type name {0}.", IsTrigger = true,
            Index = 0)]
        [Description("The condition for the field type name.")]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor",
            typeof (UITypeEditor))]
        [DefaultValue(_MatchConditionAny)]
        public MatchCondition EventTypeCondition
        {
            get { return m_objHandlerTypeCondition; }
            // Keeps a new MatchCondition made from the assigned value, never the caller's
            // instance; FieldNameCondition below does the same.
            set { m_objHandlerTypeCondition = new
                MatchCondition(value); }
        }

        [Setting(DisplayText = "field name {0}.", IsTrigger = true,
            Index = 1)]
        [Description("The condition for the field name.")]
        [Editor("TalreLio.GhostDoc.Gui.Editors.NameConditionEditor",
            typeof (UITypeEditor))]
        [DefaultValue(_MatchConditionAny)]
        public MatchCondition FieldNameCondition
        {
            get { return m_objFieldNameCondition; }
            set { m_objFieldNameCondition = new
                MatchCondition(value); }
        }

        #endregion
    }

    /// <summary>
    /// Fallback variable rule that fills only the summary tag, from one editable template.
    /// </summary>
    [Rule(DisplayText = "Default documentation")]
    [SingleInstance("{E5746AB7-FD2F-4B35-8F47-58BF93BFCC8B}")]
    [Description("Matches any TypeScript variable")]
    public class TypeScriptVariableDefaultRule : TypeScriptVariableRule
    {
        #region Fields

        private string m_strSummaryTemplate =
            _SummaryTemplate;
        /// <summary>
        /// Default summary: the field name's words as a sentence followed by the $(End) token; the
        /// same constant is the setting's DefaultValue.
        /// </summary>
        private const string _SummaryTemplate =
            "$(FieldName.Words.TheAndAllAsSentence)$(End)";

        #endregion

        #region Protected Methods

        protected override bool DoMatch(FieldRuleArgs args)
        {
            // Returns true unconditionally, so no field type or name is rejected.
            return true;
        }

        protected override string DoGetSummaryTagText(
            FieldRuleArgs args)
        {
            return Rule.GetText(this, args, m_strSummaryTemplate);
        }

        #endregion

        #region Properties

        [Setting(DisplayText = "<summary>")]
        [Description("The template for the <summary> tag.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get { return m_strSummaryTemplate; }
            set { m_strSummaryTemplate = value; }
        }

        #endregion
    }
}
