/*
 * Defines a configurable field rule, which may have several instances; it matches on the field's
 * type name and the field's name, then renders summary, inheritdoc, author and remarks text from
 * templates the user sets. DoMatch checks the type condition and then the name condition, and
 * returns false at the first one that fails. Each tag method passes the rule, the arguments and
 * one template to Rule.GetText, so the stored template strings and the two conditions are all the
 * state an instance carries. The summary override takes FieldRuleArgs, while the other three take
 * MethodRuleArgs or MemberRuleArgs as their signatures require.
 */
using TalreLio.GhostDoc;
using System;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Custom match of field" rule type.</summary>
  [Description("Matches a field with")]
  [Rule(DisplayText = "Custom match of field")]
  [MultipleInstances]
  public class CustomMatchFieldRule : FieldRule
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

    /// <summary>The template for the <inheritdoc /> tag.</summary>
    [Setting(DisplayText = "<inheritdoc />")]
    [Description("The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string InheritdocTemplate
    {
      // The Description attribute asks for one space to render the tag, so a single space and an
      // empty string are stored as different values.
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

    /// <summary>The condition for the field type name.</summary>
    [Setting(DisplayText = "type name {0}.", IsTrigger = true, Index = 0)]
    [Description("The condition for the field type name.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("<any>")]
    public MatchCondition EventTypeCondition
    {
      // The property keeps the name EventTypeCondition, yet it backs m_objHandlerTypeCondition,
      // which DoMatch compares with the field's type name.
      get { return m_objHandlerTypeCondition; }
      set
      {
        // Builds a new MatchCondition from the value, so later reassignments replace this object
        // rather than sharing the caller's.
        m_objHandlerTypeCondition = new MatchCondition(value);
      }
    }

    /// <summary>The condition for the field name.</summary>
    [Setting(DisplayText = "field name {0}.", IsTrigger = true, Index = 1)]
    [Description("The condition for the field name.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.NameConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("<any>")]
    public MatchCondition FieldNameCondition
    {
      get { return m_objFieldNameCondition; }
      set
      {
        // The name condition is likewise rebuilt on every assignment instead of storing the
        // reference passed in.
        m_objFieldNameCondition = new MatchCondition(value);
      }
    }
    #endregion

    #region Rule members
    /// <summary>
    /// A field is accepted only if both its type name and its name pass. For example, a field whose
    /// type name passes but whose name fails gets false from the second test, and a failing type
    /// name returns false without the name being checked.
    /// </summary>
    protected override bool DoMatch(FieldRuleArgs args)
    {
      if (!TypeName.IsMatch(args.FieldTypeName, m_objHandlerTypeCondition))
        return false;
      if (!FieldName.IsMatch(args.FieldName, m_objFieldNameCondition))
        return false;

      return true;
    }

    protected override string DoGetSummaryTagText(FieldRuleArgs args)
    {
      string strText = Rule.GetText(this, args, SummaryTemplate);
      return strText;
    }

    /// <summary>
    /// Takes MethodRuleArgs to match the overridden signature; the text still comes from
    /// InheritdocTemplate through Rule.GetText.
    /// </summary>
    protected override string DoGetInheritdocTagText(MethodRuleArgs args)
    {
      string strText = Rule.GetText(this, args, InheritdocTemplate);
      return strText;
    }

    /// <summary>
    /// Author and remarks take MemberRuleArgs and render their own templates the same way as the
    /// summary.
    /// </summary>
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
    /// Type condition used by EventTypeCondition and DoMatch; the next field pairs with
    /// FieldNameCondition.
    /// </summary>
    private MatchCondition m_objHandlerTypeCondition = new MatchCondition();
    private MatchCondition m_objFieldNameCondition = new MatchCondition();
    private const string _MatchConditionAny = "<any>";

    /// <summary>
    /// All four templates start empty, consistent with each property's DefaultValue("").
    /// </summary>
    private string m_strSummaryTemplate = "";
    private string m_strInheritdocTemplate = "";
    private string m_strAuthorTemplate = "";
    private string m_strRemarksTemplate = "";

    private const string _SummaryTemplate = "";
    private const string _InheritdocTemplate = "";
    private const string _AuthorTemplate = "";
    private const string _RemarksTemplate = "";
    #endregion
  }
}
