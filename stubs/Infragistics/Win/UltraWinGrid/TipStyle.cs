// Stand-in for Infragistics.Win.UltraWinGrid.TipStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum TipStyle
    {
        Default,
        Show,
        Hide
    }
}
