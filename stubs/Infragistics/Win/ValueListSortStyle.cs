// Stand-in for Infragistics.Win.ValueListSortStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum ValueListSortStyle
    {
        None,
        DescendingByValue
    }
}
