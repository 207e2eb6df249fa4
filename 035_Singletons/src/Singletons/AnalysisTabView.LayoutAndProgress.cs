/*
 * Lays out the analysis tab pages and runs the progress form that is shown during an analysis.
 * Layout handlers place each grid below its header or chart control and stretch it over the rest
 * of the page. AdjustTabHeights sizes the tabs to fit their bold captions and, unless the user has
 * dragged, gives the main tab control two thirds of the height. The progress form goes through
 * ShowProgressForm, then AttachCancelHandler, optionally EnableCancelButton, and finally
 * DetachCancelHandler; each step re-invokes itself on the UI thread when needed. Cancel handling
 * reports to the SolutionAnalyzer service through SetIsValidated.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using EnvDTE;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinToolbars;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Controls;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.BusinessClient;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeObjectModel;
using TalreLio.Core.Referencing;
using System.CodeDom;
using TalreLio.CodeItRight.RuleDesigner;

using DataGrid;
using Microsoft.VisualBasic;
using TalreLio.CodeItRight;
using TalreLio.Core;

namespace Singletons
{
	internal sealed partial class AnalysisTabView : UserControl
    {
        /// <summary>
        /// Each of the three Refresh handlers only asks its chart to refresh its button state.
        /// </summary>
        private void RefreshTopPanel(object sender, EventArgs e)
        {
            this.summaryChart.UpdateButtonState();
        }

        private void RefreshMiddlePanel(object sender, EventArgs e)
        {
            this.pivotChart.UpdateButtonState();
        }

        private void RefreshBottomPanel(object sender, EventArgs e)
        {
            this.statisticsChart.UpdateButtonState();
        }

        /// <summary>
        /// Runs at most once per subscription, because the handler stops the timer and unsubscribes
        /// itself before it closes and clears the progress dialog. Any exception thrown here is
        /// swallowed.
        /// </summary>
        private void OnRefreshTick(object sender, System.EventArgs e)
        {
            try
            {
                refreshTimer.Stop();
                refreshTimer.Tick -= new EventHandler(OnRefreshTick);

                if (this.progressDialog != null)
                {
                    this.progressDialog.Close();
                    this.progressDialog = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The grid starts just below the header panel and fills the rest of the page. For example,
        /// with a 400-pixel page and a 50-pixel header, the grid sits at y 50 and is 350 pixels
        /// tall.
        /// </summary>
        private void ArrangeTopPanel(object sender, LayoutEventArgs e)
        {
            pivotGrid.Location = new Point(0, headerPanel.Height);
            pivotGrid.Size = new Size(excludedViolationsPage.Width, excludedViolationsPage.Height - headerPanel.Height);
        }

        /// <summary>
        /// Uses the same layout rule as ArrangeTopPanel, with the summary chart's height as the
        /// offset.
        /// </summary>
        private void ArrangeSidePanel(object sender, LayoutEventArgs e)
        {
            violationGrid.Location = new Point(0, summaryChart.Height);
            violationGrid.Size = new Size(excludedRulesPage.Width, excludedRulesPage.Height - summaryChart.Height);
        }

        private void ArrangeLowerPanel(object sender, LayoutEventArgs e)
        {
            excludedGrid.Location = new Point(0, pivotChart.Height);
            excludedGrid.Size = new Size(excludedProjectsPage.Width, excludedProjectsPage.Height - pivotChart.Height);
        }

        private void ArrangeBottomPanel(object sender, LayoutEventArgs e)
        {
            metricsGrid.Location = new Point(0, statisticsChart.Height);
            metricsGrid.Size = new Size(bottomTabPage.Width, bottomTabPage.Height - statisticsChart.Height);
        }

        /// <summary>
        /// Recalculating only re-runs the tab count refresh.
        /// </summary>
        private void OnRecalculateClick(object sender, EventArgs e)
        {
            RefreshTabCounts();
        }

        /// <summary>
        /// Records the Y position of the press, which OnTabMouseMove compares against.
        /// </summary>
        private void OnTabMouseDown(object sender, MouseEventArgs e)
        {
            pressedPosition = e.Y;
        }

        /// <summary>
        /// Any move event whose Y differs from the recorded press sets dragged. It is never cleared
        /// in this class, so AdjustTabHeights stops resizing the main tab control from then on.
        /// </summary>
        private void OnTabMouseMove(object sender, MouseEventArgs e)
        {
            if (pressedPosition != e.Y)
            {
                dragged = true;
            }
        }

        /// <summary>
        /// Acts only when the Bounds of this control itself change. Layout passes for child
        /// controls or other properties are ignored.
        /// </summary>
        private void AdjustTabHeights(object sender, LayoutEventArgs e)
        {
            if (e.AffectedControl != null)
            {
                if (e.AffectedProperty != null)
                {
                    if (StringUtils.CaseIndependentEqual(e.AffectedProperty, "Bounds"))
                    {
                        if (e.AffectedControl == this)
                        {
                            Graphics g;

                            g = this.CreateGraphics();
                            try
                            {
                                // Each tab gets its bold caption width plus a 35-pixel margin. A
                                // caption measuring 60.7 pixels truncates to 60, so the tab
                                // becomes 95 pixels wide.
                                foreach (UltraTab tab in this.mainTabControl.Tabs)
                                {
                                    SizeF stringSize;
                                    stringSize = g.MeasureString(tab.Text, new Font(this.Font, System.Drawing.FontStyle.Bold));
                                    tab.Width = ((int)(stringSize.Width) + 35);
                                }
                                foreach (UltraTab tab in this.excludedTabs.Tabs)
                                {
                                    SizeF stringSize;
                                    stringSize = g.MeasureString(tab.Text, new Font(this.Font, System.Drawing.FontStyle.Bold));
                                    tab.Width = ((int)(stringSize.Width) + 35);
                                }
                            }
                            finally
                            {
                                // The Graphics object is released even if measuring throws.
                                g.Dispose();
                            }

                            if (!dragged)
                            {
                                if ((statisticsNavigator.Visible))
                                {
                                    // Integer division rounds down before doubling. A height of
                                    // 601 gives 200 * 2 = 400.
                                    mainTabControl.Height = (((Height / 3) * 2));
                                }
                            }

                            // After the layout change, focus goes back to the review service's
                            // results view when both the service and the view exist.
                            CodeReviewService reviewService = ((CodeReviewService)(ServiceManager.Services.GetService(typeof(CodeReviewService))));
                            if ((reviewService != null))
                            {
                                if ((reviewService.ResultsView != null))
                                {
                                    bool focused = reviewService.ResultsView.Focus();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The parameter is assigned straight to Visible. True shows the statistics navigator and
        /// splitter and docks the main tabs to the top; false hides them and lets the main tabs
        /// fill the control. Nothing happens when the navigator already matches the request.
        /// </summary>
        internal void SetCollapsed(bool hide)
        {
            if (this.statisticsNavigator.Visible != hide)
            {
                if (hide)
                {
                    // Showing the navigator is skipped while the active violations tab is
                    // selected.
                    if (StringUtils.CaseIndependentEqual(this.mainTabControl.ActiveTab.Key, "ActiveViolationsUltraTab"))
                    {
                        return;
                    }
                }
                // Window redraw is locked so that the visibility and dock changes repaint
                // together. The finally block always releases the lock with IntPtr.Zero.
                bool locked = ComResultChecker.LockWindowUpdate(this.Handle);
                try
                {
                    this.splitter.Visible = (this.statisticsNavigator.Visible = hide);
                    this.mainTabControl.Dock = (hide ? DockStyle.Top : DockStyle.Fill);
                }
                finally
                {
                    bool unlocked = ComResultChecker.LockWindowUpdate(IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Only creates the form and links its window to this control's handle through index -8.
        /// The form stays hidden until AttachCancelHandler shows it.
        /// </summary>
        internal void ShowProgressForm()
        {
            if ((this.InvokeRequired))
            {
                object object1 = this.Invoke(new MethodInvoker(this.ShowProgressForm));
                return;
            }
            this.progressForm = new AnalysisProgressForm(MarkerImages.App);
            IntPtr intPtr = this.Handle;
            IntPtr intPtr1 = ComResultChecker.SetWindowLong(this.progressForm.Handle, -8, intPtr);
        }

        /// <summary>
        /// Shows and focuses the progress form, subscribing OnCancelPressed first only when b is
        /// true. DoEvents lets the form paint while the caller keeps working. Does nothing if
        /// ShowProgressForm has not created the form.
        /// </summary>
        internal void AttachCancelHandler(bool b)
        {
            if ((this.InvokeRequired))
            {
                AnalysisTabView.SetEnableProgressControlDelegate setEnableProgressControlDelegate = new AnalysisTabView.SetEnableProgressControlDelegate(this.AttachCancelHandler);
                object[] objArray = new object[1];
                objArray[0] = b;
                object object1 = this.Invoke(setEnableProgressControlDelegate, objArray);
                return;
            }
            if ((this.progressForm != null))
            {
                if (b)
                {
                    this.progressForm.CancelPressed += new CancelEventHandler(this.OnCancelPressed);
                }
                this.progressForm.Show();
                bool flag = this.progressForm.Focus();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Closes and clears the progress form. It unsubscribes OnCancelPressed only when b is
        /// true, so b should match the value passed to AttachCancelHandler.
        /// </summary>
        internal void DetachCancelHandler(bool b)
        {
            if ((this.InvokeRequired))
            {
                AnalysisTabView.SetEnableProgressControlDelegate setEnableProgressControlDelegate = new AnalysisTabView.SetEnableProgressControlDelegate(this.DetachCancelHandler);
                object[] objArray = new object[1];
                objArray[0] = b;
                object object1 = this.Invoke(setEnableProgressControlDelegate, objArray);
                return;
            }
            if ((this.progressForm != null))
            {
                if (b)
                {
                    this.progressForm.CancelPressed -= new CancelEventHandler(this.OnCancelPressed);
                }
                this.progressForm.Close();
                this.progressForm = null;
            }
        }

        /// <summary>
        /// Has no effect once the form is closed or before it is created.
        /// </summary>
        internal void EnableCancelButton()
        {
            if ((this.InvokeRequired))
            {
                object object1 = this.Invoke(new MethodInvoker(this.EnableCancelButton));
                return;
            }
            if ((this.progressForm != null))
            {
                this.progressForm.EnableCancel = true;
            }
        }

        /// <summary>
        /// Pressing cancel calls SetIsValidated(true) on the analyzer. ConfirmStopAnalysis later
        /// either aborts or resets this with false.
        /// </summary>
        private void OnCancelPressed(object sender, CancelEventArgs e)
        {
            SolutionAnalyzer analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
            if ((analyzer != null))
            {
                analyzer.SetIsValidated(true);
            }
        }

        /// <summary>
        /// If the user confirms stopping, the progress form is closed and a QuietException ends the
        /// caller's work. Otherwise the analyzer's flag is reset to false so the analysis
        /// continues. The message service is used without a null check.
        /// </summary>
        internal void ConfirmStopAnalysis()
        {
            IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
            if (messageService.AskQuestion(this.progressForm, StopAnalysisQuestion, TalreLio.Core.Constants.ApplicationShortName))
            {
                DetachCancelHandler(false);
                Application.DoEvents();
                throw new QuietException(string.Empty);
            }
            SolutionAnalyzer analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
            if ((analyzer != null))
            {
                analyzer.SetIsValidated(false);
            }
        }

        /// <summary>
        /// The first tab is made visible before the dashboard is generated. It is selected only
        /// when the DisplaySummaryReportAfterAnalysis property allows it, and that property
        /// defaults to true when unset.
        /// </summary>
        internal void LoadDashboard()
        {
            if (!this.mainTabControl.Tabs[0].Visible)
            {
                this.mainTabControl.Tabs[0].Visible = true;
            }
            this.dashboardControl.Generate();

            IPropertyService propertyService = ((IPropertyService)(ServiceManager.Services.GetService(typeof(IPropertyService))));

            if (propertyService.GetProperty("DisplaySummaryReportAfterAnalysis", true))
            {
                this.mainTabControl.Tabs[0].Selected = true;
            }
        }

        /// <summary>
        /// The third tab gets hyperlink styling when any of the four violation or rule-id
        /// collections is non-null and non-empty, and plain text styling otherwise. If the review
        /// service is missing, the tab is left unchanged.
        /// </summary>
        internal void UpdateTabVisibility()
        {
            if ((this.InvokeRequired))
            {
                object object1 = this.Invoke(new MethodInvoker(this.UpdateTabVisibility));
                return;
            }

            UltraTab tab = this.mainTabControl.Tabs[2];
            CodeReviewService reviewService = (CodeReviewService)(ServiceManager.Services.GetService(typeof(CodeReviewService)));
            if ((reviewService != null))
            {
                if ((((reviewService.ActiveViolations != null) && (reviewService.ActiveViolations.Count > 0)) || (((reviewService.IgnoredViolations != null) && (reviewService.IgnoredViolations.Count > 0)) || ((reviewService.ActiveNonApplicableRuleIds != null) && (reviewService.ActiveNonApplicableRuleIds.Count > 0)) || ((reviewService.NonApplicableRuleIds != null) && (reviewService.NonApplicableRuleIds.Count > 0)))))
                {
                    ApplyHyperlinkStyle(tab);
                    return;
                }
                ApplyPlainTextStyle(tab, true);
            }
        }

		/// <summary>
		/// Passes the same path to the file list, the project list and the rule list's pivot skin.
		/// </summary>
		public void ApplyText(string path)
		{
            this.fileList.ApplyText(path);
            this.projectList.ApplyText(path);
            this.ruleList.SetPivotSkin(path);
		}
	}
}
