// Stand-in for Infragistics.Win.UltraWinGrid.ScrollBounds (Infragistics NetAdvantage, not served by any registry): how far a grid scrolls past its last row.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ScrollBounds
    {
        Default,
        ScrollToFill
    }
}
