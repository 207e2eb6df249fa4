// Stand-in for Infragistics.Win.UltraWinDataSource.CellDataRequestedEventHandler (Infragistics NetAdvantage, not served by any registry): handles the event raised when a cell's value is asked for.
namespace Infragistics.Win.UltraWinDataSource
{
    public delegate void CellDataRequestedEventHandler(object sender, CellDataRequestedEventArgs e);
}
