using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.XPath;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A rule according to which documentation is generated for all member variables 
	/// that match certain conditions.
	/// </summary>
	/// <gdoc category="Values" />
	/// <gdoc category="Properties" />
	[Rule(DisplayText = "Custom match of member variable")]
	[Description("Matches an member variable with")]
	[MultipleInstances]
	public class CustomMatchTypeScriptMemberVariableRule : TypeScriptMemberVariableRule
	{
		#region fields

		/// <summary>
		/// Same text as the DefaultValue of both condition properties, so a condition still at
		/// "&lt;any&gt;" counts as its default in the settings grid.
		/// </summary>
		private const string _MatchConditionAny = "<any>";

		/// <summary>
		/// This condition is matched against the field's type name and is exposed through the
		/// EventTypeCondition property.
		/// </summary>
		private MatchCondition m_objHandlerTypeCondition = new MatchCondition();
		private MatchCondition m_objFieldNameCondition = new MatchCondition();

		private const string _SummaryTemplate          = "";
		private const string _InheritdocTemplate       = "";
		private const string _AuthorTemplate           = "";
		private const string _RemarksTemplate          = "";

		/// <summary>
		/// Every template starts empty, so a new custom rule produces no text for a tag until its
		/// template is set.
		/// </summary>
		private string m_strSummaryTemplate                 = _SummaryTemplate;
		private string m_strInheritdocTemplate              = _InheritdocTemplate;
		private string m_strAuthorTemplate                  = _AuthorTemplate;
		private string m_strRemarksTemplate                 = _RemarksTemplate;

		#endregion

		#region methods

		#region RuleBase overrides

		/// <see cref="RuleBase.DoMatch(MemberRuleArgs)"/>
		protected override bool DoMatch(FieldRuleArgs args)
		{
			// The type is checked first; a field whose type name fails the condition is rejected
			// without testing its name.
			if (!TypeName.IsMatch(args.FieldTypeName, m_objHandlerTypeCondition))
			{
				return false;
			}

			// Both conditions must hold for a match, and each starts as a new, unedited condition.
			if (!FieldName.IsMatch(args.FieldName, m_objFieldNameCondition))
			{
				return false;
			}

			// all conditions were matched
			return true;
		}

		/// <see cref="RuleBase.DoGetSummaryTagText(MemberRuleArgs)"/>
		protected override string DoGetSummaryTagText(FieldRuleArgs args)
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
		/// Gets or sets the condition of the enum member type name.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// MatchCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "type name {0}.", IsTrigger = true, Index = 0)]
		[Description("The condition for the enum member type name.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition EventTypeCondition
		{
			get
			{
				return m_objHandlerTypeCondition;
			}
			set
			{
				// A new MatchCondition is built from the value, so the rule never holds the
				// instance the caller passed in.
				m_objHandlerTypeCondition = new MatchCondition(value);
			}
		}

		/// <summary>
		/// Gets or sets the condition of the enum name.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// MatchCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "enum member name {0}.", IsTrigger = true, Index = 1)]
		[Description("The condition for the enum member name.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.NameConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition FieldNameCondition
		{
			get
			{
				return m_objFieldNameCondition;
			}
			set
			{
				// The field name condition is copied the same way, so the rule keeps its own
				// instance.
				m_objFieldNameCondition = new MatchCondition(value);
			}
		}

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMatchTypeScriptMemberVariableRule"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public CustomMatchTypeScriptMemberVariableRule()
		{
		}

		#endregion
		#endregion
	}
}
