using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents a boolean parameter.
    /// </summary>
    /// <code>
    /// /// <param name="empty">if set to <c>true</c> [empty].</param>
    /// void MyMethod(bool empty);
    /// </code>
    [Rule(DisplayText = "Boolean parameters")]
    [SingleInstance("{B68B0523-D561-410E-A079-4F331E71FA45}")]
    [Description("Matches a boolean parameter.")]
    public class BooleanParameterRule : ParameterRule
    {
        /// <summary>
        /// The value for the <see cref="Template"/> property if it was never been changed.
        /// </summary>
        private const string _Template = "if set to $(True) [$(Name.Words.All)].";

        /// <summary>
        /// Matches all parameters with a boolean type name.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns><c>true</c> if the type name is <c>System.Boolean</c> otherwise, <c>false</c>.</returns>
        protected override bool DoMatch(ParameterRuleArgs args)
        {
            // The three spellings cover System.Boolean, Boolean and bool, so a bool parameter is
            // caught however its type is written.
            return (TypeName.IsEqual(args.TypeName, "System.Boolean") || 
                TypeName.IsEqual(args.TypeName, "Boolean") ||
                TypeName.IsEqual(args.TypeName, "bool"));
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>param</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>param</c> tag.</returns>
        protected override string DoGetParamTagText(ParameterRuleArgs args)
        {
            // With the default template, bool emptyParam gives "if set to true [empty param].";
            // the brackets stay in the output.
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
        /// Template: if set to $(True) [$(Name.Words.All)].
        /// Language: C#
        /// Parameter: bool emptyParam
        /// Output: if set to <see langword="true"/> [empty param].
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
