using TalreLio.LorvoLor;
using System.ComponentModel;
using System.Drawing.Design;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Default rule for javascript variable documentation.
	/// </summary>
	[Rule(DisplayText="Default documentation")]
	[SingleInstance("{AB025760-A349-4BEC-BA9D-EBB263FBDB3C}")]
	[Description("Matches any javascript variable")]
	public class JavaScriptVariableDefaultRule : JavaScriptVariableRule
	{
		/// <summary>
		/// Default value for the <see cref="SummaryTemplate"/> property.
		/// </summary>
		private const string _SummaryTemplate = "$(FieldName.Words.TheAndAllAsSentence)$(End)";

		#region Methods

		/// <summary>
		/// Always returns <b>true</b>.
		/// </summary>
		/// <param name="args">
		/// A <see cref="FieldRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// <b>True</b>.
		/// </returns>
		protected override bool DoMatch(FieldRuleArgs args)
		{
			// Matching everything makes this the fallback for any variable no other rule claimed.
			return true;
		}

		/// <summary>
		/// Gets the text for the summary tag by processing the template.
		/// </summary>
		/// <param name="args">
		/// A <see cref="FieldRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the summary tag.
		/// </returns>
		protected override string DoGetSummaryTagText(FieldRuleArgs args)
		{
			// The default template turns the field name's words into a sentence with a leading
			// article.
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}

		#endregion Methods

		#region Settings

		/// <summary>
		/// Gets or sets the &lt;summary&gt; template.
		/// </summary>
		/// <value>The template.</value>
		[Setting(DisplayText="<summary>")]
		[Description("The template for the <summary> tag.")]
		[DefaultValue(JavaScriptVariableDefaultRule._SummaryTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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

		#endregion Settings

		#region Vars

		/// <summary>
		/// The template for the &lt;summary&gt; tag.
		/// </summary>
		private string m_strSummaryTemplate = JavaScriptVariableDefaultRule._SummaryTemplate;

		#endregion Vars
	}
}
