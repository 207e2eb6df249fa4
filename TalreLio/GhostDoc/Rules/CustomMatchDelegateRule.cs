using TalreLio.LorvoLor;
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Provides a method rule which is based on user defined settings.
	/// </summary>
	[Rule(DisplayText = "Custom match of delegate")]
	[Description("Matches a delegate with")]
	[MultipleInstances]
	public class CustomMatchDelegateRule : DelegateRule
	{
		//---------------------------------------------------------------------
		#region Members
		private const string _MatchConditionAny = "<any>";
		/// <summary>
		/// All templates default to empty, so a fresh instance produces no text for these tags.
		/// </summary>
		private const string _SummaryTemplate = "";
		private const string _AuthorTemplate = "";
		private const string _RemarksTemplate = "";
		private const string _ReturnsTemplate = "";
		private const string _ParameterTemplate0 = "";
		private const string _ParameterTemplate1 = "";
		private const string _ParameterTemplate2 = "";
		private const string _ParameterTemplate3 = "";
		private const string _ParameterTemplate4 = "";

    /// <summary>
    /// The return type condition is declared first and also checked first in DoMatch.
    /// </summary>
    private MatchCondition m_objReturnTypeCondition = new MatchCondition();
		private MatchCondition m_objDelegateTypeCondition = new MatchCondition();

		/// <summary>
		/// Only parameters 0 to 4 can be constrained; later parameters never affect matching.
		/// </summary>
		private ParameterCondition m_objParameterConditions0 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions1 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions2 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions3 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions4 = new ParameterCondition();

    private string m_strSummaryTemplate = _SummaryTemplate;
		private string m_strAuthorTemplate = _AuthorTemplate;
		private string m_strRemarksTemplate = _RemarksTemplate;

		private string m_strReturnsTemplate = _ReturnsTemplate;
		private string m_strParameterTemplate0 = _ParameterTemplate0;
		private string m_strParameterTemplate1 = _ParameterTemplate1;
		private string m_strParameterTemplate2 = _ParameterTemplate2;
		private string m_strParameterTemplate3 = _ParameterTemplate3;
		private string m_strParameterTemplate4 = _ParameterTemplate4;
		#endregion // #region Members

		//---------------------------------------------------------------------

		#region GetParameterTemplate
		/// <summary>
		/// Retrieves the template for a specific parameter.
		/// </summary>
		/// <param name="index">In	Index of the parameter to get the template for.</param>
		/// <returns>See summary.</returns>
		private string GetParameterTemplate(int index)
		{
			// Indexes outside 0 to 4 give an empty template, which sends the caller to the base
			// class text.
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
		protected override bool DoMatch(DelegateRuleArgs args)
		{
      // The return type is tested before the delegate name; either failing stops the match before
      // any parameter is checked.
      if (!TypeName.IsMatch(args.ReturnTypeName, m_objReturnTypeCondition))
      {
        return false;
      }
			if (!TypeName.IsMatch(args.TypeName, m_objDelegateTypeCondition))
			{
				return false;
			}

			// Each parameter check only runs when the delegate has that many parameters, so a
			// delegate with fewer parameters is judged on the conditions that apply to it.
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

			// The parameter count is never compared, so a condition set for a missing position
			// never rejects.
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
		protected override string DoGetSummaryTagText(DelegateRuleArgs args)
		{
			return Rule.GetText(this, args, SummaryTemplate);
		}
		#endregion // #region DoGetSummaryTagText

		#region OnGetReturnsTagText
		/// <summary>
		/// This method does the actual creation of the text for the <b>returns</b> tag of the
		/// code object provided.
		/// </summary>
		/// <param name="args">In	The code object for which to create the text for the <b>returns</b> tag.</param>
		/// <returns>See summary.</returns>
		protected override string OnGetReturnsTagText(DelegateRuleArgs args)
		{
			// The returns tag text comes only from the template, with no fallback when it is
			// empty.
			return Rule.GetText(this, args, ReturnsTemplate);
		}
		#endregion // #region OnGetReturnsTagText

		#region DoGetAuthorTagText
		/// <summary>
		/// This method does the actual creation of the text for the <b>author</b> tag of the
		/// code object provided.
		/// </summary>
		/// <param name="args">The code object for which to create the text for the <b>author</b> tag.</param>
		/// <returns>The text for the <b>author</b> tag.</returns>
		protected override string DoGetAuthorTagText(DelegateRuleArgs args)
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
		protected override string DoGetRemarksTagText(DelegateRuleArgs args)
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
		protected override string OnGetParamTagText(DelegateRuleArgs args, int index)
		{
			// The first expansion is done here so the empty test uses the expanded result.
			string strTemplate = Rule.GetText(this, args, GetParameterTemplate(index));
			// An empty expansion hands the parameter to the base class, the same as an unset
			// template.
			if (strTemplate.Length > 0)
			{
				// The expanded text is returned as is, so text that the first expansion produced
				// is not treated as a template again.
				return strTemplate;
			}
			else
			{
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

		#region ReturnsTemplate
		/// <summary>
		/// Gets or sets the template for the returns tag.
		/// </summary>
		[Setting(DisplayText = @"<returns>")]
		[Description("The template for the <returns> tag.")]
		[DefaultValue(_ReturnsTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
						typeof(System.Drawing.Design.UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsTemplate
		{
			get
			{
				return m_strReturnsTemplate;
			}
			set
			{
				m_strReturnsTemplate = value;
			}
		}
		#endregion // #region ReturnsTemplate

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

    #region ReturnTypeCondition
		/// <summary>
		/// Gets or sets the <see cref="MatchCondition"/> instance used for matching the return type name.
		/// </summary>
		[Setting(DisplayText = "return type {0}.", IsTrigger = true, Index = 0)]
		[Description("The condition for the return type.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition ReturnTypeCondition
		{
      get { return m_objReturnTypeCondition; }
      // The setter stores a new MatchCondition built from the value, so later edits to the passed
      // object do not reach this rule.
      set { m_objReturnTypeCondition = new MatchCondition(value); }
		}
		#endregion // #region ReturnTypeCondition

		#region DelegateTypeCondition
		/// <summary>
		/// Gets or sets the <see cref="MatchCondition"/> instance used for matching the delegate type name.
		/// </summary>
		[Setting(DisplayText = "delegate name {0}.", IsTrigger = true, Index = 0)]
		[Description("The condition for the delegate name.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition DelegateTypeCondition
		{
			get { return m_objDelegateTypeCondition; }
			// This condition is matched against args.TypeName, the delegate's own name, in
			// DoMatch.
			set { m_objDelegateTypeCondition = new MatchCondition(value); }
		}
		#endregion // #region DelegateTypeCondition

		#region ParameterCondition0
		/// <summary>
		/// Gets or sets the ParameterCondition for the parameter 0.
		/// </summary>
		[Setting(DisplayText = "parameter 0: {0}.", IsTrigger = true, Index = 2)]
		[Description("The condition for the parameter 0.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition0
		{
      get { return m_objParameterConditions0; }
      // A new ParameterCondition is built from the value, so the rule never shares the caller's
      // instance.
      set { m_objParameterConditions0 = new ParameterCondition(value); }
		}
		#endregion // #region ParameterCondition0
    #region ParameterCondition1
		/// <summary>
		/// Gets or sets the ParameterCondition for the parameter 1.
		/// </summary>
		[Setting(DisplayText = "parameter 1: {0}.", IsTrigger = true, Index = 3)]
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
		[Setting(DisplayText = "parameter 2: {0}.", IsTrigger = true, Index = 4)]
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
		[Setting(DisplayText = "parameter 3: {0}.", IsTrigger = true, Index = 5)]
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
		[Setting(DisplayText = "parameter 4: {0}.", IsTrigger = true, Index = 6)]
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
