/*
 * Supplies default documentation for constructors. The rule accepts every constructor and picks
 * one of three configurable summary templates: static, parameterless private or general.
 * Rule.GetText then turns the chosen template into text for that constructor. Each template starts
 * from its constant and can be replaced through the setting properties, which the attributes
 * expose with an editor, a default value and a validator.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;
using System.ComponentModel;


namespace TalreLio.GhostDoc.Rules
{
  [Rule(DisplayText = "Default documentation")]
  [Description("Matches any constructor")]
  [SingleInstance("{3F4BDDD3-9D7D-44ce-8F81-083459CFBBBB}")]
  public class ConstructorDefaultRule : ConstructorRule
  {
    /// <summary>
    /// The three template fields start from the constants at the bottom, so a fresh rule produces
    /// the default wording until a setting replaces them.
    /// </summary>
    private string m_strSummaryTemplate = _SummaryTemplate;
    private string m_strSummaryTemplateStatic = _SummaryTemplateStatic;
    private string m_strSummaryTemplatePrivate = _SummaryTemplatePrivate;

    /// <summary>
    /// Returning true for every argument makes this rule a catch-all for constructors.
    /// </summary>
    protected override bool DoMatch(ConstructorRuleArgs args)
    {
      return true;
    }

    protected override string DoGetSummaryTagText(ConstructorRuleArgs args)
    {
      // The static test comes first, so a static constructor gets the static template whatever
      // other modifier bits are set.
      if ((args.MemberModifiers & MemberModifiers.Static) == MemberModifiers.Static)
      {
        return Rule.GetText(this, args, m_strSummaryTemplateStatic);
      }

      // Only a private constructor with no parameters gets the private template; a private
      // constructor taking one string, for example, falls through to the general template.
      if ((args.MemberModifiers & MemberModifiers.Private) == MemberModifiers.Private &&
          args.Parameters.Count == 0)
      {
        return Rule.GetText(this, args, m_strSummaryTemplatePrivate);
      }

      return Rule.GetText(this, args, m_strSummaryTemplate);
    }

    [Setting(DisplayText = "<summary>")]
    [Description("The template for the generated text of the summary.")]
    [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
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

    [Setting(DisplayText = "<summary> (static constructor)")]
    [Description("The template for the generated text of the summary of a static constructor.")]
    [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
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

    [Setting(DisplayText = "<summary> (private constructor)")]
    [Description("The template for the generated text of the summary of a private constructor.")]
    [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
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

    /// <summary>
    /// The templates hold $(...) placeholders that are handed unchanged to Rule.GetText; each
    /// constant serves both as a field initializer and as a DefaultValue attribute, so editing one
    /// changes both.
    /// </summary>
    private const string _SummaryTemplate = "Initializes a new instance of the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind).";
    private const string _SummaryTemplateStatic = "Initializes the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind).";
    private const string _SummaryTemplatePrivate = "Prevents a default instance of the $(DeclaringTypeName.ShortNameAsSee) $(DeclaringTypeKind) from being created.";
  }
}
