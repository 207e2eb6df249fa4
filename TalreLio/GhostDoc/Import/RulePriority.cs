/*
 * Outcome of ranking one rule against another; Unknown when neither ranks the other.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc.Import
{
  public enum RulePriority
  {
    Unknown,
    HigherPriority,
    LowerPriority
  }
}
