using TalreLio.LorvoLor;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents a read-only property.
    /// </summary>
    /// <code>
    /// /// <summary>
    /// /// Gets the location.
    /// /// </summary>
    /// /// <value>The location.</value>
    /// Point Location { get; }
    /// </code>
    [Rule(DisplayText = "Read-only properties")]
    [SingleInstance("{2890D572-7A83-45e5-AB69-F5F67EF678F0}")]
    [Description("Matches a read-only property.")]
    public class ReadOnlyPropertyRule : PropertyRule
    {
        /// <summary>
        /// The value for the <see cref="SummaryTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _SummaryTemplate = "$(PropertyAccessText) $(PropertyName.Words.TheAndAll).";

        /// <summary>
        /// The value for the <see cref="ValueTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _ValueTemplate = "$(PropertyName.Words.TheAndAllAsSentence).";

        /// <summary>
        /// Matches all read-only properties.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns><c>true</c> if it's readonly; otherwise, <c>false</c>.</returns>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            //get only
            return (args.PropertyAccessors == Accessors.Get);
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>summary</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>summary</c> tag.</returns>
        protected override string DoGetSummaryTagText(PropertyRuleArgs args)
        {
            // For Point Location with only a getter this gives "Gets the location."
            return Rule.GetText(this, args, SummaryTemplate);
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>value</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>value</c> tag.</returns>
        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            // This reads the field directly while the summary reads the property; both return the
            // same stored value.
            return Rule.GetText(this, args, m_strValueTemplate);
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
        /// Template: $(PropertyAccessText) $(PropertyName.Words.TheAndAll).
        /// Language: C#
        /// Property: Point Location
        /// Output: Gets the location.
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
        /// Template: $(PropertyName.Words.TheAndAllAsSentence).
        /// Language: C#
        /// Property: Point Location
        /// Output: The location.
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
