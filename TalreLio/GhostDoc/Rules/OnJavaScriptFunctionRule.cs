using TalreLio.LorvoLor;
#region Using directives

using System.ComponentModel;
using System.Drawing.Design;

#endregion

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A javascript function rule for javascript functions with names starting with "On" and at least two parts.
	/// </summary>
	[System.ComponentModel.Description(
		"Matches a javascript function with a name starting with \"On...\".")]
	[Rule(DisplayText = ("Name starts with \"On...\""))]
	[SingleInstance("{5C6B5ED9-B72D-45AC-B1BB-7CE3EFFA200F}")]
	public class OnJavaScriptFunctionRule : JavaScriptFunctionRule
	{
		/// <summary>
		/// The private for the <see cref="SummaryTemplateSimpleHook"/> property.
		/// </summary>
		private const string _SummaryTemplateSimpleHook = "Called when $(End)[$(MethodName.Words.ExceptFirst)].";
		/// <summary>
		/// The private field for the <see cref="SummaryTemplateRaisingEvent"/> property.
		/// </summary>
		private const string _SummaryTemplateRaisingEvent =
			"Raises the <see cref=\"E:$(MethodName.Words.Verbatim.ExceptFirst)\" /> event.";

		/// <inheritdoc />
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// Requires at least two words so that ExceptFirst in the templates has something to
			// render; the "On" test is case-sensitive and runs on the actual name.
			if(args.MethodName.Words.Count > 1 && args.MethodName.ActualName.StartsWith("On"))
			{
				return true;
			}
			return false;
		}

		/// <inheritdoc />
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			// A first parameter whose short type name, without type parameters, ends in
			// "EventArgs" marks the function as raising an event; anything else counts as a simple
			// hook.
			if(args.Parameters.Count > 0 && args.Parameters[0].TypeName.ShortNameWithoutTypeParams.EndsWith(
				"EventArgs"))
			{
				return Rule.GetText(this, args, m_strSummaryTemplateRaisingEvent);
			}
			return Rule.GetText(this, args, m_strSummaryTemplateSimpleHook);
		}

		/// <summary>
		/// The template to be used if the javascript is a simple hook, i.e. is not related to an event.
		/// </summary>
		[System.ComponentModel.Description("The template to be used if the javascript " +
			"function is a simple hook, i.e. is not related to an event.")]
		[System.ComponentModel.Category("<summary> templates")]
		[System.ComponentModel.DefaultValue(_SummaryTemplateSimpleHook)]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("Simple hook."))]
		public string SummaryTemplateSimpleHook
		{
			get
			{
				return m_strSummaryTemplateSimpleHook;
			}
			set
			{
				m_strSummaryTemplateSimpleHook = value;
			}
		}
		/// <summary>
		/// The template to be used if the javascript raises an event.
		/// </summary>
		[System.ComponentModel.Description("The template to be used if the javascript " +
			"function raises an event.")]
		[System.ComponentModel.Category("<summary> templates")]
		[System.ComponentModel.DefaultValue(_SummaryTemplateRaisingEvent)]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("Raises an event."))]
		public string SummaryTemplateRaisingEvent
		{
			get
			{
				return m_strSummaryTemplateRaisingEvent;
			}
			set
			{
				m_strSummaryTemplateRaisingEvent = value;
			}
		}

		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplateSimpleHook"/> property.
		/// </summary>
		private string m_strSummaryTemplateSimpleHook = _SummaryTemplateSimpleHook;
		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplateRaisingEvent"/> property.
		/// </summary>
		private string m_strSummaryTemplateRaisingEvent = _SummaryTemplateRaisingEvent;
	}
}
