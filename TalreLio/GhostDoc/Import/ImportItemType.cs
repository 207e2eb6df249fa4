/*
 * Kinds of item an import handles, grouped by region into keyword entries, rule differences
 * between source and target, priority options and summary overrides; None is zero and the default.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc.Import
{
  public enum ImportItemType
  {
    None,

    #region Keywords
    
    Acronym,
    Abbreviation,
    OptionFalseAsText,
    OptionTrueAsText,
    OptionNullAsText,
    OptionInitialCommentCustomText,
    OfTheTrigger,
    OfTheAdjective,
    NoTheWord,
    NonBreakingWord,

    #endregion

    #region Rules
    RuleOnlyInSource,
    RuleOnlyInTarget,
    ModifiedSourceRule,
    #endregion

    #region PriorityInfos
    PriorityOption,
    #endregion

    #region DocCommentCatalog

    SummaryOverrides

    #endregion
  }

}
