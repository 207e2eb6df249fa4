using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents a parameter with a custom match condition.
    /// </summary>
    /// <code>
    /// /// <param name="empty">True if to empty.</param>
    /// void MyMethod(bool empty);
    /// </code>
    [Rule(DisplayText = "Custom match of parameter")]
    [Description("Matches a parameter with")]
    [MultipleInstances]
    public class CustomMatchParameterRule : ParameterRule
    {
        /// <summary>
        /// The name of the default value for the match conditions.
        /// </summary>
        private const string _MatchConditionAny = "<any>";

        /// <summary>
        /// The value for the <see cref="ParamTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _ParamTemplate = "";

        /// <summary>
        /// Matches all parameters that fulfil the specified criteria.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns><c>true</c> if the match conditions were fulfilled; otherwise, <c>false</c>.</returns>
        protected override bool DoMatch(ParameterRuleArgs args)
        {
            // The type condition is checked first; the name is only checked if the type matches.
            if (!TypeName.IsMatch(args.TypeName, m_objTypeCondition))
            {
                // Type condition not met, so the parameter is rejected.
                return false;
            }
            // The name condition is given the raw parameter name, not its words, so the condition
            // compares against the name as written.
            if (!m_objNameCondition.Match(args.Name.Name))
            {
                // Name condition not met, so the parameter is rejected.
                return false;
            }

            // Both conditions hold; with both set to their "<any>" default, every parameter would
            // reach this line.
            return true;
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>param</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>param</c> tag.</returns>
        protected override string DoGetParamTagText(ParameterRuleArgs args)
        {
            // The default param template is empty, so this rule writes no param text until a
            // template is set.
            return Rule.GetText(this, args, ParamTemplate);
        }

        #region Options

        /// <summary>
        /// The state of the <see cref="TypeCondition"/> property if it was never been set.
        /// </summary>
        private MatchCondition m_objTypeCondition = new MatchCondition();

        /// <summary>
        /// The state of the <see cref="NameCondition"/> property if it was never been set.
        /// </summary>
        private MatchCondition m_objNameCondition = new MatchCondition();

        /// <summary>
        /// The value for the <see cref="ParamTemplate"/> property if it was never been changed.
        /// </summary>
        private string m_strParamTemplate = _ParamTemplate;

        /// <summary>
        /// Gets or sets the template for the <c>param</c> tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IParameterRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: True if to $(Name.Words.All).
        /// Language: C#
        /// Parameter: bool empty
        /// Output: True if to empty.
        /// </example>
        [Setting(DisplayText = "<param>")]
        [Description("The template for the <param> tag.")]
        [System.ComponentModel.DefaultValue(_ParamTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string ParamTemplate
        {
            // Returns the stored param template.
            get { return m_strParamTemplate; }
            // The value is stored as it is.
            set { m_strParamTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the type condition.
        /// </summary>
        /// <value>The condition.</value>
        [Setting(DisplayText = "type {0}.", IsTrigger = true, Index = 0)]
        [Description("The condition for the type.")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue(_MatchConditionAny)]
        public MatchCondition TypeCondition
        {
            // The getter returns the live condition, so changes made to it affect matching right
            // away.
            get { return m_objTypeCondition; }
            // The setter stores a new MatchCondition built from the given value, so the caller's
            // object is not the one kept by the rule.
            set { m_objTypeCondition = new MatchCondition(value); }
        }

        /// <summary>
        /// Gets or sets the name condition.
        /// </summary>
        /// <value>The condition.</value>
        [Setting(DisplayText = "name {0}.", IsTrigger = true, Index = 1)]
        [Description("The condition for the name.")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.NameConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue(_MatchConditionAny)]
        public MatchCondition NameCondition
        {
            // Returns the live name condition.
            get { return m_objNameCondition; }
            // Builds a new MatchCondition from the given value, as the type condition setter does.
            set { m_objNameCondition = new MatchCondition(value); }
        }

        #endregion
    }
}
