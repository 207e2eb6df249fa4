/*
 * Action for one import item; None has value zero, the default.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc.Import
{
  public enum ImportItemAction
  {
    None,
    Add,
    Remove,
    Update
  }
}
