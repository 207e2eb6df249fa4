/*
 * Configurable method rule: it matches a method when its return type, its name and each of its
 * first five parameters meet user-set conditions, and then builds the summary, returns, param,
 * inheritdoc, author and remarks tag texts from user-set templates. Each instance holds its own
 * conditions and templates in fields, exposed through settings properties whose attributes supply
 * display text, default, editor and validator. DoMatch reads the condition fields and decides
 * whether the rule applies. The tag-text overrides each pass one template, read from its field or
 * through its property, to Rule.GetText with the same args. The Guid constructor lets an instance
 * carry a given ID.
 */
using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using TalreLio.GhostDoc.Gui.Editors;

namespace TalreLio.GhostDoc.Rules
{
	[Rule(DisplayText = "Custom match of method signature"), MultipleInstances]
	[Description("Matches a method with")]
	public class CustomMatchMethodRule : MethodRule
	{
		#region templates

		/// <summary>
		/// This constant is the DefaultValue of every condition setting, while the condition fields
		/// themselves start as default-constructed MatchCondition and ParameterCondition objects.
		/// </summary>
		const string _MatchConditionAny = "<any>";
		/// <summary>
		/// Each template constant is both the initial value of its backing field and the
		/// DefaultValue of its setting property, so the two stay in step only while both refer to
		/// the same constant.
		/// </summary>
		const string _SummaryTemplate = ""; 
		const string _ReturnsTemplate = ""; 
		const string _ParameterTemplate0 = ""; 
		const string _ParameterTemplate1 = "";
		const string _ParameterTemplate2 = "";
		const string _ParameterTemplate3 = "";
		const string _ParameterTemplate4 = "";
		const string _InheritdocTemplate = "";
		const string _AuthorTemplate = "";
		const string _RemarksTemplate = "";

		#endregion

		#region fields

		/// <summary>
		/// These are the conditions DoMatch tests, in this order: return type, method name, then
		/// one per parameter position from 0 to 4.
		/// </summary>
		MatchCondition m_objReturnTypeCondition = new MatchCondition();
		MatchCondition m_objMethodNameCondition = new MatchCondition();		
		/// <summary>
		/// Condition N is compared with args.Parameters[N] only when the method has more than N
		/// parameters, and no position after 4 has a condition.
		/// </summary>
		ParameterCondition m_objParameterConditions0 = new ParameterCondition();
		ParameterCondition m_objParameterConditions1 = new ParameterCondition();
		ParameterCondition m_objParameterConditions2 = new ParameterCondition();
		ParameterCondition m_objParameterConditions3 = new ParameterCondition();
		ParameterCondition m_objParameterConditions4 = new ParameterCondition();

		/// <summary>
		/// The template backing fields start from the constants above, and each property getter
		/// returns its field unchanged, so reading either gives the same text.
		/// </summary>
		string m_strSummaryTemplate = _SummaryTemplate;

		string m_strReturnsTemplate = _ReturnsTemplate;

		/// <summary>
		/// GetParameterTemplate maps parameter positions 0 to 4 onto these five fields.
		/// </summary>
		string m_strParameterTemplate0 = _ParameterTemplate0;
		string m_strParameterTemplate1 = _ParameterTemplate1;
		string m_strParameterTemplate2 = _ParameterTemplate2;
		string m_strParameterTemplate3 = _ParameterTemplate3;
		string m_strParameterTemplate4 = _ParameterTemplate4;

		string m_strInheritdocTemplate = _InheritdocTemplate;

		string m_strAuthorTemplate = _AuthorTemplate;

		string m_strRemarksTemplate = _RemarksTemplate;

		#endregion

		#region construction

		/// <summary>
		/// This constructor leaves every condition and template at its field initializer.
		/// </summary>
		public CustomMatchMethodRule() { }

		/// <summary>
		/// Sets only the ID, leaving the conditions and templates at their initial values.
		/// </summary>
		public CustomMatchMethodRule(Guid id)
		{
			ID = id;
		}

