using TalreLio.LorvoLor;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Provides a default for delegates, which matches all delegates.
	/// </summary>
	[Rule(DisplayText="Default documentation")]
	[Description("Matches any delegate")]
	[SingleInstance("{5BFDF041-C9BE-44f9-ADD9-6B9F8718030C}")]
	public class DelegateDefaultRule : DelegateRule
	{
		//---------------------------------------------------------------------
		#region Members
		private const string _SummaryTemplate = "$(End)";

		/// <summary>
		/// The field starts at "$(End)", the same text as the DefaultValue attribute on
		/// SummaryTemplate.
		/// </summary>
		private string	m_strSummaryTemplate = _SummaryTemplate;
		#endregion // #region Members

		//---------------------------------------------------------------------

		#region DoMatch

		/// <summary>
		/// This method does the actual matching. The method must return whether the rule matches
		/// the provided code object.
		/// </summary>
		/// <param name="args">The code object on which to perform the match.</param>
		/// <returns>
		/// <see langword="true"/> if the rule matches the code object; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool DoMatch(DelegateRuleArgs args)
		{
			// Every delegate matches, so this rule applies to any delegate that reaches it.
			return true;
		}

		#endregion // #region DoMatch

		#region DoGetSummaryTagText
		/// <summary>
		/// This method does the actual creation of the text for the <b>summary</b> tag of the
		/// code object provided.
		/// </summary>
		/// <param name="args">The code object for which to create the text for the <b>summary</b> tag.</param>
		/// <returns>The text for the <b>summary</b> tag.</returns>
		protected override string DoGetSummaryTagText(DelegateRuleArgs args)
		{
			// The field is read directly here; SummaryTemplate has the same value, as its getter
			// returns this field.
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}
		#endregion // #region DoGetSummaryTagText

		//---------------------------------------------------------------------
		#region Properties
		#region SummaryTemplate
		/// <summary>
		/// Gets or sets the template for the summary tag.
		/// </summary>
		[Setting(DisplayText = @"<summary>")]
		[Description("The template for the <summary> tag.")]
		[DefaultValue("$(End)")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplate
		{
			get
			{
				return m_strSummaryTemplate;
			}
			set
			{
				m_strSummaryTemplate = value;
			}
		}
		#endregion // #region SummaryTemplate
		#endregion // #region Properties
	}
}
