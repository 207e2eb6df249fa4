using TalreLio.LorvoLor;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

using TalreLio.CodeObjectModel.TypeScript;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Matches a TypeScript method.
	/// </summary>
	[Rule(DisplayText = "State check (Is..., Has... )")]
	[Description("Matches a TypeScript method")]
	[SingleInstance("{B1B442C5-DB57-48E9-B607-BBEC21C5894E}")]
	public class StateCheckTypeScriptMethodRule : TypeScriptMethodRule
	{
		#region Fields
		
		private const string _SummaryTemplateWithParametersSingleWord =
			"Determines whether the specified $(Parameters.First.Name.Words.All) " +
			"$(MethodName.Words.All).";
	
		private const string _SummaryTemplateWithParametersMultipleWords =
			"Determines whether " + 
			"$(End)[$(MethodName.Words.All)] " + 
			"[the specified $(Parameters.First.Name.Words.All)].";

		private const string _SummaryTemplateNoParameterSingleWord =
			"Determines whether this instance $(MethodName.Words.All).";

		private const string _SummaryTemplateNoParameterMultipleWords =
			"Determines whether $(End)[$(MethodName.Words.All)].";
		
		private string m_strSummaryTemplateWithParametersSingleWord =
			_SummaryTemplateWithParametersSingleWord;
			
		private string m_strSummaryTemplateWithParametersMultipleWords =
			_SummaryTemplateWithParametersMultipleWords;

		private string m_strSummaryTemplateNoParameterSingleWord =
			_SummaryTemplateNoParameterSingleWord;

		private string m_strSummaryTemplateNoParameterMultipleWords =
			_SummaryTemplateNoParameterMultipleWords;
		
		/// <summary>
		/// The list instance is created once and never replaced; the TriggerWords setter refills it
		/// in place.
		/// </summary>
		private ArrayList m_lstTriggerWords = new ArrayList();
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Default constructor with no parameters for serialization.
		/// </summary>
		public StateCheckTypeScriptMethodRule()
		{
			// Default trigger words, stored in lower case. Contains compares each entry with the
			// first word as returned by Words.First, so entries must match that word form exactly.
			TriggerWords.Add("is");
			TriggerWords.Add("has");
            TriggerWords.Add("contains");
		}
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Checks whether the rule matches the specified arguments.
		/// </summary>
		/// <param name="args">The arguments to check.</param>
		/// <returns>True if the rule matches the specified arguments; 
		/// false otherwise.</returns>
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// The first word of the function name is one of the trigger words.
			if (!TriggerWords.Contains(args.MethodName.Words.First))
			{
				// An empty or non-matching first word rejects the method.
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Gets the text for the summary tag.
		/// </summary>
		/// <param name="args">The arguments to process.</param>
		/// <returns>The text for the summary tag.</returns>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
            // If the method has at least one parameter
            if (args.Parameters.Count > 0)
			{
				// If the method name without the state check word 
				// consists of exactly one word
				if (args.MethodName.Words.Count == 2)
				{
                    return GetText(this, args, m_strSummaryTemplateWithParametersSingleWord);
				}
				else
				{
                    // Three or more words, e.g. "hasChildNodes", use the multiple-words template,
                    // which adds "the specified" plus the parameter name after the name words.
                    return GetText(this, args, m_strSummaryTemplateWithParametersMultipleWords);
				}
			}
			else
			{
				// If the method name without the state check word 
				// consists of exactly one word
				if (args.MethodName.Words.Count == 2)
				{
                    // With no parameters, "isValid" reads "Determines whether this instance is
                    // valid."
                    return GetText(this, args, m_strSummaryTemplateNoParameterSingleWord);
				}
				else
				{
                    // Also used when the name has fewer than two words; only a count of exactly
                    // two selects the single-word template.
                    return GetText(this, args, m_strSummaryTemplateNoParameterMultipleWords);
				}
			}
		}
		
		#endregion
		
		#region Properties

		#region Setting rendering

		/// <summary>
		/// Gets or sets the template to be used if the TypeScript method 
		/// has at least one parameter and the rest of the function name consists of a 
		/// single word.
		/// </summary>
		[Setting(
			DisplayText = "With parameters, single word")]
		[Description("The template to be used if the TypeScript method has at " + 
			"least one parameter and the rest of the function name consists of " + 
			"a single word.")]
		[DefaultValue(_SummaryTemplateWithParametersSingleWord)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		[Category("<summary> templates")]
		public string SummaryTemplateWithParametersSingleWord
		{
			// These settings use the non-empty validator, so an empty summary template is rejected
			// in the editor.
			get { return m_strSummaryTemplateWithParametersSingleWord; }
			set	{ m_strSummaryTemplateWithParametersSingleWord = value; }
		}
		
		/// <summary>
		/// Gets or sets the template to be used if the TypeScript method 
		/// has at least one parameter and the rest of the function name consists of 
		/// multiple words.
		/// </summary>
		[Setting(
			DisplayText = "With parameters, multiple words")]
		[Description("The template to be used if the TypeScript method has at " + 
			"least one parameter and the rest of the function name consists of " + 
			"multiple words.")]
		[DefaultValue(_SummaryTemplateWithParametersMultipleWords)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		[Category("<summary> templates")]
		public string SummaryTemplateWithParametersMultipleWords
		{
			get { return m_strSummaryTemplateWithParametersMultipleWords; }
			set	{ m_strSummaryTemplateWithParametersMultipleWords = value; }
		}

		/// <summary>
		/// Gets or sets the template to be used if the TypeScript method 
		/// has no parameters and the rest of the function name consists of a 
		/// single word.
		/// </summary>
		[Setting(DisplayText = "No parameters, single word")]
		[Description("The template to be used if the TypeScript method has no " + 
			"parameters and the rest of the function name consists of a single " + 
			"word.")]
		[DefaultValue(_SummaryTemplateNoParameterSingleWord)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		[Category("<summary> templates")]
		public string SummaryTemplateNoParameterSingleWord
		{
			get { return m_strSummaryTemplateNoParameterSingleWord; }
			set	{ m_strSummaryTemplateNoParameterSingleWord = value; }
		}
		
		/// <summary>
		/// Gets or sets the template to be used if the TypeScript method 
		/// has no parameters and the rest of the function name consists of 
		/// multiple words.
		/// </summary>
		[Setting(DisplayText = "No parameters, multiple words)")]
		[Description("The template to be used if the TypeScript method has no " +
			"parameters and the rest of the function name consists of " + 
			"multiple words.")]
		[DefaultValue(_SummaryTemplateNoParameterMultipleWords)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.NonEmptyStringSettingValidator")]
		[Category("<summary> templates")]
		public string SummaryTemplateNoParameterMultipleWords
		{
			get { return m_strSummaryTemplateNoParameterMultipleWords; }
			set	{ m_strSummaryTemplateNoParameterMultipleWords = value; }
		}

		#endregion

		#region Match conditions

		/// <summary>
		/// Gets or sets the words that trigger this rule.
		/// </summary>
		/// <value>The words that trigger this rule.</value>
		[Setting(DisplayText = "with {0} as the first word " + 
			"(indicating a check for a state)", IsTrigger = true)]
		[Description("The words that trigger this rule")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.StringListEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.NonEmptyListSettingValidator")]
		public ArrayList TriggerWords
		{
			// The getter returns the live list, so callers that add to it change what DoMatch
			// accepts.
			get {return m_lstTriggerWords;}
			set 
			{
				// The existing list is cleared and refilled element by element instead of being
				// replaced, so the same list instance stays in use.
				if (object.ReferenceEquals(value, m_lstTriggerWords))
				{
					return;
				}
				m_lstTriggerWords.Clear();
				foreach (object objWord in value)
				{
					m_lstTriggerWords.Add(objWord);
				}
			}
		}
		
		#endregion

		#endregion
	}
}
