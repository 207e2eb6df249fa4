/*
 * Supplies the default event rule, limited to one instance, which accepts every event and renders
 * just a summary tag. The template starts as a sentence containing the $(EventName.Words.All)
 * token inside brackets, and it is held in one field that the SummaryTemplate property reads and
 * writes. DoGetSummaryTagText passes that field's current value, along with the rule and
 * arguments, to Rule.GetText.
 */
using TalreLio.GhostDoc;
using System.ComponentModel;
using System.Linq;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Default documentation" rule type.</summary>
  [Description("Matches any event")]
  [Rule(DisplayText = "Default documentation")]
  [SingleInstance("{246DDEAB-1949-4418-B90A-D703764959EC}")]
  public class EventDefaultRule : EventRule
  {
    #region Public properties
    /// <summary>The template for the <summary> tag.</summary>
    [Setting(DisplayText = "<summary>")]
    [Description("The template for the <summary> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("Occurs when [$(EventName.Words.All)].")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string SummaryTemplate
    {
      get { return m_strSummaryTemplate; }
      set    {      m_strSummaryTemplate = value;    }
    } // public string SummaryTemplate
    #endregion

    #region Rule members
    /// <summary>
    /// Always true, so every event reaching this rule is accepted.
    /// </summary>
    protected override bool DoMatch(EventRuleArgs args)
    {
      return true;
    }

    protected override string DoGetSummaryTagText(EventRuleArgs args)
    {
      // Uses the backing field directly; the property getter returns the same string.
      string strText = Rule.GetText(this, args, m_strSummaryTemplate);
      return strText;
    }
    #endregion

    #region Private fields
    /// <summary>
    /// The bracketed token is handed to Rule.GetText as part of the template text; the constant
    /// below repeats this starting value.
    /// </summary>
    private string m_strSummaryTemplate = "Occurs when [$(EventName.Words.All)].";

    private const string _SummaryTemplate = "Occurs when [$(EventName.Words.All)].";
    #endregion
  }
}
