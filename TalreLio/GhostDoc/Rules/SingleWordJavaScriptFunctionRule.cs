using TalreLio.LorvoLor;
using System.ComponentModel;
using System.Drawing.Design;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Handles javascript functions with a name consisting of a single word.
	/// </summary>
	[Rule(DisplayText="Name consists of a single word")]
	[SingleInstance("{A1552A23-C4BA-48B1-A569-E7A8A1269A1D}")]
	[Description("Matches a javascript function with a name consisting of a single word")]
	public class SingleWordJavaScriptFunctionRule : JavaScriptFunctionRule
	{
		/// <summary>
		/// Default value for the <see cref="SummaryTemplateNoParameter"/> property.
		/// </summary>
		private const string _SummaryTemplateNoParameter = 
			"$(MethodName.Words.FirstAsVerbStartingSentence) this instance.";

		/// <summary>
		/// Default value for the <see cref="SummaryTemplateWithParameters"/> property.
		/// </summary>
		private const string _SummaryTemplateWithParameters = 
			"$(MethodName.Words.FirstAsVerbStartingSentence) the specified $(Parameters.First.Name.Words.All).";

		/// <summary>
		/// Default value for the <see cref="ReturnsTemplate"/> property.
		/// </summary>
		private const string _ReturnsTemplate = "";
		
		/// <summary>
		/// Tests whether the rule applies to the specified function.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// True if the rule applies to the specified function, false otherwise.
		/// </returns>
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// A name of zero or one word matches; only names split into two or more words are
			// rejected.
			if (args.MethodName.Words.Count > 1)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Gets the text for the summary tag of a javascript function
		/// using the configured templates depending on the parameters
		/// passed to the javascript function.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The summary tag text.
		/// </returns>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			// check whether the javascript function takes any parameters
			if (args.Parameters.Count == 0)
			{
				// Functions without parameters use the template that speaks of "this instance"
				// because there is no parameter name to fill in.
				return Rule.GetText(this, args, m_strSummaryTemplateNoParameter);
			}
			else
			{
				// Only the first parameter's name is used by the default template, so a function
				// with several parameters still yields one phrase.
				return Rule.GetText(this, args, m_strSummaryTemplateWithParameters);
			}
		}

		/// <summary>
		/// Gets the text for the returns tag.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the returns tag.
		/// </returns>
		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			// The default returns template is empty, so unless a user sets one this rule adds no
			// returns text.
			return Rule.GetText(this, args, m_strReturnsTemplate);
		}

		#region Settings

		/// <summary>
		/// Gets or sets the template for the "&lt;summary&gt;" tag if the
		/// javascript function takes no parameters.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value representing the template of the 
		/// summary tag of a javascript function with no parameters.
		/// </value>
		[Setting(DisplayText="<summary> (no parameters)")]
		[Description("The template to be used if the javascript function does not have parameters.")]
		[DefaultValue(SingleWordJavaScriptFunctionRule._SummaryTemplateNoParameter)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateNoParameter
		{
			get
			{
				return m_strSummaryTemplateNoParameter;
			}
			set
			{
				// The value is stored as given; checking it falls to the template validator named
				// in the attributes.
				m_strSummaryTemplateNoParameter = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the template for the "&lt;summary&gt;" tag if the
		/// javascript function takes parameters.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value representing the template of the 
		/// summary tag of a javascript function with parameters.
		/// </value>
		[Setting(DisplayText="<summary> (with parameters)")]
		[Description("The template to be used if the javascript function has at least one parameter.")]
		[DefaultValue(SingleWordJavaScriptFunctionRule._SummaryTemplateWithParameters)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateWithParameters
		{
			get
			{
				return m_strSummaryTemplateWithParameters;
			}
			set
			{
				m_strSummaryTemplateWithParameters = value;
			}
		}

		/// <summary>
		/// Gets or sets the template for the "&lt;returns&gt;" tag of a
		/// javascript functions.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value representing the template of the 
		/// &lt;returns&gt; tag.
		/// </value>
		[Setting(DisplayText="<returns>")]
		[Description("The template for the <returns> tag.")]
		[DefaultValue(SingleWordJavaScriptFunctionRule._ReturnsTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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

		#endregion Settings

		#region Vars

		/// <summary>
		/// The template for the "&lt;summary&gt;" tag if the javascript function takes no parameters.
		/// </summary>
		private string m_strSummaryTemplateNoParameter = SingleWordJavaScriptFunctionRule._SummaryTemplateNoParameter;

		/// <summary>
		/// The template for the "&lt;summary&gt;" tag if the javascript function takes parameters.
		/// </summary>
		private string m_strSummaryTemplateWithParameters = SingleWordJavaScriptFunctionRule._SummaryTemplateWithParameters;
		
		/// <summary>
		/// The template for the &lt;returns&gt; tag.
		/// </summary>
		private string m_strReturnsTemplate = SingleWordJavaScriptFunctionRule._ReturnsTemplate;
		
		#endregion Vars
	}
}
