/*
 * Defines a configurable enum rule, which may have several instances, whose match test and
 * generated tag text both come from settings the user can edit. The match step checks the enum's
 * type name against one stored MatchCondition. Each tag method passes the rule, the call's
 * arguments and one template string to Rule.GetText. The attributed properties expose these
 * settings with editors, defaults and validators, and the private fields hold their current values
 * between the match call and the text calls.
 */
using TalreLio.GhostDoc;
using System;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Custom match of enum" rule type.</summary>
  [Description("Matches a enum with")]
  [Rule(DisplayText = "Custom match of enum")]
  [MultipleInstances]
  public class CustomMatchEnumRule : EnumRule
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

    /// <summary>The condition for the enum type name.</summary>
    [Setting(DisplayText = "type name {0}.", IsTrigger = true, Index = 0)]
    [Description("The condition for the enum type name.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("<any>")]
    public MatchCondition EnumTypeCondition
    {
      get { return m_objEnumTypeCondition; }
      set
      {
        // Wraps the assigned value in a new MatchCondition, so the rule keeps an instance of its
        // own rather than the caller's reference.
        m_objEnumTypeCondition = new MatchCondition(value);
      }
    }
    #endregion

    #region Rule members
    /// <summary>
    /// Returns false as soon as the enum's type name fails the type condition, and true otherwise;
    /// this is the only test, so every enum whose type name passes TypeName.IsMatch is accepted.
    /// </summary>
    protected override bool DoMatch(EnumRuleArgs args)
    {
      if (!TypeName.IsMatch(args.TypeName, m_objEnumTypeCondition))
        return false;

      return true;
    }

    protected override string DoGetSummaryTagText(EnumRuleArgs args)
    {
      // Renders SummaryTemplate through the shared Rule.GetText; the author and remarks methods
      // below follow the same pattern and differ only in which template property they pass.
      string strText = Rule.GetText(this, args, SummaryTemplate);
      return strText;
    }

    protected override string DoGetAuthorTagText(EnumRuleArgs args)
    {
      string strText = Rule.GetText(this, args, AuthorTemplate);
      return strText;
    }

    protected override string DoGetRemarksTagText(EnumRuleArgs args)
    {
      string strText = Rule.GetText(this, args, RemarksTemplate);
      return strText;
    }
    #endregion

    #region Private fields
    /// <summary>
    /// Starts as a newly built condition; the setter replaces this object instead of changing it in
    /// place.
    /// </summary>
    private MatchCondition m_objEnumTypeCondition = new MatchCondition();
    private const string _MatchConditionAny = "<any>";

    /// <summary>
    /// Template fields start empty, in line with the DefaultValue("") attributes on their
    /// properties.
    /// </summary>
    private string m_strSummaryTemplate = "";
    private string m_strAuthorTemplate = "";
    private string m_strRemarksTemplate = "";

    private const string _SummaryTemplate = "";
    private const string _AuthorTemplate = "";
    private const string _RemarksTemplate = "";
    #endregion
  }
}
