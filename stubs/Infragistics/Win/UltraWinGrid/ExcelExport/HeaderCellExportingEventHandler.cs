// Stand-in for Infragistics.Win.UltraWinGrid.ExcelExport.HeaderCellExportingEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    public delegate void HeaderCellExportingEventHandler(object sender, HeaderCellExportingEventArgs e);
}
