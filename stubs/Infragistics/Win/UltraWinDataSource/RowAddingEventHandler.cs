// Stand-in for Infragistics.Win.UltraWinDataSource.RowAddingEventHandler (Infragistics NetAdvantage, not served by any registry): handles the event raised when a row is about to be added.
namespace Infragistics.Win.UltraWinDataSource
{
    public delegate void RowAddingEventHandler(object sender, RowAddingEventArgs e);
}
