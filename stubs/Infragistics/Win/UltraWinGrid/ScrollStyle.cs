// Stand-in for Infragistics.Win.UltraWinGrid.ScrollStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ScrollStyle
    {
        Default,
        Deferred,
        Immediate
    }
}
