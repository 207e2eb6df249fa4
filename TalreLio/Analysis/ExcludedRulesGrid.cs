/*
 * Configures and fills an Infragistics grid that lists excluded rules, with one layout when
 * isReadOnly is set and a fuller one otherwise. Layout setup adds an unbound ClassName column,
 * which OnInitializeRow fills per row with a display name for the rule and the user, date and text
 * of its exclusion note. ReplaceRule removes a rule from the bound RulesCollection when a selected
 * row carries the same ID. Theme changes reach the grid through ThemeService: the constructor
 * hooks RefreshAllRows to ThemeChanged, and ApplyLayoutTheme colors the caption and the group-by
 * box.
 */
using System;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
    /// <summary>
    /// Provides layout stuff for the excluded rules view.
    /// </summary>
    internal sealed class ExcludedRulesGrid : RuleGridBase
    {
        /// <summary>
        /// Whether the excluded rules were changed and not yet taken over; removing a rule clears it.
        /// </summary>
        internal bool HasChanges { get; set; }

        /// <summary>
        /// Initializes a new instance of the ExcludedRulesGrid class.
        /// </summary>
        public ExcludedRulesGrid()
        {
            // The service lookup can return null, so the ThemeChanged handler is attached only
            // when a theme service is registered; RefreshAllRows then runs on every theme change
            // for the life of the grid.
            ThemeService themeService = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService != null)
                themeService.ThemeChanged += new EventHandler(RefreshAllRows);
        }

        /// <summary>
        /// Gets the layout key.
        /// </summary>
        public override string GetCaption()
        {
            // The key is a constant, so every instance of this grid shares the same layout key.
            return "ExcludedRulesGridLayout2";
        }

        /// <summary>
        /// Gets the layout category.
        /// </summary>
        public override string GetDescription()
        {
            return "ExcludedRules";
        }

        /// <summary>
        /// Changes the appearance and behaviour of the grid layout.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void HandleInitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            // The base setup runs first, so the column and override settings below replace
            // whatever the base set on the same columns.
            base.HandleInitializeLayout(sender, e);
            UltraGridLayout lo = e.Layout;
            UltraGridBand band = lo.Bands[0];

            // Read-only mode hides only Title, while the editable branch also hides the location
            // and correction columns and turns on grouping options.
            if (isReadOnly)
            {
                band.Columns["Title"].Hidden = true;
                band.Columns["Title"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
                // InitializeLayout can run again on the same band, and this check keeps the
                // unbound ClassName column from being added a second time.
                if (!band.Columns.Exists("ClassName"))
                {
                    // The column is unbound: its cells are written by OnInitializeRow, and NoEdit
                    // keeps users from typing into them.
                    Infragistics.Win.UltraWinGrid.UltraGridColumn cols = band.Columns.Add("ClassName", "Rule");
                    cols.Hidden = false;
                    cols.DataType = typeof(string);
                    // ID is placed at position 0 below, so the Rule column comes after it.
                    cols.Header.VisiblePosition = 3;
                    cols.CellActivation = Activation.NoEdit;
                    cols.Width = 530;
                    // Width 530 is the starting width; auto-sizing over all rows in the band can
                    // change it but not below MinWidth 55.
                    cols.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
                    cols.MinWidth = 55;
                    cols.CellAppearance.TextHAlign = HAlign.Left;
                    cols.CellAppearance.TextVAlign = VAlign.Middle;
                    cols.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
                }
                AddExportColumns(band);
                band.Columns["ID"].Hidden = false;
                band.Columns["ID"].Header.VisiblePosition = 0;
                // Extended selection lets several rows be selected at once, and ReplaceRule walks
                // that selection.
                lo.Override.SelectTypeRow = SelectType.Extended;
            }
            else
            {
                // Each hidden column is also kept out of the column chooser, so users cannot show
                // it again.
                band.Columns["CanCorrect"].Hidden = true;
                band.Columns["CanCorrect"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                band.Columns["SelectedCorrectionIndex"].Hidden = true;
                band.Columns["SelectedCorrectionIndex"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                band.Columns["ItemName"].Hidden = true;
                band.Columns["ItemName"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                band.Columns["LineNumber"].Hidden = true;
                band.Columns["LineNumber"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                band.Columns["ItemType"].Hidden = true;
                band.Columns["ItemType"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                band.Columns["File"].Hidden = true;
                band.Columns["File"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                band.Columns["Project"].Hidden = true;
                band.Columns["Project"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                band.Columns["Title"].Hidden = true;
                band.Columns["Title"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                band.Columns["ID"].Hidden = false;
                band.Columns["ID"].Header.VisiblePosition = 0;

                // Same guard and settings as in the read-only branch, so both modes give the Rule
                // column the same look.
                if (!band.Columns.Exists("ClassName"))
                {
                    UltraGridColumn col = band.Columns.Add("ClassName", "Rule");
                    col.Hidden = false;
                    col.DataType = typeof(string);
                    col.CellActivation = Activation.NoEdit;
                    col.Header.VisiblePosition = 3;
                    col.Width = 530;
                    col.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
                    col.MinWidth = 55;
                    col.CellAppearance.TextHAlign = HAlign.Left;
                    col.CellAppearance.TextVAlign = VAlign.Middle;
                    col.Header.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
                }

                AddExportColumns(band);

                // The group-by box is hidden even though AllowGroupBy is turned on just below.
                lo.GroupByBox.Hidden = true;

                lo.Override.AllowGroupBy = DefaultableBoolean.True;
                lo.Override.HeaderStyle = HeaderStyle.Standard;
                lo.Override.RowSelectors = DefaultableBoolean.False;
                lo.Override.SelectTypeRow = SelectType.Extended;
            }
        }

        /// <summary>
        /// Fills the rule name and the exclusion note cells of a row.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnInitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
        {
            base.OnInitializeRow(sender, e);
            UltraGridRow row = e.Row;

            // Rows whose list object is not an IRule are left untouched.
            IRule rule = row.ListObject as IRule;
            if (rule != null)
            {
                string tn = rule.GetType().FullName;
                // The length comparison is a cheap filter before the case-insensitive comparison;
                // a type of the same length but another name falls to the short type name.
                if (tn != null && tn.Length == "TalreLio.CodeItRight.Plugins.StyleCop.Mapper.ViolationRule".Length)
                {
                    // For example, a mapper rule with ID SA1600 shows as "StyleCop Rule SA1600",
                    // while a rule of type Foo.Bar.MyRule shows as "MyRule".
                    if (tn.Equals("TalreLio.CodeItRight.Plugins.StyleCop.Mapper.ViolationRule", StringComparison.InvariantCultureIgnoreCase))
                        row.Cells["ClassName"].Value = String.Concat("StyleCop Rule ", rule.ID);
                    else
                        row.Cells["ClassName"].Value = rule.GetType().Name;
                }
                else
                {
                    row.Cells["ClassName"].Value = rule.GetType().Name;
                }
                
                // Without an exclusion note, the User, Date and Notes cells keep whatever value
                // they already had.
                if (rule.ExclusionNote != null)
                {
                    row.Cells["User"].Value = rule.ExclusionNote.User;
                    row.Cells["Date"].Value = rule.ExclusionNote.Date.ToString();
                    // A null or empty note text is written as an empty string.
                    row.Cells["Notes"].Value = rule.ExclusionNote.Text != null && rule.ExclusionNote.Text.Length > 0 ? rule.ExclusionNote.Text : String.Empty;
                }
            }
        }

        /// <summary>
        /// Removes the selected violation.
        /// </summary>
        /// <param name="rule">The rule to remove.</param>
        internal override void ReplaceRule(IRule rule)
        {
            // Removes the rule passed in, not the row's own object, once any selected row has an
            // ID equal to rule.ID ignoring case under the invariant culture.
            IProjectService ps = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            Infragistics.Win.UltraWinGrid.Selected sel = this.Selected;
            if (sel != null)
            {
                SelectedRowsCollection ra = sel.Rows;
                if (ra != null)
                {
                    // The count is read once; this is sound because the loop stops right after the
                    // first removal, so the changed selection is never indexed again.
                    for (int i = ra.Count, j = 0; j < i; j++)
                    {
                        UltraGridRow row = ra[j];
                        IRule ruleRow = row.ListObject as IRule;

                        if (ruleRow != null)
                        {
                            if (String.Compare(ruleRow.ID, rule.ID, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                try
                                {
                                    // Row synchronization is suspended around the removal, and the
                                    // finally block resumes it even if Remove throws.
                                    SuspendRowSynchronization();
                                    TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection rc = this.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
                                    if (rc != null)
                                    {
                                        rc.Remove(rule);
                                        // StateChanged is raised only when the data source is a
                                        // RulesCollection and Remove was called.
                                        RaiseStateChanged();
                                    }
                                }
                                finally
                                {
                                    ResumeRowSynchronization();
                                }
                                // At most one rule is removed per call; if no selected row
                                // matches, HasChanges is left unchanged.
                                this.HasChanges = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the rows of the grid.
        /// </summary>
        public void RefreshSelectedRows()
        {
            // Called from another thread, Invoke runs this same method on the grid's thread and
            // waits for it, where InvokeRequired is false.
            if (this.InvokeRequired)
            {
                Invoke(new System.Windows.Forms.MethodInvoker(RefreshSelectedRows));
            }
            else
            {
                if(this.Rows != null)
                    if (this.Rows.Count > 0)
                        this.Rows.Refresh(RefreshRow.FireInitializeRow, true);
            }
        }

        /// <summary>
        /// Shows the context menu.
        /// </summary>
        protected override void OnRightButtonReleased()
        {
            // The Visual Studio shell is reached through the package service, which is used
            // without a null check.
            TalreLio.Core.Services.PackageService ps = (TalreLio.Core.Services.PackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.PackageService));
            Microsoft.VisualStudio.Shell.Interop.IVsUIShell st = (Microsoft.VisualStudio.Shell.Interop.IVsUIShell)ps.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsUIShell));
            Microsoft.VisualStudio.Shell.Interop.POINTS[] points = new Microsoft.VisualStudio.Shell.Interop.POINTS[1];
            System.Drawing.Point currentCursorPosition = System.Windows.Forms.Cursor.Position;
            // The screen cursor position is cast to short to fit the POINTS structure the shell
            // expects.
            points[0].x = (short)currentCursorPosition.X;
            points[0].y = (short)currentCursorPosition.Y;
            // The menu is named by the package GUID together with the id 0x107, and the package's
            // ServiceProvider, cast to IOleCommandTarget, receives the chosen commands.
            Guid cmdGuid = VersionInfo.ComponentIds.ComGuidPackage;
            var hr = st.ShowContextMenu(0, ref cmdGuid, 0x107, points, (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)ps.ServiceProvider);
        }

        /// <summary>
        /// Expands the rows and sizes the category and severity columns.
        /// </summary>
        public override void OnLoadCompleted()
        {
            // Only the editable layout is expanded and resized, matching the branch in
            // HandleInitializeLayout that allows grouping.
            if (!isReadOnly)
            {
                // Expanding first means the auto-resize below measures the rows shown after
                // expansion.
                this.Rows.ExpandAll(true);
                this.DisplayLayout.Bands[0].Columns["Category"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
                this.DisplayLayout.Bands[0].Columns["Severity"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
                this.DisplayLayout.Bands[0].Columns["SeverityImage"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
            }
        }

        /// <summary>
        /// Appends a theme specific coloring.
        /// </summary>
        /// <param name="e">Arguments.</param>
        protected internal override void ApplyLayoutTheme(Infragistics.Win.UltraWinGrid.UltraGridLayout e)
        {
            // The base theme is applied first, so the caption and group-by box colors set below
            // take precedence.
            base.ApplyLayoutTheme(e);

            // As in the constructor, the theme service may be absent; the layout then stays unthemed.
            ThemeService themeService = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService == null)
            {
                return;
            }

            // Each themed color lookup is given LightSteelBlue as its default color argument.
            e.CaptionAppearance.BackColor = themeService.GetThemedColor("EditorCaptionBackColor", System.Drawing.Color.LightSteelBlue);
            e.GroupByBox.Appearance.BackColor = themeService.GetGroupBoxBackColor();
            e.GroupByBox.Appearance.BorderColor = themeService.GetThemedColor("GroupBoxBorderColor", System.Drawing.Color.LightSteelBlue);

        }
    }
}
