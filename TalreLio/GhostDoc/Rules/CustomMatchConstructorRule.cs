using TalreLio.LorvoLor;
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Provides a constructor rule which is based on user defined settings.
	/// </summary>
	[Rule(DisplayText = "Custom match of constructor")]
	[Description("Matches a constructor with")]
	[MultipleInstances]
	public class CustomMatchConstructorRule : ConstructorRule
	{
		//---------------------------------------------------------------------
		private const string _MatchConditionAny = "<any>";
		/// <summary>
		/// Every template defaults to an empty string, so a fresh instance adds no text until a
		/// template is entered in the settings editor.
		/// </summary>
		private const string _SummaryTemplate = "";
		private const string _InheritdocTemplate = "";
		private const string _AuthorTemplate = "";
		private const string _RemarksTemplate = "";
		/// <summary>
		/// An empty parameter template makes OnGetParamTagText fall back to the base class text for
		/// that index.
		/// </summary>
		private const string _ParameterTemplate0 = "";
		private const string _ParameterTemplate1 = "";
		private const string _ParameterTemplate2 = "";
		private const string _ParameterTemplate3 = "";
		private const string _ParameterTemplate4 = "";

		/// <summary>
		/// Each condition starts as a default instance; DeclaringTypeCondition lists "&lt;any&gt;"
		/// as its default value.
		/// </summary>
		private MatchCondition		m_objDeclaringTypeCondition = new MatchCondition();

		/// <summary>
		/// Only five parameter conditions exist, so parameters from index 5 on are never checked by
		/// DoMatch.
		/// </summary>
		private ParameterCondition m_objParameterConditions0 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions1 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions2 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions3 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions4 = new ParameterCondition();

		/// <summary>
		/// These fields start equal to the constants that the DefaultValue attributes name, so a
		/// fresh rule reports every template as unchanged.
		/// </summary>
		private string m_strSummaryTemplate = _SummaryTemplate;
		private string m_strInheritdocTemplate = _InheritdocTemplate;
		private string m_strAuthorTemplate = _AuthorTemplate;
		private string m_strRemarksTemplate = _RemarksTemplate;

		private string m_strParameterTemplate0 = _ParameterTemplate0;
		private string m_strParameterTemplate1 = _ParameterTemplate1;
		private string m_strParameterTemplate2 = _ParameterTemplate2;
		private string m_strParameterTemplate3 = _ParameterTemplate3;
		private string m_strParameterTemplate4 = _ParameterTemplate4;

		//---------------------------------------------------------------------
		#region GetParameterTemplate

		/// <summary>
		/// Retrieves the template for a specific parameter.
		/// </summary>
		/// <param name="index">In	Index of the parameter to get the template for.</param>
		/// <returns>See summary.</returns>
    private string GetParameterTemplate(int index)
    {
      // Any index outside 0 to 4 yields an empty template, which makes the caller use the base
      // class text for that parameter.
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

		#endregion // #region GetParameterTemplate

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
			// The declaring type is checked first; on a mismatch none of the parameter conditions
			// are evaluated.
			if (!TypeName.IsMatch(args.DeclaringTypeName, m_objDeclaringTypeCondition))
			{
				return false;
			}

			// Each check is guarded by Parameters.Count, so a constructor with fewer parameters
			// than conditions skips the extra conditions. A parameterless constructor passes on
			// the declaring type alone, and a seven-parameter one is judged only on its first
			// five.
			if (args.Parameters.Count > 0 && !m_objParameterConditions0.Match(args.Parameters[0]))
			{
				return false;
			}

			if (args.Parameters.Count > 1 && !m_objParameterConditions1.Match(args.Parameters[1]))
			{
				return false;
			}

			if (args.Parameters.Count > 2 && !m_objParameterConditions2.Match(args.Parameters[2]))
			{
				return false;
			}

			if (args.Parameters.Count > 3 && !m_objParameterConditions3.Match(args.Parameters[3]))
			{
				return false;
			}

			if (args.Parameters.Count > 4 && !m_objParameterConditions4.Match(args.Parameters[4]))
			{
				return false;
			}

			// The parameter count itself is never compared, so conditions are tested only by
			// position.
			return true;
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
			// The summary is always built from the template; an empty template passes an empty
			// string to Rule.GetText.
			return Rule.GetText(this, args, SummaryTemplate);
		}
		#endregion // #region DoGetSummaryTagText

		#region DoGetInheritdocTagText
		/// <summary>
		/// This method is used to get the text for the <b>inheritdoc</b> tag.
		/// </summary>
		/// <param name="args">The rule arguments of the method for which the <b>inheritdoc</b> tag
		/// shall be retrieved.</param>
		/// <returns> Returns the text for the <b>inheritdoc</b> tag, or an empty string if no
		/// such tag should be generated.</returns>
		protected override string DoGetInheritdocTagText(MethodRuleArgs args)
		{
			// The attribute text says one space renders the tag, so whether a tag is produced
			// depends on the template text.
			return Rule.GetText(this, args, InheritdocTemplate);
		}
		#endregion // #region DoGetInheritdocTagText

		#region DoGetAuthorTagText
		/// <summary>
		/// This method does the actual creation of the text for the <b>author</b> tag of the
		/// code object provided.
		/// </summary>
		/// <param name="args">The code object for which to create the text for the <b>author</b> tag.</param>
		/// <returns>The text for the <b>author</b> tag.</returns>
		protected override string DoGetAuthorTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, AuthorTemplate);
		}
		#endregion // #region DoGetAuthorTagText

		#region DoGetRemarksTagText
		/// <summary>
		/// This method does the actual creation of the text for the <b>remarks</b> tag of the
		/// code object provided.
		/// </summary>
		/// <param name="args">In	The code object for which to create the text for the <b>remarks</b> tag.</param>
		/// <returns>See summary.</returns>
		protected override string DoGetRemarksTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, RemarksTemplate);
		}
		#endregion // #region DoGetRemarksTagText

		#region DoGetParamTagText
		/// <summary>
		/// Retrieves the text to create the param tag for a specific parameter.
		/// </summary>
		/// <param name="args">In	The code object for which to get the text for the param tag.</param>
		/// <param name="index">In	Index of the parameter for which to get the text of the param tag.</param>
		/// <returns>See summary.</returns>
		public override string OnGetParamTagText(ConstructorRuleArgs args, int index)
		{
			// The template is run through Rule.GetText once here so the length test sees the
			// expanded text, not the raw template.
			string strTemplate = Rule.GetText(this, args, GetParameterTemplate(index));
			// If the expanded text is empty, the base class text is used, so a template that
			// expands to nothing acts like an unset one.
			if (strTemplate.Length > 0)
			{
				// The expanded text is returned as is, so text that the first expansion produced
				// is not treated as a template again.
				return strTemplate;
			}
			else
			{
				// This also covers indexes 5 and above, since GetParameterTemplate returns an
				// empty string for them.
				return base.OnGetParamTagText(args, index);
			}
		}
		#endregion // #region DoGetParamTagText

		//---------------------------------------------------------------------
		#region Properties
		#region SummaryTemplate
		/// <summary>
		/// Gets or sets the template for the summary tag.
		/// </summary>
		[Setting(DisplayText = @"<summary>")]
		[Description("The template for the <summary> tag.")]
		[DefaultValue(_SummaryTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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

		#region InheritdocTemplate
		/// <summary>
		/// Gets or sets the template for the inheritdoc tag.
		/// </summary>
		[Setting(DisplayText = @"<inheritdoc />")]
		[Description("The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
		[DefaultValue(_InheritdocTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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
		#endregion // #region InheritdocTemplate

		#region AuthorTemplate
		/// <summary>
		/// Gets or sets the template for the author tag.
		/// </summary>
		[Setting(DisplayText = @"<author>")]
		[Description("The template for the <author> tag.")]
		[DefaultValue(_AuthorTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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
		#endregion // #region AuthorTemplate

		#region RemarksTemplate
		/// <summary>
		/// Gets or sets the template for the remarks tag.
		/// </summary>
		[Setting(DisplayText = @"<remarks>")]
		[Description("The template for the <remarks> tag.")]
		[DefaultValue(_RemarksTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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
		#endregion // #region RemarksTemplate

		#region ParameterTemplate0
		/// <summary>
		/// Gets or sets the template for the param tag for parameter 0.
		/// </summary>
		[Setting(DisplayText = @"<param> [0]")]
		[Description("The template for the <returns> tag at index 0.")]
    [DefaultValue(_ParameterTemplate0)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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
		#endregion // #region ParameterTemplate0

		#region ParameterTemplate1
		/// <summary>
		/// Gets or sets the template for the param tag for parameter 1.
		/// </summary>
		[Setting(DisplayText = @"<param> [1]")]
		[Description("The template for the <returns> tag at index 1.")]
    [DefaultValue(_ParameterTemplate1)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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
		#endregion // #region ParameterTemplate1

		#region ParameterTemplate2
		/// <summary>
		/// Gets or sets the template for the param tag for parameter 2.
		/// </summary>
		[Setting(DisplayText = @"<param> [2]")]
		[Description("The template for the <returns> tag at index 2.")]
    [DefaultValue(_ParameterTemplate2)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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
		#endregion // #region ParameterTemplate2

		#region ParameterTemplate3
		/// <summary>
		/// Gets or sets the template for the param tag for parameter 3.
		/// </summary>
		[Setting(DisplayText = @"<param> [3]")]
		[Description("The template for the <returns> tag at index 3.")]
    [DefaultValue(_ParameterTemplate3)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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
		#endregion // #region ParameterTemplate3

		#region ParameterTemplate4
		/// <summary>
		/// Gets or sets the template for the param tag for parameter 4.
		/// </summary>
		[Setting(DisplayText = @"<param> [4]")]
		[Description("The template for the <returns> tag at index 4.")]
    [DefaultValue(_ParameterTemplate4)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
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
		#endregion // #region ParameterTemplate4

		#region DeclaringTypeCondition
		/// <summary>
		/// Gets or sets the <see cref="MatchCondition"/> instance used for matching the declaring type name.
		/// </summary>
		[Setting(DisplayText = "declaring type {0}.", IsTrigger = true, Index = 0)]
		[Description("The condition for the declaring type.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition DeclaringTypeCondition
		{
			get { return m_objDeclaringTypeCondition; }
			// The value is wrapped in a new MatchCondition, so the rule keeps its own instance
			// rather than the caller's object.
			set { m_objDeclaringTypeCondition = new MatchCondition(value); }
		}
		#endregion // #region DeclaringTypeCondition

		#region ParameterCondition0
		/// <summary>
		/// Gets or sets the ParameterCondition for the parameter 0.
		/// </summary>
		[Setting(DisplayText = "parameter 0: {0}.", IsTrigger = true, Index = 1)]
		[Description("The condition for the parameter 0.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition0
		{
      get { return m_objParameterConditions0; }
      // As with the declaring type condition, the rule stores a new ParameterCondition built from
      // the value, not the passed instance.
      set { m_objParameterConditions0 = new ParameterCondition(value); }
		}
		#endregion // #region ParameterCondition0
    #region ParameterCondition1
		/// <summary>
		/// Gets or sets the ParameterCondition for the parameter 1.
		/// </summary>
		[Setting(DisplayText = "parameter 1: {0}.", IsTrigger = true, Index = 2)]
		[Description("The condition for the parameter 1.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition1
		{
      get { return m_objParameterConditions1; }
      set { m_objParameterConditions1 = new ParameterCondition(value); }
		}
		#endregion // #region ParameterCondition1
    #region ParameterCondition2
		/// <summary>
		/// Gets or sets the ParameterCondition for the parameter 2.
		/// </summary>
		[Setting(DisplayText = "parameter 2: {0}.", IsTrigger = true, Index = 3)]
		[Description("The condition for the parameter 2.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition2
		{
      get { return m_objParameterConditions2; }
      set { m_objParameterConditions2 = new ParameterCondition(value); }
		}
		#endregion // #region ParameterCondition2
    #region ParameterCondition3
		/// <summary>
		/// Gets or sets the ParameterCondition for the parameter 3.
		/// </summary>
		[Setting(DisplayText = "parameter 3: {0}.", IsTrigger = true, Index = 4)]
		[Description("The condition for the parameter 3.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition3
		{
      get { return m_objParameterConditions3; }
      set { m_objParameterConditions3 = new ParameterCondition(value); }
		}
		#endregion // #region ParameterCondition3
    #region ParameterCondition4
		/// <summary>
		/// Gets or sets the ParameterCondition for the parameter 4.
		/// </summary>
		[Setting(DisplayText = "parameter 4: {0}.", IsTrigger = true, Index = 5)]
		[Description("The condition for the parameter 4.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition4
		{
      get { return m_objParameterConditions4; }
      set { m_objParameterConditions4 = new ParameterCondition(value); }
		}
		#endregion // #region ParameterCondition4
		#endregion // #region Properties
	}
}