		#endregion

		#region methods

		/// <summary>
		/// Picks the param template for a parameter position. Any index outside 0 to 4, including a
		/// negative one, gets string.Empty. For example, index 2 returns m_strParameterTemplate2
		/// and index 5 returns string.Empty.
		/// </summary>
		private string GetParameterTemplate(int index)
		{
			switch (index) {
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

		#endregion

		#region rule

		/// <summary>
		/// Tests the conditions in order and returns false at the first one that fails. Return type
		/// and method name are always tested. A parameter condition is tested only if the method
		/// has a parameter at that position, so a method with fewer parameters than conditions can
		/// still match. For example, a one-parameter method is checked against condition 0 alone,
		/// and conditions 1 to 4 are skipped.
		/// </summary>
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// return type
			if (!TypeName.IsMatch(args.ReturnTypeName, m_objReturnTypeCondition))
				return false;

			// method name
			if (!MethodName.IsMatch(args.MethodName, m_objMethodNameCondition))
				return false; 

			// check parameter 0
			if (args.Parameters.Count > 0)
			{
				if (!m_objParameterConditions0.Match(args.Parameters[0]))
					return false;
			}

			// check parameter 1
			if (args.Parameters.Count > 1)
			{
				if (!m_objParameterConditions1.Match(args.Parameters[1]))
					return false;
			}

			// check parameter 2
			if (args.Parameters.Count > 2)
			{
				if (!m_objParameterConditions2.Match(args.Parameters[2]))
					return false;
			}

			// check parameter 3
			if (args.Parameters.Count > 3)
			{
				if (!m_objParameterConditions3.Match(args.Parameters[3]))
					return false;
			}

			// check parameter 4
			if (args.Parameters.Count > 4)
			{
				if (!m_objParameterConditions4.Match(args.Parameters[4]))
					return false;
			}

			// This point is reached only when every condition that was tested has passed; any
			// parameter past position 4 is never examined.
			return true;
		}

		/// <summary>
		/// Expands the summary template field against this method's args.
		/// </summary>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}

		/// <summary>
		/// Reads the template through the ReturnsTemplate property, whose getter returns
		/// m_strReturnsTemplate.
		/// </summary>
		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, ReturnsTemplate);
		}

