// Stand-in for Infragistics.Win.UltraWinDataSource.RowDeletingEventHandler (Infragistics NetAdvantage, not served by any registry): handles the event raised when a row is about to be deleted.
namespace Infragistics.Win.UltraWinDataSource
{
    public delegate void RowDeletingEventHandler(object sender, RowDeletingEventArgs e);
}
