// Stand-in for Infragistics.Win.UltraWinGrid.AfterRowFilterChangedEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void AfterRowFilterChangedEventHandler(object sender, AfterRowFilterChangedEventArgs e);
}
