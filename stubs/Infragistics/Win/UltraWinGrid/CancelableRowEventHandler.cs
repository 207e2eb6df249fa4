// Stand-in for Infragistics.Win.UltraWinGrid.CancelableRowEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void CancelableRowEventHandler(object sender, CancelableRowEventArgs e);
}
