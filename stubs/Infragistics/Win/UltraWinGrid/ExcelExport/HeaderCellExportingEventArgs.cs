// Stand-in for Infragistics.Win.UltraWinGrid.ExcelExport.HeaderCellExportingEventArgs (Infragistics NetAdvantage, not served by any registry): a column header
// about to be exported; the handler may change the value written.
namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    using System;

    public class HeaderCellExportingEventArgs : EventArgs
    {
        public HeaderCellExportingEventArgs(UltraGridColumn column, object exportValue)
        {
            this.Column = column;
            this.ExportValue = exportValue;
        }

        public UltraGridColumn Column { get; private set; }

        public object ExportValue { get; set; }
    }
}
