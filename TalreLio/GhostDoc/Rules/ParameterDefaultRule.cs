using TalreLio.LorvoLor;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// The default rule that applies to all parameters.
    /// </summary>
    [Rule(DisplayText = "Default documentation")]
    [SingleInstance("{C28E0FE7-45A5-4c02-BAFC-4B3F093D6027}")]
    [Description("Matches any parameter.")]
    public class ParameterDefaultRule : ParameterRule
    {
        /// <summary>
        /// The value for the <see cref="ParamTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _ParamTemplate = "$(Name.Words.TheAndAllAsSentence).";

        /// <summary>
        /// Matches all types of parameters. Always returns <c>true</c>.
        /// </summary>
        /// <param name="args">The arguments to evaluate.</param>
        /// <returns>Always <c>true</c>.</returns>
        protected override bool DoMatch(ParameterRuleArgs args)
        {
            //match all parameter types
            return true;
        }

        /// <summary>
        /// Returns the text to be used for the <c>param</c> tag of the
        /// specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>param</c> tag.</returns>
        protected override string DoGetParamTagText(ParameterRuleArgs args)
        {
            // With the default template, userName gives "The user name."
            return Rule.GetText(this, args, m_strParamTemplate);
        }

        #region Options

        /// <summary>
        /// The state of the <see cref="ParamTemplate"/> property if it was never been set.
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
        /// Template: $(Name.Words.TheAndAllAsSentence).
        /// Language: C#
        /// Parameter: string userName
        /// Output: The user name.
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

        #endregion
    }
}
