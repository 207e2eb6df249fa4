/*
 * Supplies the default field rule, limited to one instance, which accepts every field and renders
 * only a summary tag. Its template begins as the $(FieldName.Words.TheAndAllAsSentence) token
 * followed by $(End), stored in one field behind the SummaryTemplate property. DoGetSummaryTagText
 * passes that field's current value, with the rule and arguments, to Rule.GetText.
 */
using TalreLio.GhostDoc;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Default documentation" rule type.</summary>
  [Description("Matches any field")]
  [Rule(DisplayText = "Default documentation")]
  [SingleInstance("{995FB72B-F321-4465-9EF5-70AAAFC41FA0}")]
  public class FieldDefaultRule : FieldRule
  {
    #region Public properties
    /// <summary>The template for the <summary> tag.</summary>
    [Setting(DisplayText = "<summary>")]
    [Description("The template for the <summary> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("$(FieldName.Words.TheAndAllAsSentence)$(End)")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string SummaryTemplate
    {
      get { return m_strSummaryTemplate; }
      set    {      m_strSummaryTemplate = value;    }
    } // public string SummaryTemplate
    #endregion

    #region Rule members
    /// <summary>
    /// No condition is checked: every FieldRuleArgs produces true.
    /// </summary>
    protected override bool DoMatch(FieldRuleArgs args)
    {
      return true;
    }

    protected override string DoGetSummaryTagText(FieldRuleArgs args)
    {
      // Renders from the backing field, which always holds whatever was last assigned through
      // SummaryTemplate.
      string strText = Rule.GetText(this, args, m_strSummaryTemplate);
      return strText;
    }
    #endregion

    #region Private fields
    /// <summary>
    /// Starting template, identical to the DefaultValue attribute on SummaryTemplate and to the
    /// constant below.
    /// </summary>
    private string m_strSummaryTemplate = "$(FieldName.Words.TheAndAllAsSentence)$(End)";

    private const string _SummaryTemplate = "$(FieldName.Words.TheAndAllAsSentence)$(End)";
    #endregion
  }
}
