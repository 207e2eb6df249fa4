// Stand-in for Infragistics.Win.UltraWinDataSource.RowCancelEditEventHandler (Infragistics NetAdvantage, not served by any registry): handles the event raised when the editing of a row is cancelled.
namespace Infragistics.Win.UltraWinDataSource
{
    public delegate void RowCancelEditEventHandler(object sender, RowCancelEditEventArgs e);
}
