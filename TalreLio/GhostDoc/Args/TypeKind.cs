/*
 * Empty class with no members, so it carries no state or behavior.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc.Args
{
  public class TypeKind
  {
  }
}
