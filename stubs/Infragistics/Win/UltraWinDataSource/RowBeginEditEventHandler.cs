// Stand-in for Infragistics.Win.UltraWinDataSource.RowBeginEditEventHandler (Infragistics NetAdvantage, not served by any registry): handles the event raised when the editing of a row begins.
namespace Infragistics.Win.UltraWinDataSource
{
    public delegate void RowBeginEditEventHandler(object sender, RowBeginEditEventArgs e);
}
