// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabControlStyle (Infragistics NetAdvantage, not served by any registry): the values the callers use.
namespace Infragistics.Win.UltraWinTabControl
{
    public enum UltraTabControlStyle
    {
        Default,
        Office,
        PropertyPageFlat,
        VisualStudio,
        Office2007Ribbon
    }
}
