/*
 * Shows violation records as a pivot grid that counts them by project, category, severity, file or
 * violation title, with an optional bar drawn inside each count cell. RefreshGrid rebuilds every
 * field from scratch and arranges them by the report name in skinName: four names are built in,
 * and any other non-empty name loads a layout file from the folder in fallbackSkinName. Each
 * record adds 1 to an unbound Total field, so every data cell holds a record count. While
 * painting, OnCustomDrawCell finds the largest count in the cell's row and passes it, with the
 * cell's own count, to the gradient drawing. The report name and the totals, charts and
 * color-range switches are saved through IPropertyService; the constructor reads back all of them
 * except the color ranges.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using DevExpress.XtraPivotGrid;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
    /// <summary>
    /// A pivot grid whose report layout, totals and chart drawing follow saved user settings; the
    /// layout in use changes only when RefreshGrid runs.
    /// </summary>
    internal sealed class ProjectStatisticsPanel : ThemedPivotGrid
    {
        private bool showColorRanges;
        private bool showTotals;
        private bool showCharts;

        /// <summary>
        /// layoutFolder is the folder searched for "&lt;report name&gt;.xml" when the saved report
        /// name is not one of the built-in layouts. The event handlers are attached here because
        /// the unbound totals and the custom cell drawing depend on them.
        /// </summary>
        public ProjectStatisticsPanel(string layoutFolder)
        {
            fallbackSkinName = layoutFolder;
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            showTotals = propertyService.GetProperty("StatisticsShowTotals", true);
            skinName = propertyService.GetProperty("StatisticsDefaultReportName", "Project Severity by Category");
            showCharts = propertyService.GetProperty("StatisticsShowCharts", true);
            // Grand totals and row totals start switched on here whatever value was saved; only
            // the ShowTotals setter applies the saved choice to these options.
            OptionsView.ShowColumnGrandTotals = true;
            OptionsView.ShowRowGrandTotals = true;
            OptionsView.ShowRowTotals = true;
            OptionsView.ShowDataHeaders = true;
            Appearance.FieldValue.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(1)));
            Appearance.FieldValueTotal.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(1)));
            Appearance.FieldValueGrandTotal.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(1)));
            CustomAppearance += new PivotCustomAppearanceEventHandler(OnCustomAppearance);
            CustomUnboundFieldData += new CustomFieldDataEventHandler(OnCustomUnboundFieldData);
            CustomDrawCell += new PivotCustomDrawCellEventHandler(OnCustomDrawCell);
            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService != null)
            {
                // Theme changes are routed to HandleSkinChanged; Dispose detaches the same handler
                // so the theme service does not keep a disposed panel reachable.
                themeService.ThemeChanged += new EventHandler(HandleSkinChanged);
            }

        }

        public bool ShowColorRanges
        {
            get
            {
                return showColorRanges;
            }
            set
            {
                // The value is saved as text and the whole grid is rebuilt with a window lock and
                // default-field sizing, so the layout is restored from the current report name.
                showColorRanges = value;
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                propertyService.SetProperty("StatisticsShowColorRanges", showColorRanges.ToString());
                RefreshGrid(true, true);
            }
        }

        public bool ShowTotals
        {
            get
            {
                return showTotals;
            }
            set
            {
                // The choice is saved, then the three total options are switched together;
                // RefreshData recalculates the cells so total rows and columns appear or
                // disappear.
                showTotals = value;
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                propertyService.SetProperty("StatisticsShowTotals", showTotals.ToString());
                OptionsView.ShowColumnGrandTotals = showTotals;
                OptionsView.ShowRowGrandTotals = showTotals;
                OptionsView.ShowRowTotals = showTotals;
                this.RefreshData();
            }
        }

        public bool ShowCharts
        {
            get
            {
                return showCharts;
            }
            set
            {
                // Only a repaint is needed here, because OnCustomDrawCell reads showCharts each
                // time a cell is drawn.
                showCharts = value;
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                propertyService.SetProperty("StatisticsShowCharts", showCharts.ToString());
                this.Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService != null)
            {
                // A new delegate built from the same target and method counts as equal, so this
                // removes the handler that the constructor added.
                themeService.ThemeChanged -= new EventHandler(HandleSkinChanged);
            }

        }

        /// <summary>
        /// Saves the current report name so that the next panel built reopens the same report.
        /// </summary>
        public override void OnSkinNameChanged()
        {
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            propertyService.SetProperty("StatisticsDefaultReportName", skinName);
        }

        /// <summary>
        /// Each of the Project, Severity and Category lookups is sized with BestFit when it finds a
        /// field in the row area. A lookup that returns null, or a field placed in another area, is
        /// left as it is.
        /// </summary>
        internal void AddDefaultFields()
        {
            PivotGridField field = Fields.GetFieldByName("Project");
            if (field != null)
            {
                if (field.Area == PivotArea.RowArea)
                {
                    this.BestFit(field);
                }

            }

            field = Fields.GetFieldByName("Severity");
            if (field != null)
            {
                if (field.Area == PivotArea.RowArea)
                {
                    this.BestFit(field);
                }

            }

            field = Fields.GetFieldByName("Category");
            if (field != null)
            {
                if (field.Area == PivotArea.RowArea)
                {
                    this.BestFit(field);
                }

            }

        }

        /// <summary>
        /// lockWindow freezes screen updates of the control while the fields are swapped.
        /// addDefaultFields runs AddDefaultFields once EndUpdate has applied the new layout, so the
        /// sizing works on the final arrangement.
        /// </summary>
        public override void RefreshGrid(bool lockWindow, bool addDefaultFields)
        {
            if (lockWindow)
            {
                // The outer finally releases the lock by passing IntPtr.Zero, even if building the
                // layout throws.
                NativeMethods.LockWindowUpdate(Handle);
            }

            try
            {
                BeginUpdate();
                try
                {
                    // Fields and groups are cleared first, so every call starts from the same
                    // baseline: Project in rows, Category in columns, Total as the only data
                    // field, and the other fields in the filter area.
                    Fields.Clear();
                    Groups.Clear();
                    PivotGridField projectField = new PivotGridField();
                    projectField.Width = 120;
                    projectField.Area = PivotArea.RowArea;
                    projectField.AreaIndex = 1;
                    projectField.Caption = "Project";
                    projectField.FieldName = "Project";
                    projectField.Name = "projectField";
                    Fields.Add(projectField);
                    PivotGridField categoryField = new PivotGridField();
                    categoryField.Width = 110;
                    categoryField.Area = PivotArea.ColumnArea;
                    categoryField.AreaIndex = 2;
                    categoryField.Caption = "Category";
                    categoryField.FieldName = "Category";
                    categoryField.Name = "categoryField";
                    Fields.Add(categoryField);
                    PivotGridField itemField = new PivotGridField();
                    itemField.Width = 120;
                    itemField.Area = PivotArea.FilterArea;
                    itemField.AreaIndex = 3;
                    itemField.Caption = "Item";
                    itemField.FieldName = "ItemName";
                    itemField.Name = "itemField";
                    Fields.Add(itemField);
                    PivotGridField typeField = new PivotGridField();
                    typeField.Width = 100;
                    typeField.Area = PivotArea.FilterArea;
                    typeField.AreaIndex = 4;
                    typeField.Caption = "Type";
                    typeField.FieldName = "ItemType";
                    typeField.Name = "typeField";
                    Fields.Add(typeField);
                    PivotGridField severityField = new PivotGridField();
                    severityField.Width = 100;
                    severityField.Area = PivotArea.FilterArea;
                    severityField.AreaIndex = 5;
                    severityField.Caption = "Severity";
                    severityField.FieldName = "Severity";
                    severityField.Name = "severityField";
                    Fields.Add(severityField);
                    PivotGridField titleField = new PivotGridField();
                    titleField.Area = PivotArea.FilterArea;
                    titleField.AreaIndex = 6;
                    titleField.Caption = "Violation";
                    titleField.FieldName = "Title";
                    titleField.Name = "titleField";
                    titleField.Width = 186;
                    Fields.Add(titleField);
                    PivotGridField fileField = new PivotGridField();
                    fileField.Width = 130;
                    fileField.Area = PivotArea.FilterArea;
                    fileField.AreaIndex = 7;
                    fileField.Caption = "File";
                    fileField.FieldName = "File";
                    fileField.Name = "fileField";
                    Fields.Add(fileField);
                    // Total has no FieldName; its values come from OnCustomUnboundFieldData, which
                    // gives 1 per record. As a numeric unbound integer field it adds up those
                    // ones, so a cell shows how many records fall into it.
                    PivotGridField totalField = new PivotGridField();
                    totalField.Area = PivotArea.DataArea;
                    totalField.AreaIndex = 0;
                    totalField.Caption = "Total";
                    totalField.CellFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                    totalField.Options.AllowSort = DevExpress.Utils.DefaultBoolean.False;
                    totalField.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
                    totalField.Name = "UnboundTotalField";
                    totalField.Width = 130;
                    Fields.Add(totalField);
                    // The report name picks the arrangement. The built-in cases only move fields
                    // between areas. For example, "Violations by Project" puts Category and
                    // Violation in rows and Project in columns.
                    switch (skinName)
                    {
                        // The baseline built above is already this report, so nothing is changed.
                        case "Project by Category":
                            break;

                        case "Project File by Category":
                            fileField.Area = PivotArea.RowArea;
                            severityField.AreaIndex = 5;
                            break;

                        case "Project Severity by Category":
                            severityField.Area = PivotArea.RowArea;
                            severityField.AreaIndex = 5;
                            break;

                        case "Violations by Project":
                            categoryField.Area = PivotArea.RowArea;
                            titleField.Area = PivotArea.RowArea;
                            projectField.Area = PivotArea.ColumnArea;
                            projectField.AreaIndex = 1;
                            severityField.AreaIndex = 5;
                            break;

                        // Any other non-empty name is taken as a saved layout file. A missing
                        // file, or a null or empty name, leaves the baseline layout.
                        default:
                            if (skinName != null)
                            {
                                if (skinName.Length > 0)
                                {
                                    string layoutFile = Path.Combine(fallbackSkinName, skinName + ".xml");
                                    if (File.Exists(layoutFile))
                                    {
                                        try
                                        {
                                            // If restoring throws, the exception is logged and the
                                            // grid keeps whatever fields remain at that point; the
                                            // refresh goes on to the colors and EndUpdate.
                                            RestoreLayoutFromXml(layoutFile);
                                        }
                                        catch (Exception ex)
                                        {
                                            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                            handledExceptionService.LogExceptionHandler(ex);
                                        }

                                    }

                                }

                            }
                            break;
                    }

                    // Colors are applied after the layout is settled, inside the same update
                    // batch.
                    ApplySkinColors();
                }
                finally
                {
                    EndUpdate();
                }

                if (addDefaultFields)
                {
                    AddDefaultFields();
                }

            }
            finally
            {
                if (lockWindow)
                {
                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                }

            }

        }

        /// <summary>
        /// Every source record gives the value 1 to the Total field. Records are therefore counted
        /// rather than a source column being read.
        /// </summary>
        private void OnCustomUnboundFieldData(object sender, CustomFieldDataEventArgs e)
        {
            if (e.Field.Name == "UnboundTotalField")
            {
                e.Value = 1;
            }

        }

        /// <summary>
        /// e.Handled starts false, so any path that does not draw leaves the cell to the grid's own
        /// painting. Cells in both a value row and a value column get the bar when charts are on;
        /// total and grand-total cells, whose row or column type is not Value, are drawn as bold
        /// captions.
        /// </summary>
        private void OnCustomDrawCell(object sender, PivotCustomDrawCellEventArgs e)
        {
            e.Handled = false;
            if (e.ColumnValueType == PivotGridValueType.Value)
            {
                if (e.RowValueType == PivotGridValueType.Value)
                {
                    if (!showCharts)
                    {
                        return;
                    }

                    // Example: counts of 2, 5 and 3 across the row give a row maximum of 5; the
                    // cell showing 3 then passes 5 and 3 to DrawGradientHeader.
                    int rowMaximum = GetRowMaximum(e);
                    int value = 0;
                    if (e.DisplayText != null)
                    {
                        if (e.DisplayText.Length > 0)
                        {
                            try
                            {
                                // The display text is parsed with the current culture's integer
                                // rules. Text that fails to parse, such as a number containing
                                // group separators, leaves value at 0, and the bar is still drawn
                                // for 0 if the row maximum is positive.
                                value = int.Parse(e.DisplayText, CultureInfo.CurrentCulture);
                            }
                            catch (Exception)
                            {
                            }

                        }

                    }

                    // With a row maximum of 0 (an empty row or unparsable counts), or a value
                    // above the maximum, nothing is drawn here and the default painting is used.
                    if (rowMaximum > 0 && rowMaximum >= value)
                    {
                        DrawGradientHeader(e.GraphicsCache, e.Appearance, e.Bounds, rowMaximum, value, e.DisplayText, Color.LightSteelBlue, Color.White);
                        e.Handled = true;
                    }

                    return;
                }

            }

            DrawBoldCaption(e.GraphicsCache, e.Appearance, e.Bounds, e.DisplayText);
            e.Handled = true;
        }

        /// <summary>
        /// Turns the boxed maximum from FindRowMaximum back into an int by text parsing; it returns
        /// 0 when nothing parses.
        /// </summary>
        private static int GetRowMaximum(PivotCustomDrawCellEventArgs e)
        {
            int maximum = 0;
            object value = FindRowMaximum(e);
            if (value != null)
            {
                string text = value.ToString();
                if (text != null)
                {
                    if (text.Length > 0)
                    {
                        try
                        {
                            maximum = int.Parse(text, CultureInfo.CurrentCulture);
                        }
                        catch (Exception)
                        {
                        }

                    }

                }

            }

            return maximum;
        }

        /// <summary>
        /// Walks the cells of the event's row, starting at column 0 and moving right, until
        /// GetCellInfo returns null or throws. Only cells whose row and column are both value cells
        /// are compared, so subtotals and grand totals never count as the maximum.
        /// </summary>
        private static object FindRowMaximum(PivotCustomDrawCellEventArgs e)
        {
            int maximum = 0;
            int rowIndex = e.RowIndex;
            int columnIndex = 0;
            while (true)
            {
                try
                {
                    PivotCellEventArgs cell = e.PivotGrid.Cells.GetCellInfo(columnIndex, rowIndex);
                    if (cell == null)
                    {
                        break;
                    }

                    if (cell.ColumnValueType == PivotGridValueType.Value)
                    {
                        if (cell.RowValueType == PivotGridValueType.Value)
                        {
                            object value = cell.Value;
                            if (value != null)
                            {
                                if (value.ToString().Length > 0)
                                {
                                    try
                                    {
                                        // A cell value that fails to parse is skipped and does not
                                        // stop the scan, so it cannot raise the maximum. A row
                                        // with no parsable values gives 0.
                                        int number = int.Parse(value.ToString(), CultureInfo.CurrentCulture);
                                        if (maximum < number)
                                        {
                                            maximum = number;
                                        }

                                    }
                                    catch (Exception)
                                    {
                                    }

                                }

                            }

                        }

                    }

                }
                catch (Exception)
                {
                    // Running past the last column can surface as an exception rather than a null,
                    // so either one ends the scan.
                    break;
                }

                columnIndex++;
            }

            return maximum;
        }

    }
}
