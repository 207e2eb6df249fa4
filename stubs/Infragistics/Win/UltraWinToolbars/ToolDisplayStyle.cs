// Stand-in for Infragistics.Win.UltraWinToolbars.ToolDisplayStyle (Infragistics NetAdvantage, not served by any registry): the values the callers use.
namespace Infragistics.Win.UltraWinToolbars
{
    public enum ToolDisplayStyle
    {
        Default,
        ImageAndText,
        ImageOnlyOnToolbars,
        TextOnlyAlways
    }
}
