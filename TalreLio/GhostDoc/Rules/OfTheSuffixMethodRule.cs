/*
 * Rule that matches a method whose name words allow "of the" reordering; it hands both the test
 * and the summary sentence to OfTheReordering using the configuration from the args, and it takes
 * the returns text from a configurable template.
 */
using TalreLio.LorvoLor;
using System.ComponentModel;
using System.Drawing.Design;
using TalreLio.GhostDoc.Gui.Editors;

namespace TalreLio.GhostDoc.Rules
{
	[Rule(DisplayText = "Last word triggers \"of the\" reordering"), SingleInstance("{6CB95AE0-17C9-4c79-B6CB-C91E0906E389}")]
	[Description("Matches a method with a name ending on a \"of the\" trigger word")]
	public class OfTheSuffixMethodRule : MethodRule
	{
		#region templates

		const string _ReturnsTemplate = ""; 

		#endregion

		#region fields
		
		string m_strReturnsTemplate = _ReturnsTemplate;

		#endregion

		#region rule

		protected override bool DoMatch(MethodRuleArgs args)
		{
			// DoMatch and DoGetSummaryTagText pass the same configuration and word list to
			// OfTheReordering, so the summary is built from the same words the match test
			// accepted.
			return OfTheReordering.IsPossible(args.Configuration, args.MethodName.Words, 1);
		}

		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			return OfTheReordering.GetSentence(args.Configuration, args.MethodName.Words);
		}

		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, ReturnsTemplate);
		}

		#endregion

		#region settings

		[Setting(DisplayText = "<returns>")]
		[Description("the <returns> tag.")]
		[DefaultValue(_ReturnsTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsTemplate
		{
			get { return m_strReturnsTemplate; }
			set { m_strReturnsTemplate = value; }
		}

		#endregion
	}
}
