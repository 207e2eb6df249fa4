// Stand-in for Infragistics.Win.UltraWinTabControl.SelectedTabChangingEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinTabControl
{
    public delegate void SelectedTabChangingEventHandler(object sender, SelectedTabChangingEventArgs e);
}
