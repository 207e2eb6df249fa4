// Stand-in for Infragistics.Win.UltraWinGrid.RefreshRow (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum RefreshRow
    {
        RefreshDisplay,
        ReloadData,
        FireInitializeRow
    }
}
