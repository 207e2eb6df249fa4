using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Matches a constructor for which inherited documentation is available.
	/// </summary>
	/// <remarks>
	/// Note that this rule uses all inherited tags except the summary tag, which
	/// in most cases is too specifically tailored to the creation of the base class.
	/// </remarks>
	[Rule(DisplayText = "Inherited documentation")]
	[Description("Matches a constructor for which inherited documentation is available.\\n\\n"
		+ "Note that this rule uses all inherited tags except the summary tag, which\\n"
		+ "in most cases is too specifically tailored to the creation of the base class.")]
	[SingleInstance("{0B4CA5DA-56F7-4AB6-A22E-90E96640B745}")]
	public class InheritedDocumentationConstructorRule : ConstructorRule
	{
		//---------------------------------------------------------------------
		#region Members
		private const string _SummaryTemplate = @"Initializes a new instance of the "
			+ @"$(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind).";
		/// <summary>
		/// Used for a static constructor whatever its parameters or other modifiers, because
		/// DoGetSummaryTagText tests Static first.
		/// </summary>
		private const string _SummaryTemplateStatic = @"Initializes the "
			+ @"$(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind).";
		/// <summary>
		/// Used only for a private constructor without parameters; a private constructor with
		/// parameters gets the normal template.
		/// </summary>
		private const string _SummaryTemplatePrivate = @"Prevents a default instance of the "
			+ @"$(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind) from being created.";

		/// <summary>
		/// The three templates start at the constants that their DefaultValue attributes name.
		/// </summary>
		private string m_strSummaryTemplate = _SummaryTemplate;
		private string m_strSummaryTemplateStatic = _SummaryTemplateStatic;
		private string m_strSummaryTemplatePrivate = _SummaryTemplatePrivate;
		#endregion // #region Members

		//---------------------------------------------------------------------

		#region DoMatch

		/// <summary>
		/// This method does the actual matching. The method must return whether the rule matches
		/// the provided code object.
		/// </summary>
		/// <param name="args">The code object on which to perform the match.</param>
		/// <returns>
		/// <see langword="true"/> if the rule matches the code object; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool DoMatch(ConstructorRuleArgs args)
		{
			// Any constructor with inherited documentation matches, whatever its type, modifiers
			// or parameters.
			return (args.InheritedDocumentation != null);
		}

		#endregion // #region DoMatch

		#region DoGetSummaryTagText
		/// <summary>
		/// This method does the actual creation of the text for the <b>summary</b> tag of the
		/// code object provided.
		/// </summary>
		/// <param name="args">The code object for which to create the text for the <b>summary</b> tag.</param>
		/// <returns>The text for the <b>summary</b> tag.</returns>
		protected override string DoGetSummaryTagText(ConstructorRuleArgs args)
		{
			// Static is checked before Private, so a constructor flagged as both gets the static
			// template.
			if ((args.MemberModifiers & MemberModifiers.Static) == MemberModifiers.Static)
			{
				return Rule.GetText(this, args, SummaryTemplateStatic);
			}

			// Both the Private flag and a parameter count of zero are needed for this template.
			if (((args.MemberModifiers & MemberModifiers.Private) == MemberModifiers.Private)
				&& args.Parameters.Count == 0)
			{
				return Rule.GetText(this, args, SummaryTemplatePrivate);
			}

			// All other constructors, public or protected or private with parameters, get the
			// general template and not the inherited summary.
			return Rule.GetText(this, args, SummaryTemplate);
		}
		#endregion // #region DoGetSummaryTagText

		#region DoGetParamTagText
		/// <summary>
		/// Retrieves the text to create the param tag for a specific parameter.
		/// </summary>
		/// <param name="args">In	The code object for which to get the text for the param tag.</param>
		/// <param name="index">In	Index of the parameter for which to get the text of the param tag.</param>
		/// <returns>See summary.</returns>
		public override string OnGetParamTagText(ConstructorRuleArgs args, int index)
		{
			// Param text comes straight from the inherited documentation, and no parameter
			// template applies.
			return args.GetInheritedParamTagText(index);
		}
		#endregion // #region DoGetParamTagText

		//---------------------------------------------------------------------
		#region Properties
		#region SummaryTemplate
		/// <summary>
		/// Gets or sets the template for the summary tag.
		/// </summary>
		[Setting(DisplayText = @"<summary>")]
		[Description("The template for the generated text of the summary "
			+ "(to be used instead of the inherited documentation, which most likely "
			+ "does not fit)")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(_SummaryTemplate)]
		[Category("<summary> templates")]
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
		#endregion // #region SummaryTemplate

		#region SummaryTemplateStatic
		/// <summary>
		/// Gets or sets the template for the summary tag.
		/// </summary>
		[Setting(DisplayText = @"<summary> (static constructor)")]
		[Description("The template for the generated text of the summary of a "
			+ "static constructor (to be used instead of the inherited documentation, "
			+ "which most likely does not fit).")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(_SummaryTemplateStatic)]
		[Category("<summary> templates")]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateStatic
		{
			get
			{
				return m_strSummaryTemplateStatic;
			}
			set
			{
				m_strSummaryTemplateStatic = value;
			}
		}
		#endregion // #region SummaryTemplateStatic
		#region SummaryTemplatePrivate
		/// <summary>
		/// Gets or sets the template for the summary tag.
		/// </summary>
		[Setting(DisplayText = @"<summary> (private constructor)")]
		[Description("The template for the generated text of the summary of a "
			+ "private constructor.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
			typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(_SummaryTemplatePrivate)]
		[Category("<summary> templates")]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplatePrivate
		{
			get
			{
				return m_strSummaryTemplatePrivate;
			}
			set
			{
				m_strSummaryTemplatePrivate = value;
			}
		}
		#endregion // #region SummaryTemplatePrivate
		#endregion // #region Properties
	}
}
