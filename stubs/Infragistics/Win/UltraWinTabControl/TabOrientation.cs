// Stand-in for Infragistics.Win.UltraWinTabControl.TabOrientation (Infragistics NetAdvantage, not served by any registry): the values the callers use.
namespace Infragistics.Win.UltraWinTabControl
{
    public enum TabOrientation
    {
        Default,
        TopLeft
    }
}
