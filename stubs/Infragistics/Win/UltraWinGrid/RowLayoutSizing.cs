// Stand-in for Infragistics.Win.UltraWinGrid.RowLayoutSizing (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum RowLayoutSizing
    {
        None,
        Horizontal,
        Vertical,
        Both
    }
}
