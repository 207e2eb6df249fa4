/*
 * Responds to a tab change in the analysis view by stopping the refresh timer, closing any open
 * progress dialog, resizing both tab strips and then handling whichever tab is now selected. The
 * main tab key picks a branch, and inside the excluded tab the sub-tab key picks one of four
 * excluded lists. Each branch builds its panel and grid the first time it is reached, stores them
 * in fields and registers grids with the CodeReviewService host. On later visits the same branch
 * only resizes and reloads what it already built. Errors go to the handled-exception service, and
 * the finally block always restores the cursor and moves focus to the host's current grid for tabs
 * other than statistics and metrics.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.Controls;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Singletons
{
	/// <summary>
	/// Class that tracks the changes from active and excluded tabs.
	/// </summary>
	internal sealed partial class AnalysisTabView : UserControl
	{
		/// <summary>
		/// Handles the selection of a new tab.
		/// </summary>
		private void ShowSelectedTab(object sender, EventArgs e)
		{
			// The timer is stopped before any branch runs, so a tick from an earlier visit does
			// not fire during the rebuild. InitializeRefreshTimer is called again only when a
			// statistics, metrics or dashboard panel is first built and has content.
			if (this.refreshTimer != null)
			{
				this.refreshTimer.Enabled = false;
			}

			// A progress dialog left open by an earlier build is closed here. Any exception from
			// Close is swallowed so that the tab switch still goes ahead.
			if (this.progressDialog != null)
			{
				try
				{
					this.progressDialog.Close();
				}
				catch (Exception)
				{
				}
			}
			// The host is looked up once and then used by every branch and by the finally block.
			// Only some branches and the finally block test it for null before use.
			var hostForm = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));

			try
			{
				// The wait cursor is reset in the finally block, so every early return below still
				// restores the default cursor.
				Cursor.Current = Cursors.WaitCursor;

				// Both tab controls are resized before dispatch, whichever of them actually
				// changed.
				if (this.mainTabControl.SelectedTab != null)
				{
					this.AutoSizeTab(this.mainTabControl.SelectedTab);
				}

				if (this.excludedTabs.SelectedTab != null)
				{
					this.AutoSizeTab(this.excludedTabs.SelectedTab);
				}

				// Each branch below tests the main tab key and returns when done. At most one
				// branch handles a selection; the dashboard branch is last and falls through to
				// the finally block.
				if (this.mainTabControl.SelectedTab != null)
				{
					if (this.mainTabControl.SelectedTab.Key == "ActiveViolationsUltraTab")
					{
						// The description layout flag is read from stored properties, with true as
						// the default when no value exists.
						IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
						if (propertyService != null)
						{
							if (hostForm.ActiveViolationsUserControl != null)
							{
								hostForm.ActiveViolationsUserControl.ShowDescriptionLayout = propertyService.GetProperty("ShowDescriptionLayout", true);
							}
						}

						if (hostForm != null)
						{
							if (hostForm.ActiveViolationsUserControl != null)
							{
								// The collapsed state follows the active violations control's own
								// description state. Every other branch forces it to false.
								this.SetCollapsed(hostForm.ActiveViolationsUserControl.DescriptionCollapsed);

								if (hostForm.ActiveViolationsUserControl.Repository != null)
								{
									hostForm.ActiveViolationsUserControl.Repository.SetFilterBarVisible(true);
								}
							}

							hostForm.SetActiveView(CodeReviewService.ViewKind.ActiveViolations);
							hostForm.UpdateActiveViolations();
						}

						// Returning here skips the remaining key checks, but the finally block
						// still runs and may move focus again.
						this.contentPanel.Focus();
						return;
					}
				}

				if (this.mainTabControl.SelectedTab != null)
				{
					if (this.mainTabControl.SelectedTab.Key == "ExcludedUltraTab")
					{
						// When no excluded sub-tab is selected yet, this branch treats the
						// excluded violations list as the default.
						if (this.excludedTabs.SelectedTab == null || this.excludedTabs.SelectedTab.Key == "ExcludedViolationsUltraTab")
						{
							hostForm.SetActiveView(CodeReviewService.ViewKind.ExcludedViolations);

							// A null pivotGrid marks the first visit. headerPanel is created in
							// the same block, so the else branch below relies on both fields being
							// set together.
							if (this.pivotGrid == null)
							{
								try
								{
									// Screen updates are locked against this handle and released
									// with IntPtr.Zero in the finally block. SuspendLayout pairs
									// with ResumeLayout(false), and BeginInit pairs with EndInit,
									// so every pair is closed even if construction throws.
									ComResultChecker.LockWindowUpdate(this.Handle);
									this.SuspendLayout();

									this.headerPanel = new UltraPanel();
									this.headerPanel.StyleSetName = "TalreLio";
									this.pivotGrid = new PivotGrid();
									((ISupportInitialize)this.pivotGrid).BeginInit();

									var themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
									this.headerPanel.BackColor = themeService.GetGroupBoxBackColor();
									this.headerPanel.BorderStyle = UIElementBorderStyle.None;
									this.headerPanel.Dock = DockStyle.Top;
									this.headerPanel.Name = "ExcludedViolationsListTopPanel";
									// The panel is docked to the top, so docking controls its
									// width. The height comes from the statistics view's header
									// height, which keeps these headers matched.
									this.headerPanel.Size = new Size(292, this.statisticsView.GetHeaderHeight());
									this.headerPanel.TabIndex = 0;

									this.pivotGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
									this.pivotGrid.Name = "ExcludeListGrid";
									this.pivotGrid.TabIndex = 1;
									this.pivotGrid.StyleSetName = "TalreLio";

									// The layout handler is attached before the controls are added
									// so that it runs on the page's later layouts. The explicit
									// call below arranges the controls now, because
									// ResumeLayout(false) does not force a layout pass.
									this.excludedViolationsPage.Layout += new LayoutEventHandler(this.ArrangeTopPanel);
									this.excludedViolationsPage.Controls.Add(this.headerPanel);
									this.excludedViolationsPage.Controls.Add(this.pivotGrid);

									this.headerPanel.Size = new Size(292, this.statisticsView.GetHeaderHeight());
									this.ArrangeTopPanel(this, null);
								}
								finally
								{
									((ISupportInitialize)this.pivotGrid).EndInit();
									this.ResumeLayout(false);
									ComResultChecker.LockWindowUpdate(IntPtr.Zero);
								}

								// Population and registration sit outside the try block. If
								// construction throws, the outer catch handles it and the grid is
								// neither populated nor registered, yet pivotGrid is already
								// non-null, so the next visit takes the reload path.
								this.pivotGrid.Populate();
								hostForm.RegisterExcludedViolationsGrid(this.pivotGrid);
							}
							else
							{
								// On later visits the header height is applied again and the page
								// rearranged before the data reloads, so a changed header height
								// is picked up.
								this.headerPanel.Size = new Size(292, this.statisticsView.GetHeaderHeight());
								this.ArrangeTopPanel(this, null);
								this.pivotGrid.Reload();
							}

							hostForm.UpdateExcludedItems();
							this.pivotGrid.Focus();
							return;
						}

						// The excluded rules list follows the same build-once pattern, with a
						// summary chart as its top panel and the grid's selection changes routed
						// to RefreshTopPanel.
						if (this.excludedTabs.SelectedTab != null)
						{
							if (this.excludedTabs.SelectedTab.Key == "ExcludedRulesUltraTab")
							{
								this.SetCollapsed(false);
								hostForm.SetActiveView(CodeReviewService.ViewKind.ExcludedRules);

								if (this.violationGrid == null)
								{
									try
									{
										ComResultChecker.LockWindowUpdate(this.Handle);
										this.SuspendLayout();

										this.summaryChart = new SummaryChart();
										this.violationGrid = new ViolationGrid();
										((ISupportInitialize)this.violationGrid).BeginInit();

										var themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
										this.summaryChart.BackColor = themeService.GetGroupBoxBackColor();
										this.summaryChart.BorderStyle = UIElementBorderStyle.None;
										this.summaryChart.Dock = DockStyle.Top;
										this.summaryChart.Name = "ExcludedRulesListTopPanel";
										this.summaryChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
										this.summaryChart.TabIndex = 0;

										this.violationGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
										this.violationGrid.Name = "ExcludedRulesListGrid";
										this.violationGrid.TabIndex = 1;
										// The handler is attached only inside the first-build
										// block, so it is subscribed exactly once however often
										// the tab is revisited.
										this.violationGrid.SelectionChanged += new EventHandler(this.RefreshTopPanel);

										this.excludedRulesPage.Layout += new LayoutEventHandler(this.ArrangeSidePanel);
										this.excludedRulesPage.Controls.Add(this.summaryChart);
										this.excludedRulesPage.Controls.Add(this.violationGrid);

										this.summaryChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
										this.ArrangeSidePanel(this, null);
									}
									finally
									{
										((ISupportInitialize)this.violationGrid).EndInit();
										this.ResumeLayout(false);
										ComResultChecker.LockWindowUpdate(IntPtr.Zero);
									}

									this.violationGrid.Populate();
									hostForm.RegisterExcludedRulesGrid(this.violationGrid);
								}
								else
								{
									this.summaryChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
									this.ArrangeSidePanel(this, null);
									// Rows are refreshed before the chart's button state is
									// updated, so the buttons reflect the reloaded grid.
									this.violationGrid.RefreshRows();
									this.summaryChart.UpdateButtonState();
								}

								hostForm.UpdateExcludedItems();
								this.violationGrid.Focus();
								return;
							}
						}

						// The excluded projects list uses the same pattern, but loads with
						// LoadItems on the first visit and ReloadItems later.
						if (this.excludedTabs.SelectedTab != null)
						{
							if (this.excludedTabs.SelectedTab.Key == "ExcludedProjectsUltraTab")
							{
								this.SetCollapsed(false);
								hostForm.SetActiveView(CodeReviewService.ViewKind.ExcludedProjects);

								if (this.excludedGrid == null)
								{
									try
									{
										ComResultChecker.LockWindowUpdate(this.Handle);
										this.SuspendLayout();

										this.pivotChart = new PivotChart();
										this.excludedGrid = new ExcludedGrid();
										((ISupportInitialize)this.excludedGrid).BeginInit();

										var themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
										this.pivotChart.BackColor = themeService.GetGroupBoxBackColor();
										this.pivotChart.BorderStyle = UIElementBorderStyle.None;
										this.pivotChart.Dock = DockStyle.Top;
										this.pivotChart.Name = "ExcludedProjectsListTopPanel";
										this.pivotChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
										this.pivotChart.TabIndex = 0;

										this.excludedGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
										this.excludedGrid.Name = "ExcludedProjectsListGrid";
										this.excludedGrid.TabIndex = 1;
										this.excludedGrid.SelectionChanged += new EventHandler(this.RefreshMiddlePanel);

										this.excludedProjectsPage.Layout += new LayoutEventHandler(this.ArrangeLowerPanel);
										this.excludedProjectsPage.Controls.Add(this.pivotChart);
										this.excludedProjectsPage.Controls.Add(this.excludedGrid);

										this.pivotChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
										this.ArrangeLowerPanel(this, null);
									}
									finally
									{
										((ISupportInitialize)this.excludedGrid).EndInit();
										this.ResumeLayout(false);
										ComResultChecker.LockWindowUpdate(IntPtr.Zero);
									}

									this.excludedGrid.LoadItems();
									hostForm.RegisterExcludedProjectsGrid(this.excludedGrid);
								}
								else
								{
									this.pivotChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
									this.ArrangeLowerPanel(this, null);
									this.excludedGrid.ReloadItems();
									this.pivotChart.UpdateButtonState();
								}

								hostForm.UpdateExcludedItems();
								this.excludedGrid.Focus();
								return;
							}
						}

						// Any sub-tab key other than the four handled ones ends the handler with
						// no view change. The finally block still resets the cursor and focus.
						if (this.excludedTabs.SelectedTab == null || this.excludedTabs.SelectedTab.Key != "ExcludedModulesUltraTab")
						{
							return;
						}

						this.SetCollapsed(false);
						hostForm.SetActiveView(CodeReviewService.ViewKind.ExcludedModules);

						if (this.metricsGrid == null)
						{
							try
							{
								ComResultChecker.LockWindowUpdate(this.Handle);
								this.SuspendLayout();

								this.statisticsChart = new AddNewButtonPanel();
								this.metricsGrid = new MetricsGrid();
								((ISupportInitialize)this.metricsGrid).BeginInit();

								var themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
								this.statisticsChart.BackColor = themeService.GetGroupBoxBackColor();
								this.statisticsChart.BorderStyle = UIElementBorderStyle.None;
								this.statisticsChart.Dock = DockStyle.Top;
								this.statisticsChart.Name = "ExcludedRulesListTopPanel";
								this.statisticsChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
								this.statisticsChart.TabIndex = 0;

								this.metricsGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
								this.metricsGrid.Name = "ExcludedModulesListGrid";
								this.metricsGrid.TabIndex = 1;
								this.metricsGrid.SelectionChanged += new EventHandler(this.RefreshBottomPanel);

								this.bottomTabPage.Layout += new LayoutEventHandler(this.ArrangeBottomPanel);
								this.bottomTabPage.Controls.Add(this.statisticsChart);
								this.bottomTabPage.Controls.Add(this.metricsGrid);

								this.statisticsChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
								this.ArrangeBottomPanel(this, null);
							}
							finally
							{
								((ISupportInitialize)this.metricsGrid).EndInit();
								this.ResumeLayout(false);
								ComResultChecker.LockWindowUpdate(IntPtr.Zero);
							}

							this.metricsGrid.LoadItems();
							hostForm.RegisterExcludedModulesGrid(this.metricsGrid);
						}
						else
						{
							this.statisticsChart.Size = new Size(292, this.statisticsView.GetHeaderHeight());
							this.ArrangeBottomPanel(this, null);
							this.metricsGrid.ReloadItems();
							this.statisticsChart.UpdateButtonState();
						}

						hostForm.UpdateExcludedItems();
						this.metricsGrid.Focus();
						return;
					}
				}

				if (this.mainTabControl.SelectedTab != null)
				{
					if (this.mainTabControl.SelectedTab.Key == "StatisticsUltraTab")
					{
						this.SetCollapsed(false);

						// The statistics panel is built once. With null or zero rules, hasRules is
						// false, so there is no progress dialog, no DoEvents and no timer; for
						// example, a rule count of 0 builds the panel silently.
						if (this.ruleList == null)
						{
							RulesCollection rules = hostForm.GetRules();
							var hasRules = rules != null && rules.Count > 0;

							try
							{
								ComResultChecker.LockWindowUpdate(this.Handle);
								this.SuspendLayout();

								if (hasRules)
								{
									// The dialog is shown while redraw is locked. The DoEvents
									// calls below let pending messages, such as the dialog's
									// painting, run between construction steps.
									this.ShowProgressDialog();
								}

								this.ruleList = new PivotViewTab();

								if (hasRules)
								{
									Application.DoEvents();
								}

								this.ruleList.Dock = DockStyle.Fill;
								this.ruleList.Name = "StatisticsPanel";

								if (hasRules)
								{
									Application.DoEvents();
								}

								this.pivotViewPage.Controls.Add(this.ruleList);
							}
							finally
							{
								this.ResumeLayout(false);
								ComResultChecker.LockWindowUpdate(IntPtr.Zero);
							}

							if (hasRules)
							{
								// The timer starts only after layout resumes and the lock is
								// released, and only when there was content to show.
								this.InitializeRefreshTimer();
							}
						}
						else
						{
							// On revisits the existing panel refreshes its content instead of
							// being rebuilt.
							this.ruleList.RefreshContent();
						}

						this.ruleList.Focus();
						return;
					}
				}

				if (this.mainTabControl.SelectedTab != null)
				{
					if (this.mainTabControl.SelectedTab.Key == "MetricsUltraTab")
					{
						this.SetCollapsed(false);

						if (this.projectList == null)
						{
							// hasMetrics is the negation of HasNoContent and plays the same role
							// that hasRules plays in the statistics branch.
							var codeMetricService = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
							var hasMetrics = !codeMetricService.HasNoContent();

							try
							{
								ComResultChecker.LockWindowUpdate(this.Handle);
								this.SuspendLayout();

								if (hasMetrics)
								{
									this.ShowProgressDialog();
								}

								this.projectList = new ProjectList();

								if (hasMetrics)
								{
									Application.DoEvents();
								}

								this.projectList.Dock = DockStyle.Fill;
								this.projectList.Name = "MetricsPanel";

								if (hasMetrics)
								{
									Application.DoEvents();
								}

								this.metricsPage.Controls.Add(this.projectList);
							}
							finally
							{
								this.ResumeLayout(false);
								ComResultChecker.LockWindowUpdate(IntPtr.Zero);
							}

							if (hasMetrics)
							{
								this.InitializeRefreshTimer();
							}
						}
						else
						{
							// The metrics panel is refreshed with false on later visits.
							this.projectList.RefreshContent(false);
						}

						this.projectList.Focus();
						return;
					}
				}

				if (this.mainTabControl.SelectedTab != null)
				{
					if (this.mainTabControl.SelectedTab.Key == "EEStatisticsUltraTab")
					{
						this.SetCollapsed(false);

						// The file list is built once with no progress dialog or timer, and later
						// visits only focus it without refreshing.
						if (this.fileList == null)
						{
							try
							{
								ComResultChecker.LockWindowUpdate(this.Handle);
								this.SuspendLayout();

								this.fileList = new FileList();

								this.fileList.Dock = DockStyle.Fill;
								this.fileList.Name = "EEStatisticsPanel";
								this.statisticsPage.Controls.Add(this.fileList);
							}
							finally
							{
								this.ResumeLayout(false);
								ComResultChecker.LockWindowUpdate(IntPtr.Zero);
							}
						}

						this.fileList.Focus();
						return;
					}
				}

				if (this.mainTabControl.SelectedTab != null)
				{
					if (this.mainTabControl.SelectedTab.Key == "DashboardUltraTab")
					{
						this.SetCollapsed(false);

						// The dashboard is built like the statistics panel, gated on the host's
						// rules. Later visits do not refresh it, and since this is the last branch
						// it needs no return.
						if (this.dashboardControl == null)
						{
							RulesCollection rules = hostForm.GetRules();
							var hasRules = rules != null && rules.Count > 0;

							try
							{
								ComResultChecker.LockWindowUpdate(this.Handle);
								this.SuspendLayout();

								if (hasRules)
								{
									this.ShowProgressDialog();
								}

								this.dashboardControl = new DashboardTabUserControl();

								if (hasRules)
								{
									Application.DoEvents();
								}

								this.dashboardControl.Dock = DockStyle.Fill;
								this.dashboardControl.Name = "DashboardPanel";

								if (hasRules)
								{
									Application.DoEvents();
								}

								this.summaryPage.Controls.Add(this.dashboardControl);
							}
							finally
							{
								this.ResumeLayout(false);
								ComResultChecker.LockWindowUpdate(IntPtr.Zero);
							}

							if (hasRules)
							{
								this.InitializeRefreshTimer();
							}
						}

						this.dashboardControl.Focus();
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception from the branches is passed to this service rather than rethrown,
				// so the event handler itself does not throw.
				var handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}
			finally
			{
				// For every tab except statistics and metrics, focus finally moves to the host's
				// CurrentGrid when there is one. This can replace the focus that the branch set
				// just before returning.
				Cursor.Current = Cursors.Default;

				if (this.mainTabControl.SelectedTab != null)
				{
					if (this.mainTabControl.SelectedTab.Key != "StatisticsUltraTab")
					{
						if (this.mainTabControl.SelectedTab.Key != "MetricsUltraTab" && hostForm != null)
						{
							if (hostForm.CurrentGrid != null)
							{
								hostForm.CurrentGrid.Focus();
							}
						}
					}
				}
			}
		}
	}
}
