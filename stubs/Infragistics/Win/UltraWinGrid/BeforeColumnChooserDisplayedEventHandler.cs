// Stand-in for Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void BeforeColumnChooserDisplayedEventHandler(object sender, BeforeColumnChooserDisplayedEventArgs e);
}
