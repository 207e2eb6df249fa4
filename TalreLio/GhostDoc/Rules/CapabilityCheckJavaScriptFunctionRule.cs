using TalreLio.LorvoLor;
#region Using directives

using System.ComponentModel;
using System.Drawing.Design;

#endregion

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A javascript function rule rule for JavaScript functions with the word "can" at the beginning.
	/// </summary>
	[System.ComponentModel.Description("Matches a javascript function")]
	[Rule(DisplayText = ("Capability check (Can...)"))]
	[SingleInstance("{70CC85C0-96AE-4360-BA1D-159C82688EFB}")]
	public class CapabilityCheckJavaScriptFunctionRule : JavaScriptFunctionRule
	{
		/// <summary>
		/// The default value for the <see cref="SummaryTemplateWithParametersSingleWord"/> property.
		/// </summary>
		private const string _SummaryTemplateWithParametersSingleWord =
			"Determines whether this instance $(MethodName.Words.All)" +
			" the specified $(Parameters.First.Name.Words.All).";
		/// <summary>
		/// The default value for the <see cref="SummaryTemplateWithParametersMultipleWords"/> property.
		/// </summary>
		private const string _SummaryTemplateWithParametersMultipleWords =
			"Determines whether this instance $(End)[$(MethodName.Words.All)]" +
			" the specified $(Parameters.First.Name.Words.All).";
		/// <summary>
		/// The default value for the <see cref="SummaryTemplateNoParameterSingleWord"/> property.
		/// </summary>
		private const string _SummaryTemplateNoParameterSingleWord =
			"Determines whether this instance $(MethodName.Words.All).";
		/// <summary>
		/// The default value for the <see cref="SummaryTemplateNoParameterMultipleWords"/> property.
		/// </summary>
		private const string _SummaryTemplateNoParameterMultipleWords =
			"Determines whether this instance $(End)[$(MethodName.Words.All)].";

		/// <inheritdoc />
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// Only the first word of the function name is tested, so "canEdit" matches through the
			// default trigger word "can" while "editCan" does not.
			if(!TriggerWords.Contains(args.MethodName.Words.First))
			{
				return false;
			}
			return true;
		}

		/// <inheritdoc />
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			// Four templates cover the product of two questions: whether the function has
			// parameters, and whether the name has exactly two words.
			if(args.Parameters.Count > 0)
			{
				// Two words means the trigger word plus one following word, e.g. "canEdit"; three
				// or more, e.g. "canEditItem", take the multiple-words template.
				if(args.MethodName.Words.Count == 2)
				{
					return Rule.GetText(this, args, SummaryTemplateWithParametersSingleWord);
				}
				else
				{
					return Rule.GetText(this, args, SummaryTemplateWithParametersMultipleWords);
				}
			}
			else
			{
				// Same word-count split as above for functions with no parameters; the
				// multiple-words default wraps the rest of the name in $(End)[...].
				if(args.MethodName.Words.Count == 2)
				{
					return Rule.GetText(this, args, SummaryTemplateNoParameterSingleWord);
				}
				else
				{
					return Rule.GetText(this, args, SummaryTemplateNoParameterMultipleWords);
				}
			}
		}

		/// <summary>
		/// The template to be used for the <summary> tag if the javascript function has at least one parameter and
		/// only one word follows the first word of the name.
		/// </summary>
		[System.ComponentModel.Category("<summary> templates")]
		[System.ComponentModel.Description("The template to be used for the <summary> tag if the javascript " +
			"function has at least one parameter and only one word follows the first word of the name.")]
		[System.ComponentModel.DefaultValue(_SummaryTemplateWithParametersSingleWord)]
		[Setting(DisplayText = ("With parameters, single word"))]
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
		/// The template to be used for the <summary> tag if the javascript function has at least one parameter and
		/// multiple words follow the first word of the name.
		/// </summary>
		[System.ComponentModel.Category("<summary> templates")]
		[System.ComponentModel.Description("The template to be used for the <summary> tag if the javascript " +
			"function has at least one parameter and multiple words follow the first word of the name.")]
		[System.ComponentModel.DefaultValue(_SummaryTemplateWithParametersMultipleWords)]
		[Setting(DisplayText = ("With parameters, multiple words"))]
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
		/// The template to be used for the <summary> tag if the javascript function has no parameters and
		/// only one word follows the first word of the name.
		/// </summary>
		[System.ComponentModel.Category("<summary> templates")]
		[System.ComponentModel.Description("The template to be used for the <summary> tag if the javascript " +
			"function has no parameters and only one word follows the first word of the name.")]
		[System.ComponentModel.DefaultValue(_SummaryTemplateNoParameterSingleWord)]
		[Setting(DisplayText = ("No parameters, single word"))]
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
		/// The template to be used for the <summary> tag if the javascript function has no parameters and
		/// multiple words follow the first word of the name.
		/// </summary>
		[System.ComponentModel.Category("<summary> templates")]
		[System.ComponentModel.Description("The template to be used for the <summary> tag if the javascript " +
			"function has no parameters and multiple words follow the first word of the name.")]
		[System.ComponentModel.DefaultValue(_SummaryTemplateNoParameterMultipleWords)]
		[Setting(DisplayText = ("No parameters, multiple words"))]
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
		/// The words that trigger this rule.
		/// </summary>
		[System.ComponentModel.Description("The words that trigger this rule")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.StringListEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.NonEmptyListSettingValidator"
		)]
		[Setting(DisplayText = ("with {0} as the first word (indicating a check for a capability)"), IsTrigger = (true))]
		public System.Collections.ArrayList TriggerWords
		{
			get
			{
				return m_lstTriggerWords;
			}
			set
			{
				// The list is refilled in place rather than replaced, so the object that
				// TriggerWords returns keeps its identity across assignments.
				if(object.ReferenceEquals(value, m_lstTriggerWords))
				{
					return;
				}
				m_lstTriggerWords.Clear();
				// A null value throws here after the list has already been cleared, leaving the
				// rule with no trigger words.
				foreach(object objWord in value)
				{
					m_lstTriggerWords.Add(objWord);
				}
			}
		}

		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplateWithParametersSingleWord"/> property.
		/// </summary>
		private string m_strSummaryTemplateWithParametersSingleWord =
			_SummaryTemplateWithParametersSingleWord;
		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplateWithParametersMultipleWords"/> property.
		/// </summary>
		private string m_strSummaryTemplateWithParametersMultipleWords =
			_SummaryTemplateWithParametersMultipleWords;
		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplateNoParameterSingleWord"/> property.
		/// </summary>
		private string m_strSummaryTemplateNoParameterSingleWord = _SummaryTemplateNoParameterSingleWord;
		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplateNoParameterMultipleWords"/> property.
		/// </summary>
		private string m_strSummaryTemplateNoParameterMultipleWords = _SummaryTemplateNoParameterMultipleWords;

		/// <summary>
		/// The private field that backs the <see cref="TriggerWords"/> property.
		/// </summary>
		private System.Collections.ArrayList m_lstTriggerWords = new System.Collections.ArrayList();

		/// <summary>
		/// Constructor.
		/// </summary>
		public CapabilityCheckJavaScriptFunctionRule()
		{
			// Seeds the default trigger word; a later assignment to TriggerWords replaces it,
			// since the setter clears the list first.
			TriggerWords.Add(("can"));
		}
	}
}
