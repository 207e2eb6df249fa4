// Stand-in for Infragistics.Win.UltraWinTabs.ViewStyle (Infragistics NetAdvantage, not served by any registry): the look of a tab strip.
namespace Infragistics.Win.UltraWinTabs
{
    public enum ViewStyle
    {
        Default
    }
}
