/*
 * Defines the inherited-documentation indexer rule, limited to one instance: it matches only when
 * InheritedDocumentation is non-null. It then returns the inherited summary and value texts
 * straight from the arguments instead of rendering any template.
 */
using TalreLio.GhostDoc;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Inherited documentation" rule type.</summary>
  [Description("Matches a indexer for which inherited documentation is available.")]
  [Rule(DisplayText = "Inherited documentation")]
  [SingleInstance("{BF7A6EA7-F192-470C-99F6-F79D5ECBE359}")]
  public class InheritedDocumentationIndexerRule : IndexerRule
  {
    #region Rule members
    protected override bool DoMatch(IndexerRuleArgs args)
    {
      return (args.InheritedDocumentation != null);
    }

    protected override string DoGetSummaryTagText(IndexerRuleArgs args)
    {
      return args.InheritedSummaryTagText;
    }

    protected override string DoGetValueTagText(IndexerRuleArgs args)
    {
      // The value text comes from InheritedValueTagText, in the same way as the summary above.
      return args.InheritedValueTagText;
    }
    #endregion
  }
}
