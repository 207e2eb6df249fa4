// Stand-in for Infragistics.Win.UltraWinGrid.Scrollbars (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum Scrollbars
    {
        Default,
        None,
        Horizontal,
        Vertical,
        Both,
        Automatic
    }
}
