// Stand-in for Infragistics.Win.UltraWinGrid.ButtonDisplayStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ButtonDisplayStyle
    {
        Default,
        Always,
        OnMouseEnter,
        OnCellActivate
    }
}
