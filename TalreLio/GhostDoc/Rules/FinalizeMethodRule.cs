/*
 * Rule for finalizers: it matches a method whose actual name starts with a tilde and builds the
 * summary from a single template naming the declaring type, which the user can replace through the
 * SummaryTemplate setting.
 */
using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using TalreLio.GhostDoc.Gui.Editors;

namespace TalreLio.GhostDoc.Rules
{
	[Rule(DisplayText = "Finalize method (\"destructor\")")]
	[Description("Matches the Finalize method (destructor syntax in C#, e.g. \"~MyClass()\").")]
	[SingleInstance("{487614D8-43E4-48A0-97BF-77721C298D77}")]
	public class FinalizeMethodRule : MethodRule
	{
		#region templates

		/// <summary>
		/// $(DeclaringTypeName.ShortNameAsSee) is a placeholder that Rule.GetText expands, and this
		/// constant is also the setting's DefaultValue.
		/// </summary>
		const string _SummaryTemplate = "Finalizes an instance of the $(DeclaringTypeName.ShortNameAsSee) class.";

		#endregion

		#region fields

		string m_strSummaryTemplate = _SummaryTemplate;

		#endregion

		#region rule

		/// <summary>
		/// Only the start of ActualName is examined, so "~Connection" matches and "Finalize" does
		/// not.
		/// </summary>
		protected override bool DoMatch(MethodRuleArgs args)
		{
			return args.MethodName.ActualName.StartsWith("~");
		}

		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			return Rule.GetText(this, args, m_strSummaryTemplate);
		}

		#endregion

		#region settings

		/// <summary>
		/// The Category attribute groups this setting with the other summary templates.
		/// </summary>
		[Setting(DisplayText = "<summary>")]
		[Description("The template to be used for the <summary> tag.")]
		[Category("<summary> templates")]
		[DefaultValue(_SummaryTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplate
		{
			get { return m_strSummaryTemplate; }
			set { m_strSummaryTemplate = value; }
		}

		#endregion
	}
}
