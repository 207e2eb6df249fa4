using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.XPath;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A rule according to which documentation is generated for all enums.
	/// </summary>
	/// <gdoc category="Values" />
	/// <gdoc category="Properties" />
	[Rule(DisplayText = "Default documentation")]
	[SingleInstance("{C8215E20-4AD5-493A-8C51-1BEE72F815F5}")]
	[Description("Matches any enum")]
	public class TypeScriptEnumDefaultRule : TypeScriptEnumRule
	{
		private string m_strSummaryTemplate            = _SummaryTemplate;
		/// <summary>
		/// The default summary holds only the End field and no words taken from the enum name.
		/// </summary>
		private const string _SummaryTemplate          = "$(End)";

		#region methods

		/// <see cref="RuleBase.DoMatch(MemberRuleArgs)"/>
		protected override bool DoMatch(EnumRuleArgs args)
		{
			// Matches every enum, so it applies to any enum that no custom rule covers.
			return true;
		}

		/// <see cref="RuleBase.DoGetSummaryTagText(MemberRuleArgs)"/>
		protected override string DoGetSummaryTagText(EnumRuleArgs args)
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
		/// <c>$(End)</c>.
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
