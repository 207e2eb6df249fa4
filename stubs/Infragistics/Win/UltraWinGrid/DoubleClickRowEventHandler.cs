// Stand-in for Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);
}
