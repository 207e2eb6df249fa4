// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTab (Infragistics NetAdvantage, not served by any registry):
// whether the tab shows a close button (recorded; the stand-in's tabs have none).
namespace Infragistics.Win.UltraWinTabControl
{
    using Infragistics.Win;

    public partial class UltraTab
    {
        public DefaultableBoolean AllowClosing { get; set; }
    }
}
