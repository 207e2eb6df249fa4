using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Handles matching a long list of conditions against variable
	/// </summary>
	[Rule(DisplayText="Custom match of javascript variable")]
	[Description("Matches a javascript variable with")]
	[MultipleInstances]
	public class CustomMatchJavaScriptVariableRule : JavaScriptVariableRule
	{
		#region Constants

		/// <summary>
		/// The value for a wildcard.
		/// </summary>
		private const string _MatchConditionAny = "<any>";
		
		/// <summary>
		/// Default value of the <see cref="SummaryTemplate"/> property.
		/// </summary>
		private const string _SummaryTemplate = "";

		/// <summary>
		/// Default value of the <see cref="InheritdocTemplate"/> property.
		/// </summary>
		private const string _InheritdocTemplate = "";

		/// <summary>
		/// Default value of the <see cref="AuthorTemplate"/> property.
		/// </summary>
		private const string _AuthorTemplate = "";

		/// <summary>
		/// Default value of the <see cref="RemarksTemplate"/> property.
		/// </summary>
		private const string _RemarksTemplate = "";

		#endregion Constants

		#region Methods

		/// <summary>
		/// Tests whether the rule applies to the specified variable.
		/// </summary>
		/// <param name="args">
		/// A <see cref="FieldRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// True if the rule applies to the specified variable, false otherwise.
		/// </returns>
		protected override bool DoMatch(FieldRuleArgs args)
		{
			// Both the type condition and the name condition must match; either one failing
			// rejects the variable.
			if (!TypeName.IsMatch(args.FieldTypeName, m_objHandlerTypeCondition)
				 || !FieldName.IsMatch(args.FieldName, m_objFieldNameCondition))
			{
				// A condition left at its default of any value matches every variable for that
				// part.
				return false;
			}

			// every condition matched
			return true;
		}

		/// <summary>
		/// Gets the text for the "&lt;summary&gt;" tag based on the configured
		/// "&lt;summary&gt;" template.
		/// </summary>
		/// <param name="args">
		/// A <see cref="FieldRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the summary tag.
		/// </returns>
		protected override string DoGetSummaryTagText(FieldRuleArgs args)
		{
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}

		/// <summary>
		/// Gets the text for the "&lt;inheritdoc/&gt;" tag based on the configured
		/// "&lt;inheritdoc/&gt;" template.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the inheritdoc tag.
		/// </returns>
		protected override string DoGetInheritdocTagText(MethodRuleArgs args)
		{
			// An empty template yields no tag; the setting's description says a single space
			// renders the tag alone.
			return Rule.GetText(this, args, m_strInheritdocTemplate);
		}
		
		/// <summary>
		/// Gets the text for the "&lt;author&gt;" tag based on the configured
		/// "&lt;author&gt;" template.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MemberRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the author tag.
		/// </returns>
		protected override string DoGetAuthorTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, m_strAuthorTemplate);
		}

		/// <summary>
		/// Gets the text for the "&lt;remarks&gt;" tag based on the configured
		/// "&lt;remarks&gt;" template.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MemberRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the remarks tag.
		/// </returns>
		protected override string DoGetRemarksTagText(MemberRuleArgs args)
		{
			// All templates of this rule default to empty, so a new instance produces no text
			// until a user fills them in.
			return Rule.GetText(this, args, m_strRemarksTemplate);
		}

		#endregion Methods

		#region Settings

		/// <summary>
		/// Gets or sets the template for the "&lt;summary&gt;" tag.
		/// </summary>
		/// <value>
		/// A <see cref="string"/>.
		/// </value>
		[Setting(DisplayText="<summary>")]
		[Description("The template for the <summary> tag.")]
		[DefaultValue(CustomMatchJavaScriptVariableRule._SummaryTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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
		/// Gets or sets the template for the "&lt;inheritdoc /&gt;" tag.
		/// To only render the tag, type one space.
		/// </summary>
		/// <value>
		/// A <see cref="string"/>.
		/// </value>
		[Setting(DisplayText="<inheritdoc />")]
		[Description("The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
		[DefaultValue(CustomMatchJavaScriptVariableRule._InheritdocTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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
		/// Gets or sets the template for the "&lt;author&gt;" tag.
		/// </summary>
		/// <value>
		/// A <see cref="string"/>.
		/// </value>
		[Setting(DisplayText="<author>")]
		[Description("The template for the <author> tag.")]
		[DefaultValue(CustomMatchJavaScriptVariableRule._AuthorTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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
		/// Gets or sets the template for the "&lt;remarks&gt;" tag.
		/// </summary>
		/// <value>
		/// A <see cref="string"/>.
		/// </value>
		[Setting(DisplayText="<remarks>")]
		[Description("The template for the <remarks> tag.")]
		[DefaultValue(CustomMatchJavaScriptVariableRule._RemarksTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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
		/// Gets or sets the condition for the field type name.
		/// </summary>
		/// <value>
		/// A <see cref="MatchCondition"/> instance.
		/// </value>
		[Setting(DisplayText="type name {0}.", IsTrigger=true, Index=0)]
		[Description("The condition for the field type name.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(CustomMatchJavaScriptVariableRule._MatchConditionAny)]
		public MatchCondition EventTypeCondition
		{
			get
			{
				return m_objHandlerTypeCondition;
			}
			set
			{
				// A new condition is built from the value given, so the rule never keeps the
				// caller's instance.
				m_objHandlerTypeCondition = new MatchCondition(value);
			}
		}

		/// <summary>
		/// Gets or sets the condition for the field name.
		/// </summary>
		/// <value>
		/// A <see cref="MatchCondition"/> instance.
		/// </value>
		[Setting(DisplayText="field name {0}.", IsTrigger=true, Index=1)]
		[Description("The condition for the field name.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.NameConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(CustomMatchJavaScriptVariableRule._MatchConditionAny)]
		public MatchCondition FieldNameCondition
		{
			get
			{
				return m_objFieldNameCondition;
			}
			set
			{
				// Copied like the type condition, so later edits to the passed object do not
				// change this rule.
				m_objFieldNameCondition = new MatchCondition(value);
			}
		}

		#endregion Settings

		#region Vars

		/// <summary>
		/// The condition for the field type name.
		/// </summary>
		private MatchCondition m_objHandlerTypeCondition = new MatchCondition();
		
		/// <summary>
		/// The condition for the field name.
		/// </summary>
		private MatchCondition m_objFieldNameCondition = new MatchCondition();

		/// <summary>
		/// Template for the "&lt;summary&gt;" tag.
		/// </summary>
		private string m_strSummaryTemplate = "";

		/// <summary>
		/// Template for the "&lt;inheritdoc /&gt;" tag.
		/// </summary>
		private string m_strInheritdocTemplate = "";
		
		/// <summary>
		/// Template for the "&lt;author&gt;" tag.
		/// </summary>
		private string m_strAuthorTemplate = "";

		/// <summary>
		/// Template for the "&lt;remarks&gt;" tag.
		/// </summary>
		private string m_strRemarksTemplate = "";

		#endregion Vars
	}
}
