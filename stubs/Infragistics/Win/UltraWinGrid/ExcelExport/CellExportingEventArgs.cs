// Stand-in for Infragistics.Win.UltraWinGrid.ExcelExport.CellExportingEventArgs (Infragistics NetAdvantage, not served by any registry): a cell about to be
// exported; the handler may change the value written.
namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    using System;

    public class CellExportingEventArgs : EventArgs
    {
        public CellExportingEventArgs(UltraGridRow row, UltraGridColumn column, object exportValue)
        {
            this.GridRow = row;
            this.ColumnExportValueResolutionInfo = new ColumnExportValueResolutionInfo(column);
            this.ExportValue = exportValue;
        }

        public UltraGridRow GridRow { get; private set; }

        public ColumnExportValueResolutionInfo ColumnExportValueResolutionInfo { get; private set; }

        public object ExportValue { get; set; }
    }
}
