// Stand-in for Infragistics.Win.UltraWinGrid.AutoFitStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum AutoFitStyle
    {
        None,
        ResizeAllColumns,
        ExtendLastColumn
    }
}
