using TalreLio.LorvoLor;
#region Using directives

using System.Drawing.Design;
using System.ComponentModel;

#endregion

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A type rule for rule type rules allowing a custom match determined by setting.
	/// </summary>
	[System.ComponentModel.Description("Matches a interface with")]
	[Rule(DisplayText = ("Custom match of interface"))]
	[MultipleInstances]
	public class CustomMatchInterfaceRule : InterfaceRule
	{
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _MatchConditionAny = "<any>";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _SummaryTemplate = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _AuthorTemplate = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _RemarksTemplate = "";

		/// <inheritdoc />
		protected override bool DoMatch(InterfaceRuleArgs args)
		{
			// Matching depends only on the interface type name; with the default condition the
			// rule is meant to accept any interface, since a freshly built MatchCondition backs
			// the "<any>" default shown in the dialog.
			return TypeName.IsMatch(args.TypeName, m_objInterfaceTypeCondition);
		}

		/// <inheritdoc />
		protected override string DoGetSummaryTagText(InterfaceRuleArgs args)
		{
			// Each tag text is produced by filling the user-edited template for this instance; an
			// empty template, the default, yields whatever Rule.GetText makes of an empty string.
			return Rule.GetText(this, args, SummaryTemplate);
		}

		/// <inheritdoc />
		protected override string DoGetAuthorTagText(InterfaceRuleArgs args)
		{
			// Same filling step as the summary, using the author template of this rule instance.
			return Rule.GetText(this, args, AuthorTemplate);
		}

		/// <inheritdoc />
		protected override string DoGetRemarksTagText(InterfaceRuleArgs args)
		{
			// Same filling step as the summary, using the remarks template of this rule instance.
			return Rule.GetText(this, args, RemarksTemplate);
		}

		/// <summary>
		/// The template for the <summary> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <summary> tag.")]
		[System.ComponentModel.DefaultValue("")]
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
		/// The template for the <author> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <author> tag.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<author>"))]
		public string AuthorTemplate
		{
			get
			{
				return m_strAuthorTemplate;
			}
			set
			{
				m_strAuthorTemplate = value;
			}
		}
		/// <summary>
		/// The template for the <remarks> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <remarks> tag.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<remarks>"))]
		public string RemarksTemplate
		{
			get
			{
				return m_strRemarksTemplate;
			}
			set
			{
				m_strRemarksTemplate = value;
			}
		}

		/// <summary>
		/// The condition for the interface type name.
		/// </summary>
		[System.ComponentModel.Description("The condition for the interface type name.")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor",
			typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue(_MatchConditionAny)]
		[Setting(DisplayText = ("type name {0}."), IsTrigger = (true), Index = (0))]
		public MatchCondition InterfaceTypeCondition
		{
			get
			{
				return m_objInterfaceTypeCondition;
			}
			set
			{
				// The assigned condition is wrapped in a new MatchCondition, so this rule holds
				// its own instance rather than the one the editor passed in.
				m_objInterfaceTypeCondition = new MatchCondition(value);
			}
		}
		/// <summary>
		/// The private field that backs the <see cref="InterfaceTypeCondition"/> property.
		/// </summary>
		private MatchCondition m_objInterfaceTypeCondition = new MatchCondition();

		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplate"/> property.
		/// </summary>
		private string m_strSummaryTemplate = _SummaryTemplate;
		/// <summary>
		/// The private field that backs the <see cref="AuthorTemplate"/> property.
		/// </summary>
		private string m_strAuthorTemplate = _AuthorTemplate;
		/// <summary>
		/// The private field that backs the <see cref="RemarksTemplate"/> property.
		/// </summary>
		private string m_strRemarksTemplate = _RemarksTemplate;
	}
}
