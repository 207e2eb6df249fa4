// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabPageControl (Infragistics NetAdvantage, not served by any registry): the page an UltraTab shows.
namespace Infragistics.Win.UltraWinTabControl
{
    using System.Windows.Forms;

    public class UltraTabPageControl : TabPage
    {
    }
}
