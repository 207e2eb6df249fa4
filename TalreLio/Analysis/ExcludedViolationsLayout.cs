/*
 * Configures a rule grid that lists excluded violations. On layout it hides internal columns and
 * adds export columns, on row initialization it copies each rule's exclusion note into the User,
 * Date and Notes cells, and after loading it groups rows by project, then by file. The read-only
 * flag decides how much of that setup runs. A registered ThemeService restyles the caption and
 * group-by box, and its ThemeChanged event triggers a refresh of all rows. Selected rules can be
 * removed from the bound rules collection, and a right-click opens a shell context menu at the
 * cursor.
 */
namespace Analysis
{
    using Infragistics.Win;
    using Infragistics.Win.UltraWinGrid;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TalreLio.CodeItRight.Sdk.Core.Collections;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using Microsoft.VisualStudio.Shell.Interop;

    internal sealed class ExcludedViolationsLayout : RuleGridBase
    {
        /// <summary>
        /// Subscribes to ThemeChanged only when a ThemeService is registered; without one the grid
        /// does not react to theme changes.
        /// </summary>
        public ExcludedViolationsLayout()
        {
            ThemeService service = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

            if (service != null)
            {
                service.ThemeChanged += new EventHandler(this.RefreshAllRows);
            }
        }

        public override string GetCaption()
        {
            return "ExcludedViolationsGridLayout";
        }

        public override string GetDescription()
        {
            return "ExcludedViolations";
        }

        protected override void HandleInitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            base.HandleInitializeLayout(sender, e);

            UltraGridLayout layout = e.Layout;
            UltraGridBand band = layout.Bands[0];

