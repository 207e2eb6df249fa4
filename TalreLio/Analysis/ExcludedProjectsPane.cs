/*
 * Shows the excluded projects in a themed grid built on RuleGridBase. LoadProjects binds a new
 * ProjectCollection, and RemoveProject later edits that bound collection directly. When the grid
 * initializes its layout, a layout that TryLoadLayout accepts is only patched; otherwise the full
 * column and layout setup is applied. Each row is coloured as it is initialized, and RefreshRows
 * re-runs that colouring from any thread. A theme change is wired to RefreshAllRows in the
 * constructor, and ApplyLayoutTheme recolours the grid background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.Core.Services;

namespace Analysis
{
    internal sealed class ExcludedProjectsPane : RuleGridBase
    {
        public ExcludedProjectsPane()
        {
            // The theme service may not be registered yet; the pane then simply never hears of
            // theme changes.
            ThemeService themeService =
                (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService != null)
            {
                themeService.ThemeChanged +=
                    new EventHandler(this.RefreshAllRows);
            }
        }
        #region Abstract members
        public override string GetCaption()
        {
            return "ExcludedProjectsGridLayout";
        }

        public override string GetDescription()
        {
            return "ExcludedProjects";
        }
        #endregion
        #region overrides
        internal void LoadProjects()
        {
            SetViolations(new ProjectCollection());
        }

        protected override void HandleInitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // isReadOnly only moves from false to true here: once TryLoadLayout returns true,
            // later initializations skip it and keep taking the patch-only branch.
            if (!isReadOnly)
            {
                isReadOnly = TryLoadLayout();
            }

            UltraGridLayout layout = e.Layout;
            UltraGridBand band = layout.Bands[0];
            if (isReadOnly)
            {
                // SetUpParseColumn is the code shown that sets this header alpha, so a header
                // still lacking it is set up here; passing false keeps the widths that came with
                // the loaded layout.
                if (band.Columns.Exists("Parse"))
                {
                    if (band.Columns["Parse"].Header.Appearance.BackColorAlpha != Alpha.UseAlphaLevel)
                        SetUpParseColumn(band, false);
                }
                // The combined note column is hidden even in a loaded layout, so its three split
                // columns below stand in for it.
                if (band.Columns.Exists("ExclusionNote"))
                {
                    band.Columns["ExclusionNote"].Hidden = true;
                    band.Columns["ExclusionNote"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
                }
                // Unlike Parse and ExclusionNote, the three note columns are looked up by key
                // without an Exists check.
                SetUpExclusionNoteColumns(band);

                ApplyLayoutTheme(layout);
                return;
            }
            // The full-setup path themes the layout before the column settings, while the patch
            // path above themes it last.
            ApplyLayoutTheme(layout);

            UseAppStyling = true;
            layout.MaxColScrollRegions = 1;
            layout.MaxRowScrollRegions = 1;

            // Project is also read by key without an Exists check; it is placed first, with Parse
            // at position 5 and the note columns at 124 to 126.
            band.Columns["Project"].TabStop = false;
            band.Columns["Project"].CellActivation = Activation.NoEdit;
            band.Columns["Project"].Header.Enabled = true;
            band.Columns["Project"].Width = 170;
            band.Columns["Project"].AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["Project"].MinWidth = 55;
            band.Columns["Project"].CellAppearance.TextHAlign = HAlign.Right;
            band.Columns["Project"].CellAppearance.TextVAlign = VAlign.Middle;
            band.Columns["Project"].Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
            band.Columns["Project"].Header.VisiblePosition = 1;

            if (band.Columns.Exists("ExclusionNote"))
            {
                band.Columns["ExclusionNote"].Hidden = true;
                band.Columns["ExclusionNote"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            }

            // Widths are forced here because this path has no saved layout to supply them.
            SetUpParseColumn(band, true);
            band.ColHeadersVisible = true;

            layout.ViewStyle = ViewStyle.SingleBand;
            layout.ViewStyleBand = ViewStyleBand.OutlookGroupBy;
            layout.ScrollStyle = ScrollStyle.Immediate;
            layout.Override.CellMultiLine = DefaultableBoolean.True;
            layout.Override.SelectTypeCol = SelectType.None;
            layout.Override.SelectTypeRow = SelectType.None;
            layout.Override.SelectTypeCell = SelectType.None;
            layout.Override.SelectTypeGroupByRow = SelectType.Extended;

            layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
            layout.Override.BorderStyleCardArea = UIElementBorderStyle.Solid;
            layout.Override.BorderStyleRow = UIElementBorderStyle.Solid;
            layout.Override.AllowRowFiltering = DefaultableBoolean.False;
            layout.Override.CellClickAction = CellClickAction.EditAndSelectText;
            layout.Override.HeaderAppearance.FontData.Bold = DefaultableBoolean.True;
            layout.Override.AllowColSizing = AllowColSizing.Free;
            layout.RowConnectorStyle = RowConnectorStyle.Dotted;
            layout.Override.RowFilterMode = RowFilterMode.AllRowsInBand;
            layout.Override.RowSelectorHeaderStyle = RowSelectorHeaderStyle.ColumnChooserButton;
            DisplayLayout.Override.SummaryFooterCaptionVisible = DefaultableBoolean.True;
            layout.GroupByBox.Hidden = true;
            layout.Override.AllowRowFiltering = DefaultableBoolean.True;
            layout.Override.HeaderStyle = HeaderStyle.Standard;
            layout.Override.SummaryFooterCaptionVisible = DefaultableBoolean.False;
            SetUpExclusionNoteColumns(band);
        }

        protected override void OnInitializeRow(object sender, InitializeRowEventArgs e)
        {
            UltraGridRow row = e.Row;

            // The theme service may be absent, as in the constructor; rows then use the fallback colour.
            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

            // Rows use the themed "Warning" colour, with Chocolate as the default passed to the
            // service and the colour used when there is no service.
            row.CellAppearance.ForeColor = themeService != null
                ? themeService.GetThemedColor("Warning", Color.Chocolate)
                : Color.Chocolate;
        }

        public void RefreshRows()
        {
            // BeginInvoke queues the call on the UI thread and returns at once, so a caller off
            // that thread does not wait for the refresh.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(RefreshRows));
                return;
            }

            // A null or empty row collection makes this a no-op; otherwise FireInitializeRow makes
            // each row pass through OnInitializeRow again and pick up the current theme colour.
            if (Rows != null)
                if (Rows.Count > 0)
                    Rows.Refresh(RefreshRow.FireInitializeRow, true);

        }

        internal void RemoveProject(String project)
        {
            try
            {
                // Updates and row synchronization are suspended around the removal, and the
                // finally block resumes both even when Remove throws.
                BeginUpdate();
                SuspendRowSynchronization();
                var l = DataSource as ProjectCollection;
                // If the data source is not a ProjectCollection, nothing is removed and no state
                // change is raised.
                if (l != null)
                {
                    l.Remove(project);
                    RaiseStateChanged();
                }
            }
            finally
            {
                ResumeRowSynchronization();
                EndUpdate(false);
            }
        }

        public override void OnLoadCompleted()
        {
            // Rows are expanded only when the full layout was built, not when a loaded layout is
            // in use.
            if (!isReadOnly)
                Rows.ExpandAll(true);
        }

        protected override void OnRightButtonReleased()
        {
            PackageService packageService = (PackageService)ServiceManager.Services.GetService(typeof(PackageService));
            // packageService is used without a null check, unlike the theme service elsewhere in
            // this pane.
            IVsUIShell uiShell = (IVsUIShell)packageService.GetService(typeof(IVsUIShell));
            POINTS[] points = new POINTS[1];
            Point position = Control.MousePosition;
            // Screen coordinates are cast to short for the POINTS structure, so values above 32767
            // would not survive the cast.
            points[0].x = (short)position.X;
            points[0].y = (short)position.Y;
            Guid commandSet = VersionInfo.ComponentIds.ComGuidPackage;
            // 263 is passed as the menu identifier within the package command set, and the
            // package's service provider serves as the command target for the menu's commands.
            uiShell.ShowContextMenu(0u, ref commandSet, 263, points,
                (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)packageService.ServiceProvider);
        }

        protected override bool IsCellCorrectable(UltraGridCell cell)
        {
            // Returning false marks every cell in this grid as not correctable.
            return false;
        }

        protected internal override bool IsTextTruncated(UltraGridCell cell)
        {
            // Project cells are always reported as truncated, whatever their width, and every
            // other column never is.
            if (cell.Column.Key == "Project")
                return true;
            return false;
        }

        protected internal override void ApplyLayoutTheme(UltraGridLayout layout)
        {
            // The base theme is applied first so the colours below override it; with no theme
            // service the base colours stay.
            base.ApplyLayoutTheme(layout);
            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService == null)
                return;

            layout.Appearance.BackColor = themeService.GetThemedColor("EditorCaptionBackColor", SystemColors.Control);
            layout.GroupByBox.Appearance.BackColor = themeService.GetGroupBoxBackColor();
            layout.GroupByBox.Appearance.BorderColor = themeService.GetThemedColor("GroupBoxBorderColor", SystemColors.Control);
        }
        #endregion
        #region Private members

        /// <summary>
        /// Called with setWidths true on the full-setup path and false when patching a loaded
        /// layout, so only the first replaces its widths.
        /// </summary>
        private static void SetUpParseColumn(UltraGridBand band, bool setWidths)
        {
            band.Columns["Parse"].TabStop = false;
            band.Columns["Parse"].CellActivation = Activation.NoEdit;
            band.Columns["Parse"].Header.Enabled = true;
            band.Columns["Parse"].AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            if (setWidths)
            {
                band.Columns["Parse"].Width = 65;
                band.Columns["Parse"].MinWidth = 55;
            }
            band.Columns["Parse"].CellAppearance.TextHAlign = HAlign.Center;
            band.Columns["Parse"].CellAppearance.TextVAlign = VAlign.Middle;
            // This header alpha is the mark that HandleInitializeLayout checks to decide whether a
            // loaded Parse column still needs setup.
            band.Columns["Parse"].Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
            band.Columns["Parse"].Header.VisiblePosition = 5;
        }

        /// <summary>
        /// Runs on both layout paths, so it re-shows the three note columns and makes them
        /// selectable in the column chooser even if a loaded layout had hidden or excluded them.
        /// </summary>
        private static void SetUpExclusionNoteColumns(UltraGridBand band)
        {
            UltraGridColumn user = band.Columns["ExclusionNoteUser"];
            user.TabStop = false;
            user.Hidden = false;
            user.ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
            user.CellAppearance.TextHAlign = HAlign.Left;
            user.CellAppearance.TextVAlign = VAlign.Middle;
            user.Header.Enabled = true;
            user.Header.Caption = "User";
            user.ColumnChooserCaption = "User";
            user.Width = 50;
            user.MinWidth = 30;
            // Visible positions 124, 125 and 126 keep User, Date and Notes together and in that
            // order after the Project and Parse columns.
            user.Header.VisiblePosition = 124;
            user.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;

            UltraGridColumn date = band.Columns["ExclusionNoteDate"];
            date.Hidden = false;
            date.ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
            date.CellAppearance.TextHAlign = HAlign.Center;
            date.CellAppearance.TextVAlign = VAlign.Middle;
            date.Header.Enabled = true;
            date.Header.Caption = "Date";
            date.ColumnChooserCaption = "Date";
            date.TabStop = false;
            date.Width = 60;
            date.MinWidth = 50;
            date.Header.VisiblePosition = 125;
            date.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;

            UltraGridColumn text = band.Columns["ExclusionNoteText"];
            text.TabStop = false;
            text.Hidden = false;
            text.ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
            text.CellAppearance.TextHAlign = HAlign.Left;
            text.CellAppearance.TextVAlign = VAlign.Middle;
            text.Header.Enabled = true;
            text.Header.Caption = "Notes";
            text.ColumnChooserCaption = "Notes";
            text.Width = 100;
            text.MinWidth = 30;
            text.Header.VisiblePosition = 126;
            text.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
        }
        #endregion
    }
}
