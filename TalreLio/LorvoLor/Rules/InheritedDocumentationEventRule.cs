/*
 * Defines the inherited-documentation event rule, limited to one instance, which matches only when
 * the arguments carry inherited documentation. Its summary is the inherited summary text taken as
 * is, with no template or Rule.GetText call.
 */
using TalreLio.GhostDoc;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Rules
{
  /// <summary>This rule implements a "Inherited documentation" rule type.</summary>
  [Description("Matches an event for which inherited documentation is available.")]
  [Rule(DisplayText = "Inherited documentation")]
  [SingleInstance("{D0F0A5C1-37BF-4AF0-88D3-78E88876FBBA}")]
  public class InheritedDocumentationEventRule : EventRule
  {
    #region Rule members
    protected override bool DoMatch(EventRuleArgs args)
    {
      // A null InheritedDocumentation means nothing was inherited, so the rule declines the event.
      return (args.InheritedDocumentation != null);
    }

    protected override string DoGetSummaryTagText(EventRuleArgs args)
    {
      return args.InheritedSummaryTagText;
    }
    #endregion
  }
}
