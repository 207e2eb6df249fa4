/*
 * Shows rules and their settings in a two-level UltraGrid: one top-band row per rule, grouped by
 * category, each with child rows listing property/value pairs. BuildFromRules turns a rules
 * collection into a RuleDataSource, MergeRows compares two such sources and keeps only rules that
 * are missing or changed, and LoadRules binds a source and applies the category grouping. A hidden
 * Color cell on every row carries state between methods: InitializeRow paints it as the row
 * background, UpdateRows marks rows LightGreen and LightGray, and HasHighlightedRow,
 * GetColoredRows and RemoveRowsWithColor read it back. Layout and column widths come from event
 * handlers wired in the constructor.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDataSource;

using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections.Export;

#endregion Using

namespace Holders
{
    #region RuleGrid

    internal sealed class RuleGrid : UltraGrid
    {
        #region Fields

        private bool suspendRefresh;
        private bool autoExpandGroups;
        private bool highlightColoredRows;

        #endregion Fields

        #region CTors

		public RuleGrid()
		{
            // Layout, group-by rows, data rows and resizing are all handled through grid events,
            // so these handlers must be attached before a data source is bound in LoadRules.
            this.InitializeLayout += new InitializeLayoutEventHandler(this.RuleGrid_InitializeLayout);
            this.InitializeGroupByRow += new InitializeGroupByRowEventHandler(RuleGrid_InitializeGroupByRow);
            this.InitializeRow += new InitializeRowEventHandler(RuleGrid_InitializeRow);
            this.Resize += new System.EventHandler(this.RuleGrid_Resize);
		}

        #endregion CTors

        #region Properties

        internal bool SuspendRefresh
        {
            get { return this.suspendRefresh; }
            set { this.suspendRefresh = value; }
        }

        internal bool AutoExpandGroups
        {
            get { return this.autoExpandGroups; }
            set { this.autoExpandGroups = value; }
        }

        internal bool HighlightColoredRows
        {
            get { return this.highlightColoredRows; }
            set { this.highlightColoredRows = value; }
        }

        /// <summary>
        /// Scans the bound data source's top-band rows for the LightGreen marker that UpdateRows
        /// applies. It returns false when the grid is not bound to a RuleDataSource or has no rows.
        /// </summary>
        internal bool HasHighlightedRow()
        {
            RuleDataSource ds = this.DataSource as RuleDataSource;
            if (ds != null)
            {
                UltraDataRowsCollection rows = ds.Rows;
                if (rows != null)
                {
                    int count = rows.Count;
                    for (int i = 0; i < count; i++)
                    {
                        UltraDataRow row = rows[i];
                        // The Color cell is unboxed directly, which relies on every row having a
                        // Color value, as BuildFromRules and MergeRows set.
                        if ((Color)row.GetCellValue("Color") == Color.LightGreen)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion Properties

        #region EventHandlers

        /// <summary>
        /// Runs when a data source is bound and configures both bands. It indexes Bands[1]
        /// directly, so the bound data must have a child band holding the Property, Value and Color
        /// columns.
        /// </summary>
        private void RuleGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            UltraGridLayout layout = e.Layout;

            UltraGridBand band0 = layout.Bands[0];
            UltraGridBand band1 = layout.Bands[1];

            layout.TabNavigation = TabNavigation.NextControl;
            layout.CaptionVisible = DefaultableBoolean.False;
            layout.Scrollbars = Scrollbars.Both;
            layout.MaxColScrollRegions = 1;
            layout.MaxRowScrollRegions = 1;

            UltraGridColumn col = null;

            #region Rules
            // Title, Scopes, Targets and Severity stay in the data only; the grid shows them as
            // child property rows, and Color is used for painting rather than display.
            band0.Columns["Title"].Hidden = true;
            band0.Columns["Scopes"].Hidden = true;
            band0.Columns["Targets"].Hidden = true;
            // Languages is hidden only when the data source has such a column; the other keys are
            // indexed directly.
            if (band0.Columns.Exists("Languages"))
            {
                band0.Columns["Languages"].Hidden = true;
            }
            band0.Columns["Severity"].Hidden = true;
            band0.Columns["Color"].Hidden = true;
            band1.Columns["Color"].Hidden = true;

            col = band0.Columns["Name"];
            col.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            col.Format = "g";
            col.CellAppearance.TextHAlign = HAlign.Left;
            col.CellAppearance.TextVAlign = VAlign.Middle;
            col.Header.Caption = "Name";
            col.Header.Appearance.TextHAlign = HAlign.Center;
            col.Header.Appearance.TextHAlign = HAlign.Left;
            col.Header.Fixed = true;
            col.Width = 380;
            col.MinWidth = 100;

            col = band0.Columns["Category"];
            col.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            col.Format = "g";
            col.Header.Caption = "Category";
            col.CellAppearance.TextHAlign = HAlign.Left;
            col.CellAppearance.TextVAlign = VAlign.Middle;
            col.CellAppearance.FontData.Bold = DefaultableBoolean.True;
            col.Header.Appearance.TextHAlign = HAlign.Center;
            col.Header.Appearance.TextHAlign = HAlign.Left;
            col.Width = 100;
            col.MinWidth = 80;

            // Only the visible columns get positions; with Name at 1 and Category at 3, Name is
            // shown first.
            band0.Columns["Name"].Header.VisiblePosition = 1;
            band0.Columns["Category"].Header.VisiblePosition = 3;
            band0.UseRowLayout = false;
            #endregion Rules

            #region Properties
            col = band1.Columns["Property"];
            col.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            col.Format = "g";
            col.CellAppearance.TextHAlign = HAlign.Left;
            col.CellAppearance.TextVAlign = VAlign.Middle;
            col.Header.Caption = "Property";
            col.Header.Appearance.TextHAlign = HAlign.Center;
            col.Header.Appearance.TextHAlign = HAlign.Left;
            col.Header.Fixed = false;
            col.Width = 160;
            col.MinWidth = 100;

            col = band1.Columns["Value"];
            col.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            col.Format = "g";
            col.Header.Caption = "Value";
            col.CellAppearance.TextHAlign = HAlign.Left;
            col.CellAppearance.TextVAlign = VAlign.Middle;
            col.Header.Appearance.TextHAlign = HAlign.Center;
            col.Header.Appearance.TextHAlign = HAlign.Left;
            col.Header.Fixed = false;
            col.Width = 380;
            col.MinWidth = 80;

            band1.Columns["Property"].Header.VisiblePosition = 1;
            band1.Columns["Value"].Header.VisiblePosition = 3;
            band1.UseRowLayout = false;
            band1.Override.AllowColSizing = AllowColSizing.Free;
            #endregion Properties

            // ExtendLastColumn stretches the last visible column to fill the grid width, and
            // OutlookGroupBy is the view style that lets the Category sort in LoadRules show up as
            // group-by rows.
            layout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            layout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;

            layout.GroupByBox.BandLabelAppearance.BorderColor = Color.Gray;
            layout.GroupByBox.BandLabelAppearance.FontData.Bold = DefaultableBoolean.True;
            layout.GroupByBox.BorderStyle = UIElementBorderStyle.None;
            layout.GroupByBox.ButtonBorderStyle = UIElementBorderStyle.RaisedSoft;
            layout.GroupByBox.ShowBandLabels = ShowBandLabels.All;
            // The group-by box is hidden and AllowGroupBy is turned off below, so the user cannot
            // change the grouping; it is applied only in code through SortedColumns.
            layout.GroupByBox.Hidden = true;

            layout.Override.HeaderAppearance.FontData.Bold = DefaultableBoolean.True;
            layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
            band0.Override.RowAppearance.BorderColor = Color.Gray;
            band0.Override.CellAppearance.BorderColor = Color.Gainsboro;
            layout.ScrollStyle = ScrollStyle.Immediate;
            layout.Override.BorderStyleRow = UIElementBorderStyle.Solid;
            layout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
            layout.Override.AllowRowFiltering = DefaultableBoolean.False;
            // Clicking a cell selects the whole row, which is what GetSelectedDataRows reads back.
            layout.Override.CellClickAction = CellClickAction.RowSelect;
            layout.Override.AllowColMoving = AllowColMoving.WithinGroup;
            layout.Override.AllowColSizing = AllowColSizing.Free;
            layout.RowConnectorStyle = RowConnectorStyle.Dotted;
            layout.RowConnectorColor = Color.Silver;
            layout.Override.AllowGroupBy = DefaultableBoolean.False;
            e.Layout.AddNewBox.Hidden = true;

            Infragistics.Win.Appearance a = new Infragistics.Win.Appearance();
            a.BackColor = Color.White;
            a.BorderColor = Color.Silver;

            layout.Appearance = a;

            int count = band0.Columns.Count;
            for (int i = 0; i < count; i++)
            {
                UltraGridColumn column = band0.Columns[i];
                column.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
            }

            band0.Override.RowSizing = RowSizing.Fixed;
            // Rows get a fixed height equal to the header height, with 12 as the floor.
            band0.Override.DefaultRowHeight = band0.Header.Height;
            band0.Override.MinRowHeight = 12;
            band0.ColHeaderLines = 1;

            count = band1.Columns.Count;
            for (int i = 0; i < count; i++)
            {
                UltraGridColumn column = band1.Columns[i];
                column.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
            }

            band1.Override.RowSizing = RowSizing.Fixed;
            band1.Override.DefaultRowHeight = band1.Header.Height;
            band1.Override.MinRowHeight = 12;
            band1.ColHeaderLines = 1;
        }

        /// <summary>
        /// Group-by rows for Category show just the category value as their description.
        /// SelectRowsByCategory and SetRowsExpanded later match rows against this text.
        /// </summary>
        private void RuleGrid_InitializeGroupByRow(object sender, InitializeGroupByRowEventArgs e)
        {
            if (string.Equals(e.Row.Column.Key, "Category"))
            {
                e.Row.Description = e.Row.Value.ToString();

                // Groups are expanded only on first initialization, so a group the user has
                // collapsed is not reopened when the row is reinitialized.
                if (!e.ReInitialize)
                {
                    if (!e.Row.Expanded)
                    {
                        e.Row.Expanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Paints each row, including child property rows, with the colour stored in its hidden
        /// Color cell. Both null and DBNull are skipped, leaving the default background.
        /// </summary>
        private void RuleGrid_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            UltraGridRow row = e.Row;

            if (row.Cells["Color"].Value != null)
            {
                if (row.Cells["Color"].Value != DBNull.Value)
                {
                    row.Appearance.BackColor = (Color)row.Cells["Color"].Value;
                }
            }
        }

        /// <summary>
        /// Splits the available width between the columns, keeping a 55-pixel margin. For example,
        /// a width of 455 gives 400 for Name and 400 / 2 - 10 = 190 for each of Property and Value.
        /// </summary>
        private void RuleGrid_Resize(object sender, System.EventArgs e)
        {
            if (this.DisplayLayout != null)
            {
                // The columns are only touched once both bands exist, because Resize can fire
                // before any data is bound.
                if (this.DisplayLayout.Bands.Count == 2)
                {
                    if (this.Width > 55)
                    {
                        int width = this.Width - 55;

                        // Needs at least 22 pixels past the margin, so each child column keeps a
                        // positive width.
                        if (width / 2 > 10)
                        {
                            this.DisplayLayout.Bands[0].Columns["Name"].Width = width;
                            this.DisplayLayout.Bands[1].Columns["Property"].Width = width / 2 - 10;
                            this.DisplayLayout.Bands[1].Columns["Value"].Width = width / 2 - 10;
                        }

                    }
                }
            }
        }

        #endregion EventHandlers

        #region DisplayLayoutHelper

        /// <summary>
        /// Copies the bound source's top-band rows into a new array, so callers can remove rows
        /// while walking it. It returns null when no RuleDataSource is bound.
        /// </summary>
        internal UltraDataRow[] GetAllRows()
        {
            RuleDataSource ds = this.DataSource as RuleDataSource;

            if (ds != null)
            {
                UltraDataRowsCollection rows = ds.Rows;
                if (rows != null)
                {
                    int count = rows.Count;

                    UltraDataRow[] ret = new UltraDataRow[count];

                    for (int i = 0; i < count; i++)
                    {
                        ret[i] = rows[i];
                    }

                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects only rows marked LightGreen, which UpdateRows sets on rows it added or merged.
        /// The result is an empty array when none match and null when no RuleDataSource is bound.
        /// </summary>
        internal UltraDataRow[] GetColoredRows()
        {
            RuleDataSource ds = this.DataSource as RuleDataSource;
            if (ds != null)
            {
                UltraDataRowsCollection rows = ds.Rows;
                if (rows != null)
                {
                    int count = rows.Count;

                    ArrayList al = new ArrayList();

                    for (int i = 0; i < count; i++)
                    {
                        UltraDataRow row = rows[i];
                        if ((Color)row.GetCellValue("Color") == Color.LightGreen)
                        {
                            al.Add(row);
                        }
                    }

                    UltraDataRow[] ret = new UltraDataRow[al.Count];
                    al.CopyTo(ret);

                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds one top-band row per rule, keeping the rule itself in Tag. Under each row it adds
        /// five fixed property rows (Title, Scopes, Targets, Severity, Status) followed by the
        /// rule's configurable properties. A null collection yields an empty data source.
        /// </summary>
        internal static RuleDataSource BuildFromRules(RulesCollection rules)
        {
            RuleDataSource ds = new RuleDataSource();

            if (rules != null)
            {
                int count = rules.Count;
                for (int i = 0; i < count; i++)
                {
                    IRule rule = rules[i];

                    UltraDataRow row = ds.Rows.Add();
                    row.Tag = rule;

                    row.SetCellValue("Name", rule.Name);
                    row.SetCellValue("Category", rule.Category);
                    row.SetCellValue("Title", rule.Title);
                    row.SetCellValue("Scopes", GetFlagsString(rule.Scopes));
                    row.SetCellValue("Targets", GetFlagsString(rule.Targets));
                    row.SetCellValue("Severity", Enum.ToObject(typeof(SeverityLevel), rule.Severity));
                    // Every row starts Transparent, so later Color casts never meet an empty cell
                    // and InitializeRow leaves the background plain.
                    row.SetCellValue("Color", Color.Transparent);

                    // Child rows live in the band keyed "Band 1". FindRuleRow, MergeRows and
                    // IsRuleInstanceModified look properties up there by the Property cell.
                    UltraDataRowsCollection bandRows = row.GetChildRows("Band 1");
                    ArrayList configurableProperties = GetConfigurableProperties(rule);

                    #region add predefined configurable properties

                    row = bandRows.Add();
                    row.SetCellValue("Property", "Title");
                    row.SetCellValue("Value", rule.Title);
                    row.SetCellValue("Color", Color.Transparent);

                    row = bandRows.Add();
                    row.SetCellValue("Property", "Scopes");
                    row.SetCellValue("Value", GetFlagsString(rule.Scopes));
                    row.SetCellValue("Color", Color.Transparent);

                    row = bandRows.Add();
                    row.SetCellValue("Property", "Targets");
                    row.SetCellValue("Value", GetFlagsString(rule.Targets));
                    row.SetCellValue("Color", Color.Transparent);

                    row = bandRows.Add();
                    row.SetCellValue("Property", "Severity");
                    row.SetCellValue("Value", Enum.ToObject(typeof(SeverityLevel), rule.Severity));
                    row.SetCellValue("Color", Color.Transparent);

                    row = bandRows.Add();
                    row.SetCellValue("Property", "Status");
                    row.SetCellValue("Value", Enum.ToObject(typeof(ActiveStatus), rule.Status));
                    row.SetCellValue("Color", Color.Transparent);

                    #endregion

                    if (configurableProperties != null)
                    {
                        int propCount = configurableProperties.Count;
                        if (propCount > 0)
                        {
                            for (int j = 0; j < propCount; j++)
                            {
                                RuleInstancePropertyWrapper prop = (RuleInstancePropertyWrapper)configurableProperties[j];

                                row = bandRows.Add();
                                row.SetCellValue("Property", prop.Name);
                                row.SetCellValue("Value", prop.Value);
                                row.SetCellValue("Color", Color.Transparent);
                            }
                        }
                    }
                }
            }

            return ds;
        }

        /// <summary>
        /// Builds a new source holding only rules from dsBase that are missing from dsCompare
        /// (Lavender) or whose properties differ (LightGoldenrodYellow). Rules that match exactly
        /// are dropped. Colours are written onto the dsBase rows themselves before they are copied,
        /// so dsBase is changed too.
        /// </summary>
        internal static RuleDataSource MergeRows(RuleDataSource dsBase, RuleDataSource dsCompare)
        {
            RuleDataSource ret = new RuleDataSource();

            UltraDataRowsCollection rowsBase = dsBase != null ? dsBase.Rows : null;
            UltraDataRowsCollection rowsCompare = dsCompare != null ? dsCompare.Rows : null;

            if (rowsBase != null)
            {
                int count = rowsBase.Count;

                for (int i = 0; i < count; i++)
                {
                    UltraDataRow rowBase = rowsBase[i];
                    bool noCompareSource = false;

                    // Rules are matched by name, so a renamed rule counts as missing rather than
                    // changed.
                    UltraDataRow rowCompare = RuleDataSource.FindRowByName(rowBase, rowsCompare);
                    if (rowCompare == null)
                    {
                        rowBase.SetCellValue("Color", Color.Lavender);
                        noCompareSource = true;
                    }
                    else if (IsRuleInstanceModified(rowBase, rowCompare))
                    {
                        rowBase.SetCellValue("Color", Color.LightGoldenrodYellow);
                    }
                    else
                    {
                        // Unchanged rules are skipped entirely, so they never reach the result.
                        continue;
                    }

                    UltraDataRowsCollection rowsBandBase = rowBase.GetChildRows("Band 1");
                    UltraDataRowsCollection rowsBandCompare = rowCompare != null ? rowCompare.GetChildRows("Band 1") : null;

                    if (rowsBandBase != null)
                    {
                        int bandRowsCount = rowsBandBase.Count;
                        for (int j = 0; j < bandRowsCount; j++)
                        {
                            UltraDataRow rowBand = rowsBandBase[j];
                            string propertyName = rowBand.GetCellValue("Property") as string;

                            // Looks up the same property name in the compare rule's child rows; a
                            // null result means the property does not exist there.
                            string propertyValue = RuleDataSource.GetValueByProperty(rowsBandCompare, propertyName);

                            // Each property row is reset first so that a colour left from an
                            // earlier merge does not carry over.
                            rowBand.SetCellValue("Color", Color.Transparent);

                            // When the whole rule is missing, every property is Lavender.
                            // Otherwise Lavender marks a property that is absent on the compare
                            // side and LightGoldenrodYellow marks a differing value.
                            if (propertyValue == null || noCompareSource)
                            {
                                rowBand.SetCellValue("Color", Color.Lavender);
                            }
                            else
                            {
                                if (!string.Equals((string)rowBand.GetCellValue("Value"), propertyValue))
                                {
                                    rowBand.SetCellValue("Color", Color.LightGoldenrodYellow);
                                }
                            }
                        }
                    }

                    UltraDataRow rowResult = ret.Rows.Add();

                    RuleDataSource.CopyRow(rowResult, rowBase);
                }
            }


            return ret;
        }

        /// <summary>
        /// Binding the source raises InitializeLayout. Category is then added as a group-by sort
        /// column and Name as an ascending sort within each group.
        /// </summary>
        internal void LoadRules(RuleDataSource dataSource)
        {
            this.DataSource = dataSource;
            this.DisplayLayout.Bands[0].SortedColumns.Add("Category", false, true);
            this.DisplayLayout.Bands[0].SortedColumns.Add("Name", false, false);
            // Widths are applied immediately, since binding alone does not raise Resize.
            RuleGrid_Resize(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies each given row into the bound source by name: it adds a new row if none exists,
        /// otherwise it merges values into the existing one. Each target row is marked LightGreen
        /// and each source row LightGray, so both grids show what was transferred.
        /// </summary>
        internal void UpdateRows(UltraDataRow[] rows)
        {
            RuleDataSource ds = this.DataSource as RuleDataSource;

            if (ds != null)
            {
                if (rows != null)
                {
                    int count = rows.Length;
                    for (int i = 0; i < count; i++)
                    {
                        UltraDataRow row = rows[i];
                        UltraDataRow existingRow = RuleDataSource.FindRowByName(row, ds.Rows);

                        if (existingRow == null)
                        {
                            UltraDataRow newRow = ds.Rows.Add();
                            RuleDataSource.CopyRow(newRow, row);
                            RuleDataSource.SetRowColor(newRow, Color.LightGreen);
                            RuleDataSource.SetRowColor(row, Color.LightGray);
                        }
                        else
                        {
                            RuleDataSource.MergeRowValues(existingRow, row);
                            RuleDataSource.SetRowColor(existingRow, Color.LightGreen);
                            RuleDataSource.SetRowColor(row, Color.LightGray);
                        }
                    }
                }
            }

            // Re-applies the Category grouping and Name sort so the added rows appear in their
            // category groups.
            this.DisplayLayout.Bands[0].SortedColumns.Add("Category", false, true);
            this.DisplayLayout.Bands[0].SortedColumns.Add("Name", false, false);
        }

        #endregion DisplayLayoutHelper

        #region Helpers

        /// <summary>
        /// Removes every top-band row whose Color cell equals the given colour, such as LightGreen
        /// or LightGray as set by UpdateRows.
        /// </summary>
        internal void RemoveRowsWithColor(Color color)
        {
            RuleDataSource ds = this.DataSource as RuleDataSource;

            if (ds != null)
            {
                // Iterates over a snapshot array rather than the live collection, so removing rows
                // does not shift the indices still to visit.
                UltraDataRow[] rows = GetAllRows();

                if (rows != null)
                {
                    int count = rows.Length;
                    for (int i = 0; i < count; i++)
                    {
                        UltraDataRow row = rows[i];

                        if ((Color)row.GetCellValue("Color") == color)
                        {
                            ds.Rows.Remove(row, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the row both active and the only selected row. A null row simply clears the
        /// selection.
        /// </summary>
        internal void SelectRow(UltraGridRow row)
        {
            ClearGridSelection();
            if (row != null)
            {
                this.ActiveRow = row;

                if (this.ActiveRow != null)
                {
                    this.ActiveRow.Selected = true;
                }
            }
        }

        /// <summary>
        /// Matches top-level rows by the description that InitializeGroupByRow sets on Category
        /// group rows. Each match calls SelectRow, which clears the selection first, so only the
        /// last matching row remains selected and active.
        /// </summary>
        internal UltraGridRow SelectRowsByCategory(string category)
        {
            ClearGridSelection();

            RowsCollection rowsInternal = this.Rows;

            if (rowsInternal != null)
            {
                int count = rowsInternal.Count;

                for (int i = 0; i < count; i++)
                {
                    UltraGridRow row = rowsInternal[i];

                    if (string.Equals(row.Description, category))
                    {
                        SelectRow(row);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first row in the array whose data row has the given category. Group-by rows
        /// have no UltraDataRow behind them, so they are skipped.
        /// </summary>
        internal UltraGridRow FindRowByCategory(string category, UltraGridRow[] rows)
        {
            if (rows != null)
            {
                int count = rows.Length;

                for (int i = 0; i < count; i++)
                {
                    UltraGridRow row = rows[i];
                    UltraDataRow dataRow = row.ListObject as UltraDataRow;

                    if (dataRow != null)
                    {
                        string rowCategory = dataRow.GetCellValue("Category") as string;

                        if (string.Equals(category, rowCategory))
                        {
                            return row;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the data rows behind the selected grid rows; selected group-by rows are left
        /// out. It returns an empty array when nothing is selected.
        /// </summary>
        internal UltraDataRow[] GetSelectedDataRows()
        {
            ArrayList al = new ArrayList();
            Selected selected = this.Selected;
            if (selected != null)
            {
                SelectedRowsCollection selectedRows = selected.Rows;
                if (selectedRows != null)
                {
                    for (int i = 0; i < selectedRows.Count; i++)
                    {
                        UltraGridRow selectedRow = selectedRows[i];
                        UltraDataRow dataRow = selectedRow.ListObject as UltraDataRow;
                        if (dataRow != null)
                        {
                            al.Add(dataRow);
                        }
                    }
                }
            }

            UltraDataRow[] selectedDataRows = new UltraDataRow[al.Count];
            al.CopyTo(selectedDataRows);

            return selectedDataRows;
        }

        /// <summary>
        /// Finds a child property row of the given rule row by its Property cell. With a null rule
        /// row it returns null.
        /// </summary>
        internal UltraGridRow FindRuleRow(string name, UltraGridRow rule)
        {
            UltraGridRow[] childRows = null;
            if (rule != null)
            {
                childRows = GetChildRows(rule);
            }
            return FindRowInBand(name, "Band 1", childRows);
        }

        /// <summary>
        /// Searches the grid's non-group-by rows for a rule whose Name cell equals name.
        /// </summary>
        internal UltraGridRow FindRow(string name)
        {
            UltraGridRow[] rows = null;
            if (this.Rows != null)
            {
                rows = this.Rows.GetAllNonGroupByRows();
            }
            return FindRowInBand(name, "Band 0", rows);
        }

        /// <summary>
        /// With the band key "Band 0" it compares the Name cell. Any other key compares the
        /// Property cell. It returns the first match, or null.
        /// </summary>
        internal UltraGridRow FindRowInBand(string name, string bandKey, UltraGridRow[] rows)
        {
            if (rows != null)
            {
                int count = rows.Length;

                for (int i = 0; i < count; i++)
                {
                    UltraGridRow row = rows[i];
                    UltraDataRow dataRow = row.ListObject as UltraDataRow;

                    if (dataRow != null)
                    {
                        string rowName = (string.Equals(bandKey, "Band 0")) ? dataRow.GetCellValue("Name") as string : dataRow.GetCellValue("Property") as string;

                        if (string.Equals(name, rowName))
                        {
                            return row;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// When groupByRows is false, it expands or collapses, including their descendants, every
        /// top-band rule row whose Name matches. When it is true, it toggles the top-level group
        /// rows whose description equals name, which is the category text.
        /// </summary>
        internal void SetRowsExpanded(string name, bool expand, bool groupByRows)
        {
            if (this.Rows != null)
            {
                if (!groupByRows)
                {
                    UltraGridRow[] rows = this.Rows.GetAllNonGroupByRows();
                    if (rows != null)
                    {
                        int count = rows.Length;

                        for (int i = 0; i < count; i++)
                        {
                            UltraGridRow row = rows[i];

                            if (row.Band.Index == 0)
                            {
                                UltraDataRow dataRow = row.ListObject as UltraDataRow;

                                if (dataRow != null)
                                {
                                    string rowName = dataRow.GetCellValue("Name") as string;

                                    if (string.Equals(name, rowName))
                                    {
                                        if (expand)
                                        {
                                            row.ExpandAll();
                                        }
                                        else
                                        {
                                            row.CollapseAll();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return;
                }

                int rowCount = this.Rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    UltraGridRow row = this.Rows[i];

                    if (string.Equals(row.Description, name))
                    {
                        if (expand)
                        {
                            if (!row.Expanded)
                            {
                                row.Expanded = true;
                            }
                        }
                        else
                        {
                            if (row.Expanded)
                            {
                                row.Expanded = false;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Turns an enum value into display text. For a [Flags] enum it lists every nonzero member
        /// contained in the value; for example, with A = 1, B = 2, C = 4 and a value of 5, the
        /// result is "A, C". Any other enum uses its ToString text.
        /// </summary>
        private static string GetFlagsString(Enum p)
        {
            ArrayList al = new ArrayList();

            Type type = p.GetType();
            if (type.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0)
            {
                string[] names = Enum.GetNames(type);
                Array values = Enum.GetValues(type);
                // Enum.GetNames and Enum.GetValues return members in the same order, so the
                // counter i pairs each value with its name.
                int i = 0;
                long pAsLong = Convert.ToInt64(p);

                foreach (object o in values)
                {
                    long val = Convert.ToInt64(o);
                    // Zero-valued members are skipped because every value contains them; a value
                    // that contains only zero therefore gives an empty string.
                    if (val > 0 && ((pAsLong & val) == val))
                    {
                        al.Add(names[i]);
                    }
                    i++;
                }
            }
            else
            {
                al.Add(p.ToString());
            }

            string[] array = new string[al.Count];
            al.CopyTo(array, 0);
            return String.Join(", ", array);
        }

        /// <summary>
        /// Clears cell, column and row selection and the active row, but only when the grid has
        /// rows.
        /// </summary>
        internal void ClearGridSelection()
        {
            if (this.Rows != null)
            {
                if (this.Rows.Count > 0)
                {
                    this.Selected.Cells.Clear();
                    this.Selected.Columns.Clear();
                    this.Selected.Rows.Clear();

                    this.ActiveRow = null;
                }
            }
        }

        /// <summary>
        /// Collects the rule's public instance properties that are readable, writable and carry
        /// ConfigurablePropertyAttribute, pairing each name with its current value. Properties
        /// whose attribute has IsPredefinedProperty set are left out; BuildFromRules writes its own
        /// fixed property rows ahead of these.
        /// </summary>
        private static ArrayList GetConfigurableProperties(IRule rule)
        {
            Type type = rule.GetType();
            ArrayList props = new ArrayList();

            PropertyInfo[] propertyInfoArray = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            if (propertyInfoArray != null)
            {
                for (int i = 0; i < propertyInfoArray.Length; i++)
                {
                    PropertyInfo propInfo = propertyInfoArray[i];

                    if (propInfo.CanRead & propInfo.CanWrite)
                    {
                        // Passing true also finds the attribute when it is declared on an
                        // overridden base property; only the first instance is read.
                        object[] customAttributes = propInfo.GetCustomAttributes(typeof(ConfigurablePropertyAttribute), true);
                        if ((customAttributes != null) && (customAttributes.Length > 0))
                        {
                            ConfigurablePropertyAttribute attributeInstance = (ConfigurablePropertyAttribute)customAttributes[0];
                            if (!attributeInstance.IsPredefinedProperty)
                            {
                                props.Add(new RuleInstancePropertyWrapper(propInfo.Name, propInfo.GetValue(rule, null)));
                            }
                        }
                    }
                }
            }
            return props;
        }

        /// <summary>
        /// Makes the first top-level row active and selected when it is a group-by row, that is,
        /// the first category group. When the first row is not a group-by row, the cast yields null
        /// and nothing is selected.
        /// </summary>
        internal void SelectFirstGroup()
        {
            this.ActiveRow = null;

            if (this.Rows != null)
            {
                if (this.Rows.Count > 0)
                {
                    ClearGridSelection();

                    UltraGridGroupByRow gbr1 = this.Rows[0] as UltraGridGroupByRow;
                    this.ActiveRow = gbr1;

                    if (this.ActiveRow != null)
                    {
                        this.ActiveRow.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Treats two rules as modified if their Status values differ, if they have different
        /// numbers of property rows, or if any property of row1 has a value that differs from the
        /// same-named property of row2. When either side has no child rows, the rules count as
        /// unmodified.
        /// </summary>
        private static bool IsRuleInstanceModified(UltraDataRow row1, UltraDataRow row2)
        {
            UltraDataRowsCollection bandRows1 = row1.GetChildRows("Band 1");
            UltraDataRowsCollection bandRows2 = row2.GetChildRows("Band 1");

            if (bandRows1 != null)
            {
                if (bandRows2 != null)
                {
                    // Status is compared first so that a change of status alone is reported
                    // without walking the rest of the properties.
                    if (!string.Equals(RuleDataSource.GetValueByProperty(bandRows1, "Status"), RuleDataSource.GetValueByProperty(bandRows2, "Status")))
                    {
                        return true;
                    }

                    int b1 = bandRows1.Count;
                    int b2 = bandRows2.Count;

                    if (b1 != b2)
                    {
                        return true;
                    }

                    for (int i = 0; i < b1; i++)
                    {
                        UltraDataRow band = bandRows1[i];
                        string propertyName = band.GetCellValue("Property") as string;
                        if (!string.Equals((string)band.GetCellValue("Value"), RuleDataSource.GetValueByProperty(bandRows2, propertyName)))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Collects a grid row's direct children by taking the first child and following
        /// next-sibling links until none remain. A row with no children yields an empty array.
        /// </summary>
        private UltraGridRow[] GetChildRows(UltraGridRow row)
        {
            ArrayList al = new ArrayList();

            if (row.HasChild())
            {
                UltraGridRow currentChildRow = row.GetChild(ChildRow.First);
                al.Add(currentChildRow);

                while (currentChildRow.HasNextSibling())
                {
                    currentChildRow = currentChildRow.GetSibling(SiblingRow.Next);
                    al.Add(currentChildRow);
                }
            }

            if (al != null)
            {
                UltraGridRow[] array = new UltraGridRow[al.Count];
                al.CopyTo(array);
                return array;
            }

            return null;
        }

        #endregion Helpers
    }

    #endregion RuleGrid
}
