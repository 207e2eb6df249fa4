using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.XPath;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A rule according to which documentation is generated for all member variables.
	/// </summary>
	/// <gdoc category="Values" />
	/// <gdoc category="Properties" />
	[Rule(DisplayText = "Default documentation")]
	[SingleInstance("{4A5ABF14-4E47-416D-95BC-52E295BFDF73}")]
	[Description("Matches any member variable")]
	public class TypeScriptMemberVariableDefaultRule : TypeScriptMemberVariableRule
	{
		/// <summary>
		/// The default template turns the field name into a sentence through the
		/// FieldName.Words.TheAndAllAsSentence field, followed by the End field.
		/// </summary>
		private string m_strSummaryTemplate  = _SummaryTemplate;
		private const string _SummaryTemplate = "$(FieldName.Words.TheAndAllAsSentence)$(End)";

		#region methods

		/// <see cref="MatchableRule.DoMatch(MemberRuleArgs)"/>
		protected override bool DoMatch(FieldRuleArgs args)
		{
			// Matches every member variable, so it covers any field left over by the custom rules.
			return true;
		}

		/// <see cref="MatchableRule.DoGetSummaryTagText(MemberRuleArgs)"/>
		protected override string DoGetSummaryTagText(FieldRuleArgs args)
		{
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the template for the text of the published <summary> tag.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of
		/// 256 characters and a default value of
		/// <c>$(FieldName.Words.TheAndAllAsSentence)$(End)</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<summary>")]
		[Description("The template for the <summary> tag.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_SummaryTemplate)]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplate
		{
			get { return m_strSummaryTemplate; }
			set { m_strSummaryTemplate = value; }
		}
		#endregion
	}
}
