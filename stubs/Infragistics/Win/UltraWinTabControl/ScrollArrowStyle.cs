// Stand-in for Infragistics.Win.UltraWinTabControl.ScrollArrowStyle (Infragistics NetAdvantage, not served by any registry): the values the callers use.
namespace Infragistics.Win.UltraWinTabControl
{
    public enum ScrollArrowStyle
    {
        Default,
        VisualStudio
    }
}
