/*
 * Kinds of match a condition can test; Any has value zero.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
  public enum MatchConditionKind
  {
    Any,
    ExactMatch,
    StartsWith,
    EndsWith,
    Contains,
    RegexMatch
  }
}
