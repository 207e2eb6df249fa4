/*
 * Supplies fallback documentation for classes by matching every class and building the summary tag
 * text from a configurable template passed to Rule.GetText.
 */
using TalreLio.LorvoLor;
using System.ComponentModel;
using System.Drawing.Design;


namespace TalreLio.GhostDoc.Rules
{
  [Rule(DisplayText = "Default documentation")]
  [SingleInstance("{67A4D8DA-18D0-4409-9DE8-73678897BE76}")]
  [Description("Matches any class")]
  public class ClassDefaultRule : ClassRule
  {
    /// <summary>
    /// Starts at the default template, so a summary can be built before any setting is assigned.
    /// </summary>
    private string m_strSummaryTemplate = _SummaryTemplate;

    /// <summary>
    /// Always matches, so this rule serves as the fallback for every class.
    /// </summary>
    protected override bool DoMatch(ClassRuleArgs args)
    {
      return true;
    }

    protected override string DoGetSummaryTagText(ClassRuleArgs args)
    {
      // Reads the field directly, so the template last stored through SummaryTemplate is the one
      // filled in.
      return Rule.GetText(this, args, m_strSummaryTemplate);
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
        // Stores the value without checks here, so a null or empty template reaches Rule.GetText
        // as is.
        m_strSummaryTemplate = value;
      }
    }

    /// <summary>
    /// The default summary holds only the $(End) token.
    /// </summary>
    private const string _SummaryTemplate = "$(End)";
  }
}
