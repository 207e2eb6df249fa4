// Stand-in for Infragistics.Win.UltraWinDataSource.InitializeDataRowEventHandler (Infragistics NetAdvantage, not served by any registry): handles the event raised when a row of the data source is set up.
namespace Infragistics.Win.UltraWinDataSource
{
    public delegate void InitializeDataRowEventHandler(object sender, InitializeDataRowEventArgs e);
}
