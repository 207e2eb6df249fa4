// Stand-in for Infragistics.Win.UltraWinGrid.RowSizing (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum RowSizing
    {
        Default,
        Fixed,
        Free,
        AutoFixed,
        AutoFree
    }
}
