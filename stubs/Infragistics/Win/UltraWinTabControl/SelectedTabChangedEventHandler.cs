// Stand-in for Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinTabControl
{
    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);
}
