/*
 * Catch-all rule: it matches every method, builds the summary by turning the method name's words
 * into a sentence, and takes the returns text from a configurable template.
 */
using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using TalreLio.GhostDoc.Gui.Editors;

namespace TalreLio.GhostDoc.Rules
{
	[Rule(DisplayText = "Default documentation"), SingleInstance("{E05F9644-3D12-45b1-A8FF-CED6B95605A8}")]
	[Description("Matches any method")]
	public class MethodDefaultRule : MethodRule
	{
		#region templates

		const string _ReturnsTemplate = "";

		#endregion

		#region fields

		private string m_strReturnsTemplate = _ReturnsTemplate;

		#endregion

		#region rule

		protected override bool DoMatch(MethodRuleArgs args)
		{
			return true;
		}

		/// <summary>
		/// For a name with words W0 and W1, the result is the verb form of W0, then " the" unless
		/// W1 is listed in the configuration's NoTheWords, then " " plus the words from index 1
		/// onward, then a period. A one-word name skips the middle steps and yields only the verb
		/// form and the period.
		/// </summary>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			string summary = args.MethodName.Words.FirstAsVerbStartingSentence;

			if (args.MethodName.Words.Count > 1) 
			{
                if (!args.Configuration.NoTheWords.Contains(args.MethodName.Words[1]))
					summary += " the";

				summary += " " + args.MethodName.Words.From(1);
			}

			// The period is added in every case, including for single-word names.
			summary += ".";

			return summary;
		}

		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, m_strReturnsTemplate);
		}

		#endregion

		#region settings

		[Setting(DisplayText = "<returns>")]
		[Description("The template for the <returns> tag.")]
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
