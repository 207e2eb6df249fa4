// Stand-in for Infragistics.Win.UltraWinGrid.RowFilterMode (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum RowFilterMode
    {
        Default,
        AllRowsInBand,
        SiblingRowsOnly
    }
}
