using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc.Rules
{
	using System.Drawing.Design;
	using System.ComponentModel;

	/// <summary>
	/// A type rule for rule type rules matching always.
	/// </summary>
	[System.ComponentModel.Description("Matches any interface")]
	[Rule(DisplayText = ("Default documentation"))]
	[SingleInstance("{EAA403C5-A00F-43B7-BA3F-9CCAEF278EC6}")]
	public class InterfaceDefaultRule : InterfaceRule
	{
		/// <summary>
		/// The private for the <see cref="SummaryTemplate"/> property.
		/// </summary>
		private const string _SummaryTemplate = "$(End)";

		/// <inheritdoc />
		protected override bool DoMatch(InterfaceRuleArgs args)
		{
			// This rule accepts every interface, so it serves as the catch-all when no more
			// specific interface rule matches.
			return true;
		}

		/// <inheritdoc />
		protected override string DoGetSummaryTagText(InterfaceRuleArgs args)
		{
			// Reads the field directly; the default template is "$(End)", which yields a summary
			// holding only that placeholder's output.
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}

		/// <summary>
		/// The template for the <summary> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <summary> tag.")]
		[System.ComponentModel.DefaultValue(_SummaryTemplate)]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<summary>"))]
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

		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplate"/> property.
		/// </summary>
		private string m_strSummaryTemplate = _SummaryTemplate;
	}
}
