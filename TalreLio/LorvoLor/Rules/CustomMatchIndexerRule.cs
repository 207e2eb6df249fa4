/*
 * Defines a configurable indexer rule, which may have several instances; it matches on the
 * indexer's type name and its first parameter, then renders summary, returns, value, inheritdoc,
 * author and remarks text from templates the user sets. DoMatch applies two MatchCondition fields
 * and one ParameterCondition in order, returning false at the first failure. Every tag method
 * passes the rule, the arguments and one template string to Rule.GetText, so the six template
 * fields and three condition fields are the whole state of an instance. The summary, returns and
 * value overrides take IndexerRuleArgs, while inheritdoc, author and remarks take the wider
 * MethodRuleArgs or MemberRuleArgs types their signatures require.
 */
using TalreLio.GhostDoc;
using System;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Custom match of indexer" rule type.</summary>
  [Description("Matches an indexer with")]
  [Rule(DisplayText = "Custom match of indexer")]
  [MultipleInstances]
  public class CustomMatchIndexerRule : IndexerRule
  {
    #region Public properties
    /// <summary>The template for the <summary> tag.</summary>
    [Setting(DisplayText = "<summary>")]
    [Description("The template for the <summary> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string SummaryTemplate
    {
      get { return m_strSummaryTemplate; }
      set
      {
        m_strSummaryTemplate = value;
      }
    }

    /// <summary>The template for the <returns> tag.</summary>
    [Setting(DisplayText = "<returns>")]
    [Description("The template for the <returns> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string ReturnsTemplate
    {
      get { return m_strReturnsTemplate; }
      set
      {
        m_strReturnsTemplate = value;
      }
    }

    /// <summary>The template for the <value> tag.</summary>
    [Setting(DisplayText = "<value>")]
    [Description("The template for the <value> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string ValueTemplate
    {
      get { return m_strValueTemplate; }
      set
      {
        m_strValueTemplate = value;
      }
    }

    /// <summary>The template for the <inheritdoc /> tag.</summary>
    [Setting(DisplayText = "<inheritdoc />")]
    [Description("The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string InheritdocTemplate
    {
      // The Description attribute asks for one space to render the tag, so a single space is a
      // meaningful value distinct from the empty default.
      get { return m_strInheritdocTemplate; }
      set
      {
        m_strInheritdocTemplate = value;
      }
    }

    /// <summary>The template for the <author> tag.</summary>
    [Setting(DisplayText = "<author>")]
    [Description("The template for the <author> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string AuthorTemplate
    {
      get { return m_strAuthorTemplate; }
      set
      {
        m_strAuthorTemplate = value;
      }
    }

    /// <summary>The template for the <remarks> tag.</summary>
    [Setting(DisplayText = "<remarks>")]
    [Description("The template for the <remarks> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string RemarksTemplate
    {
      get { return m_strRemarksTemplate; }
      set
      {
        m_strRemarksTemplate = value;
      }
    }

    /// <summary>The condition for the return type.</summary>
    [Setting(DisplayText = "return type {0}.", IsTrigger = true, Index = 0)]
    [Description("The condition for the return type.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("<any>")]
    public MatchCondition ReturnTypeCondition
    {
      get { return m_objReturnTypeCondition; }
      set
      {
        // Wraps the value in a new MatchCondition so the rule owns its instance; the value-type
        // setter below does the same.
        m_objReturnTypeCondition = new MatchCondition(value);
      }
    }

    /// <summary>The condition for the value type.</summary>
    [Setting(DisplayText = "value type {0}.", IsTrigger = true, Index = 0)]
    [Description("The condition for the value type.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("<any>")]
    public MatchCondition ValueTypeCondition
    {
      get { return m_objValueTypeCondition; }
      set
      {
        m_objValueTypeCondition = new MatchCondition(value);
      }
    }

    /// <summary>The condition for the parameter.</summary>
    [Setting(DisplayText = "parameter: {0}.", IsTrigger = true, Index = 1)]
    [Description("The condition for the parameter.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.ParameterConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("<any>")]
    public ParameterCondition ParameterCondition1
    {
      // Despite the trailing 1, this is the only parameter condition, and DoMatch applies it to
      // the first parameter alone.
      get { return m_objParameterCondition; }
      set
      {
        // Builds a new ParameterCondition from the value, mirroring how the type conditions are
        // stored.
        m_objParameterCondition = new ParameterCondition(value);
      }
    }
    #endregion

    #region Rule members
    /// <summary>
    /// The return-type and value-type conditions are both tested against the same IndexerTypeName,
    /// so that one name must satisfy both. After that, when Parameters is non-null and has at least
    /// one entry, Parameters[0] must satisfy the parameter condition. With null or empty Parameters
    /// the parameter test is skipped and the result rests on the two type tests alone; an indexer
    /// this[int i, string s] is judged on i only.
    /// </summary>
    protected override bool DoMatch(IndexerRuleArgs args)
    {
      if (!TypeName.IsMatch(args.IndexerTypeName, m_objReturnTypeCondition))
        return false;
      if (!TypeName.IsMatch(args.IndexerTypeName, m_objValueTypeCondition))
        return false;
      if (args.Parameters != null && args.Parameters.Count > 0 && !m_objParameterCondition.Match(args.Parameters[0]))
        return false;

      return true;
    }

    protected override string DoGetSummaryTagText(IndexerRuleArgs args)
    {
      string strText = Rule.GetText(this, args, SummaryTemplate);
      return strText;
    }

    /// <summary>
    /// Named OnGetReturnsTagText rather than following the DoGet prefix of its neighbours, it still
    /// renders ReturnsTemplate through Rule.GetText in the same way.
    /// </summary>
    protected override string OnGetReturnsTagText(IndexerRuleArgs args)
    {
      string strText = Rule.GetText(this, args, ReturnsTemplate);
      return strText;
    }

    /// <summary>
    /// Renders ValueTemplate; the remaining overrides follow the same single-call pattern with
    /// their own template.
    /// </summary>
    protected override string DoGetValueTagText(IndexerRuleArgs args)
    {
      string strText = Rule.GetText(this, args, ValueTemplate);
      return strText;
    }

    /// <summary>
    /// Uses MethodRuleArgs, as the overridden signature requires, with InheritdocTemplate.
    /// </summary>
    protected override string DoGetInheritdocTagText(MethodRuleArgs args)
    {
      string strText = Rule.GetText(this, args, InheritdocTemplate);
      return strText;
    }
    protected override string DoGetAuthorTagText(MemberRuleArgs args)
    {
      string strText = Rule.GetText(this, args, AuthorTemplate);
      return strText;
    }

    protected override string DoGetRemarksTagText(MemberRuleArgs args)
    {
      string strText = Rule.GetText(this, args, RemarksTemplate);
      return strText;
    }
    #endregion

    #region Private fields
    /// <summary>
    /// Condition fields start as newly built objects, and their setters replace them rather than
    /// modifying them in place.
    /// </summary>
    private MatchCondition m_objValueTypeCondition = new MatchCondition();
    private ParameterCondition m_objParameterCondition = new ParameterCondition();
    private MatchCondition m_objReturnTypeCondition = new MatchCondition();
    private const string _MatchConditionAny = "<any>";

    /// <summary>
    /// All six templates start empty, matching the DefaultValue("") attributes on their properties.
    /// </summary>
    private string m_strSummaryTemplate = "";
    private string m_strValueTemplate = "";
    private string m_strReturnsTemplate = "";
    private string m_strInheritdocTemplate = "";
    private string m_strAuthorTemplate = "";
    private string m_strRemarksTemplate = "";

    private const string _SummaryTemplate = "";
    private const string _ValueTemplate = "";
    private const string _ReturnsTemplate = "";
    private const string _InheritdocTemplate = "";
    private const string _AuthorTemplate = "";
    private const string _RemarksTemplate = "";
    #endregion
  }
}
