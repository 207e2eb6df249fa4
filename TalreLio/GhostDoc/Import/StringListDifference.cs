/*
 * List comparison in which each item serves as its own key.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc.Import
{
  public class StringListDifference : ListDifference
  {
    protected override object DoGetKey(object item)
    {
      return item;
    }
  }
}
