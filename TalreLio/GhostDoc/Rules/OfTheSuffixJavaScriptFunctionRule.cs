using TalreLio.LorvoLor;
#region Using directives

using System.ComponentModel;
using System.Drawing.Design;

#endregion

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A javascript function rule for javascript functions with a name ending with a trigger word,
	/// followed by "of" and another noun, e.g. "VersionOfObject", "ReferenceToCustomer".
	/// </summary>
	[System.ComponentModel.Description(
		"Matches a javascript function with a name ending on a \"of the\" trigger word")]
	[Rule(DisplayText = ("Last word triggers \"of the\" reordering"))]
	[SingleInstance("{1592B75D-3633-475F-B20B-F87B0A21FF74}")]
	public class OfTheSuffixJavaScriptFunctionRule : JavaScriptFunctionRule
	{
		/// <summary>
		/// The private for the <see cref="ReturnsTemplate"/> property.
		/// </summary>
		private const string _ReturnsTemplate = "";

		/// <inheritdoc />
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// The final argument 1 is passed to OfTheReordering.IsPossible together with the name
			// words and the configuration; whether the reordering applies is decided there.
			return OfTheReordering.IsPossible(args.Configuration, args.MethodName.Words, 1);
		}

		/// <inheritdoc />
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			// The summary is built from the reordered name words without any user template.
			return OfTheReordering.GetSentence(args.Configuration, args.MethodName.Words);
		}

		/// <inheritdoc />
		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, ReturnsTemplate);
		}

		/// <summary>
		/// The template for the <returns> tag.
		/// </summary>
		[System.ComponentModel.Description("the <returns> tag.")]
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
