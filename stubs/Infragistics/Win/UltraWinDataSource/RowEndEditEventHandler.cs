// Stand-in for Infragistics.Win.UltraWinDataSource.RowEndEditEventHandler (Infragistics NetAdvantage, not served by any registry): handles the event raised when the editing of a row ends.
namespace Infragistics.Win.UltraWinDataSource
{
    public delegate void RowEndEditEventHandler(object sender, RowEndEditEventArgs e);
}