            // Editable mode hides LineNumber, CanCorrect and SelectedCorrectionIndex and keeps
            // them out of the column chooser so users cannot show them again, widens Title, hides
            // the group-by box and blocks row deletion. Read-only mode only sets extended
            // selection and adds export columns.
            if (!this.isReadOnly)
            {
                band.Columns["LineNumber"].Hidden = true;
                band.Columns["LineNumber"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
                band.Columns["CanCorrect"].Hidden = true;
                band.Columns["CanCorrect"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
                band.Columns["SelectedCorrectionIndex"].Hidden = true;
                band.Columns["SelectedCorrectionIndex"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
                band.Columns["Title"].Width = 430;
                this.AddExportColumns(band);
                layout.GroupByBox.Hidden = true;
                layout.Override.AllowDelete = DefaultableBoolean.False;
                layout.Override.SelectTypeRow = SelectType.Extended;
            }
            else
            {
                layout.Override.SelectTypeRow = SelectType.Extended;
                this.AddExportColumns(band);
            }
        }

        protected override void OnInitializeRow(object sender, InitializeRowEventArgs e)
        {
            base.OnInitializeRow(sender, e);

            try
            {
                UltraGridRow row = e.Row;
                // ListObject is the bound item; a row bound to something other than an IRule, or
                // to a rule with no ExclusionNote, keeps its cells unchanged.
                IRule rule = row.ListObject as IRule;

                if (rule != null)
                {
                    if (rule.ExclusionNote != null)
                    {
                        row.Cells["User"].Value = rule.ExclusionNote.User;
                        row.Cells["Date"].Value = rule.ExclusionNote.Date;
                        // Null and empty note text both become string.Empty, e.g. Text = null
                        // gives Notes = "".
                        row.Cells["Notes"].Value = rule.ExclusionNote.Text != null && rule.ExclusionNote.Text.Length > 0 ? rule.ExclusionNote.Text : string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while filling cells are logged rather than rethrown, so they do not leave
                // the row-initialization handler.
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Removes each selected row's rule from DataSource when it is a RulesCollection; with any
        /// other data source nothing is removed.
        /// </summary>
        internal void RemoveSelectedRules2()
        {
            Selected selected = this.Selected;

            if (selected != null)
            {
                SelectedRowsCollection rows = selected.Rows;

                if (rows != null)
                {

                    try
                    {
                        // Synchronization and painting stay suspended for the whole loop and are
                        // restored in finally, even if a removal throws.
                        this.SuspendRowSynchronization();
                        this.BeginUpdate();

                        for (int i = rows.Count, j = 0; j < i; j++)
                        {
                            UltraGridRow row = rows[j] as UltraGridRow;
                            IRule rule = row.ListObject as IRule;
                            RulesCollection rules = this.DataSource as RulesCollection;

                            if (rules != null)
                            {
                                rules.Remove(rule);
                            }
                        }
                    }
                    finally
                    {
                        this.ResumeRowSynchronization();
                        this.EndUpdate(false);
                    }
                }
            }
        }

        public void RefreshRows()
        {
            // Re-enters on the UI thread through a synchronous Invoke; the return keeps the
            // calling thread away from the rows.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.RefreshRows));

                return;
            }

            if (this.Rows != null)
            {
                if (this.Rows.Count > 0)
                {
                    // FireInitializeRow raises InitializeRow again for each row, so
                    // OnInitializeRow copies the exclusion note values into the cells once more.
                    this.Rows.Refresh(RefreshRow.FireInitializeRow, true);
                }
            }
        }

        protected override void OnRightButtonReleased()
        {
            PackageService packageService = (PackageService)ServiceManager.Services.GetService(typeof(PackageService));
            IVsUIShell vsUIShell = (IVsUIShell)packageService.GetService(typeof(IVsUIShell));
            // The shell takes screen coordinates as 16-bit POINTS, so the cursor position is cast
            // to short.
            Microsoft.VisualStudio.Shell.Interop.POINTS[] points = new Microsoft.VisualStudio.Shell.Interop.POINTS[1];
            Point mousePosition = System.Windows.Forms.Control.MousePosition;
            points[0].x = (short)mousePosition.X;
            points[0].y = (short)mousePosition.Y;

            Guid nContextSensitiveMenuGroupId = VersionInfo.ComponentIds.ComGuidPackage;

            // Shows the menu given by the package GUID and the id 263 at the cursor, with the
            // package's service provider as the command target for the chosen commands.
            int nRetVal = vsUIShell.ShowContextMenu(
                0,
                ref nContextSensitiveMenuGroupId,
                263,
                points,
                (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)packageService.ServiceProvider);
        }

        public override void OnLoadCompleted()
        {
            if (!this.isReadOnly)
            {
                // Rows are expanded first because the resizes below measure only visible rows.
                this.Rows.ExpandAll(true);
                // The arguments are ascending order and groupBy true, so rows are grouped by
                // Project, then by File within each project.
                int projectCategoryColIndex = this.DisplayLayout.Bands[0].SortedColumns.Add("Project", false, true);
                int fileColIndex = this.DisplayLayout.Bands[0].SortedColumns.Add("File", false, true);

                this.DisplayLayout.Bands[0].Columns["Category"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
                this.DisplayLayout.Bands[0].Columns["ItemType"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
                this.DisplayLayout.Bands[0].Columns["Severity"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
                this.DisplayLayout.Bands[0].Columns["SeverityImage"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
            }
        }

        protected internal override void ApplyLayoutTheme(UltraGridLayout layout)
        {
            base.ApplyLayoutTheme(layout);

            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

            // Without a ThemeService, the colors set by the base call stay as they are.
            if (themeService == null)
            {
                return;
            }

            // These colors are set after the base call, so they replace its caption and group-by
            // box colors.
            layout.CaptionAppearance.BackColor = themeService.GetThemedColor("EditorCaptionBackColor", Color.Black);
            layout.GroupByBox.Appearance.BackColor = themeService.GetGroupBoxBackColor();
            layout.GroupByBox.Appearance.BorderColor = themeService.GetThemedColor("GroupBoxBorderColor", Color.Black);
        }
    }
}
