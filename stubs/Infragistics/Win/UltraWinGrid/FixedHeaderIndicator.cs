// Stand-in for Infragistics.Win.UltraWinGrid.FixedHeaderIndicator (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum FixedHeaderIndicator
    {
        Default,
        None,
        Button
    }
}
