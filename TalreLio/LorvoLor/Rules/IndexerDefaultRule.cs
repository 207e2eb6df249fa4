/*
 * Supplies the default indexer rule, limited to one instance, which accepts every indexer and
 * renders summary, value and returns tags from settings grouped under category headings. The
 * summary step picks one of two templates based on the first parameter's name, while the value and
 * returns steps each use one fixed template. Every template is passed with its $(...) tokens
 * unchanged to Rule.GetText, together with the rule and the arguments, and the private fields hold
 * the current values that the properties expose.
 */
using TalreLio.GhostDoc;
using System.ComponentModel;
using System.Linq;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Default documentation" rule type.</summary>
  [Description("Matches any indexer")]
  [Rule(DisplayText = "Default documentation")]
  [SingleInstance("{A76C4AC7-05B8-4707-A2C9-AA565EB78CCC}")]
  public class IndexerDefaultRule : IndexerRule
  {
    #region Public properties
    /// <summary>The template for the <summary> tag (when the indexer parameter is not named "index").</summary>
    [Setting(DisplayText = "Default summary")]
    [Category("<summary> templates")]
    [Description("The template for the generated text of the summary (default, indexer parameter is not named \"index\").")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("$(IndexerAccessText) the $(IndexerTypeName.FullNameAsSee) with the specified $(Parameters.First.Name.Words.All).")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string SummaryTemplate
    {
      // Holds the general summary template, used whenever the first parameter is not named
      // "index".
      get { return m_strSummaryTemplate; }
      set { m_strSummaryTemplate = value; }
    } // public string SummaryTemplate

    /// <summary>The template for the <summary> tag when this is an indexer and the indexer parameter is named "index".</summary>
    [Setting(DisplayText = "Summary if parameter is \"index\"")]
    [Category("<summary> templates")]
    [Description("The template for the generated text of the summary (if the parameter of the indexer is named \"index\").")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("$(IndexerAccessText) the $(IndexerTypeName.FullNameAsSee) at the specified index.")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string SummaryTemplateForIndexParameter
    {
      // Holds the alternative summary template chosen by DoGetSummaryTagText for a first parameter
      // named "index".
      get { return m_strSummaryTemplateForIndexParameter; }
      set { m_strSummaryTemplateForIndexParameter = value; }
    } // public string SummaryTemplateForIndexParameter

    /// <summary>The template for the <value> tag.</summary>
    [Setting(DisplayText = "<value>")]
    [Category("<value> templates")]
    [DefaultValue("The $(IndexerTypeName.FullNameAsSee).")]
    [Description("The template to be used for the <value> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string ValueTemplate
    {
      get { return m_strValueTemplate; }
      set    {      m_strValueTemplate = value;    }
    } // public string ValueTemplate

    /// <summary>The template for the <returns> tag.</summary>
    [Setting(DisplayText = "<returns>")]
    [Description("The template for the <returns> tag.")]
    [Editor("TalreLio.LorvoLor.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Validator("TalreLio.LorvoLor.TemplateStringSettingValidator")]
    public string ReturnsTemplate
    {
      get { return m_strReturnsTemplate; }
      set    {      m_strReturnsTemplate = value;    }
    } // public string ReturnsTemplate
    #endregion

    #region Rule members
    /// <summary>
    /// Always true, so this rule accepts any indexer.
    /// </summary>
    protected override bool DoMatch(IndexerRuleArgs args)
    {
      return true;
    }

    protected override string DoGetSummaryTagText(IndexerRuleArgs args)
    {
      // Chooses the index template only when Parameters is non-null, has at least one entry, and
      // the first parameter's name equals "index" ignoring case; string.Compare is called with
      // ignoreCase true and returns 0 on equality. For example, a first parameter named "Index" or
      // "INDEX" selects SummaryTemplateForIndexParameter, while a name such as "key", a null list
      // or an empty one falls through to SummaryTemplate. Later parameters never affect the
      // choice.
      if (args.Parameters != null && args.Parameters.Count > 0 && string.Compare(args.Parameters[0].Name.Name, "index", true) == 0)
        return Rule.GetText(this, args, m_strSummaryTemplateForIndexParameter);
      else
        return Rule.GetText(this, args, m_strSummaryTemplate);
    }

    protected override string DoGetValueTagText(IndexerRuleArgs args)
    {
      // The value tag always uses the single value template, whatever the parameters are.
      return Rule.GetText(this, args, m_strValueTemplate);
    }

    /// <summary>
    /// Named OnGetReturnsTagText like its counterpart in the custom indexer rule; it renders
    /// ReturnsTemplate, which starts as an empty string.
    /// </summary>
    protected override string OnGetReturnsTagText(IndexerRuleArgs args)
    {
      return Rule.GetText(this, args, m_strReturnsTemplate);
    }
    #endregion

    #region Private fields
    /// <summary>
    /// Starting values, each equal to its property's DefaultValue attribute and to the constant of
    /// the same meaning below.
    /// </summary>
    private string m_strSummaryTemplate = "$(IndexerAccessText) the $(IndexerTypeName.FullNameAsSee) with the specified $(Parameters.First.Name.Words.All).";
    private string m_strSummaryTemplateForIndexParameter = "$(IndexerAccessText) the $(IndexerTypeName.FullNameAsSee) at the specified index.";
    private string m_strValueTemplate = "The $(IndexerTypeName.FullNameAsSee).";
    private string m_strReturnsTemplate = "";

    private const string _SummaryTemplateDefault = "$(IndexerAccessText) the $(IndexerTypeName.FullNameAsSee) with the specified $(Parameters.First.Name.Words.All).";
    private const string _SummaryTemplateForIndexParameterDefault = "$(IndexerAccessText) the $(IndexerTypeName.FullNameAsSee) at the specified index.";
    private const string _ValueTemplateDefault = "The $(IndexerTypeName.FullNameAsSee).";
    private const string _ReturnsTemplate = "";
    #endregion
  }
}
