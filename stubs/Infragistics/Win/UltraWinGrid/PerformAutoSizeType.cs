// Stand-in for Infragistics.Win.UltraWinGrid.PerformAutoSizeType (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum PerformAutoSizeType
    {
        None,
        VisibleRows,
        AllRowsInBand
    }
}
