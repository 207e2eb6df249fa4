using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Infragistics.Win.UltraWinTabControl;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;

#region Imports

using Constants = TalreLio.Core.Constants;

#endregion

namespace Analysis
{
    /// <summary>
    /// Analysis results panel.
    /// </summary>
    internal sealed partial class AnalyzeFilesPanel : UserControl
    {
        #region Event handler

        /// <summary>
        /// Handles the Click event of the left panel header.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleLeftPanelClick(object sender, EventArgs e)
        {
            pivotPresenter.RefreshButtonVisibility();
        }

        /// <summary>
        /// Handles the Click event of the right panel header.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleRightPanelClick(object sender, EventArgs e)
        {
            metricsPresenter.UpdateAddButtonState();
        }

        /// <summary>
        /// Handles the Click event of the bottom panel header.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleBottomPanelClick(object sender, EventArgs e)
        {
            statisticsPresenter.UpdateButtonState();
        }

        private void OnFormLoadedOnce(object sender, EventArgs e)
        {
            try
            {
                refreshTimer.Enabled = false;

                // The handler removes itself, so it runs only once for the first timer tick.
                refreshTimer.Tick -= OnFormLoadedOnce;

                if (analysisController != null)
                {
                    analysisController.Dispose();

                    analysisController = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the Layout event of the left panel.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="LayoutEventArgs"/> instance containing the event data.</param>
        private void LayoutLeftPanel(object sender, LayoutEventArgs e)
        {
            metricsModel.Location = new Point(0, footerPanel.Height);
            // Each content view sits below its header panel and takes the rest of the tab page
            // height.
            metricsModel.Size = new Size(excludedViolationsTabPage.Width, excludedViolationsTabPage.Height - footerPanel.Height);
        }

        /// <summary>
        /// Handles the Layout event of the right panel.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="LayoutEventArgs"/> instance containing the event data.</param>
        private void LayoutRightPanel(object sender, LayoutEventArgs e)
        {
            violationsModel.Location = new Point(0, pivotPresenter.Height);
            violationsModel.Size = new Size(excludedRulesTabPage.Width, excludedRulesTabPage.Height - pivotPresenter.Height);
        }

        /// <summary>
        /// Handles the Layout event of the top panel.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="LayoutEventArgs"/> instance containing the event data.</param>
        private void LayoutTopPanel(object sender, LayoutEventArgs e)
        {
            excludedModel.Location = new Point(0, metricsPresenter.Height);
            excludedModel.Size = new Size(excludedProjectsTabPage.Width, excludedProjectsTabPage.Height - metricsPresenter.Height);
        }

        /// <summary>
        /// Handles the Layout event of the bottom panel.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="LayoutEventArgs"/> instance containing the event data.</param>
        private void LayoutBottomPanel(object sender, LayoutEventArgs e)
        {
            summaryModel.Location = new Point(0, statisticsPresenter.Height);
            summaryModel.Size = new Size(excludedFilesTabPage.Width, excludedFilesTabPage.Height - statisticsPresenter.Height);
        }

        private void OnRefreshRequested(object sender, EventArgs e)
        {
            RefreshTabLayout();
        }

        private void RecordMouseDown(object sender, MouseEventArgs e)
        {
            progressValue = e.Location;
        }

        private void TrackMouseMove(object sender, MouseEventArgs e)
        {
            // Any movement away from the point where the mouse was pressed counts as a drag. From
            // then on LayoutTabs no longer resets the height of the main tabs.
            if (progressValue != e.Location)
            {
                isAnalysisStopping = true;
            }
        }

        /// <summary>
        /// Handles the Layout event of the tab controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="LayoutEventArgs"/> instance containing the event data.</param>
        private void LayoutTabs(object sender, LayoutEventArgs e)
        {
            if (e.AffectedControl != null)
            {
                if (e.AffectedProperty != null)
                {
                    // Only bound changes of this control itself resize the tabs. Layout passes
                    // caused by other properties or child controls are ignored.
                    if (string.Equals(e.AffectedProperty.ToString(), "Bounds"))
                    {
                        if (e.AffectedControl == this)
                        {
                            using (Graphics graphics = CreateGraphics())
                            {
                                foreach (UltraTab tab in mainTabs.Tabs)
                                {
                                    SizeF textSize = graphics.MeasureString(tab.Text, new Font(Font, FontStyle.Bold));

                                    Size size = textSize.ToSize();

                                    // Each tab is fixed to its bold text width plus 35 pixels of
                                    // padding, so a caption fits when its tab is selected and
                                    // drawn bold.
                                    tab.FixedWidth = size.Width + 35;
                                }

                                foreach (UltraTab tab in secondaryTabs.Tabs)
                                {
                                    SizeF textSize = graphics.MeasureString(tab.Text, new Font(Font, FontStyle.Bold));

                                    Size size = textSize.ToSize();

                                    tab.FixedWidth = size.Width + 35;
                                }
                            }

                            if (!isAnalysisStopping)
                            {
                                if (workspace.Visible)
                                {
                                    // The integer division is done first. For example, a height of
                                    // 100 gives 100 / 3 = 33, then 33 * 2 = 66, not 66.67.
                                    mainTabs.Height = Height / 3 * 2;
                                }
                            }

                            ViolationViewGridService search = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));

                            if (search != null)
                            {
                                if (search.CurrentView() != null)
                                {
                                    // After a resize, focus goes back to the current violation
                                    // grid if there is one.
                                    search.CurrentView().Focus();
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        internal void LoadDashboard()
        {
            // Tab 0 holds the summary. It is made visible before the dashboard is generated, so it
            // can be selected afterwards.
            if (!this.mainTabs.Tabs[0].Visible)
            {
                this.mainTabs.Tabs[0].Visible = true;
            }
            this.dashboardControl.Generate();

            IPropertyService propertyService = ((IPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService))));

            // The summary tab is selected by default when the property is unset.
            if (propertyService.GetProperty("DisplaySummaryReportAfterAnalysis", true))
            {
                this.mainTabs.Tabs[0].Selected = true;
            }
        }

        /// <summary>
        /// Shows or hides the side panel.
        /// </summary>
        internal void SetPanelVisible(bool visible)
        {
            if (workspace.Visible != visible)
            {
                if (visible)
                {
                    // Show only while the violations tab is active.
                    if (mainTabs.ActiveTab.Key != "ActiveViolationsUltraTab")
                    {
                        return;
                    }
                }

                // Window redraws are locked while the panels are shown or hidden and the dock
                // changes, so no half-laid-out state is painted. The finally block unlocks them
                // even if a step throws.
                NativeMethods.LockWindowUpdate(Handle);

                try
                {
                    workspace.Visible = splitter.Visible = visible;

                    // With the side panel shown, the main tabs dock to the top and leave room
                    // below for the splitter and workspace. With it hidden, the main tabs fill the
                    // whole control.
                    mainTabs.Dock = visible ? DockStyle.Top : DockStyle.Fill;
                }
                finally
                {
                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Creates the analysis progress form.
        /// </summary>
        internal void ShowProgressForm()
        {
            // The form must be created on the UI thread, because its window handle belongs to the
            // thread that creates it. Calls from a worker are marshalled and wait until the form
            // exists.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(ShowProgressForm));

                return;
            }

            analysisProgressForm =
                new AnalysisProgressForm(IconResources.App);

            // Make this control the owner window of the progress form.
            NativeMethods.SetWindowLong(analysisProgressForm.Handle, -8, Handle);
        }

        /// <summary>
        /// Shows the analysis progress form.
        /// </summary>
        /// <param name="attachCancel">true to handle the Cancel button of the form, false otherwise.</param>
        internal void SetProgressFormVisible(bool attachCancel)
        {
            if (InvokeRequired)
            {
                // The same delegate type as the cancel handler is reused only to marshal a single
                // bool argument to the UI thread.
                Invoke(new CancelPressedHandler(SetProgressFormVisible), new object[] { attachCancel });

                return;
            }

            if (analysisProgressForm != null)
            {
                if (attachCancel)
                {
                    // Each call with true adds the handler again, so one Cancel press would raise
                    // it once per attach. Calls that attach must be matched by
                    // ReleaseProgressForm(true).
                    analysisProgressForm.CancelPressed += OnProgressCancelPressed;
                }

                analysisProgressForm.Show();
                analysisProgressForm.Focus();
                // The message queue is pumped so the form paints at once, even when the caller
                // goes on to block the UI thread with analysis work.
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Closes the analysis progress form.
        /// </summary>
        internal void ReleaseProgressForm(bool detachCancel)
        {
            if (InvokeRequired)
            {
                Invoke(new CancelPressedHandler(ReleaseProgressForm), new object[] { detachCancel });

                return;
            }

            if (analysisProgressForm != null)
            {
                if (detachCancel)
                {
                    analysisProgressForm.CancelPressed -= OnProgressCancelPressed;
                }

                analysisProgressForm.Dispose();
                analysisProgressForm = null;
            }
        }

        /// <summary>
        /// Enables the cancellation of the analysis.
        /// </summary>
        internal void EnableProgressCancel()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(EnableProgressCancel));

                return;
            }

            if (analysisProgressForm != null)
            {
                analysisProgressForm.EnableCancel = true;
            }
        }

        /// <summary>
        /// Handles the CancelPressed event of the analysis progress form.
        /// </summary>
        private void OnProgressCancelPressed(object sender, CancelEventArgs e)
        {
            AnalyzeService analysis = (AnalyzeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(AnalyzeService));

            if (analysis != null)
            {
                // Cancel only raises a flag on the analysis service. ConfirmCancelAnalysis later
                // asks the user and either stops the analysis or clears the flag.
                analysis.ReportLoaded = true;
            }
        }

        /// <summary>
        /// Asks whether the analysis should be stopped.
        /// </summary>
        internal void ConfirmCancelAnalysis()
        {
            IMessageService message = (IMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IMessageService));

            // The progress form is the owner of the question, so the prompt stays above it. The
            // service is used without a null check, so it must be registered before this is
            // called.
            if (message.AskQuestion(analysisProgressForm, StopAnalysisPrompt, Constants.ApplicationShortName))
            {
                // Passing false leaves the CancelPressed handler attached. Only the form is
                // disposed and the field set to null, so later calls see no form.
                ReleaseProgressForm(false);
                Application.DoEvents();

                // Leaving by an exception rather than a return is what stops the analysis: the
                // caller's work is unwound up the stack instead of resuming. The progress form is
                // released before the throw because nothing after the throw runs here to close it.
                throw new SystemException(String.Empty);
            }
            else
            {
                AnalyzeService analysis = (AnalyzeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(AnalyzeService));

                if (analysis != null)
                {
                    // Choosing to continue sets the flag back to false, undoing what
                    // OnProgressCancelPressed set when Cancel was pressed.
                    analysis.ReportLoaded = false;
                }
            }
        }

        internal void NoOpRefresh()
        {
        }

        /// <summary>
        /// Updates the style of the excluded items tab.
        /// </summary>
        internal void RefreshTabVisibility()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(RefreshTabVisibility));

                return;
            }

            // The excluded items tab is taken by position, so it must stay third in mainTabs.
            UltraTab excludedTab = mainTabs.Tabs[2];

            ViolationViewGridService search = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            if (search != null)
            {
                // The tab gets the highlighted style if any excluded list has at least one entry.
                // Otherwise it gets plain text. A null list counts as empty.
                if ((search.ExcludedRules != null && search.ExcludedRules.Count > 0) ||
                    (search.RulesList != null && search.RulesList.Count > 0) ||
                    (search.Projects != null && search.Projects.Count > 0) ||
                    (search.Files != null && search.Files.Count > 0))
                {
                    ApplyTabStyle(excludedTab);
                    return;
                }

                ApplyPlainTextTabStyle(excludedTab, true);
            }
        }

        /// <summary>
        /// Sets the status text of the presenters.
        /// </summary>
        /// <param name="text">The status text.</param>
        public void SetStatusText(string text)
        {
            excludedPresenter.ShowStatisticsFile(text);
            violationsPresenter.SetFilterText(text);
            summaryPresenter.SetPivotLayout(text);
        }

        /// <summary>
        /// Updates the caption for a specific tab.
        /// </summary>
        /// <param name="tabIndex">The tab index.</param>
        /// <param name="count">The count.</param>
        public void SetTabCaption(int tabIndex, string count)
        {
            UltraTab tab = null;
            string caption = String.Empty;

            switch (tabIndex)
            {
                case 0 /* violations */:
                    // An empty count shows just the plain caption, with no brackets. A count of
                    // "12" gives "Violations (12)", assuming the caption text is "Violations". A
                    // null count throws here.
                    caption = (count.Length <= 0) ? ViolationsTabText : String.Format(CultureInfo.CurrentCulture, "{0} ({1})", ViolationsTabText, count);
                    // Index 0 maps to the second main tab. Indexes 1 to 4 map to the secondary
                    // tabs 0 to 3 through tabIndex - 1. Any other index changes nothing.
                    tab = mainTabs.Tabs[1];
                    break;
                case 1 /* excluded violations */:
                    caption = (count.Length <= 0) ? ExcludedViolationsTabText : String.Format(CultureInfo.CurrentCulture, "{0} ({1})", ExcludedViolationsTabText, count);
                    tab = secondaryTabs.Tabs[tabIndex - 1];
                    break;
                case 2 /* excluded rules */:
                    caption = (count.Length <= 0) ? ExcludedRulesTabText : String.Format(CultureInfo.CurrentCulture, "{0} ({1})", ExcludedRulesTabText, count);
                    tab = secondaryTabs.Tabs[tabIndex - 1];
                    break;
                case 3 /* excluded files */:
                    caption = (count.Length <= 0) ? ExcludedFilesTabText : String.Format(CultureInfo.CurrentCulture, "{0} ({1})", ExcludedFilesTabText, count);
                    tab = secondaryTabs.Tabs[tabIndex - 1];
                    break;
                case 4 /* excluded projects */:
                    caption = (count.Length <= 0) ? ExcludedProjectsTabText : String.Format(CultureInfo.CurrentCulture, "{0} ({1})", ExcludedProjectsTabText, count);
                    tab = secondaryTabs.Tabs[tabIndex - 1];
                    break;
            }

            if ((tab != null) && (caption != null))
            {
                if (caption.Length > 0)
                {
                    // The tab is only resized and restyled when the caption actually changes,
                    // which avoids relayout on repeated counts.
                    if (tab.Text != caption)
                    {
                        SetTabCaption(tab, caption);
                        SizeTabToText(tab);
                        RefreshTabVisibility();
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the current solution has rules.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the current solution has rules; otherwise, <c>false</c>.
        /// </returns>
        private bool HasPendingResults()
        {
            ViolationViewGridService search = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            if (search != null)
            {
                if (search.CurrentSolutionRules() != null)
                {
                    if (search.CurrentSolutionRules().Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
