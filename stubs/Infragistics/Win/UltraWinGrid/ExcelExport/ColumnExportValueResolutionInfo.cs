// Stand-in for Infragistics.Win.UltraWinGrid.ExcelExport.ColumnExportValueResolutionInfo (Infragistics NetAdvantage, not served by any registry): the column of a cell being exported.
namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    public class ColumnExportValueResolutionInfo
    {
        internal ColumnExportValueResolutionInfo(UltraGridColumn column)
        {
            this.Column = column;
        }

        public UltraGridColumn Column { get; private set; }
    }
}
