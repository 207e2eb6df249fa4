/*
 * Shows a grid bound to a FileCollection, where each row is a FileItem carrying a project and a
 * file name, plus user, date and note columns. When the layout is first initialized, the grid
 * either restores a saved layout and patches a few columns, or builds a full default layout. While
 * rows are initialized, each row gets a theme colour and a display path in an unbound File column.
 * RemoveProject and RemoveFile change the bound collection inside BeginUpdate/EndUpdate and then
 * refresh it. The isLayoutLoaded flag is set during layout initialization, and
 * ConfigureProjectColumn reads it to decide whether to group rows.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

using Microsoft.VisualStudio.Shell.Interop;

using TalreLio.Core.Services;

using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;


namespace Singletons
{
    /// <summary>
    /// Provides a control to manage files that are excluded from code verification.
    /// </summary>
    internal sealed class MetricsGrid : ExportableGrid
    {
        #region MetricsGrid()
        /// <summary>
        /// Initializes a new instance of the <see cref="MetricsGrid"/> class.
        /// </summary>
        public MetricsGrid()
            : base()
        {
            // The theme service comes from the global service manager; when it is missing, no
            // ThemeChanged handler is attached to this instance.
            IThemeService2 theme = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
            if (theme != null)
            {
                theme.ThemeChanged += new EventHandler(Theme_ThemeChanged);
            }

            // Registration happens in the constructor, so each grid instance registers once, under
            // a fixed name.
            PackageService.RegisterUltraGridControl(this, "TalreLio");
        }
        #endregion

        #region Protected Methods
        #region LayoutKey
        /// <summary>
        /// Gets the grid layout key.
        /// </summary>
        /// <value>A string that represents the name of the grids layout in the applications
        /// configuration.</value>
        public override string LayoutKey
        {
            get
            {
                // A constant, so every instance of this grid reports the same layout name.
                return "ExcludedFilesGridLayout2";
            }
        }
        #endregion

        #region BandKey
        /// <summary>
        /// Gets the configurable object properties key.
        /// </summary>
        public override string BandKey
        {
            get
            {
                return "ExcludedFiles";
            }
        }
        #endregion

        #region ResetFiles()
        /// <summary>
        /// Creates an empty data source.
        /// </summary>
        internal void ResetFiles()
        {
            // The removal methods read DataSource as a FileCollection, so after this call they
            // work on the new empty collection.
            SetDataSource(new FileCollection());
        }
        #endregion

        #region OnInitializeLayout()
        /// <summary>
        /// Handles the InitializeLayout event of the Grid control.
        /// </summary>
        protected override void OnInitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // Load the grid layout if not done so
            if (!isLayoutLoaded)
            {
                // The load is tried until it succeeds; once isLayoutLoaded is true, later
                // InitializeLayout events skip it.
                isLayoutLoaded = LoadGridLayout();
            }

            UltraGridLayout layout = e.Layout;
            // Only the first band is configured, which matches the SingleBand view style set in
            // the default path.
            UltraGridBand band = layout.Bands[0];

            // Check if the layout was loaded from the configuration. If not some default layout
            // themes are applied in all cases.
            if (isLayoutLoaded)
            {
                // Check the data fields
                if (band.Columns.Exists("Parse"))
                {
                    // A transparent Parse header marks that InitializeBand has already run on this
                    // layout. If a saved layout lacks that mark, the Parse settings are applied
                    // again with changeWidth false, so the widths saved by the user are kept.
                    if (band.Columns["Parse"].Header.Appearance.BackColorAlpha != Alpha.Transparent)
                    {
                        InitializeBand(band, false);
                    }
                }
                // ExclusionNote is hidden and removed from the column chooser in both paths, so a
                // saved layout cannot show it again.
                if (band.Columns.Exists("ExclusionNote"))
                {
                    band.Columns["ExclusionNote"].Hidden = true;
                    band.Columns["ExclusionNote"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
                }
                // The note columns are reset even for a saved layout, overriding any saved
                // visibility, captions and widths; the indexer requires all three columns to
                // exist.
                InitializeUserNoteBand(band);
                ApplyThemeToLayout(layout);
                // Returning here skips the whole default layout below, so the settings that were
                // restored are not overwritten.
                return;
            }
            // The theme is applied before the defaults and again at the end of the method, so the
            // theme is the last thing to touch the layout.
            ApplyThemeToLayout(layout);

            this.UseFlatMode = DefaultableBoolean.True;
            layout.MaxColScrollRegions = 1;
            layout.MaxRowScrollRegions = 1;
            // 
            // Project
            // 
            band.Columns["Project"].AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            // Project cells are disabled, so they show text but never take focus or input.
            band.Columns["Project"].CellActivation = Activation.Disabled;
            band.Columns["Project"].Header.Enabled = true;
            band.Columns["Project"].Width = 170;
            band.Columns["Project"].AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["Project"].MinWidth = 55;
            band.Columns["Project"].CellAppearance.TextHAlign = HAlign.Right;
            band.Columns["Project"].CellAppearance.TextVAlign = VAlign.Middle;
            // A transparent header alpha is set on every column this method configures, matching
            // the marker checked on saved layouts.
            band.Columns["Project"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
            // 
            // FileName
            // 
            band.Columns["FileName"].Hidden = true;
            // The raw path stays in the bound FileItem; OnInitializeRow writes a display form of
            // it into the unbound File column.
            band.Columns["FileName"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            // 
            // File
            // 
            if (!band.Columns.Exists("File"))
            {
                // File is an unbound column, so it is added only when missing; adding the same key
                // again when InitializeLayout fires a second time would clash.
                UltraGridColumn col = band.Columns.Add("File", "File");

                col.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
                col.DataType = typeof(string);
                col.CellActivation = Activation.Disabled;
                col.Header.Enabled = true;
                col.Width = 290;
                col.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
                col.MinWidth = 55;
                col.CellAppearance.TextHAlign = HAlign.Left;
                col.CellAppearance.TextVAlign = VAlign.Middle;
                col.Header.Appearance.BackColorAlpha = Alpha.Transparent;
                // Visible positions order the columns: File at 1, Parse at 5 and the note columns
                // at 124 to 126, so File comes before Parse and the notes.
                col.Header.VisiblePosition = 1;
            }
            if (band.Columns.Exists("ExclusionNote"))
            {
                band.Columns["ExclusionNote"].Hidden = true;
                band.Columns["ExclusionNote"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            }
            // Passing true sets the Parse width to 65 and its minimum to 55, which the
            // saved-layout path deliberately leaves alone.
            InitializeBand(band, true);
            band.ColHeadersVisible = true;
            // 
            // grid
            // 
            layout.ViewStyle = ViewStyle.SingleBand;
            // The GroupByBox is hidden below, so grouping comes only from ConfigureProjectColumn
            // and not from user dragging.
            layout.ViewStyleBand = ViewStyleBand.OutlookGroupBy;
            layout.ScrollStyle = ScrollStyle.Immediate;
            layout.Override.AllowDelete = DefaultableBoolean.True;
            layout.Override.SelectTypeCell = SelectType.None;
            layout.Override.SelectTypeCol = SelectType.None;
            layout.Override.SelectTypeGroupByRow = SelectType.None;
            // Extended selection allows several rows to be selected, and RemoveFile scans every
            // selected row.
            layout.Override.SelectTypeRow = SelectType.Extended;
            layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
            layout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
            layout.Override.BorderStyleRow = UIElementBorderStyle.Dotted;
            layout.Override.AllowUpdate = DefaultableBoolean.False;
            // Clicking any cell selects the whole row; together with CanEditCell returning false,
            // cells are never opened for editing.
            layout.Override.CellClickAction = CellClickAction.RowSelect;
            layout.Override.HeaderAppearance.FontData.Bold = DefaultableBoolean.True;
            layout.Override.AllowColSizing = AllowColSizing.Free;
            layout.RowConnectorStyle = RowConnectorStyle.Dotted;
            layout.Override.RowFilterMode = RowFilterMode.AllRowsInBand;
            layout.Override.RowSelectorHeaderStyle = RowSelectorHeaderStyle.ColumnChooserButton;
            this.DisplayLayout.Override.RowSelectors = DefaultableBoolean.True;
            layout.GroupByBox.Hidden = true;
            layout.Override.AllowUpdate = DefaultableBoolean.True;
            layout.Override.HeaderStyle = HeaderStyle.Standard;
            layout.Override.RowSelectors = DefaultableBoolean.False;
            // The note columns get the same settings in both paths, so they look the same whether
            // or not a layout was loaded.
            InitializeUserNoteBand(band);
            ApplyThemeToLayout(layout);
        }
        #endregion

        #region OnInitializeRow()
        /// <summary>
        /// Handles the InitializeRow event of the Grid control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnInitializeRow(object sender, InitializeRowEventArgs e)
        {
            UltraGridRow row = e.Row;
            // The theme service is looked up again for every row, so a service that appears after
            // construction is still used.
            IThemeService2 theme = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
            // When a theme service exists, every row gets the theme's Warning colour. Color.Empty
            // is passed as the fallback colour.
            if (theme != null)
            {
                row.Appearance.BackColor = theme.GetThemedColor("Warning", Color.Empty);
            }

            // Rows whose list object is not a FileItem, or whose FileName is null or empty, keep
            // the File cell unchanged.
            FileCollection.FileItem file = row.ListObject as FileCollection.FileItem;
            if (file != null)
            {
                if (file.FileName != null)
                {
                    if (file.FileName.Length > 0)
                    {
                        IProjectService project = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                        // The project service is asked for the file under its project. When it is
                        // found, its relative path is shown; otherwise "C:\src\Util\Log.cs" falls
                        // back to "Log.cs" through Path.GetFileName.
                        IProjectFile prjFile = project.GetProjectFileByFileName(file.Project, file.FileName);
                        if (prjFile != null)
                        {
                            row.Cells["File"].Value = prjFile.RelativeFilePath;
                            // Returning here keeps the project-relative path from being replaced
                            // by the bare file name below.
                            return;
                        }
                        row.Cells["File"].Value = Path.GetFileName(file.FileName);
                    }
                }
            }
        }
        #endregion

        #region RefreshSelectedRow()
        /// <summary>
        /// Updates the grid with new data.
        /// </summary>
        public void RefreshSelectedRow()
        {
            if (this.InvokeRequired == true)
            {
                // Invoke runs this method again on the UI thread, where InvokeRequired is false,
                // and waits until it has finished.
                this.Invoke(new System.Windows.Forms.MethodInvoker(RefreshSelectedRow));
            }
            else
            {
                if (this.Rows != null)
                {
                    // Empty grids are skipped, so no refresh is requested when there are no rows.
                    if (this.Rows.Count > 0)
                    {
                        // FireInitializeRow runs OnInitializeRow again for the rows, recomputing
                        // the theme colour and the File text.
                        this.Rows.Refresh(RefreshRow.FireInitializeRow, true);
                    }
                }
            }
        }
        #endregion

        #region RemoveProject()
        /// <summary>
        /// Removes the excluded files of a project.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        internal void RemoveProject(string projectName)
        {
            try
            {
                // UpdateData commits pending grid edits to the data source before the collection
                // is changed.
                this.UpdateData();
                // EndUpdate sits in the finally block, so painting resumes even if the removal
                // throws.
                this.BeginUpdate();

                FileCollection collection = this.DataSource as FileCollection;
                if (collection != null)
                {
                    // Every item belonging to the named project is removed in a single call,
                    // followed by one refresh.
                    collection.RemoveByProject(projectName);
                    RefreshData();
                }
            }
            finally
            {
                this.EndUpdate();
                // SettingsChanged is cleared in the finally block, so it is reset even when
                // DataSource is not a FileCollection.
                this.SettingsChanged = false;
            }
        }
        #endregion

        #region RemoveFile()
        /// <summary>
        /// Removes the selected excluded file item.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        internal void RemoveFile(string fileName)
        {
            IProjectService project = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            // A file is removed only if it is both selected and matches fileName; an unselected
            // matching row is left alone.
            Selected selected = this.Selected;
            if (selected != null)
            {
                SelectedRowsCollection rows = selected.Rows;
                if (rows != null)
                {
                    int iRowCount = rows.Count;
                    for (int i = 0; i < iRowCount; i++)
                    {
                        UltraGridRow row = rows[i];
                        FileCollection.FileItem file = row.ListObject as FileCollection.FileItem;
                        if (file != null)
                        {
                            // The comparison ignores case under the invariant culture, so "Log.CS"
                            // matches "log.cs".
                            if (String.Compare(file.FileName, fileName, true, CultureInfo.InvariantCulture) == 0)
                            {
                                try
                                {
                                    this.BeginUpdate();

                                    FileCollection collection = this.DataSource as FileCollection;
                                    if (collection != null)
                                    {
                                        // The item is removed by the fileName argument, not by the
                                        // row that matched.
                                        collection.Remove(fileName);
                                        RefreshData();
                                    }
                                }
                                finally
                                {
                                    this.EndUpdate();
                                }
                                // Unlike in RemoveProject, SettingsChanged is reset only when a
                                // match was found, and the loop stops at the first match.
                                this.SettingsChanged = false;
                                return;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region ConfigureProjectColumn()
        /// <summary>
        /// Groups the rows by project when no layout was loaded.
        /// </summary>
        public override void ConfigureProjectColumn()
        {
            // Grouping is applied only when the default layout was built; a loaded layout keeps
            // its own sorting and grouping.
            if (isLayoutLoaded == false)
            {
                this.Rows.ExpandAll(true);
                // The arguments mean ascending order (descending false) and group-by true, so the
                // rows fall into one group per Project value.
                this.DisplayLayout.Bands[0].SortedColumns.Add("Project", false, true);
            }
        }
        #endregion

        #region ShowContextMenu()
        /// <summary>
        /// Shows the context menu at the mouse position.
        /// </summary>
        protected override void ShowContextMenu()
        {
            PackageService package = (PackageService)ServiceManager.Services.GetService(typeof(PackageService));
            IVsUIShell shell = (IVsUIShell)package.GetService(typeof(IVsUIShell));
            // The shell takes an array of points; one entry holds the current mouse position in
            // screen coordinates, narrowed to short.
            POINTS[] points = new POINTS[1];
            Point position = System.Windows.Forms.Control.MousePosition;
            points[0].x = (short)position.X;
            points[0].y = (short)position.Y;
            // The menu group GUID and the id 263 together select the context menu the shell shows,
            // and the package's service provider is passed as the command target for it.
            Guid menuGroup = ProductIdentity.ClassGuids.ClassGuid02;
            shell.ShowContextMenu(0u, ref menuGroup, 263, points, (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)package.ServiceProvider);
        }
        #endregion
        #endregion

        #region Restricted Methods
        #region CanEditCell()
        /// <summary>
        /// Determines whether the cell can be edited.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <returns></returns>
        protected override bool CanEditCell(UltraGridCell cell)
        {
            // No cell is editable, which matches the disabled activation set on the columns.
            return false;
        }
        #endregion

        #region IsFileCell()
        /// <summary>
        /// Determines whether the cell belongs to the file column.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <returns></returns>
        protected internal override bool IsFileCell(UltraGridCell cell)
        {
            // Only cells in the unbound File column, the one OnInitializeRow fills, count as file
            // cells.
            if (cell.Column.Key == "File")
            {
                return true;
            }
            return false;
        }
        #endregion
        #endregion

        #region Private Methods
        #region InitializeBand() 
        /// <summary>
        /// Inits the column.
        /// </summary>
        /// <param name="band">The col.</param>
        private static void InitializeBand(UltraGridBand band, bool changeWidth)
        {
            // 
            // Parse
            // 
            band.Columns["Parse"].AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            band.Columns["Parse"].CellActivation = Activation.Disabled;
            band.Columns["Parse"].Header.Enabled = true;
            band.Columns["Parse"].AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            // changeWidth is false when called for a saved layout, so widths sized by the user are
            // not reset.
            if (changeWidth)
            {
                band.Columns["Parse"].Width = 65;
                band.Columns["Parse"].MinWidth = 55;
            }
            band.Columns["Parse"].CellAppearance.TextHAlign = HAlign.Center;
            band.Columns["Parse"].CellAppearance.TextVAlign = VAlign.Middle;
            // OnInitializeLayout tests this alpha on later loads to decide whether to call this
            // method again.
            band.Columns["Parse"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
            band.Columns["Parse"].Header.VisiblePosition = 5;
        }
        #endregion

        #region InitializeUserNoteBand()
        /// <summary>
        /// Inits the column.
        /// </summary>
        /// <param name="band">The col.</param>
        private static void InitializeUserNoteBand(UltraGridBand band)
        {
            // 
            // ExclusionNoteUser
            // 
            band.Columns["ExclusionNoteUser"].AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            // The note columns are forced visible and kept in the column chooser, whatever a saved
            // layout says.
            band.Columns["ExclusionNoteUser"].Hidden = false;
            band.Columns["ExclusionNoteUser"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
            band.Columns["ExclusionNoteUser"].CellAppearance.TextHAlign = HAlign.Left;
            band.Columns["ExclusionNoteUser"].CellAppearance.TextVAlign = VAlign.Middle;
            band.Columns["ExclusionNoteUser"].Header.Enabled = true;
            band.Columns["ExclusionNoteUser"].Header.Caption = "User";
            band.Columns["ExclusionNoteUser"].ColumnChooserCaption = "User";
            band.Columns["ExclusionNoteUser"].Width = 50;
            band.Columns["ExclusionNoteUser"].MinWidth = 30;
            // Positions 124, 125 and 126 place User, Date and Notes in that order, after the other
            // columns.
            band.Columns["ExclusionNoteUser"].Header.VisiblePosition = 124;
            band.Columns["ExclusionNoteUser"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
            // 
            // ExclusionNoteDate
            // 
            band.Columns["ExclusionNoteDate"].Hidden = false;
            band.Columns["ExclusionNoteDate"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
            // Dates are centred, while the user and note text are left-aligned.
            band.Columns["ExclusionNoteDate"].CellAppearance.TextHAlign = HAlign.Center;
            band.Columns["ExclusionNoteDate"].CellAppearance.TextVAlign = VAlign.Middle;
            band.Columns["ExclusionNoteDate"].Header.Enabled = true;
            band.Columns["ExclusionNoteDate"].Header.Caption = "Date";
            band.Columns["ExclusionNoteDate"].ColumnChooserCaption = "Date";
            band.Columns["ExclusionNoteDate"].AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            band.Columns["ExclusionNoteDate"].Width = 60;
            band.Columns["ExclusionNoteDate"].MinWidth = 50;
            band.Columns["ExclusionNoteDate"].Header.VisiblePosition = 125;
            band.Columns["ExclusionNoteDate"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
            // 
            // ExclusionNoteText
            // 
            band.Columns["ExclusionNoteText"].AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            band.Columns["ExclusionNoteText"].Hidden = false;
            band.Columns["ExclusionNoteText"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
            band.Columns["ExclusionNoteText"].CellAppearance.TextHAlign = HAlign.Left;
            band.Columns["ExclusionNoteText"].CellAppearance.TextVAlign = VAlign.Middle;
            band.Columns["ExclusionNoteText"].Header.Enabled = true;
            band.Columns["ExclusionNoteText"].Header.Caption = "Notes";
            band.Columns["ExclusionNoteText"].ColumnChooserCaption = "Notes";
            band.Columns["ExclusionNoteText"].Width = 100;
            band.Columns["ExclusionNoteText"].MinWidth = 30;
            band.Columns["ExclusionNoteText"].Header.VisiblePosition = 126;
            band.Columns["ExclusionNoteText"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
        }
        #endregion
        #endregion
    }
}
