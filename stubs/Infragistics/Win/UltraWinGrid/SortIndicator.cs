// Stand-in for Infragistics.Win.UltraWinGrid.SortIndicator (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum SortIndicator
    {
        None,
        Ascending,
        Descending,
        Disabled
    }
}
