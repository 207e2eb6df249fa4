/*
 * Rule for methods whose name begins with "On" and has more than one word. It chooses between two
 * summary templates depending on whether the first parameter's type name ends in "EventArgs". Both
 * templates can be changed by the user, with the constants as defaults.
 */
using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using TalreLio.GhostDoc.Gui.Editors;

namespace TalreLio.GhostDoc.Rules
{
	[Rule(DisplayText = "Name starts with \"On...\""), SingleInstance("{187567AC-AC61-40C0-AA0B-F29830F0C967}")]
	[Description("Matches a method with a name starting with \"On...\".")]
	public class OnMethodRule : MethodRule
	{
		#region templates

		/// <summary>
		/// The $(...) parts are placeholders that Rule.GetText expands. The event template builds
		/// an E: cref from the name's words after the first.
		/// </summary>
		const string _SummaryTemplateSimpleHook = "Called when $(End)[$(MethodName.Words.ExceptFirst)].";
		const string _SummaryTemplateRaisingEvent = "Raises the <see cref=\"E:$(MethodName.Words.Verbatim.ExceptFirst)\" /> event.";

		#endregion

		#region fields

		string m_strSummaryTemplateSimpleHook = _SummaryTemplateSimpleHook;
		string m_strSummaryTemplateRaisingEvent = _SummaryTemplateRaisingEvent;

		#endregion

		#region rule

		protected override bool DoMatch(MethodRuleArgs args)
		{
			// The prefix test runs on the raw name text, so any name beginning with those two
			// letters passes it. The word count must also be above one, which rejects a name that
			// splits into a single word.
			if (args.MethodName.Words.Count > 1 && args.MethodName.ActualName.StartsWith("On"))
				return true;
			return false;
		}

		/// <summary>
		/// Only the first parameter is examined. If its short type name, with type parameters
		/// removed, ends in "EventArgs" (for example CancelEventArgs), the event template is used.
		/// With no parameters or any other first type, the simple-hook template is used.
		/// </summary>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			// wenn event
			if (args.Parameters.Count > 0 && args.Parameters[0].TypeName.ShortNameWithoutTypeParams.EndsWith("EventArgs"))
				return Rule.GetText(this, args, m_strSummaryTemplateRaisingEvent);
			// sonst
			return Rule.GetText(this, args, m_strSummaryTemplateSimpleHook);
		}

		#endregion

		#region settings

		[Setting(DisplayText = "Simple hook.")]
		[Description("The template to be used if the method is a simple hook, i.e. is not related to an event.")]
		[Category("<summary> templates")]
		[DefaultValue(_SummaryTemplateSimpleHook)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateSimpleHook
		{
			get { return m_strSummaryTemplateSimpleHook; }
			set { m_strSummaryTemplateSimpleHook = value; }
		}

		[Setting(DisplayText = "Raises an event.")]
		[Description("The template to be used if the method raises an event.")]
		[Category("<summary> templates")]
		[DefaultValue(_SummaryTemplateRaisingEvent)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateRaisingEvent
		{
			get { return m_strSummaryTemplateRaisingEvent; }
			set { m_strSummaryTemplateRaisingEvent = value; }
		}

		#endregion
	}
}
