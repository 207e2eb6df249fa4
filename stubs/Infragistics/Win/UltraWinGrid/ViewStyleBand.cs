// Stand-in for Infragistics.Win.UltraWinGrid.ViewStyleBand (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ViewStyleBand
    {
        Vertical,
        Horizontal,
        OutlookGroupBy
    }
}
