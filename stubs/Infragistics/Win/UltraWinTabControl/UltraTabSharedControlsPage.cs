// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage (Infragistics NetAdvantage, not served by any registry): controls shared by every page;
// the tab control keeps it out of its tab strip.
namespace Infragistics.Win.UltraWinTabControl
{
    public class UltraTabSharedControlsPage : UltraTabPageControl
    {
    }
}
