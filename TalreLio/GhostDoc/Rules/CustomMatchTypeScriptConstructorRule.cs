using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.XPath;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A rule according to which documentation is generated for all constructors
	/// that match certain conditions.
	/// </summary>
	/// <gdoc category="Values" />
	/// <gdoc category="Properties" />
	[Rule(DisplayText = "Custom match of constructor")]
	[Description("Matches a constructor with")]
	[MultipleInstances]
	public class CustomMatchTypeScriptConstructorRule : TypeScriptConstructorRule
	{
		#region fields

		/// <summary>
		/// This is the same "&lt;any&gt;" text that the DefaultValue attributes of the condition
		/// properties carry, so the settings grid treats a condition left at "&lt;any&gt;" as
		/// unchanged.
		/// </summary>
		private const string _MatchConditionAny = "<any>";

		/// <summary>
		/// Each condition starts as a freshly built instance, so a rule that has never been edited
		/// holds a condition object before any setter has run.
		/// </summary>
		private MatchCondition m_objDeclaringTypeCondition = new MatchCondition();
		/// <summary>
		/// The five parameter conditions pair by position with the first five constructor
		/// parameters; a parameter at index five or higher is never tested.
		/// </summary>
		private ParameterCondition m_objParameterConditions0 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions1 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions2 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions3 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions4 = new ParameterCondition();

		/// <summary>
		/// All templates start empty, so a new custom rule produces no text for a tag until the
		/// user fills in a template for it.
		/// </summary>
		private const string _SummaryTemplate                 = "";
		private const string _InheritdocTemplate              = "";
		private const string _AuthorTemplate                  = "";
		private const string _RemarksTemplate                 = "";
		private const string _ParameterTemplate0              = "";
		private const string _ParameterTemplate1              = "";
		private const string _ParameterTemplate2              = "";
		private const string _ParameterTemplate3              = "";
		private const string _ParameterTemplate4              = "";

		private string m_strSummaryTemplate                 = _SummaryTemplate;
		private string m_strInheritdocTemplate              = _InheritdocTemplate;
		private string m_strAuthorTemplate                  = _AuthorTemplate;
		private string m_strRemarksTemplate                 = _RemarksTemplate;
		private string m_strParameterTemplate0              = _ParameterTemplate0;
		private string m_strParameterTemplate1              = _ParameterTemplate1;
		private string m_strParameterTemplate2              = _ParameterTemplate2;
		private string m_strParameterTemplate3              = _ParameterTemplate3;
		private string m_strParameterTemplate4              = _ParameterTemplate4;

		#endregion

		#region methods

		/// <summary>
		/// Helper method to get the template for a paramer
		/// </summary>
		/// <param name="index">
		/// Index of the template.
		/// </param>
		/// <returns>
		/// The template.
		/// </returns>
		private string GetParameterTemplate(int index)
		{
			// The index is the position of the parameter in the constructor; any index outside 0
			// to 4 gets an empty template, which makes OnGetParamTagText fall back to the base
			// rule.
			switch (index)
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

		#region RuleBase overrides

		/// <see cref="RuleBase.DoMatch(MemberRuleArgs)"/>
		protected override bool DoMatch(ConstructorRuleArgs args)
		{
            // check declaring type condition
            if (!TypeName.IsMatch(args.DeclaringTypeName, m_objDeclaringTypeCondition))
            {
                // The declaring type is checked before any parameter, so a type mismatch rejects
                // the constructor without looking at its parameters.
                return false;
            }

			// check for all available parameters
			if (args.Parameters.Count > 0)
			{
				// Each parameter check runs only when the constructor has that many parameters, so
				// a condition for a missing parameter never rejects a match; a constructor with no
				// parameters matches on its declaring type alone.
				if (!m_objParameterConditions0.Match(args.Parameters[0])) return false;
			}

			// The checks are independent rather than nested: with two parameters, conditions 0 and
			// 1 are tested and conditions 2 to 4 are skipped.
			if (args.Parameters.Count > 1)
			{
				if (!m_objParameterConditions1.Match(args.Parameters[1])) return false;
			}

			if (args.Parameters.Count > 2)
			{
				if (!m_objParameterConditions2.Match(args.Parameters[2])) return false;
			}

			if (args.Parameters.Count > 3)
			{
				if (!m_objParameterConditions3.Match(args.Parameters[3])) return false;
			}

			if (args.Parameters.Count > 4)
			{
				// Parameters beyond index 4 are not checked, so a constructor with seven
				// parameters can match even though parameters 5 and 6 meet no condition.
				if (!m_objParameterConditions4.Match(args.Parameters[4])) return false;
			}

			// all conditions were matched
			return true;
		}

		/// <see cref="RuleBase.DoGetSummaryTagText(MemberRuleArgs)"/>
		protected override string DoGetSummaryTagText(ConstructorRuleArgs args)
		{
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}

		/// <see cref="RuleBase.DoGetInheritdocTagText(MethodRuleArgs)"/>
		protected override string DoGetInheritdocTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, m_strInheritdocTemplate);
		}

		/// <see cref="RuleBase.DoGetAuthorTagText(MemberRuleArgs)"/>
		protected override string DoGetAuthorTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, m_strAuthorTemplate);
		}

		/// <see cref="RuleBase.DoGetRemarksTagText(MemberRuleArgs)"/>
		protected override string DoGetRemarksTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, m_strRemarksTemplate);
		}

		/// <see cref="IConstructorRule.OnGetParamTagText(ConstructorRuleArgs)"/>
		public override string OnGetParamTagText(ConstructorRuleArgs args, int index)
		{
			// The template for this index is expanded once against the constructor arguments.
			string strTextForCurrentParameter = Rule.GetText(this, args, GetParameterTemplate(index));

			// An empty expansion means no template is set for this position, and the base rule
			// supplies the parameter text instead.
			if (strTextForCurrentParameter.Length > 0)
			{
				// The expanded text is returned as is, so text that the first pass produced is
				// not treated as a template again.
				return strTextForCurrentParameter;
			}

			// Reached for an empty template or an index above 4, so those parameters get the text
			// of the base rule.
			return base.OnGetParamTagText(args, index);
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the template for the summary.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<summary>")]
		[Description("The template for the <summary> tag.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_SummaryTemplate)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the template for the inheritdoc.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<inheritdoc />")]
		[Description("The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_InheritdocTemplate)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the template for the author.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<author>")]
		[Description("The template for the <author> tag.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_AuthorTemplate)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the template for the remarks.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<remarks>")]
		[Description("The template for the <remarks> tag.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_RemarksTemplate)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the template for the <param> tag at index 0.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<param> [0]")]
		[Description("The template for the <returns> tag at index 0.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_ParameterTemplate0)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the template for the <param> tag at index 1.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<param> [1]")]
		[Description("The template for the <returns> tag at index 1.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_ParameterTemplate1)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the template for the <param> tag at index 2.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<param> [2]")]
		[Description("The template for the <returns> tag at index 2.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_ParameterTemplate2)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the template for the <param> tag at index 3.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<param> [3]")]
		[Description("The template for the <returns> tag at index 3.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_ParameterTemplate3)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the template for the <param> tag at index 4.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 1024 characters and a default value of
		/// <c>""</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<param> [4]")]
		[Description("The template for the <returns> tag at index 4.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_ParameterTemplate4)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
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
		/// Gets or sets the condition of the declaring type.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// MatchCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "declaring type {0}.", IsTrigger = true, Index = 0)]
		[Description("The condition for the declaring type.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition DeclaringTypeCondition
		{
			get
			{
				return m_objDeclaringTypeCondition;
			}
			set
			{
				// The setter stores a new MatchCondition built from the given value rather than
				// the given instance, so later changes to the object passed in do not reach this
				// rule.
				m_objDeclaringTypeCondition = new MatchCondition(value);
			}
		}

		/// <summary>
		/// Gets or sets the condition for the parameter 0.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// ParameterCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "parameter 0: {0}.", IsTrigger = true, Index = 1)]
		[Description("The condition for the parameter 0.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition0
		{
			get
			{
				return m_objParameterConditions0;
			}
			set
			{
				// As with the declaring type, a new ParameterCondition is built from the value, so
				// the rule does not hold the object the editor passed in.
				m_objParameterConditions0 = new ParameterCondition(value);
			}
		}

		/// <summary>
		/// Gets or sets the condition for the parameter 1.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// ParameterCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "parameter 1: {0}.", IsTrigger = true, Index = 2)]
		[Description("The condition for the parameter 1.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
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
		/// Gets or sets the condition for the parameter 2.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// ParameterCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "parameter 2: {0}.", IsTrigger = true, Index = 3)]
		[Description("The condition for the parameter 2.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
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
		/// Gets or sets the condition for the parameter 3.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// ParameterCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "parameter 3: {0}.", IsTrigger = true, Index = 4)]
		[Description("The condition for the parameter 3.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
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
		/// Gets or sets the condition for the parameter 4.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// ParameterCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "parameter 4: {0}.", IsTrigger = true, Index = 5)]
		[Description("The condition for the parameter 4.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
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

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMatchTypeScriptConstructorRule"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public CustomMatchTypeScriptConstructorRule()
		{
		}

		#endregion
		#endregion
	}
}
