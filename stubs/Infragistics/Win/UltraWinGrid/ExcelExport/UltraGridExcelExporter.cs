// Stand-in for Infragistics.Win.UltraWinGrid.ExcelExport.UltraGridExcelExporter (Infragistics NetAdvantage, not served by any registry): writes the shown columns
// and the data rows of a grid to an Excel file, raising HeaderCellExporting and CellExporting for each value.
namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Infragistics.Excel;

    public class UltraGridExcelExporter : Component
    {
        public event HeaderCellExportingEventHandler HeaderCellExporting;

        public event CellExportingEventHandler CellExporting;

        public Workbook Export(UltraGrid grid, string fileName)
        {
            Workbook workbook = new Workbook();
            Worksheet sheet = workbook.AddWorksheet("Sheet1");
            List<UltraGridColumn> columns = new List<UltraGridColumn>();
            foreach (UltraGridColumn column in grid.DisplayLayout.Bands[0].Columns)
            {
                if (!column.Hidden)
                {
                    columns.Add(column);
                }
            }

            columns.Sort((a, b) => a.Header.VisiblePosition.CompareTo(b.Header.VisiblePosition));
            for (int c = 0; c < columns.Count; c++)
            {
                HeaderCellExportingEventArgs e = new HeaderCellExportingEventArgs(columns[c], columns[c].Header.Caption);
                if (this.HeaderCellExporting != null)
                {
                    this.HeaderCellExporting(this, e);
                }

                sheet.SetValue(0, c, e.ExportValue);
            }

            int r = 1;
            foreach (UltraGridRow row in grid.Rows.GetFilteredInNonGroupByRows())
            {
                for (int c = 0; c < columns.Count; c++)
                {
                    CellExportingEventArgs e = new CellExportingEventArgs(row, columns[c], row.GetCellValue(columns[c]));
                    if (this.CellExporting != null)
                    {
                        this.CellExporting(this, e);
                    }

                    sheet.SetValue(r, c, e.ExportValue);
                }

                r++;
            }

            workbook.Save(fileName);
            return workbook;
        }
    }
}
