// Stand-in for Infragistics.Win.UltraWinDataSource.CellDataUpdatingEventHandler (Infragistics NetAdvantage, not served by any registry): handles the event raised when a cell's value is about to be stored.
namespace Infragistics.Win.UltraWinDataSource
{
    public delegate void CellDataUpdatingEventHandler(object sender, CellDataUpdatingEventArgs e);
}
