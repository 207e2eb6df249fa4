/*
 * Lets users define rules that match classes by a type-name condition and supply their own
 * summary, author and remarks templates. DoMatch tests the class name against the stored
 * MatchCondition, and each tag method passes the matching template property to Rule.GetText.
 * MultipleInstances permits several such rules, each with its own condition and templates.
 */
using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;


namespace TalreLio.GhostDoc.Rules
{
  [Rule(DisplayText = "Custom match of class")]
  [Description("Matches a class with")]
  [MultipleInstances]
  public class CustomMatchClassRule : ClassRule
  {
    /// <summary>
    /// The condition begins as a default-constructed MatchCondition and is replaced only through
    /// the ClassTypeCondition setter.
    /// </summary>
    private MatchCondition m_objClassTypeCondition = new MatchCondition();
    private string m_strSummaryTemplate = _SummaryTemplate;
    private string m_strAuthorTemplate = _AuthorTemplate;
    private string m_strRemarksTemplate = _RemarksTemplate;

    private const string _MatchConditionAny = "<any>";
    /// <summary>
    /// All three templates default to empty strings, so until they are configured each tag method
    /// hands an empty template to Rule.GetText.
    /// </summary>
    private const string _SummaryTemplate = "";
    private const string _AuthorTemplate = "";
    private const string _RemarksTemplate = "";

    protected override bool DoMatch(ClassRuleArgs args)
    {
      return TypeName.IsMatch(args.TypeName, m_objClassTypeCondition);
    }

    /// <summary>
    /// The tag methods read the public properties rather than the fields, with the same result,
    /// since the properties only forward to them.
    /// </summary>
    protected override string DoGetSummaryTagText(ClassRuleArgs args)
    {
      return Rule.GetText(this, args, SummaryTemplate);
    }

    protected override string DoGetAuthorTagText(ClassRuleArgs args)
    {
      return Rule.GetText(this, args, AuthorTemplate);
    }

    protected override string DoGetRemarksTagText(ClassRuleArgs args)
    {
      return Rule.GetText(this, args, RemarksTemplate);
    }

    [Setting(DisplayText = "<summary>")]
    [Description("The template for the <summary> tag.")]
    [DefaultValue(_SummaryTemplate)]
    [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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

    [Setting(DisplayText = "<author>")]
    [Description("The template for the <author> tag.")]
    [DefaultValue(_AuthorTemplate)]
    [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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

    [Setting(DisplayText = "<remarks>")]
    [Description("The template for the <remarks> tag.")]
    [DefaultValue(_RemarksTemplate)]
    [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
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

    [Setting(DisplayText = "type name {0}.", IsTrigger = true, Index = 0)]
    [Description("The condition for the class type name.")]
    [Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
    [DefaultValue(_MatchConditionAny)]
    public MatchCondition ClassTypeCondition
    {
      get
      {
        return m_objClassTypeCondition;
      }

      set
      {
        // The setter stores a new MatchCondition built from value instead of the passed object, so
        // the rule does not share that instance with the caller.
        m_objClassTypeCondition = new MatchCondition(value);
      }
    }
  }
}
