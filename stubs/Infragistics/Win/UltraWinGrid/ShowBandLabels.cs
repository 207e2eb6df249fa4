// Stand-in for Infragistics.Win.UltraWinGrid.ShowBandLabels (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ShowBandLabels
    {
        Default,
        None,
        All
    }
}
