// Stand-in for Infragistics.Win.UltraWinGrid.BandEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void BandEventHandler(object sender, BandEventArgs e);
}
