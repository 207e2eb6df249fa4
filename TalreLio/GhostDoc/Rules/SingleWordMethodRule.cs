/*
 * Rule for methods whose name is a single word. It builds the summary from one of two templates
 * depending on whether the method has parameters, and the returns text from a third. All three
 * templates can be changed by the user, with the constants as defaults.
 */
using TalreLio.LorvoLor;
using System.ComponentModel;
using System.Drawing.Design;
using TalreLio.GhostDoc.Gui.Editors;

namespace TalreLio.GhostDoc.Rules
{
	[Rule(DisplayText = "Name consists of a single word"), SingleInstance("{F0B391CF-F016-43f4-BACA-4D27797C8F38}")]
	[Description("Matches a method with a name consisting of a single word")]
	public class SingleWordMethodRule : MethodRule
	{
		#region templates

		/// <summary>
		/// Rule.GetText expands these placeholders against the method's args. The default
		/// with-parameters template refers only to Parameters.First, so any parameters after the
		/// first do not appear in that summary.
		/// </summary>
		const string _SummaryTemplateNoParameter = "$(MethodName.Words.FirstAsVerbStartingSentence) this instance.";
		const string _SummaryTemplateWithParameters = "$(MethodName.Words.FirstAsVerbStartingSentence) the specified $(Parameters.First.Name.Words.All).";
				const string _ReturnsTemplate = ""; 

		#endregion

		#region fields

		string m_strSummaryTemplateNoParameter = _SummaryTemplateNoParameter;
		string m_strSummaryTemplateWithParameters = _SummaryTemplateWithParameters;
		string m_strReturnsTemplate = _ReturnsTemplate;

		#endregion

		#region rule

		/// <summary>
		/// Only a word count above one is rejected, so a count of zero matches as well as a count
		/// of one.
		/// </summary>
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// if more than one word
			if (args.MethodName.Words.Count > 1)
				return false;
			// else
			return true;
		}

		/// <summary>
		/// A method with zero parameters uses the no-parameter template, and one with any number of
		/// parameters above zero uses the with-parameters template. For example, a parameterless
		/// Close() and Close(bool force) get different templates even though both names are the
		/// single word Close.
		/// </summary>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			// without parameters
			if (args.Parameters.Count == 0)
				return Rule.GetText(this, args, m_strSummaryTemplateNoParameter);
			// with parameters
			return Rule.GetText(this, args, m_strSummaryTemplateWithParameters);
		}

		/// <summary>
		/// Expands the template read through ReturnsTemplate, whose getter returns
		/// m_strReturnsTemplate.
		/// </summary>
		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, ReturnsTemplate);
		}

		#endregion

		#region settings

		/// <summary>
		/// Each setting's DefaultValue is the same constant that initializes its field, so changing
		/// one without the other makes the displayed default differ from the starting value.
		/// </summary>
		[Setting(DisplayText = "<summary> (no parameters)")]
		[Description("The template to be used if the method does not have parameters.")]
		[DefaultValue(_SummaryTemplateNoParameter)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateNoParameter
		{
			get { return m_strSummaryTemplateNoParameter; }
			set { m_strSummaryTemplateNoParameter = value; }
		}

		[Setting(DisplayText = "<summary> (with parameters)")]
		[Description("The template to be used if the method has at least one parameter.")]
		[DefaultValue(_SummaryTemplateWithParameters)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateWithParameters
		{
			get { return m_strSummaryTemplateWithParameters; }
			set { m_strSummaryTemplateWithParameters = value; }
		}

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
