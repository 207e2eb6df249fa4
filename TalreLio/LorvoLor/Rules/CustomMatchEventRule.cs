/*
 * Defines a configurable event rule, which may have several instances; it matches on the event's
 * delegate type name and the event's name, then renders summary, inheritdoc, author and remarks
 * text from templates the user sets. DoMatch tests the two MatchCondition fields in order and
 * stops at the first failure. Each tag method hands the rule itself, the incoming arguments and
 * one template to Rule.GetText, so the properties here are the only state of an instance that
 * shapes the output. The summary override takes EventRuleArgs, while the inheritdoc, author and
 * remarks overrides take MethodRuleArgs and MemberRuleArgs as their signatures require.
 */
using TalreLio.GhostDoc;
using System;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Custom match of event" rule type.</summary>
  [Description("Matches a event with")]
  [Rule(DisplayText = "Custom match of event")]
  [MultipleInstances]
  public class CustomMatchEventRule : EventRule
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
      // The Description attribute tells users to enter one space to render the tag, so an empty
      // value and a single space are different settings; the setter stores either one unchanged.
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

    /// <summary>The condition for the event type name.</summary>
    [Setting(DisplayText = "type name {0}.", IsTrigger = true, Index = 0)]
    [Description("The condition for the event type name.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("<any>")]
    public MatchCondition EventTypeCondition
    {
      // The property is named EventTypeCondition but is backed by m_objHandlerTypeCondition, which
      // DoMatch tests against the delegate type name.
      get { return m_objHandlerTypeCondition; }
      set
      {
        // Stores a new MatchCondition built from the value, so the rule holds its own instance
        // instead of the caller's reference.
        m_objHandlerTypeCondition = new MatchCondition(value);
      }
    }

    /// <summary>The condition for the event name.</summary>
    [Setting(DisplayText = "event name {0}.", IsTrigger = true, Index = 1)]
    [Description("The condition for the event name.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.NameConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("<any>")]
    public MatchCondition EventNameCondition
    {
      get { return m_objEventNameCondition; }
      set
      {
        // Same wrapping as the type condition: the name condition is always a fresh object created
        // here.
        m_objEventNameCondition = new MatchCondition(value);
      }
    }
    #endregion

    #region Rule members
    /// <summary>
    /// Both conditions must pass, and the type check runs first. For example, an event whose
    /// delegate type name passes but whose event name fails returns false at the second check,
    /// while a type failure returns false before the name is looked at.
    /// </summary>
    protected override bool DoMatch(EventRuleArgs args)
    {
      if (!TypeName.IsMatch(args.DelegateTypeName, m_objHandlerTypeCondition))
        return false;
      if (!EventName.IsMatch(args.EventName, m_objEventNameCondition))
        return false;

      return true;
    }

    protected override string DoGetSummaryTagText(EventRuleArgs args)
    {
      string strText = Rule.GetText(this, args, SummaryTemplate);
      return strText;
    }

    /// <summary>
    /// The parameter is MethodRuleArgs because that is the signature this override must match;
    /// rendering still goes through the same Rule.GetText call with InheritdocTemplate.
    /// </summary>
    protected override string DoGetInheritdocTagText(MethodRuleArgs args)
    {
      string strText = Rule.GetText(this, args, InheritdocTemplate);
      return strText;
    }

    /// <summary>
    /// Author and remarks use MemberRuleArgs and otherwise render exactly like the summary, each
    /// with its own template.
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
    /// Type condition read by EventTypeCondition and DoMatch; the name condition below pairs with
    /// EventNameCondition.
    /// </summary>
    private MatchCondition m_objHandlerTypeCondition = new MatchCondition();
    private MatchCondition m_objEventNameCondition = new MatchCondition();
    private const string _MatchConditionAny = "<any>";

    /// <summary>
    /// All four templates start empty, matching the DefaultValue attributes on their properties.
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
