// Stand-in for Infragistics.Win.UltraWinGrid.BeforeSortChangeEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void BeforeSortChangeEventHandler(object sender, BeforeSortChangeEventArgs e);
}
