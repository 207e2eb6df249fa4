using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents a parameter ending on "EventArgs".
    /// </summary>
    /// <code>
    /// /// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
    /// void MyMethod(System.Windows.Forms.KeyEventArgs e);
    /// </code>
    [Rule(DisplayText = "Parameter type ends on \"EventArgs\"")]
    [SingleInstance("{20C35888-5F69-4D44-9A26-2688A1A8EA58}")]
    [Description("Matches a parameter with a type name ending on \"EventArgs\".")]
    public class EventArgsParameterRule : ParameterRule
    {
        /// <summary>
        /// The value for the <see cref="Template"/> property if it was never been changed.
        /// </summary>
        private const string _Template = "The $(TypeName.FullNameAsSee) instance containing the event data.";

        /// <summary>
        /// Matches all parameters whose type name ends on EventArgs.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns><c>true</c> if the type names ends on EventArgs otherwise, <c>false</c>.</returns>
        protected override bool DoMatch(ParameterRuleArgs args)
        {
            // The test uses the name without type parameters, so a generic type whose base name
            // ends in EventArgs still matches; the comparison is case-sensitive and depends on the
            // culture.
            return args.TypeName.FullNameWithoutTypeParams.EndsWith("EventArgs");
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>param</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>param</c> tag.</returns>
        protected override string DoGetParamTagText(ParameterRuleArgs args)
        {
            // With the default template, KeyEventArgs e gives "The <see
            // cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data."
            return Rule.GetText(this, args, m_strTemplate);
        }

        #region Options

        /// <summary>
        /// The state of the <see cref="Template"/> property if it was never been set.
        /// </summary>
        private string m_strTemplate = _Template;

        /// <summary>
        /// Gets or sets the template for the <c>param</c> tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IParameterRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: The $(TypeName.FullNameAsSee) instance containing the event data.
        /// Language: C#
        /// Parameter: KeyEventArgs e
        /// Output: The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.
        /// </example>
        [Setting(DisplayText = "<param>")]
        [Description("The template for the <param> tag.")]
        [System.ComponentModel.Category("<param> templates")]
        [System.ComponentModel.DefaultValue(_Template)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string Template
        {
            // Returns the stored param template.
            get { return m_strTemplate; }
            // The value is stored as it is.
            set { m_strTemplate = value; }
        }

        #endregion
    }
}