		protected override string DoGetInheritdocTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, m_strInheritdocTemplate);
		}

		/// <summary>
		/// The author and remarks overrides take MemberRuleArgs rather than MethodRuleArgs, and
		/// they read their templates through the property getters.
		/// </summary>
		protected override string DoGetAuthorTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, AuthorTemplate);
		}

		protected override string DoGetRemarksTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, RemarksTemplate);
		}

		/// <summary>
		/// An empty expanded template means the param tag is left to the base rule. Otherwise the
		/// expanded text is returned as is, so text produced by the expansion is not treated as a
		/// template again.
		/// </summary>
		protected override string OnGetParamTagText(MethodRuleArgs args, int index)
		{
			string strTemplate = Rule.GetText(this, args, GetParameterTemplate(index));

			if (strTemplate.Length > 0)
				return strTemplate;
			return base.OnGetParamTagText(args, index);
		}

		#endregion

		#region CommonSettings

		#region templates

		/// <summary>
		/// Each template setting reads and writes its backing field with no checks. The Editor and
		/// Validator types are named by strings, so the compiler does not check that those names
		/// exist.
		/// </summary>
		[Setting(DisplayText = "<summary>")]
		[Description("The template for the <summary> tag.")]
		[DefaultValue(_SummaryTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplate
		{
			get { return m_strSummaryTemplate; }
			set { m_strSummaryTemplate = value; }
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

		[Setting(DisplayText = "<inheritdoc />")]
		[Description("The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
		[DefaultValue(_InheritdocTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string InheritdocTemplate
		{
			get { return m_strInheritdocTemplate; }
			set { m_strInheritdocTemplate = value; }
		}

		[Setting(DisplayText = "<author>")]
		[Description("The template for the <author> tag.")]
		[DefaultValue(_AuthorTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string AuthorTemplate
		{
			get { return m_strAuthorTemplate; }
			set { m_strAuthorTemplate = value; }
		}

		[Setting(DisplayText = "<remarks>")]
		[Description("The template for the <remarks> tag.")]
		[DefaultValue(_RemarksTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string RemarksTemplate
		{
			get { return m_strRemarksTemplate; }
			set { m_strRemarksTemplate = value; }
		}

		/// <summary>
		/// The setting for param position 0, which OnGetParamTagText reaches through
		/// GetParameterTemplate(0); positions 1 to 4 follow the same pattern.
		/// </summary>
		[Setting(DisplayText = "<param> [0]")]
		[Description("The template for the <returns> tag at index 0.")]
		[DefaultValue(_ParameterTemplate0)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate0
		{
			get	{ return m_strParameterTemplate0; }
			set	{ m_strParameterTemplate0 = value; }
		}

		[Setting(DisplayText = "<param> [1]")]
		[Description("The template for the <returns> tag at index 1.")]
		[DefaultValue(_ParameterTemplate1)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate1
		{
			get { return m_strParameterTemplate1; }
			set { m_strParameterTemplate1 = value; }
		}

		[Setting(DisplayText = "<param> [2]")]
		[Description("The template for the <returns> tag at index 2.")]
		[DefaultValue(_ParameterTemplate2)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate2
		{
			get { return m_strParameterTemplate2; }
			set { m_strParameterTemplate2 = value; }
		}

		[Setting(DisplayText = "<param> [3]")]
		[Description("The template for the <returns> tag at index 3.")]
		[DefaultValue(_ParameterTemplate3)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate3
		{
			get { return m_strParameterTemplate3; }
			set { m_strParameterTemplate3 = value; }
		}

		[Setting(DisplayText = "<param> [4]")]
		[Description("The template for the <returns> tag at index 4.")]
		[DefaultValue(_ParameterTemplate4)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate4
		{
			get { return m_strParameterTemplate4; }
			set { m_strParameterTemplate4 = value; }
		}

		#endregion

		#region method match conditions

		/// <summary>
		/// The Index values run from 0 to 6 across the seven condition settings, in the same order
		/// that DoMatch tests them.
		/// </summary>
		[Setting(DisplayText = "return type {0}.", IsTrigger = true, Index = 0)]
		[Description("The condition for the return type.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition ReturnTypeCondition
		{
			get
			{
				return m_objReturnTypeCondition;
			}
			set
			{
				// The setter stores a newly constructed MatchCondition built from value rather
				// than value itself, while the getter hands out the stored object.
				m_objReturnTypeCondition = new MatchCondition(value);
			}
		}

		[Setting(DisplayText = "method name {0}.", IsTrigger = true, Index = 1)]
		[Description("The condition for the method name.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.MethodNameConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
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

		#endregion

		#region parameter match conditions

		/// <summary>
		/// The parameter condition settings continue the Index sequence from 2 to 6 for positions 0
		/// to 4.
		/// </summary>
		[Setting(DisplayText = "parameter 0: {0}.", IsTrigger = true, Index = 2)]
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
				// As with the match conditions, the field receives a new ParameterCondition built
				// from value, not the object that was passed in.
				m_objParameterConditions0 = new ParameterCondition(value);
			}
		}

		[Setting(DisplayText = "parameter 1: {0}.", IsTrigger = true, Index = 3)]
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

		[Setting(DisplayText = "parameter 2: {0}.", IsTrigger = true, Index = 4)]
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

		[Setting(DisplayText = "parameter 3: {0}.", IsTrigger = true, Index = 5)]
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

		[Setting(DisplayText = "parameter 4: {0}.", IsTrigger = true, Index = 6)]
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

		#endregion
	}
}
