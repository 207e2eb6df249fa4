// Stand-in for Infragistics.Win.UltraWinGrid.CellEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void CellEventHandler(object sender, CellEventArgs e);
}
