// Stand-in for Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ColumnAutoSizeMode
    {
        Default,
        None,
        VisibleRows,
        AllRowsInBand
    }
}
