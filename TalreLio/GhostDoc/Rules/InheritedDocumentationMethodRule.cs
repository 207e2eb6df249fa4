/*
 * Rule that applies whenever inherited documentation exists for the method; it then copies the
 * inherited summary, returns, param and type-param texts from the args instead of generating any
 * text.
 */
using TalreLio.LorvoLor;
using System.ComponentModel;
using TalreLio.GhostDoc.Gui.Editors;

namespace TalreLio.GhostDoc.Rules
{
	[Rule(DisplayText = "Inherited documentation"), SingleInstance("{6E2E52ED-2403-40B3-9040-63B8AED08313}")]
	[Description("Matches a method for which inherited documentation is available.")]
	public class InheritedDocumentationMethodRule : MethodRule
	{
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// A null InheritedDocumentation is the only case that fails the match.
			return (args.InheritedDocumentation != null);
		}

		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			return args.InheritedSummaryTagText;
		}

		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return args.InheritedReturnsTagText;
		}

		/// <summary>
		/// Both indexed overrides pass the position straight to args, with no range check here.
		/// </summary>
		protected override string OnGetParamTagText(MethodRuleArgs args, int index)
		{
			return args.GetInheritedParamTagText(index);
		}

		protected override string OnGetTypeParamTagText(MethodRuleArgs args, int index)
		{
			return args.GetInheritedTypeParamTagText(index);
		}
	}
}
