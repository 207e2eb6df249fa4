using TalreLio.LorvoLor;
#region Using directives

using System.ComponentModel;
using System.Drawing.Design;

#endregion

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A javascript function rule for declaring a default behaviour when no other rules fit.
	/// </summary>
	[System.ComponentModel.Description("Matches any javascript function")]
	[Rule(DisplayText = ("Default documentation"))]
	[SingleInstance("{1B2457F8-E463-44A3-922A-CD6C566A3B7B}")]
	public class JavaScriptFunctionDefaultRule : JavaScriptFunctionRule
	{
		/// <summary>
		/// The private for the <see cref="ReturnsTemplate"/> property.
		/// </summary>
		private const string _ReturnsTemplate = "";

		/// <inheritdoc />
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// Accepts every function, so it acts as the fallback when no other JavaScript function
			// rule matches.
			return true;
		}

		/// <inheritdoc />
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			// Builds a sentence from the name without a template, e.g. "getValue" gives the first
			// word as a verb, then " the value.".
			string strResult = args.MethodName.Words.FirstAsVerbStartingSentence;
			if(args.MethodName.Words.Count > 1)
			{
				// Words listed in the configuration's NoTheWords suppress the inserted "the"
				// before the rest of the name.
				if(!args.Configuration.NoTheWords.Contains(args.MethodName.Words[1]))
				{
					strResult += " the";
				}
				strResult += " " + args.MethodName.Words.From(1);
			}
			// A one-word name gets only the verb and the period.
			strResult += ".";
			return strResult;
		}

		/// <inheritdoc />
		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, m_strReturnsTemplate);
		}

		/// <summary>
		/// The template for the <returns> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <returns> tag.")]
		[System.ComponentModel.DefaultValue(_ReturnsTemplate)]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<returns>"))]
		public string ReturnsTemplate
		{
			get
			{
				return m_strReturnsTemplate;
			}
			set
			{
				m_strReturnsTemplate = value;
			}
		}

		/// <summary>
		/// The private field that backs the <see cref="ReturnsTemplate"/> property.
		/// </summary>
		private string m_strReturnsTemplate = _ReturnsTemplate;
	}
}
