using TalreLio.LorvoLor;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// The default rule that applies to all namespaces.
    /// </summary>
    [Rule(DisplayText = "Default documentation")]
    [SingleInstance("{83B3FDA7-5259-4568-B473-5F96C88AA59C}")]
    [Description("Matches any file")]
    public class NamespaceDefaultRule : NamespaceRule
    {
        /// <summary>
        /// The value for the <see cref="SummaryTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _SummaryTemplate = "$(End)";

        /// <summary>
        /// Matches the default namespace rule. Always returns <c>true</c>.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns>Always <c>true</c>.</returns>
        protected override bool DoMatch(NamespaceRuleArgs args)
        {
            // Every namespace matches, so this works as the fallback when no other namespace rule
            // applies.
            return true;
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>summary</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>summary</c> tag.</returns>
        protected override string DoGetSummaryTagText(NamespaceRuleArgs args)
        {
            // This uses the field directly instead of the property; both hold the same value.
            return Rule.GetText(this, args, m_strSummaryTemplate);
        }

        #region Options

        /// <summary>
        /// The state of the <see cref="SummaryTemplate"/> property if it was never been set.
        /// </summary>
        private string m_strSummaryTemplate = _SummaryTemplate;

        /// <summary>
        /// Gets or sets the template for the <c>summary</c> tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="INamespaceRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: $(Keyword) $(FullName.Words.TheAndAll) in the file $(File.Name)
        /// Language: C#
        /// Namespace: Sample.CodeDom
        /// Output: namespace The sample code dom in the file Sample.cs
        /// </example>
        [Setting(DisplayText = "<summary>")]
        [Description("The template for the <summary> tag.")]
        [System.ComponentModel.DefaultValue(_SummaryTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string SummaryTemplate
        {
            // The default "$(End)" holds no words, so by default no real summary text is written
            // for a namespace.
            get { return m_strSummaryTemplate; }
            // The value is stored as it is; TemplateStringSettingValidator applies in the settings
            // editor.
            set { m_strSummaryTemplate = value; }
        }

        #endregion
    }
}
