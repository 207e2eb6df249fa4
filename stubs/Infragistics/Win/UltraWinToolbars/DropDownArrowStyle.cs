// Stand-in for Infragistics.Win.UltraWinToolbars.DropDownArrowStyle (Infragistics NetAdvantage, not served by any registry): the values the callers use.
namespace Infragistics.Win.UltraWinToolbars
{
    public enum DropDownArrowStyle
    {
        Default,
        Segmented
    }
}
