// Stand-in for Infragistics.Win.UltraWinToolbars.DockedPosition (Infragistics NetAdvantage, not served by any registry): the values the callers use.
namespace Infragistics.Win.UltraWinToolbars
{
    public enum DockedPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
