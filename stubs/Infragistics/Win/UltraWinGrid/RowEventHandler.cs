// Stand-in for Infragistics.Win.UltraWinGrid.RowEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void RowEventHandler(object sender, RowEventArgs e);
}
