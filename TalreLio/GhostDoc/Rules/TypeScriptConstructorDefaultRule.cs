using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.XPath;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// A rule according to which documentation is generated for all constructors.
	/// </summary>
	/// <gdoc category="Values" />
	/// <gdoc category="Properties" />
	[Rule(DisplayText = "Default documentation")]
	[Description("Matches any constructor")]
	[SingleInstance("{E9055595-BB74-4F2B-8FFC-8CDECF9FCE4F}")]
	public class TypeScriptConstructorDefaultRule : TypeScriptConstructorRule
	{
		/// <summary>
		/// These three templates are chosen by the constructor's modifiers and parameter count in
		/// DoGetSummaryTagText.
		/// </summary>
		private string m_strSummaryTemplate              = _SummaryTemplate;
		private string m_strSummaryTemplateStatic        = _SummaryTemplateStatic;
		private string m_strSummaryTemplatePrivate       = _SummaryTemplatePrivate;

		private const string _SummaryTemplate                 = "Initializes a new instance of the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind).";
		private const string _SummaryTemplateStatic           = "Initializes the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind).";
		private const string _SummaryTemplatePrivate          = "Prevents a default instance of the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind) from being created.";

		#region methods

		/// <see cref="RuleBase.DoMatch(MemberRuleArgs)"/>
		protected override bool DoMatch(ConstructorRuleArgs args)
		{
			// This rule matches every constructor, so it applies to any constructor that no other
			// rule has already claimed.
			return true;
		}

		/// <summary>
		/// The static check comes first, so a constructor with both the static and private
		/// modifiers gets the static template.
		/// </summary>
		protected override string DoGetSummaryTagText(ConstructorRuleArgs args)
		{
			// The mask test keeps any other modifier bits set at the same time from affecting the
			// check.
			if ((args.MemberModifiers & MemberModifiers.Static) == MemberModifiers.Static)
			{
				return Rule.GetText(this, args, m_strSummaryTemplateStatic);
			}
			else if ((args.MemberModifiers & MemberModifiers.Private) == MemberModifiers.Private &&
				args.Parameters.Count == 0)
			{
				// The private template applies only to a private constructor with no parameters; a
				// private constructor with parameters gets the general summary template.
				return Rule.GetText(this, args, m_strSummaryTemplatePrivate);
			}

			// Every other constructor, including a private one with parameters, gets the general
			// instance template.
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
		/// <c>Initializes a new instance of the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind).</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<summary>")]
		[Description("The template for the generated text of the summary.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_SummaryTemplate)]
		[Category("<summary> templates")]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplate
		{
			get { return m_strSummaryTemplate; }
			set { m_strSummaryTemplate = value; }
		}

		/// <summary>
		/// Gets or sets the template for the text of the published <summary> tag
		/// for a static constructor.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of 
		/// 256 characters and a default value of
		/// <c>Initializes the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind).</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<summary> (static constructor)")]
		[Description("The template for the generated text of the summary of a static constructor.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_SummaryTemplateStatic)]
		[Category("<summary> templates")]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateStatic
		{
			get { return m_strSummaryTemplateStatic; }
			set { m_strSummaryTemplateStatic = value; }
		}

		/// <summary>
		/// Gets or sets the template for the text of the published <summary> tag
		/// for a private constructor.
		/// </summary>
		/// <gdoc>
		/// <value>
		/// String value with a maximum length of 
		/// 256 characters and a default value of
		/// <c>Prevents a default instance of the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind) from being created.</c>.
		/// </value>
		/// </gdoc>
		[Setting(DisplayText = "<summary> (private constructor)")]
		[Description("The template for the generated text of the summary of a private constructor.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[DefaultValue(_SummaryTemplatePrivate)]
		[Category("<summary> templates")]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplatePrivate
		{
			get { return m_strSummaryTemplatePrivate; }
			set { m_strSummaryTemplatePrivate = value; }
		}
		#endregion
	}
}
