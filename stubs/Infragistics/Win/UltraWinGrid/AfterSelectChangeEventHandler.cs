// Stand-in for Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);
}
