/*
 * Responds to a tab change by stopping the refresh timer, closing the analysis controller, and
 * then building or refreshing the content for whichever main tab, and for the excluded tab
 * whichever secondary tab, is now selected. The grid-based branches share one pattern: on the
 * first visit they create a top panel and a grid while painting and layout are suspended, then
 * attach the grid to the ViolationViewGridService. On later visits they only resize and reload the
 * controls they already made. Each branch also sets the grid service's scope or hides the side
 * panel to match the tab. Errors go to the handled-exception service, and a finally block restores
 * the cursor and moves focus to the grid service's current view on most tabs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace Analysis
{
    internal sealed partial class AnalyzeFilesPanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Each selected-tab branch ends in a return, so at most one branch runs per call, but the
        /// finally block still runs after every return. Because the signature matches EventHandler,
        /// this method can be wired to any event that uses it, and the sender and arguments are
        /// never read.
        /// </summary>
        private void RefreshActiveTab(object sender, EventArgs e)
        {

            // The timer is switched off before any rebuilding, and only the statistics, metrics
            // and dashboard branches turn it back on through StartRefreshTimer.
            if (this.refreshTimer != null)
                this.refreshTimer.Enabled = false;

            // Errors from Close are swallowed on purpose so that a failing controller cannot stop
            // the tab switch that follows.
            if (this.analysisController != null)
            {
                try
                {
                    this.analysisController.Close();
                }
                catch (Exception)
                {
                }
            }

            // Fetched before the try so that the finally block can still use it to refocus the
            // current view.
            ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            try
            {
                // Cursors.Default is restored in the finally block, so the wait cursor is cleared
                // on every path, including the early returns.
                Cursor.Current = Cursors.WaitCursor;

                // Both selected tabs are resized to fit their text on every switch, before any
                // branching, so header widths stay right whichever branch runs.
                if (this.mainTabs.SelectedTab != null)
                    this.SizeTabToText(this.mainTabs.SelectedTab);

                if (this.secondaryTabs.SelectedTab != null)
                    this.SizeTabToText(this.secondaryTabs.SelectedTab);

                // Dispatch is by the tab's Key string, which must match the designer keys exactly.
                // A key that matches no branch does nothing here, and only the finally block runs.
                if (this.mainTabs.SelectedTab != null)
                {
                    if (mainTabs.SelectedTab.Key == "ActiveViolationsUltraTab")
                    {
                        IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                        if (propertyService != null)
                        {
                            if (gridService.SolutionView() != null)
                            {
                                // The view's active-only flag comes from the stored
                                // "ShowDescriptionLayout" property, with true passed as the second
                                // argument.
                                gridService.SolutionView().SetShowActiveOnly(propertyService.GetProperty("ShowDescriptionLayout", true));
                            }
                        }

                        if (gridService != null)
                        {
                            if (gridService.SolutionView() != null)
                            {
                                // The panel's visibility is read back from the flag that was just
                                // set, so the panel and the view stay in step.
                                this.SetPanelVisible(gridService.SolutionView().ShowActiveOnly());

                                if (gridService.SolutionView().BottomLeftPanel != null)
                                {
                                    gridService.SolutionView().BottomLeftPanel.Visible = true;
                                }
                            }

                            // The scope is switched to Solution before NotifySolutionChanged, so
                            // the notification is handled under the solution scope and not under
                            // the scope of the tab that was left.
                            gridService.CurrentScope(ViolationViewGridService.ViewScope.Solution);
                            gridService.NotifySolutionChanged();
                        }

                        // This focus can be replaced by the finally block, which focuses
                        // gridService.CurrentView() whenever that is not null.
                        this.contentPanel.Focus();

                        return;
                    }
                    else if (mainTabs.SelectedTab.Key == "ExcludedUltraTab")
                    {
                        // A missing secondary selection is handled the same as the
                        // excluded-violations sub-tab, which makes that sub-tab the default.
                        if (secondaryTabs.SelectedTab == null || secondaryTabs.SelectedTab.Key == "ExcludedViolationsUltraTab")
                        {
                            gridService.CurrentScope(ViolationViewGridService.ViewScope.Rules);

                            // A null metricsModel marks the first visit. footerPanel and
                            // metricsModel are created together here and reused on every later
                            // visit.
                            if (this.metricsModel == null)
                            {
                                try
                                {
                                    // LockWindowUpdate stops this window from repainting until it
                                    // is called again with IntPtr.Zero in the finally block, which
                                    // hides the controls while they are half built.
                                    NativeMethods.LockWindowUpdate(this.Handle);

                                    this.SuspendLayout();

                                    footerPanel = new Panel();
                                    metricsModel = new ExcludedViolationsLayout();

                                    this.metricsModel.SuspendLayout();

                                    ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

                                    this.footerPanel.BackColor = themeService.GetGroupBoxBackColor();

                                    this.footerPanel.BorderStyle = BorderStyle.None;
                                    this.footerPanel.Dock = DockStyle.Top;
                                    this.footerPanel.Name = "ExcludedViolationsListTopPanel";
                                    // The panel is docked to the top, so docking sets its width
                                    // and the 292 has no lasting effect. Only the height from
                                    // GetGroupByBoxWidth matters.
                                    this.footerPanel.Size = new Size(292, this.pageState.GetGroupByBoxWidth());
                                    this.footerPanel.TabIndex = 0;

                                    // The grid has no Top anchor, so its vertical position is left
                                    // to LayoutLeftPanel, and anchoring only keeps its distance
                                    // from the bottom and sides.
                                    this.metricsModel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                                    this.metricsModel.Name = "ExcludeListGrid";
                                    this.metricsModel.TabIndex = 1;

                                    // The Layout handler is added only inside this first-visit
                                    // block, so revisits never subscribe it a second time.
                                    this.excludedViolationsTabPage.Layout += new LayoutEventHandler(this.LayoutLeftPanel);
                                    this.excludedViolationsTabPage.Controls.Add(this.footerPanel);
                                    this.excludedViolationsTabPage.Controls.Add(this.metricsModel);

                                    // The height is applied again once both controls are parented
                                    // to the page, and the layout pass below then uses it.
                                    this.footerPanel.Size = new Size(292, this.pageState.GetGroupByBoxWidth());

                                    // LayoutLeftPanel is called directly with null event
                                    // arguments, so it must not depend on its LayoutEventArgs.
                                    this.LayoutLeftPanel(this, null);
                                }
                                finally
                                {
                                    // Layout resumes inner-first: the grid, then this control with
                                    // false so no layout pass is forced, and painting is unlocked
                                    // last. This runs even if construction throws, so the window
                                    // is not left frozen.
                                    this.metricsModel.ResumeLayout();
                                    this.ResumeLayout(false);

                                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                                }

                                // The grid's layout is refreshed and the grid is attached to the
                                // service only once, after painting has been unlocked.
                                this.metricsModel.RefreshLayoutOnUiThread();
                                gridService.AttachRulesView(this.metricsModel);
                            }
                            else
                            {
                                // On a revisit the header height and layout are applied again
                                // before the rows reload, so the page matches the current state.
                                this.footerPanel.Size = new Size(292, this.pageState.GetGroupByBoxWidth());
                                this.LayoutLeftPanel(this, null);

                                this.metricsModel.RefreshRows();
                            }

                            // The current view is cleared after the grid is attached or refreshed,
                            // and then focus goes straight to the excluded-violations grid.
                            gridService.ClearCurrentView();
                            this.metricsModel.Focus();

                            return;
                        }
                        else if (secondaryTabs.SelectedTab.Key == "ExcludedRulesUltraTab")
                        {
                            // Unlike the excluded-violations sub-tab, this sub-tab and the ones
                            // after it hide the side panel.
                            this.SetPanelVisible(false);
                            gridService.CurrentScope(ViolationViewGridService.ViewScope.ExcludedRules);

                            if (this.violationsModel == null)
                            {
                                try
                                {
                                    NativeMethods.LockWindowUpdate(this.Handle);

                                    this.SuspendLayout();

                                    pivotPresenter = new RulesButtonPanel();
                                    violationsModel = new ExcludedRulesGrid();

                                    this.violationsModel.SuspendLayout();

                                    ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

                                    this.pivotPresenter.BackColor = themeService.GetGroupBoxBackColor();

                                    this.pivotPresenter.BorderStyle = BorderStyle.None;
                                    this.pivotPresenter.Dock = DockStyle.Top;
                                    this.pivotPresenter.Name = "ExcludedRulesListTopPanel";
                                    this.pivotPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());
                                    this.pivotPresenter.TabIndex = 0;

                                    this.violationsModel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                                    this.violationsModel.Name = "ExcludedRulesListGrid";
                                    this.violationsModel.TabIndex = 1;
                                    // The state-changed handler is registered once, when the grid
                                    // is created, so clicks are not handled twice after repeated
                                    // visits.
                                    this.violationsModel.AddStateChangedHandler(new System.EventHandler(this.HandleLeftPanelClick));

                                    // Each excluded sub-tab page gets its own layout method, and
                                    // this page uses LayoutRightPanel.
                                    this.excludedRulesTabPage.Layout += new LayoutEventHandler(this.LayoutRightPanel);
                                    this.excludedRulesTabPage.Controls.Add(this.pivotPresenter);
                                    this.excludedRulesTabPage.Controls.Add(this.violationsModel);
                                    this.pivotPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());

                                    // As on the other pages, the layout method is called directly
                                    // with null arguments to place the grid before painting
                                    // resumes.
                                    this.LayoutRightPanel(this, null);
                                }
                                finally
                                {
                                    this.violationsModel.ResumeLayout();
                                    this.ResumeLayout(false);

                                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                                }

                                this.violationsModel.RefreshLayoutOnUiThread();
                                gridService.AttachExcludedRulesView(this.violationsModel);
                            }
                            else
                            {
                                this.pivotPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());
                                this.LayoutRightPanel(this, null);
                                // Revisits refresh only the selected rows and then the top panel's
                                // button visibility, without rebuilding either control.
                                this.violationsModel.RefreshSelectedRows();
                                this.pivotPresenter.RefreshButtonVisibility();
                            }

                            gridService.ClearCurrentView();
                            this.violationsModel.Focus();

                            return;
                        }
                        else if (secondaryTabs.SelectedTab.Key == "ExcludedProjectsUltraTab")
                        {
                            this.SetPanelVisible(false);
                            gridService.CurrentScope(ViolationViewGridService.ViewScope.Projects);

                            // This follows the same lazy pattern as the other excluded sub-tabs,
                            // using the metricsPresenter/excludedModel pair.
                            if (this.excludedModel == null)
                            {
                                try
                                {
                                    NativeMethods.LockWindowUpdate(this.Handle);

                                    this.SuspendLayout();

                                    this.metricsPresenter = new AddProjectPanel();
                                    this.excludedModel = new ExcludedProjectsPane();

                                    this.excludedModel.SuspendLayout();

                                    ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

                                    this.metricsPresenter.BackColor = themeService.GetGroupBoxBackColor();

                                    this.metricsPresenter.BorderStyle = BorderStyle.None;
                                    this.metricsPresenter.Dock = DockStyle.Top;
                                    this.metricsPresenter.Name = "ExcludedProjectsListTopPanel";
                                    this.metricsPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());
                                    this.metricsPresenter.TabIndex = 0;

                                    this.excludedModel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                                    this.excludedModel.Name = "ExcludedProjectsListGrid";
                                    this.excludedModel.TabIndex = 1;
                                    // This is the only place HandleRightPanelClick is attached, so
                                    // it runs once per created grid.
                                    this.excludedModel.AddStateChangedHandler(new EventHandler(this.HandleRightPanelClick));

                                    this.excludedProjectsTabPage.Layout += new LayoutEventHandler(this.LayoutTopPanel);
                                    this.excludedProjectsTabPage.Controls.Add(this.metricsPresenter);
                                    this.excludedProjectsTabPage.Controls.Add(this.excludedModel);

                                    this.metricsPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());

                                    this.LayoutTopPanel(this, null);
                                }
                                finally
                                {
                                    this.excludedModel.ResumeLayout();
                                    this.ResumeLayout(false);

                                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                                }
                                // Projects are loaded once, after the layout is resumed and
                                // painting is unlocked. Later visits call RefreshRows instead.
                                this.excludedModel.LoadProjects();
                                gridService.AttachProjectListView(this.excludedModel);
                            }
                            else
                            {
                                this.metricsPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());
                                LayoutTopPanel(this, null);

                                this.excludedModel.RefreshRows();
                                // On a revisit the add button's state is updated after the rows
                                // reload, so it reflects the refreshed list.
                                this.metricsPresenter.UpdateAddButtonState();
                            }

                            gridService.ClearCurrentView();
                            this.excludedModel.Focus();

                            return;
                        }
                        else if (secondaryTabs.SelectedTab.Key == "ExcludedModulesUltraTab")
                        {
                            this.SetPanelVisible(false);
                            gridService.CurrentScope(ViolationViewGridService.ViewScope.Files);

                            // The excluded-files sub-tab uses the same lazy construction, with
                            // statisticsPresenter and summaryModel.
                            if (this.summaryModel == null)
                            {
                                try
                                {
                                    NativeMethods.LockWindowUpdate(this.Handle);

                                    this.SuspendLayout();

                                    this.statisticsPresenter = new PageCache();
                                    this.summaryModel = new ExcludedFilesGridLayout();

                                    this.summaryModel.SuspendLayout();

                                    ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

                                    this.statisticsPresenter.BackColor = themeService.GetGroupBoxBackColor();

                                    this.statisticsPresenter.BorderStyle = BorderStyle.None;
                                    this.statisticsPresenter.Dock = DockStyle.Top;
                                    this.statisticsPresenter.Name = "ExcludedRulesListTopPanel";
                                    this.statisticsPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());
                                    this.statisticsPresenter.TabIndex = 0;

                                    this.summaryModel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                                    this.summaryModel.Name = "ExcludedModulesListGrid";
                                    this.summaryModel.TabIndex = 1;
                                    // The grid's state changes are routed to
                                    // HandleBottomPanelClick, and this is wired only on first
                                    // creation.
                                    this.summaryModel.AddStateChangedHandler(new EventHandler(this.HandleBottomPanelClick));
                                    this.excludedFilesTabPage.Layout += new LayoutEventHandler(this.LayoutBottomPanel);

                                    this.excludedFilesTabPage.Controls.Add(this.statisticsPresenter);
                                    this.excludedFilesTabPage.Controls.Add(this.summaryModel);

                                    this.statisticsPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());

                                    this.LayoutBottomPanel(this, null);
                                }
                                finally
                                {
                                    this.summaryModel.ResumeLayout();
                                    this.ResumeLayout(false);

                                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                                }
                                // Files are initialised once, after painting resumes. Later visits
                                // call RefreshDisplay and UpdateButtonState instead.
                                this.summaryModel.InitializeFiles();
                                gridService.AttachFileListView(this.summaryModel);
                            }
                            else
                            {
                                this.statisticsPresenter.Size = new Size(292, this.pageState.GetGroupByBoxWidth());
                                LayoutBottomPanel(this, null);

                                this.summaryModel.RefreshDisplay();
                                this.statisticsPresenter.UpdateButtonState();
                            }

                            gridService.ClearCurrentView();
                            this.summaryModel.Focus();

                            return;
                        }
                    }
                    else if (mainTabs.SelectedTab.Key == "StatisticsUltraTab")
                    {
                        // None of the remaining main tabs use the side panel, so each one hides it
                        // before doing anything else.
                        this.SetPanelVisible(false);

                        if (this.summaryPresenter == null)
                        {
                            // The progress form and refresh timer are used only when the solution
                            // has rules. For example, a null collection or a Count of 0 gives
                            // false, so the control is built with no progress form and no timer,
                            // while a Count of 3 gives true and turns both on.
                            RulesCollection ruleMetaDatas = gridService.CurrentSolutionRules();

                            Boolean showMessageHasViolations = (ruleMetaDatas != null && ruleMetaDatas.Count > 0);

                            try
                            {
                                NativeMethods.LockWindowUpdate(this.Handle);

                                this.SuspendLayout();

                                if (showMessageHasViolations)
                                {
                                    // The progress form is shown before the heavy PivotViewTab is
                                    // constructed, so it is already on screen while construction
                                    // runs.
                                    this.ShowProgressForm2();
                                }

                                this.summaryPresenter = new PivotViewTab();

                                if (showMessageHasViolations)
                                {
                                    // DoEvents pumps pending messages so the progress form can
                                    // update between construction steps. It is called only when
                                    // that form was shown.
                                    Application.DoEvents();
                                }

                                this.summaryPresenter.Dock = DockStyle.Fill;
                                this.summaryPresenter.Name = "StatisticsPanel";

                                if (showMessageHasViolations)
                                {
                                    Application.DoEvents();
                                }

                                // The control is added to its page last, after docking and naming,
                                // while layout is still suspended.
                                this.pivotViewTabPage.Controls.Add(this.summaryPresenter);
                            }
                            finally
                            {
                                this.ResumeLayout(false);

                                NativeMethods.LockWindowUpdate(IntPtr.Zero);
                            }

                            if (showMessageHasViolations)
                            {
                                // The timer disabled on entry is turned back on only for a first
                                // build that showed the progress form.
                                this.StartRefreshTimer();
                            }
                        }
                        else
                        {
                            // On later visits the existing pivot control only reloads its data and
                            // is not recreated.
                            summaryPresenter.UpdatePivotData();
                        }

                        this.summaryPresenter.Focus();

                        return;
                    }
                    else if (mainTabs.SelectedTab.Key == "MetricsUltraTab")
                    {
                        this.SetPanelVisible(false);

                        if (this.violationsPresenter == null)
                        {
                            AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

                            // Unlike the statistics and dashboard tabs, the gate here is
                            // AnalyzeService.IsEmptySolution and not the rule count.
                            Boolean showMessageHasViolations = !analyzeService.IsEmptySolution;

                            try
                            {
                                NativeMethods.LockWindowUpdate(this.Handle);

                                this.SuspendLayout();

                                if (showMessageHasViolations)
                                {
                                    this.ShowProgressForm2();
                                }

                                violationsPresenter = new MetricsTabControl();

                                if (showMessageHasViolations)
                                {
                                    Application.DoEvents();
                                }

                                this.violationsPresenter.Dock = DockStyle.Fill;
                                this.violationsPresenter.Name = "MetricsPanel";

                                if (showMessageHasViolations)
                                {
                                    Application.DoEvents();
                                }

                                this.metricsTabPage.Controls.Add(this.violationsPresenter);
                            }
                            finally
                            {
                                this.ResumeLayout(false);

                                NativeMethods.LockWindowUpdate(IntPtr.Zero);
                            }

                            if (showMessageHasViolations)
                            {
                                this.StartRefreshTimer();
                            }
                        }
                        else
                        {
                            // Later visits reload the existing metrics control's data by calling
                            // LoadMetrics with false.
                            this.violationsPresenter.LoadMetrics(false);
                        }

                        this.violationsPresenter.Focus();

                        return;
                    }
                    else if (mainTabs.SelectedTab.Key == "EEStatisticsUltraTab")
                    {
                        this.SetPanelVisible(false);

                        // This tab is built once with no progress form or timer, and later visits
                        // do not refresh it. They only focus it.
                        if (this.excludedPresenter == null)
                        {
                            try
                            {
                                NativeMethods.LockWindowUpdate(this.Handle);

                                this.SuspendLayout();
                                this.excludedPresenter = new StatisticsTab();
                                this.excludedPresenter.Dock = DockStyle.Fill;
                                this.excludedPresenter.Name = "EEStatisticsPanel";
                                this.statisticsTabPage.Controls.Add(this.excludedPresenter);
                            }
                            finally
                            {
                                this.ResumeLayout(false);

                                NativeMethods.LockWindowUpdate(IntPtr.Zero);
                            }
                        }

                        this.excludedPresenter.Focus();

                        return;
                    }
                    else if (mainTabs.SelectedTab.Key == "DashboardUltraTab")
                    {
                        this.SetPanelVisible(false);

                        if (this.dashboardControl == null)
                        {
                            // This uses the same rule-count gate as the statistics tab: a null or
                            // empty collection skips the progress form, the DoEvents calls and the
                            // timer.
                            RulesCollection ruleMetaDatas = gridService.CurrentSolutionRules();

                            Boolean showMessageHasViolations = (ruleMetaDatas != null && ruleMetaDatas.Count > 0);

                            try
                            {
                                NativeMethods.LockWindowUpdate(this.Handle);

                                this.SuspendLayout();

                                if (showMessageHasViolations)
                                {
                                    this.ShowProgressForm2();
                                }

                                this.dashboardControl = new TalreLio.CodeItRight.Controls.DashboardTabUserControl();

                                if (showMessageHasViolations)
                                {
                                    Application.DoEvents();
                                }

                                this.dashboardControl.Dock = DockStyle.Fill;
                                this.dashboardControl.Name = "DashboardPanel";

                                if (showMessageHasViolations)
                                {
                                    Application.DoEvents();
                                }

                                this.summaryTabPage.Controls.Add(this.dashboardControl);
                            }
                            finally
                            {
                                this.ResumeLayout(false);

                                NativeMethods.LockWindowUpdate(IntPtr.Zero);
                            }

                            if (showMessageHasViolations)
                            {
                                this.StartRefreshTimer();
                            }
                        }

                        // This is the last branch, so no return is needed. The finally block runs
                        // next, as it does for every other branch.
                        this.dashboardControl.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or refreshing a tab is passed to the
                // handled-exception service, which can leave a tab partly set up, and the finally
                // block still runs.
                IHandledExceptionService svc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                svc.HandledExceptionHandler(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;

                if (this.mainTabs.SelectedTab != null)
                {
                    // The statistics and metrics tabs keep the focus their own controls took. On
                    // every other selected tab the grid service's current view takes focus when
                    // CurrentView() is not null, which overrides the branch's earlier Focus call.
                    if (mainTabs.SelectedTab.Key != "StatisticsUltraTab")
                    {
                        if (mainTabs.SelectedTab.Key != "MetricsUltraTab" && gridService != null)
                        {
                            if (gridService.CurrentView() != null)
                            {
                                gridService.CurrentView().Focus();
                            }
                        }
                    }
                }
            }
        }
    }
}
