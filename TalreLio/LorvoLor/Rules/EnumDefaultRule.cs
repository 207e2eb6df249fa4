/*
 * Supplies the default enum rule, limited to one instance, which matches every enum and renders
 * only a summary tag from one template whose starting text is the $(End) token. The SingleInstance
 * attribute carries an identifier string for that single instance. The property, the backing field
 * and the constant all hold the same starting template, and DoGetSummaryTagText passes the field's
 * current value to Rule.GetText.
 */
using TalreLio.GhostDoc;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Default documentation" rule type.</summary>
  [Description("Matches any enum")]
  [Rule(DisplayText = "Default documentation")]
  [SingleInstance("{5229C00E-0C24-4E54-93E7-3A83E247FA0F}")]
  public class EnumDefaultRule : EnumRule
  {
    #region Public properties
    /// <summary>The template for the <summary> tag.</summary>
    [Setting(DisplayText = "<summary>")]
    [Description("The template for the <summary> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("$(End)")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string SummaryTemplate
    {
      get { return m_strSummaryTemplate; }
      set    {      m_strSummaryTemplate = value;    }
    } // public string SummaryTemplate
    #endregion

    #region Rule members
    /// <summary>
    /// Unconditional match: any EnumRuleArgs yields true, whatever it contains.
    /// </summary>
    protected override bool DoMatch(EnumRuleArgs args)
    {
      return true;
    }

    protected override string DoGetSummaryTagText(EnumRuleArgs args)
    {
      // Reads the backing field directly, which gives the same text as SummaryTemplate because the
      // getter returns the field unchanged.
      string strText = Rule.GetText(this, args, m_strSummaryTemplate);
      return strText;
    }
    #endregion

    #region Private fields
    private string m_strSummaryTemplate = "$(End)";

    private const string _SummaryTemplate = "$(End)";
    #endregion
  }
}
