using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.XPath;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A rule according to which documentation is generated for all enums 
	/// that match certain conditions.
	/// </summary>
	/// <gdoc category="Values" />
	/// <gdoc category="Properties" />
	[Rule(DisplayText = "Custom match of enum")]
	[Description("Matches a enum with")]
	[MultipleInstances]
	public class CustomMatchTypeScriptEnumRule : TypeScriptEnumRule
	{
		#region fields

		/// <summary>
		/// Same text as the DefaultValue of EnumTypeCondition, so a condition left at "&lt;any&gt;"
		/// counts as its default in the settings grid.
		/// </summary>
		private const string _MatchConditionAny = "<any>";

		/// <summary>
		/// The only condition of this rule; the enum's type name is the sole thing it tests.
		/// </summary>
		private MatchCondition m_objEnumTypeCondition = new MatchCondition();

		private const string _SummaryTemplate          = "";
		private const string _AuthorTemplate           = "";
		private const string _RemarksTemplate          = "";

		/// <summary>
		/// Templates start empty, so a new custom rule adds no summary, author or remarks text
		/// until the user sets one.
		/// </summary>
		private string m_strSummaryTemplate                 = _SummaryTemplate;
		private string m_strAuthorTemplate                  = _AuthorTemplate;
		private string m_strRemarksTemplate                 = _RemarksTemplate;

		#endregion

		#region methods

		#region RuleBase overrides

		/// <see cref="RuleBase.DoMatch(MemberRuleArgs)"/>
		protected override bool DoMatch(EnumRuleArgs args)
		{
			// With one condition, the rule's match depends only on the enum's type name.
			if (!TypeName.IsMatch(args.TypeName, m_objEnumTypeCondition))
			{
				return false;
			}

			// all conditions were matched
			return true;
		}

		/// <see cref="RuleBase.DoGetSummaryTagText(MemberRuleArgs)"/>
		protected override string DoGetSummaryTagText(EnumRuleArgs args)
		{
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}

		/// <see cref="RuleBase.DoGetAuthorTagText(MemberRuleArgs)"/>
		protected override string DoGetAuthorTagText(EnumRuleArgs args)
		{
			return Rule.GetText(this, args, m_strAuthorTemplate);
		}

		/// <see cref="RuleBase.DoGetRemarksTagText(MemberRuleArgs)"/>
		protected override string DoGetRemarksTagText(EnumRuleArgs args)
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
		/// Gets or sets the condition of the enum type name.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// MatchCondition value with a default value of
		/// <c>&lt;any&gt;</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "type name {0}.", IsTrigger = true, Index = 0)]
		[Description("The condition for the enum type name.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition EnumTypeCondition
		{
			get
			{
				return m_objEnumTypeCondition;
			}
			set
			{
				// A new MatchCondition is built from the value, so the rule does not share the
				// instance passed to the setter.
				m_objEnumTypeCondition = new MatchCondition(value);
			}
		}

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMatchTypeScriptEnumRule"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public CustomMatchTypeScriptEnumRule()
		{
		}

		#endregion
		#endregion
	}
}
