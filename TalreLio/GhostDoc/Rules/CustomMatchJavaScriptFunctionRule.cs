using TalreLio.LorvoLor;
#region Using directives

using System.Drawing.Design;

#endregion

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A rule for positional overrides allowing matching against javascript function signatures.
	/// </summary>
	[System.ComponentModel.Description("Matches a method with")]
	[Rule(DisplayText = ("Custom match of method signature"))]
	[MultipleInstances]
	public class CustomMatchJavaScriptFunctionRule : JavaScriptFunctionRule
	{
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _MatchConditionAny = "<any>";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _SummaryTemplate = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _ReturnsTemplate = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _ParameterTemplate0 = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _ParameterTemplate1 = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _ParameterTemplate2 = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _ParameterTemplate3 = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _ParameterTemplate4 = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _InheritdocTemplate = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _AuthorTemplate = "";
		/// <summary>
		/// The default value for template strings.
		/// </summary>
		private const string _RemarksTemplate = "";

		/// <summary>
		/// Gets the template of the parameter at given index.
		/// </summary>
		/// <param name="index">The index of the parameter.</param>
		/// <returns>The template for parameter at index.</returns>
		private string GetParameterTemplate(int index)
		{
			// Only parameters 0 to 4 have templates; any other index gets an empty string, which
			// OnGetParamTagText treats as "fall back to the base text".
			switch(index)
			{
			case 0:
				return m_strParameterTemplate0;
			case 1:
				return m_strParameterTemplate1;
			case 2:
				return m_strParameterTemplate2;
			case 3:
				return m_strParameterTemplate3;
			case 4:
				return m_strParameterTemplate4;
			default:
				return string.Empty;
			}
		}

		/// <inheritdoc />
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// All conditions must hold; the checks run in the order return type, method name, then
			// parameters, and the first failure rejects the function.
			if(!TypeName.IsMatch(args.ReturnTypeName, m_objReturnTypeCondition))
			{
				return false;
			}
			if(!MethodName.IsMatch(args.MethodName, m_objMethodNameCondition))
			{
				return false;
			}
			// A parameter condition is checked only when the function actually has that parameter,
			// so a function with fewer parameters is never rejected by the conditions for missing
			// positions.
			if(args.Parameters.Count > 0 && !m_objParameterConditions0.Match(args.Parameters[0]))
			{
				return false;
			}
			if(args.Parameters.Count > 1 && !m_objParameterConditions1.Match(args.Parameters[1]))
			{
				return false;
			}
			if(args.Parameters.Count > 2 && !m_objParameterConditions2.Match(args.Parameters[2]))
			{
				return false;
			}
			if(args.Parameters.Count > 3 && !m_objParameterConditions3.Match(args.Parameters[3]))
			{
				return false;
			}
			// Parameters beyond index 4 are never checked, so any extra parameters are accepted
			// whatever they are.
			if(args.Parameters.Count > 4 && !m_objParameterConditions4.Match(args.Parameters[4]))
			{
				return false;
			}
			return true;
		}

		/// <inheritdoc />
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, SummaryTemplate);
		}

		/// <inheritdoc />
		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, ReturnsTemplate);
		}

		/// <inheritdoc />
		protected override string DoGetInheritdocTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, InheritdocTemplate);
		}

		/// <inheritdoc />
		protected override string DoGetAuthorTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, AuthorTemplate);
		}

		/// <inheritdoc />
		protected override string DoGetRemarksTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, RemarksTemplate);
		}

		/// <inheritdoc />
		protected override string OnGetParamTagText(MethodRuleArgs args, int index)
		{
			// The template is filled once, and that result is returned as is when it yields any
			// text.
			string strTemplate = Rule.GetText(this, args, GetParameterTemplate(index));
			// An empty result, including an unset template or an index above 4, falls back to the
			// base class parameter text instead of writing an empty tag.
			if(strTemplate.Length > 0)
			{
				return strTemplate;
			}
			else
			{
				return base.OnGetParamTagText(args, index);
			}
		}

		/// <summary>
		/// The template for the <summary> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <summary> tag.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<summary>"))]
		public string SummaryTemplate
		{
			get
			{
				return m_strSummaryTemplate;
			}
			set
			{
				m_strSummaryTemplate = value;
			}
		}
		/// <summary>
		/// The template for the <returns> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <returns> tag.")]
		[System.ComponentModel.DefaultValue("")]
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
		/// The template for the <inheritdoc /> tag.
		/// </summary>
		[System.ComponentModel.Description(
			"The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<inheritdoc />"))]
		public string InheritdocTemplate
		{
			get
			{
				return m_strInheritdocTemplate;
			}
			set
			{
				m_strInheritdocTemplate = value;
			}
		}
		/// <summary>
		/// The template for the <author> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <author> tag.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<author>"))]
		public string AuthorTemplate
		{
			get
			{
				return m_strAuthorTemplate;
			}
			set
			{
				m_strAuthorTemplate = value;
			}
		}
		/// <summary>
		/// The template for the <remarks> tag.
		/// </summary>
		[System.ComponentModel.Description("The template for the <remarks> tag.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<remarks>"))]
		public string RemarksTemplate
		{
			get
			{
				return m_strRemarksTemplate;
			}
			set
			{
				m_strRemarksTemplate = value;
			}
		}
		/// <summary>
		/// The template for the <returns> tag at index 0.
		/// </summary>
		[System.ComponentModel.Description("The template for the <returns> tag at index 0.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<param> [0]"))]
		public string ParameterTemplate0
		{
			get
			{
				return m_strParameterTemplate0;
			}
			set
			{
				m_strParameterTemplate0 = value;
			}
		}
		/// <summary>
		/// The template for the <returns> tag at index 1.
		/// </summary>
		[System.ComponentModel.Description("The template for the <returns> tag at index 1.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<param> [1]"))]
		public string ParameterTemplate1
		{
			get
			{
				return m_strParameterTemplate1;
			}
			set
			{
				m_strParameterTemplate1 = value;
			}
		}
		/// <summary>
		/// The template for the <returns> tag at index 2.
		/// </summary>
		[System.ComponentModel.Description("The template for the <returns> tag at index 2.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<param> [2]"))]
		public string ParameterTemplate2
		{
			get
			{
				return m_strParameterTemplate2;
			}
			set
			{
				m_strParameterTemplate2 = value;
			}
		}
		/// <summary>
		/// The template for the <returns> tag at index 3.
		/// </summary>
		[System.ComponentModel.Description("The template for the <returns> tag at index 3.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<param> [3]"))]
		public string ParameterTemplate3
		{
			get
			{
				return m_strParameterTemplate3;
			}
			set
			{
				m_strParameterTemplate3 = value;
			}
		}
		/// <summary>
		/// The template for the <returns> tag at index 4.
		/// </summary>
		[System.ComponentModel.Description("The template for the <returns> tag at index 4.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(UITypeEditor))]
		[Validator(
			"TalreLio.GhostDoc.TemplateStringSettingValidator"
		)]
		[Setting(DisplayText = ("<param> [4]"))]
		public string ParameterTemplate4
		{
			get
			{
				return m_strParameterTemplate4;
			}
			set
			{
				m_strParameterTemplate4 = value;
			}
		}

		/// <summary>
		/// The condition for the return type.
		/// </summary>
		[System.ComponentModel.Description("The condition for the return type.")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor",
			typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue(_MatchConditionAny)]
		[Setting(DisplayText = ("return type {0}."), IsTrigger = (true), Index = 0)]
		public MatchCondition ReturnTypeCondition
		{
			get
			{
				return m_objReturnTypeCondition;
			}
			set
			{
				// The assigned condition is copied into a new MatchCondition, so later changes to
				// the passed object do not reach this rule.
				m_objReturnTypeCondition = new MatchCondition(value);
			}
		}
		/// <summary>
		/// The condition for the method name.
		/// </summary>
		[System.ComponentModel.Description("The condition for the method name.")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.MethodNameConditionEditor",
			typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue(_MatchConditionAny)]
		[Setting(DisplayText = ("method name {0}."), IsTrigger = (true), Index = 1)]
		public MatchCondition MethodNameCondition
		{
			get
			{
				return m_objMethodNameCondition;
			}
			set
			{
				m_objMethodNameCondition = new MatchCondition(value);
			}
		}
		/// <summary>
		/// The condition for the parameter 0.
		/// </summary>
		[System.ComponentModel.Description("The condition for the parameter 0.")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor",
			typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue(_MatchConditionAny)]
		[Setting(DisplayText = ("parameter 0: {0}."), IsTrigger = (true), Index = 2)]
		public ParameterCondition ParameterCondition0
		{
			get
			{
				return m_objParameterConditions0;
			}
			set
			{
				// Each parameter condition is likewise wrapped in a new ParameterCondition on
				// assignment.
				m_objParameterConditions0 = new ParameterCondition(value);
			}
		}
		/// <summary>
		/// The condition for the parameter 1.
		/// </summary>
		[System.ComponentModel.Description("The condition for the parameter 1.")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor",
			typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue(_MatchConditionAny)]
		[Setting(DisplayText = ("parameter 1: {0}."), IsTrigger = (true), Index = 3)]
		public ParameterCondition ParameterCondition1
		{
			get
			{
				return m_objParameterConditions1;
			}
			set
			{
				m_objParameterConditions1 = new ParameterCondition(value);
			}
		}
		/// <summary>
		/// The condition for the parameter 2.
		/// </summary>
		[System.ComponentModel.Description("The condition for the parameter 2.")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor",
			typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue(_MatchConditionAny)]
		[Setting(DisplayText = ("parameter 2: {0}."), IsTrigger = (true), Index = 4)]
		public ParameterCondition ParameterCondition2
		{
			get
			{
				return m_objParameterConditions2;
			}
			set
			{
				m_objParameterConditions2 = new ParameterCondition(value);
			}
		}
		/// <summary>
		/// The condition for the parameter 3.
		/// </summary>
		[System.ComponentModel.Description("The condition for the parameter 3.")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor",
			typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue(_MatchConditionAny)]
		[Setting(DisplayText = ("parameter 3: {0}."), IsTrigger = (true), Index = 5)]
		public ParameterCondition ParameterCondition3
		{
			get
			{
				return m_objParameterConditions3;
			}
			set
			{
				m_objParameterConditions3 = new ParameterCondition(value);
			}
		}
		/// <summary>
		/// The condition for the parameter 4.
		/// </summary>
		[System.ComponentModel.Description("The condition for the parameter 4.")]
		[System.ComponentModel.Editor(
			"TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor",
			typeof(UITypeEditor))]
		[System.ComponentModel.DefaultValue(_MatchConditionAny)]
		[Setting(DisplayText = ("parameter 4: {0}."), IsTrigger = (true), Index = 6)]
		public ParameterCondition ParameterCondition4
		{
			get
			{
				return m_objParameterConditions4;
			}
			set
			{
				m_objParameterConditions4 = new ParameterCondition(value);
			}
		}

		/// <summary>
		/// The private field that backs the <see cref="ReturnTypeCondition"/> property.
		/// </summary>
		private MatchCondition m_objReturnTypeCondition = new MatchCondition();
		/// <summary>
		/// The private field that backs the <see cref="MethodNameCondition"/> property.
		/// </summary>
		private MatchCondition m_objMethodNameCondition = new MatchCondition();
		/// <summary>
		/// The private field that backs the <see cref="ParameterCondition0"/> property.
		/// </summary>
		private ParameterCondition m_objParameterConditions0 = new ParameterCondition();
		/// <summary>
		/// The private field that backs the <see cref="ParameterCondition1"/> property.
		/// </summary>
		private ParameterCondition m_objParameterConditions1 = new ParameterCondition();
		/// <summary>
		/// The private field that backs the <see cref="ParameterCondition2"/> property.
		/// </summary>
		private ParameterCondition m_objParameterConditions2 = new ParameterCondition();
		/// <summary>
		/// The private field that backs the <see cref="ParameterCondition3"/> property.
		/// </summary>
		private ParameterCondition m_objParameterConditions3 = new ParameterCondition();
		/// <summary>
		/// The private field that backs the <see cref="ParameterCondition4"/> property.
		/// </summary>
		private ParameterCondition m_objParameterConditions4 = new ParameterCondition();

		/// <summary>
		/// The private field that backs the <see cref="SummaryTemplate"/> property.
		/// </summary>
		private string m_strSummaryTemplate = _SummaryTemplate;
		/// <summary>
		/// The private field that backs the <see cref="ReturnsTemplate"/> property.
		/// </summary>
		private string m_strReturnsTemplate = _ReturnsTemplate;
		/// <summary>
		/// The private field that backs the <see cref="ParameterTemplate0"/> property.
		/// </summary>
		private string m_strParameterTemplate0 = _ParameterTemplate0;
		/// <summary>
		/// The private field that backs the <see cref="ParameterTemplate1"/> property.
		/// </summary>
		private string m_strParameterTemplate1 = _ParameterTemplate1;
		/// <summary>
		/// The private field that backs the <see cref="ParameterTemplate2"/> property.
		/// </summary>
		private string m_strParameterTemplate2 = _ParameterTemplate2;
		/// <summary>
		/// The private field that backs the <see cref="ParameterTemplate3"/> property.
		/// </summary>
		private string m_strParameterTemplate3 = _ParameterTemplate3;
		/// <summary>
		/// The private field that backs the <see cref="ParameterTemplate4"/> property.
		/// </summary>
		private string m_strParameterTemplate4 = _ParameterTemplate4;
		/// <summary>
		/// The private field that backs the <see cref="InheritdocTemplate"/> property.
		/// </summary>
		private string m_strInheritdocTemplate = _InheritdocTemplate;
		/// <summary>
		/// The private field that backs the <see cref="AuthorTemplate"/> property.
		/// </summary>
		private string m_strAuthorTemplate = _AuthorTemplate;
		/// <summary>
		/// The private field that backs the <see cref="RemarksTemplate"/> property.
		/// </summary>
		private string m_strRemarksTemplate = _RemarksTemplate;
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CustomMatchJavaScriptFunctionRule()
						: base()
		{
		}
		/// <summary>
		/// Creates the rule with the given identifier.
		/// </summary>
		/// <param name="id">The identifier of the rule.</param>
		public CustomMatchJavaScriptFunctionRule(System.Guid id)
		{
			// Lets a caller create an instance with a known identifier; the parameterless
			// constructor leaves ID to the base class.
			ID = id;
		}
	}
}
