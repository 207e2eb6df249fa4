// Stand-in for Infragistics.Win.UltraWinGrid.CancelableCellEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void CancelableCellEventHandler(object sender, CancelableCellEventArgs e);
}
