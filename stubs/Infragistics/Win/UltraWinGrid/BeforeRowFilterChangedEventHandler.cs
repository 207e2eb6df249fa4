// Stand-in for Infragistics.Win.UltraWinGrid.BeforeRowFilterChangedEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void BeforeRowFilterChangedEventHandler(object sender, BeforeRowFilterChangedEventArgs e);
}
