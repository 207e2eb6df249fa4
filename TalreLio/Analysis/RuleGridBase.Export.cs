/*
 * Adds Excel export to the rule grid. ExportToExcel attaches OnCellExporting to the excelExporter
 * field only for one export, shows a progress splash centred over an ancestor panel, and writes
 * the grid to a file. The handler and the cursor are reset in a finally block. AddExportColumns
 * adds User, Date and Notes string columns to a band when they are missing.
 */
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Excel;
using System.Drawing;

namespace Analysis
{
    internal abstract partial class RuleGridBase : UltraGrid
    {
        /// <summary>
        /// Returns at once and writes nothing when no exporter has been set.
        /// </summary>
        internal void ExportToExcel(string file)
        {
            if (excelExporter == null) { return; }
            // Removing the handler with a new delegate in the finally block works because
            // delegates compare equal by target and method, so repeated exports never stack
            // handlers.
            this.excelExporter.CellExporting += new CellExportingEventHandler(OnCellExporting);
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The using block disposes the splash whether Export returns or throws.
                using (SplashForm progress = new SplashForm("Exporting to Excel..."))
                {
                    // The panel is looked up at a fixed depth: three parents up for an
                    // AnalysisGridPanel, five for any other grid. If an ancestor is missing,
                    // uiParent stays null and the splash keeps its default position.
                    AnalyzeFilesPanel uiParent = null;
                    if (this is AnalysisGridPanel)
                    {
                        if (this.Parent != null)
                        {
                            if (this.Parent.Parent != null)
                            {
                                uiParent = (AnalyzeFilesPanel)this.Parent.Parent.Parent;
                            }
                        }
                    }
                    else
                    {
                        if (this.Parent != null)
                        {
                            if (this.Parent.Parent != null)
                            {
                                if (this.Parent.Parent.Parent != null)
                                {
                                    if (this.Parent.Parent.Parent.Parent != null)
                                    {
                                        uiParent = (AnalyzeFilesPanel)this.Parent.Parent.Parent.Parent.Parent;
                                    }
                                }
                            }
                        }
                    }
                    if (uiParent != null)
                    {
                        // The panel's Left and Top are mapped to screen coordinates through this
                        // grid's PointToScreen.
                        Point popupLocation = PointToScreen(new Point(uiParent.Left, uiParent.Top));
                        // Manual start position keeps Show from overriding the computed Left and
                        // Top.
                        progress.StartPosition = FormStartPosition.Manual;
                        // Centres the splash horizontally: a panel 800 wide and a splash 300 wide
                        // give an offset of (800-300)/2 = 250.
                        progress.Left = popupLocation.X + (uiParent.Width - progress.Width) / 2;
                        progress.Top = popupLocation.Y + (uiParent.Height - progress.Height) / 2;
                    }
                    progress.Show();
                    // Lets the splash paint before Export blocks the UI thread.
                    Application.DoEvents();
                    Workbook wb = this.excelExporter.Export(this, file);
                    Application.DoEvents();
                }
            }
            finally
            {
                this.excelExporter.CellExporting -= new CellExportingEventHandler(OnCellExporting);
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Each column is added only if its key is absent, so calling this again on the same band
        /// changes nothing. Existing columns with these keys keep their settings.
        /// </summary>
        protected internal void AddExportColumns(UltraGridBand band)
        {
            if (!band.Columns.Exists("User"))
            {
                UltraGridColumn col = band.Columns.Add("User", "User");
                col.DataType = typeof(string);
                col.Hidden = false;
                col.LockedWidth = false;
                col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
                col.CellAppearance.TextHAlign = HAlign.Left;
                col.CellAppearance.TextVAlign = VAlign.Middle;
                col.Header.Enabled = true;
                col.Header.Caption = "User";
                col.Key = "User";
                col.MaxWidth = 50;
                col.MinWidth = 30;
                // Positions 124, 125 and 126 keep User, Date and Notes in that order after
                // lower-positioned columns.
                col.Header.VisiblePosition = 124;
                col.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
            }
            if (!band.Columns.Exists("Date"))
            {
                // Date is stored as a string column, so the export writes whatever text the cells
                // hold.
                UltraGridColumn col = band.Columns.Add("Date", "Date");
                col.DataType = typeof(string);
                col.LockedWidth = false;
                col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
                col.CellAppearance.TextHAlign = HAlign.Center;
                col.CellAppearance.TextVAlign = VAlign.Middle;
                col.Header.Enabled = true;
                col.Header.Caption = "Date";
                col.Hidden = false;
                col.Key = "Date";
                col.MaxWidth = 60;
                col.MinWidth = 50;
                col.Header.VisiblePosition = 125;
                col.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
            }
            if (!band.Columns.Exists("Notes"))
            {
                UltraGridColumn col = band.Columns.Add("Notes", "Notes");
                col.DataType = typeof(string);
                col.Hidden = false;
                col.LockedWidth = false;
                col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
                col.CellAppearance.TextHAlign = HAlign.Left;
                col.CellAppearance.TextVAlign = VAlign.Middle;
                col.Header.Enabled = true;
                col.Header.Caption = "Notes";
                col.Key = "Notes";
                // Width is limited to the range 30 to 100.
                col.MaxWidth = 100;
                col.MinWidth = 30;
                col.Header.VisiblePosition = 126;
                col.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
            }
        }
    }
}
