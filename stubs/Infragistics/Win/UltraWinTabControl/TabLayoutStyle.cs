// Stand-in for Infragistics.Win.UltraWinTabControl.TabLayoutStyle (Infragistics NetAdvantage, not served by any registry): the values the callers use.
namespace Infragistics.Win.UltraWinTabControl
{
    public enum TabLayoutStyle
    {
        Default,
        SingleRowFixed
    }
}
