using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Handles javascript functions with a method name starting with a 
	/// configurable set of words (e.g. "Is...", "Has...").
	/// </summary>
	/// <seealso cref="JavaScriptFunctionRule"/>
	[Rule(DisplayText="State check (Is..., Has... )")]
	[SingleInstance("{26308FDC-345A-406D-B697-A69DEE60E2B9}")]
	[Description("Matches a javascript function")]
	public class StateCheckJavaScriptFunctionRule : JavaScriptFunctionRule
	{
		/// <summary>
		/// The default value for the <see cref="SummaryTemplateWithParametersSingleWord"/> property.
		/// </summary>
		private const string _SummaryTemplateWithParametersSingleWord =
			"Determines whether the specified $(Parameters.First.Name.Words.All) $(MethodName.Words.All).";
		
		/// <summary>
		/// The default value for the <see cref="SummaryTemplateWithParametersMultipleWords"/> property.
		/// </summary>
		private const string _SummaryTemplateWithParametersMultipleWords =
			"Determines whether $(End)[$(MethodName.Words.All)] [the specified $(Parameters.First.Name.Words.All)].";

		/// <summary>
		/// The default value for the <see cref="SummaryTemplateNoParameterSingleWord"/> property.
		/// </summary>
		private const string _SummaryTemplateNoParameterSingleWord =
			"Determines whether this instance $(MethodName.Words.All).";
		
		/// <summary>
		/// The default value for the <see cref="SummaryTemplateNoParameterMultipleWords"/> property.
		/// </summary>
		private const string _SummaryTemplateNoParameterMultipleWords =
			"Determines whether $(End)[$(MethodName.Words.All)].";

		/// <summary>
		/// Tests whether the rule applies to the specified method.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// <b>True</b> if the rule applies to the specified method,
		/// otherwise <b>false</b>.
		/// </returns>
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// check whether the method starts with one of the known trigger words
			if (!TriggerWords.Contains(args.MethodName.Words.First))
			{
				// Only the first word of the name is tested, so a trigger word appearing later in
				// the name does not match.
				return false;
			}
			// The lookup uses the list's own equality, so a match depends on the case of the
			// stored trigger words and of the first word.
			return true;
		}

		/// <summary>
		/// Gets the text for the summary tag for a javascript function
		/// using the configured templates depending on the presence or absence 
		/// of parameters and the number of words in the method name.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the summary tag.
		/// </returns>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			// At least one parameter selects a template that mentions the first parameter.
			bool bWithParameters = (args.Parameters.Count > 0);
			// A count of two means the trigger word plus one more word, for example "is" and
			// "Valid"; any other count, including one or three, takes the multiple-words template.
			bool bSingleWordMethodName = args.MethodName.Words.Count == 2;
			if (bWithParameters)
			{
				if (bSingleWordMethodName)
				{
					// For a name like "isValid" with parameter "item" the default gives
					// "Determines whether the specified item valid."
					return Rule.GetText(this, args, m_strSummaryTemplateWithParametersSingleWord);
				}
				else
				{
					return Rule.GetText(this, args, m_strSummaryTemplateWithParametersMultipleWords);
				}
			}
			else
			{
				if (bSingleWordMethodName)
				{
					return Rule.GetText(this, args, m_strSummaryTemplateNoParameterSingleWord);
				}
				else
				{
					// The bracketed part of the default template is filled after the end marker,
					// so several remaining words can be rephrased together.
					return Rule.GetText(this, args, m_strSummaryTemplateNoParameterMultipleWords);
				}
			}
		}
		
		#region Settings

		/// <summary>
		/// Gets or sets the template for the "&lt;summary&gt;" tag of a
		/// javascript function with parameters with a rest method name 
		/// consisting of a single word.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the summary tag.
		/// </value>
		[Setting(DisplayText="With parameters, single word")]
		[Description("The template to be used if the javascript function has at least one parameter and the rest of the function name consists of a single word.")]
		[DefaultValue(StateCheckJavaScriptFunctionRule._SummaryTemplateWithParametersSingleWord)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		[Category("<summary> templates")]
		public string SummaryTemplateWithParametersSingleWord
		{
			get
			{
				return m_strSummaryTemplateWithParametersSingleWord;
			}
			set
			{
				m_strSummaryTemplateWithParametersSingleWord = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the template for the "&lt;summary&gt;" tag of a
		/// method with parameters with a rest method name consisting 
		/// of multiple words.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the summary tag.
		/// </value>
		[Setting(DisplayText="With parameters, multiple words")]
		[Description("The template to be used if the javascript function has at least one parameter and the rest of the function name consists of multiple words.")]
		[DefaultValue(StateCheckJavaScriptFunctionRule._SummaryTemplateWithParametersMultipleWords)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		[Category("<summary> templates")]
		public string SummaryTemplateWithParametersMultipleWords
		{
			get
			{
				return m_strSummaryTemplateWithParametersMultipleWords;
			}
			set
			{
				m_strSummaryTemplateWithParametersMultipleWords = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the template for the "&lt;summary&gt;" tag of a
		/// javascript function with no parameters with a rest method name consisting 
		/// of a single word.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the summary tag.
		/// </value>
		[Setting(DisplayText="No parameters, single word")]
		[Description("The template to be used if the javascript function has no parameters and the rest of the function name consists of a single word.")]
		[DefaultValue(StateCheckJavaScriptFunctionRule._SummaryTemplateNoParameterSingleWord)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		[Category("<summary> templates")]
		public string SummaryTemplateNoParameterSingleWord
		{
			get
			{
				return m_strSummaryTemplateNoParameterSingleWord;
			}
			set
			{
				m_strSummaryTemplateNoParameterSingleWord = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the template for the "&lt;summary&gt;" tag of a
		/// method with no parameters with a rest method name consisting 
		/// of multiple words.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the summary tag.
		/// </value>
		[Setting(DisplayText="No parameters, multiple words)")]
		[Description("The template to be used if the javascript function has no parameters and the rest of the function name consists of multiple words.")]
		[DefaultValue(StateCheckJavaScriptFunctionRule._SummaryTemplateNoParameterMultipleWords)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		[Category("<summary> templates")]
		public string SummaryTemplateNoParameterMultipleWords
		{
			get
			{
				return m_strSummaryTemplateNoParameterMultipleWords;
			}
			set
			{
				m_strSummaryTemplateNoParameterMultipleWords = value;
			}
		}

		/// <summary>
		/// Gets or sets the trigger words.
		/// </summary>
		/// <value>An <see cref="ArrayList"/>.</value>
		[Setting(DisplayText="with {0} as the first word (indicating a check for a state)", IsTrigger=true)]
		[Description("The words that trigger this rule")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.StringListEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.NonEmptyListSettingValidator")]
		public ArrayList TriggerWords
		{
			get
			{
				return m_lstTriggerWords;
			}
			set
			{
				// The existing list is cleared and refilled rather than replaced, so any reference
				// already held to the list keeps seeing the current words.
				if (object.ReferenceEquals(value, m_lstTriggerWords))
				{
					return;
				}
				m_lstTriggerWords.Clear();
				// Passing null here fails after the list has already been cleared, leaving it
				// empty.
				foreach (object objWord in value)
				{
					m_lstTriggerWords.Add(objWord);
				}
			}
		}

		#endregion Settings

		#region Vars

		/// <summary>
		/// The template for the "&lt;summary&gt;" tag of a javascript function
		/// with parameters with a rest method name consisting of a single word.
		/// </summary>
		private string m_strSummaryTemplateWithParametersSingleWord = StateCheckJavaScriptFunctionRule._SummaryTemplateWithParametersSingleWord;
		
		/// <summary>
		/// The template for the "&lt;summary&gt;" tag of a javascript function
		/// with parameters with a rest method name consisting of multiple words.
		/// </summary>
		private string m_strSummaryTemplateWithParametersMultipleWords = StateCheckJavaScriptFunctionRule._SummaryTemplateWithParametersMultipleWords;
		
		/// <summary>
		/// The template for the "&lt;summary&gt;" tag of a javascript function
		/// with no parameters with a rest method name consisting of a single word.
		/// </summary>
		private string m_strSummaryTemplateNoParameterSingleWord = StateCheckJavaScriptFunctionRule._SummaryTemplateNoParameterSingleWord;
		
		/// <summary>
		/// The template for the "&lt;summary&gt;" tag of a javascript function
		/// with no parameters with a rest method name consisting of multiple words.
		/// </summary>
		private string m_strSummaryTemplateNoParameterMultipleWords = StateCheckJavaScriptFunctionRule._SummaryTemplateNoParameterMultipleWords;

		/// <summary>
		/// The trigger words.
		/// </summary>
		private ArrayList m_lstTriggerWords = new ArrayList();

		#endregion Vars

		#region Constructors

		/// <summary>
		/// Initializes an instance of the <see cref="StateCheckJavaScriptFunctionRule"/> class
		/// and adds the words "is", "has" and "contains" to the <see cref="TriggerWords"/> collection.
		/// </summary>
		public StateCheckJavaScriptFunctionRule()
		{
			// The defaults are lower case and are added through the property getter into the list
			// created by the field initializer.
			TriggerWords.Add("is");
			TriggerWords.Add("has");
			TriggerWords.Add("contains");
		}

		#endregion Constructors
	}
}
