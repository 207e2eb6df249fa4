using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents a boolean property.
    /// </summary>
    /// <code>
    /// /// <summary>
    /// /// Gets or sets a value indicating whether this instance is empty.
    /// /// </summary>
    /// /// <value>
    /// /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
    /// /// </value>
    /// bool IsEmpty { get; set; }
    /// </code>
    [Rule(DisplayText = "Boolean properties")]
    [SingleInstance("{49E83669-8219-48b2-B939-CC3D0E2D8A85}")]
    [Description("Matches a boolean property.")]
    public class BooleanPropertyRule : PropertyRule
    {
        /// <summary>
        /// The value for the <see cref="SummaryTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _SummaryTemplate = "$(PropertyAccessText) a value indicating whether $(End)[$(PropertyName.Words.All)].";

        /// <summary>
        /// The value for the <see cref="ValueTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _ValueTemplate = "$(True) if [$(PropertyName.Words.All)]; otherwise, $(False).";

        /// <summary>
        /// Matches all properties with a boolean type.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns><c>true</c> if it's a boolean property; otherwise, <c>false</c>.</returns>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            // The same three boolean spellings as the parameter and method rules, so a bool
            // property matches however its type is written.
            return (TypeName.IsEqual(args.PropertyTypeName, "System.Boolean") || 
                TypeName.IsEqual(args.PropertyTypeName, "Boolean") ||
                    TypeName.IsEqual(args.PropertyTypeName, "bool"));
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>summary</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>summary</c> tag.</returns>
        protected override string DoGetSummaryTagText(PropertyRuleArgs args)
        {
            // $(PropertyAccessText) fills in the accessor wording, for example "Gets or sets" for
            // a property with both accessors.
            return Rule.GetText(this, args, SummaryTemplate);
        }

        /// <summary>
        /// Returns the text for the <c>value</c> tag.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns>The tag text.</returns>
        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            // For IsEmpty this gives "true if this instance is empty; otherwise, false".
            return Rule.GetText(this, args, ValueTemplate);
        }

        #region Options

        /// <summary>
        /// The state of the <see cref="SummaryTemplate"/> property if it was never been set.
        /// </summary>
        private string m_strSummaryTemplate = _SummaryTemplate;

        /// <summary>
        /// The state of the <see cref="ValueTemplate"/> property if it was never been set.
        /// </summary>
        private string m_strValueTemplate = _ValueTemplate;

        /// <summary>
        /// Gets or sets the template to be used for the summary.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IPropertyRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: $(PropertyAccessText) a value indicating whether $(End)[$(PropertyName.Words.All)].
        /// Language: C#
        /// Property: bool IsEmpty
        /// Output: Gets or sets a value indicating whether this instance is empty.
        /// </example>
        [Setting(DisplayText = "<summary>")]
        [Description("The template to be used for the summary.")]
        [System.ComponentModel.DefaultValue(_SummaryTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string SummaryTemplate
        {
            // Returns the stored summary template.
            get { return m_strSummaryTemplate; }
            // The value is stored as it is.
            set { m_strSummaryTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the template to be used for the value tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IPropertyRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: $(True) if [$(PropertyName.Words.All)]; otherwise, $(False).
        /// Language: C#
        /// Property: bool IsEmpty
        /// Output: <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </example>
        [Setting(DisplayText = "<value>")]
        [Description("The template to be used for the value tag.")]
        [System.ComponentModel.DefaultValue(_ValueTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string ValueTemplate
        {
            // Returns the stored value template.
            get { return m_strValueTemplate; }
            // The value is stored as it is.
            set { m_strValueTemplate = value; }
        }

        #endregion
    }
}
