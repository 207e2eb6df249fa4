// Stand-in for Infragistics.Win.UltraWinGrid.ExcelExport.CellExportingEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    public delegate void CellExportingEventHandler(object sender, CellExportingEventArgs e);
}
