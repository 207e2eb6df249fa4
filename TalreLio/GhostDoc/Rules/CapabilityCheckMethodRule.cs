using TalreLio.LorvoLor;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Handles methods that start with a configurable set of words 
	/// (e.g. "Can..."); the returns tag is only generated for a bool return value.
	/// </summary>
	[Rule(DisplayText="Capability check (Can...)")]
	[Description("Matches a method with a boolean return value")]
	[SingleInstance("{CFFF472B-BEDC-4fc8-89E6-C0FDA8F1B82B}")]
	public class CapabilityCheckMethodRule : MethodRule
	{
		/// <summary>
		/// Default value of the <see cref="SummaryTemplateWithParametersSingleWord"/> property.
		/// </summary>
		private const string _SummaryTemplateWithParametersSingleWord = 
			"Determines whether this instance $(MethodName.Words.All) the specified $(Parameters.First.Name.Words.All).";

		/// <summary>
		/// Default value of the <see cref="SummaryTemplateWithParametersMultipleWords"/> property.
		/// </summary>
		private const string _SummaryTemplateWithParametersMultipleWords = 
			"Determines whether this instance $(End)[$(MethodName.Words.All)] the specified $(Parameters.First.Name.Words.All).";

		/// <summary>
		/// Default value of the <see cref="SummaryTemplateNoParameterSingleWord"/> property.
		/// </summary>
		private const string _SummaryTemplateNoParameterSingleWord = 
			"Determines whether this instance $(MethodName.Words.All).";

		/// <summary>
		/// Default value of the <see cref="SummaryTemplateNoParameterMultipleWords"/> property.
		/// </summary>
		private const string _SummaryTemplateNoParameterMultipleWords = 
			"Determines whether this instance $(End)[$(MethodName.Words.All)].";

		/// <summary>
		/// Default value of the <see cref="ReturnsBoolTemplateWithParametersSingleWord"/> property.
		/// </summary>
		private const string _ReturnsBoolTemplateWithParametersSingleWord = 
			"$(True) if this instance $(MethodName.Words.All) the specified $(Parameters.First.Name.Words.All); otherwise, $(False).";

		/// <summary>
		/// Default value of the <see cref="ReturnsBoolTemplateWithParametersMultipleWords"/> property.
		/// </summary>
		private const string _ReturnsBoolTemplateWithParametersMultipleWords = 
			"$(True) if this instance [$(MethodName.Words.All)] the specified $(Parameters.First.Name.Words.All); otherwise, $(False).";

		/// <summary>
		/// Default value of the <see cref="ReturnsBoolTemplateNoParameterSingleWord"/> property.
		/// </summary>
		private const string _ReturnsBoolTemplateNoParameterSingleWord = 
			"$(True) if this instance $(MethodName.Words.All); otherwise, $(False).";

		/// <summary>
		/// Default value of the <see cref="ReturnsBoolTemplateNoParameterMultipleWords"/> property.
		/// </summary>
		private const string _ReturnsBoolTemplateNoParameterMultipleWords = 
			"$(True) if this instance [$(MethodName.Words.All)]; otherwise, $(False).";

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
				// Only the first word of the name is tested against the trigger list.
				return false;
			}

			// The match does not look at the return type; that is checked only when the returns
			// text is built.
			return true;
		}

		/// <summary>
		/// Gets the text for the summary tag using the configured templates depending on 
		/// the presence or absence of parameters and the number of words in the method 
		/// name.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the &lt;summary/&gt; tag.
		/// </returns>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			bool bWithParameters = (args.Parameters.Count > 0);
			// A count of two means the trigger word plus one word, for example "can" and
			// "Execute"; every other count uses the multiple-words templates.
			bool bSingleWordMethodName = args.MethodName.Words.Count == 2;
			if (bWithParameters)
			{
				if (bSingleWordMethodName)
				{
					// For "canHandle" with parameter "request" the default gives "Determines
					// whether this instance can handle the specified request."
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
					return Rule.GetText(this, args, m_strSummaryTemplateNoParameterMultipleWords);
				}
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
			// check whether the method has a bool return value
			if (!TypeName.IsEqual(args.ReturnTypeName, "System.Boolean")
				 && !TypeName.IsEqual(args.ReturnTypeName, "Boolean")
				 && !TypeName.IsEqual(args.ReturnTypeName, "bool"))
			{
				// A method that does not return a boolean gets no returns text, though its summary
				// is still produced.
				return string.Empty;
			}
			// The same four-way choice as for the summary, so the returns text matches the summary
			// form.
			bool bWithParameters = (args.Parameters.Count > 0);
			bool bSingleWordMethodName = args.MethodName.Words.Count == 2;
			if (bWithParameters)
			{
				if (bSingleWordMethodName)
				{
					// For "canHandle" with parameter "request" the default gives "true if this
					// instance can handle the specified request; otherwise, false", with true and
					// false filled in by the template.
					return Rule.GetText(this, args, m_strReturnsBoolTemplateWithParametersSingleWord);
				}
				else
				{
					return Rule.GetText(this, args, m_strReturnsBoolTemplateWithParametersMultipleWords);
				}
			}
			else
			{
				if (bSingleWordMethodName)
				{
					return Rule.GetText(this, args, m_strReturnsBoolTemplateNoParameterSingleWord);
				}
				else
				{
					return Rule.GetText(this, args, m_strReturnsBoolTemplateNoParameterMultipleWords);
				}
			}
		}
		
		#region Settings

		/// <summary>
		/// Gets or sets the template for the "&lt;summary&gt;" tag of a
		/// method with parameters with a rest method name consisting 
		/// of a single word.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the summary tag.
		/// </value>
		[Setting(DisplayText="With parameters, single word")]
		[Category("<summary> templates")]
		[Description("The template to be used for the <summary> tag if the method has at least one parameter and only one word follows the first word of the name.")]
		[DefaultValue(CapabilityCheckMethodRule._SummaryTemplateWithParametersSingleWord)]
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
		[Category("<summary> templates")]
		[Description("The template to be used for the <summary> tag if the method has at least one parameter and multiple words follow the first word of the name.")]
		[DefaultValue(CapabilityCheckMethodRule._SummaryTemplateWithParametersMultipleWords)]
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
		/// method with no parameters with a rest method name consisting 
		/// of a single word.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the summary tag.
		/// </value>
		[Setting(DisplayText="No parameters, single word")]
		[Category("<summary> templates")]
		[Description("The template to be used for the <summary> tag if the method has no parameters and only one word follows the first word of the name.")]
		[DefaultValue(CapabilityCheckMethodRule._SummaryTemplateNoParameterSingleWord)]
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
		[Setting(DisplayText="No parameters, multiple words")]
		[Category("<summary> templates")]
		[Description("The template to be used for the <summary> tag if the method has no parameters and multiple words follow the first word of the name.")]
		[DefaultValue(CapabilityCheckMethodRule._SummaryTemplateNoParameterMultipleWords)]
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
		/// Gets or sets the template for the "&lt;returns&gt;" tag of a
		/// method with parameters with a rest method name consisting 
		/// of a single word.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the returns tag.
		/// </value>
		[Setting(DisplayText="With parameters, single word")]
		[Category("<returns> templates")]
		[Description("The template to be used for the <returns> tag if the method has at least one parameter and only one word follows the first word of the name.")]
		[DefaultValue(CapabilityCheckMethodRule._ReturnsBoolTemplateWithParametersSingleWord)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsBoolTemplateWithParametersSingleWord
		{
			get
			{
				return m_strReturnsBoolTemplateWithParametersSingleWord;
			}
			set
			{
				m_strReturnsBoolTemplateWithParametersSingleWord = value;
			}
		}

		/// <summary>
		/// Gets or sets the template for the "&lt;returns&gt;" tag of a
		/// method with parameters with a rest method name consisting 
		/// of multiple words.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the returns tag.
		/// </value>
		[Setting(DisplayText="With parameters, multiple words")]
		[Category("<returns> templates")]
		[Description("The template to be used for the <returns> tag if the method has at least one parameter and multiple words follow the first word of the name.")]
		[DefaultValue(CapabilityCheckMethodRule._ReturnsBoolTemplateWithParametersMultipleWords)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsBoolTemplateWithParametersMultipleWords
		{
			get
			{
				return m_strReturnsBoolTemplateWithParametersMultipleWords;
			}
			set
			{
				m_strReturnsBoolTemplateWithParametersMultipleWords = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the template for the "&lt;returns&gt;" tag of a
		/// method with no parameters with a rest method name consisting 
		/// of a single word.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the returns tag.
		/// </value>
		[Setting(DisplayText="No parameters, single word")]
		[Category("<returns> templates")]
		[Description("The template to be used for the <returns> tag if the method has no parameters and only one word follows the first word of the name.")]
		[DefaultValue(CapabilityCheckMethodRule._ReturnsBoolTemplateNoParameterSingleWord)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsBoolTemplateNoParameterSingleWord
		{
			get
			{
				return m_strReturnsBoolTemplateNoParameterSingleWord;
			}
			set
			{
				m_strReturnsBoolTemplateNoParameterSingleWord = value;
			}
		}

		/// <summary>
		/// Gets or sets the template for the "&lt;returns&gt;" tag of a
		/// method with no parameters with a rest method name consisting 
		/// of multiple words.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value containing the template for the returns tag.
		/// </value>
		[Setting(DisplayText="No parameters, multiple words")]
		[Category("<returns> templates")]
		[Description("The template to be used for the <returns> tag if the method has no parameters and multiple words follow the first word of the name.")]
		[DefaultValue(CapabilityCheckMethodRule._ReturnsBoolTemplateNoParameterMultipleWords)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsBoolTemplateNoParameterMultipleWords
		{
			get
			{
				return m_strReturnsBoolTemplateNoParameterMultipleWords;
			}
			set
			{
				m_strReturnsBoolTemplateNoParameterMultipleWords = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the trigger words.
		/// </summary>
		/// <value>An <see cref="ArrayList"/>.</value>
		[Setting(DisplayText="with {0} as the first word (indicating a check for a capability)", IsTrigger=true)]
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
				// The list is cleared and refilled in place, so references already held to it stay
				// current.
				if (object.ReferenceEquals(value, m_lstTriggerWords))
				{
					return;
				}
				m_lstTriggerWords.Clear();
				// A null value fails here after the list has been cleared, leaving no trigger
				// words.
				foreach (object objWord in value)
				{
					m_lstTriggerWords.Add(objWord);
				}
			}
		}

		#endregion Settings

		#region Vars

		/// <summary>
		/// The template for the "&lt;summary&gt;" tag of a method
		/// with parameters with a rest method name consisting of a single word.
		/// </summary>
		private string m_strSummaryTemplateWithParametersSingleWord = _SummaryTemplateWithParametersSingleWord;
		
		/// <summary>
		/// The template for the "&lt;summary&gt;" tag of a method
		/// with parameters with a rest method name consisting of multiple words.
		/// </summary>
		private string m_strSummaryTemplateWithParametersMultipleWords = _SummaryTemplateWithParametersMultipleWords;
		
		/// <summary>
		/// The template for the "&lt;summary&gt;" tag of a method
		/// with no parameters with a rest method name consisting of a single word.
		/// </summary>
		private string m_strSummaryTemplateNoParameterSingleWord = _SummaryTemplateNoParameterSingleWord;
		
		/// <summary>
		/// The template for the "&lt;summary&gt;" tag of a method
		/// with no parameters with a rest method name consisting of multiple words.
		/// </summary>
		private string m_strSummaryTemplateNoParameterMultipleWords = _SummaryTemplateNoParameterMultipleWords;
		
		/// <summary>
		/// The template for the "&lt;returns&gt;" tag of a method
		/// with parameters with a rest method name consisting of a single word.
		/// </summary>
		private string m_strReturnsBoolTemplateWithParametersSingleWord = _ReturnsBoolTemplateWithParametersSingleWord;
		
		/// <summary>
		/// The template for the "&lt;returns&gt;" tag of a method
		/// with parameters with a rest method name consisting of multiple words.
		/// </summary>
		private string m_strReturnsBoolTemplateWithParametersMultipleWords = _ReturnsBoolTemplateWithParametersMultipleWords;
		
		/// <summary>
		/// The template for the "&lt;returns&gt;" tag of a method
		/// with no parameters with a rest method name consisting of a single word.
		/// </summary>
		private string m_strReturnsBoolTemplateNoParameterSingleWord = _ReturnsBoolTemplateNoParameterSingleWord;
		
		/// <summary>
		/// The template for the "&lt;returns&gt;" tag of a method
		/// with no parameters with a rest method name consisting of multiple words.
		/// </summary>
		private string m_strReturnsBoolTemplateNoParameterMultipleWords = _ReturnsBoolTemplateNoParameterMultipleWords;
		/// <summary>
		/// The trigger words.
		/// </summary>
		private ArrayList m_lstTriggerWords = new ArrayList();

		#endregion Vars

		#region Constructors

		/// <summary>
		/// Initializes an instance of the <see cref="CapabilityCheckMethodRule"/> class
		/// and adds the word "Can" to the <see cref="TriggerWords"/> collection.
		/// </summary>
		public CapabilityCheckMethodRule()
		{
			// Only "can" is added by default, in lower case.
			TriggerWords.Add("can");
		}

		#endregion Constructors
	}
}
