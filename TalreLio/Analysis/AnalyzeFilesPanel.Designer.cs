using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using TalreLio.Core.Services;

namespace Analysis
{
	internal sealed partial class AnalyzeFilesPanel : UserControl
	{
		/// <summary>
		/// Builds the analysis window: the filter toolbar (the baseline filtering popup and the
		/// filter labels LoadAnalyzeOptions fills), the main tabs (violations, excluded, pivot
		/// view, metrics, statistics), the excluded tabs (violations, rules, files, projects),
		/// the results grid, and below the splitter the rule help workspace.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			UltraTab violationsTab = new UltraTab();
			UltraTab excludedTab = new UltraTab();
			UltraTab excludedViolationsTab = new UltraTab();
			UltraTab excludedRulesTab = new UltraTab();
			UltraTab excludedProjectsTab = new UltraTab();
			UltraTab excludedFilesTab = new UltraTab();
			UltraTab metricsTab = new UltraTab();
			UltraTab pivotViewTab = new UltraTab();
			UltraTab statisticsTab = new UltraTab();
			UltraTab summaryTab = new UltraTab();
			this.splitter = new Splitter();
			this.mainTabs = new UltraTabControl();
			this.mainSharedControlsPage = new UltraTabSharedControlsPage();
			this.secondaryTabs = new UltraTabControl();
			this.secondarySharedControlsPage = new UltraTabSharedControlsPage();
			this.violationsTabPage = new UltraTabPageControl();
			this.excludedTabPage = new UltraTabPageControl();
			this.excludedViolationsTabPage = new UltraTabPageControl();
			this.excludedRulesTabPage = new UltraTabPageControl();
			this.excludedProjectsTabPage = new UltraTabPageControl();
			this.excludedFilesTabPage = new UltraTabPageControl();
			this.pivotViewTabPage = new UltraTabPageControl();
			this.metricsTabPage = new UltraTabPageControl();
			this.statisticsTabPage = new UltraTabPageControl();
			this.summaryTabPage = new UltraTabPageControl();
			this.contentPanel = new Panel();
			Infragistics.Win.Appearance activeTabAppearance = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance selectedTabAppearance = new Infragistics.Win.Appearance();
			this.pageState = new AnalysisGridPanel();
			this.toolbarsManager = new UltraToolbarsManager(this.components);
			this.topDockArea = new UltraToolbarsDockArea();
			this.leftDockArea = new UltraToolbarsDockArea();
			this.rightDockArea = new UltraToolbarsDockArea();
			this.bottomDockArea = new UltraToolbarsDockArea();
			ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			this.workspace = new FramedControlHost(new RuleHelpControl(), themeService.GetEnvBorderColor());
			this.exportHelper = new BaselineFilteringPanel();
			((ISupportInitialize)(this.mainTabs)).BeginInit();
			((ISupportInitialize)(this.secondaryTabs)).BeginInit();
			this.mainTabs.SuspendLayout();
			this.secondaryTabs.SuspendLayout();
			this.violationsTabPage.SuspendLayout();
			((ISupportInitialize)(this.toolbarsManager)).BeginInit();
			this.SuspendLayout();
			// toolbarsManager: one filter toolbar with the baseline filtering popup and the
			// labels of the filters in force
			this.toolbarsManager.DockWithinContainer = this;
			this.toolbarsManager.ShowQuickCustomizeButton = false;
			this.toolbarsManager.LockToolbars = true;
			this.toolbarsManager.RuntimeCustomizationOptions = RuntimeCustomizationOptions.None;
			this.toolbarsManager.DrawFilter = new BaselineDrawFilter();
			this.toolbarsManager.UseAppStyling = false;
			this.toolbarsManager.AfterToolDropdown += new ToolDropdownEventHandler(this.HandlePopupDropdown);
			this.toolbarsManager.BeforeToolDropdown += new BeforeToolDropdownEventHandler(this.HandleBeforePopupDropdown);
			this.toolbarsManager.AfterToolCloseup += new ToolDropdownEventHandler(this.HandleDropdownStateEnabled);
			this.toolbarsManager.ToolClick += new ToolClickEventHandler(this.HandleToolClick);
			UltraToolbar filterToolbar = new UltraToolbar("Filter");
			filterToolbar.DockedColumn = 0;
			filterToolbar.DockedRow = 0;
			filterToolbar.DockedPosition = DockedPosition.Top;
			filterToolbar.Text = "Filter";
			filterToolbar.ShowInToolbarList = false;
			filterToolbar.Settings.ToolSpacing = 5;
			this.toolbarsManager.Toolbars.AddRange(new UltraToolbar[] { filterToolbar });
			this.exportHelper.Size = new Size(265, 155);
			PopupControlContainerTool filteringPopupTool = new PopupControlContainerTool("BaselineFilteringPopupControl");
			filteringPopupTool.Control = this.exportHelper;
			this.exportHelper.ParentTool = filteringPopupTool;
			filteringPopupTool.DropDownArrowStyle = DropDownArrowStyle.Segmented;
			filteringPopupTool.AllowTearaway = false;
			filteringPopupTool.SharedPropsInternal.Caption = "Solution Filtering...";
			filteringPopupTool.SharedPropsInternal.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
			this.toolbarsManager.Tools.Add(filteringPopupTool);
			filterToolbar.Tools.AddTool("BaselineFilteringPopupControl");
			this.modifiedSinceRelLabel = new LabelTool("BaselineFilterAnalyzeFilesAfterRelDateLabel");
			this.excludedLabel = new LabelTool("BaselineFilterAnalyzeFilesAfterLabel");
			this.filesLabel = new LabelTool("BaselineFilterAnalyzeOpenedFilesLabel");
			this.checkedOutFilesLabel = new LabelTool("BaselineFilterAnalyzeCheckedOutFilesLabel");
			this.projectsLabel = new LabelTool("BaselineFilterAnalyzeSpecifiedFilesLabelTool");
			LabelTool[] labelTools = new LabelTool[] { this.modifiedSinceRelLabel, this.excludedLabel, this.filesLabel, this.checkedOutFilesLabel, this.projectsLabel };
			foreach (LabelTool labelTool in labelTools)
			{
				labelTool.SharedPropsInternal.Caption = "";
				labelTool.SharedPropsInternal.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
				labelTool.SharedPropsInternal.AppearancesSmall.Appearance.TextHAlign = HAlign.Center;
				labelTool.SharedPropsInternal.AppearancesSmall.Appearance.TextVAlign = VAlign.Middle;
				labelTool.SharedPropsInternal.AppearancesSmall.Appearance.ForeColor = SystemColors.ControlText;
				labelTool.SharedPropsInternal.AppearancesSmall.Appearance.FontData.Bold = DefaultableBoolean.True;
			}
			this.toolbarsManager.Tools.AddRange(labelTools);
			filterToolbar.Tools.AddRange(labelTools);
			this.InitializeDockArea(this.topDockArea, DockedPosition.Top, "_AnalyzeFilesPanel_Toolbars_Dock_Area_Top");
			this.InitializeDockArea(this.bottomDockArea, DockedPosition.Bottom, "_AnalyzeFilesPanel_Toolbars_Dock_Area_Bottom");
			this.InitializeDockArea(this.leftDockArea, DockedPosition.Left, "_AnalyzeFilesPanel_Toolbars_Dock_Area_Left");
			this.InitializeDockArea(this.rightDockArea, DockedPosition.Right, "_AnalyzeFilesPanel_Toolbars_Dock_Area_Right");
			// the pages of the tabs
			this.violationsTabPage.Controls.Add(this.pageState);
			this.InitializeTabPage(this.violationsTabPage, "ActiveViolationsUltraTabPageControl");
			this.InitializeTabPage(this.excludedTabPage, "ExcludedUltraTabPageControl");
			this.InitializeTabPage(this.excludedViolationsTabPage, "ExcludedViolationsUltraTabPageControl");
			this.InitializeTabPage(this.excludedRulesTabPage, "ExcludedRulesUltraTabPageControl");
			this.InitializeTabPage(this.excludedProjectsTabPage, "ExcludedProjectsUltraTabPageControl");
			this.InitializeTabPage(this.excludedFilesTabPage, "ExcludedModulesUltraTabPageControl");
			this.InitializeTabPage(this.pivotViewTabPage, "StatisticsUltraTabPageControl");
			this.InitializeTabPage(this.metricsTabPage, "MetricsUltraTabPageControl");
			this.InitializeTabPage(this.statisticsTabPage, "EEStatisticsUltraTabPageControl");
			this.InitializeTabPage(this.summaryTabPage, "DashboardUltraTabPageControl");
			// mainTabs
			activeTabAppearance.FontData.Bold = DefaultableBoolean.True;
			selectedTabAppearance.FontData.Bold = DefaultableBoolean.True;
			this.mainTabs.Controls.AddRange(new Control[] { this.summaryTabPage, this.mainSharedControlsPage, this.violationsTabPage, this.excludedTabPage, this.metricsTabPage, this.statisticsTabPage, this.pivotViewTabPage });
			this.mainTabs.Dock = DockStyle.Top;
			this.mainTabs.Name = "ViolationViewUltraTabControl";
			this.mainTabs.SelectedTabAppearance = selectedTabAppearance;
			this.mainTabs.SharedControlsPage = this.mainSharedControlsPage;
			this.mainTabs.Size = new Size(551, 340);
			this.mainTabs.SpaceAfterTabs = DefaultableBoolean.True;
			this.mainTabs.TabIndex = 10;
			this.mainTabs.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;
			this.mainTabs.TabOrientation = TabOrientation.TopLeft;
			InitializeTab(violationsTab, "ActiveViolationsUltraTab", this.violationsTabPage, ViolationsTabText, "Current Rule Set");
			InitializeTab(excludedTab, "ExcludedUltraTab", this.excludedTabPage, ExcludedTabText, "Excluded");
			InitializeTab(excludedViolationsTab, "ExcludedViolationsUltraTab", this.excludedViolationsTabPage, ExcludedViolationsTabText, "Excluded Violations");
			InitializeTab(excludedRulesTab, "ExcludedRulesUltraTab", this.excludedRulesTabPage, ExcludedRulesTabText, "Excluded Rules");
			InitializeTab(excludedProjectsTab, "ExcludedProjectsUltraTab", this.excludedProjectsTabPage, ExcludedProjectsTabText, "Excluded Projects");
			InitializeTab(excludedFilesTab, "ExcludedModulesUltraTab", this.excludedFilesTabPage, ExcludedFilesTabText, "Excluded Files");
			InitializeTab(pivotViewTab, "StatisticsUltraTab", this.pivotViewTabPage, PivotViewTabText, "Pivot View");
			InitializeTab(metricsTab, "MetricsUltraTab", this.metricsTabPage, MetricsTabText, "Metrics");
			InitializeTab(statisticsTab, "EEStatisticsUltraTab", this.statisticsTabPage, StatisticsTabText, "Statistics");
			InitializeTab(summaryTab, "DashboardUltraTab", this.summaryTabPage, SummaryTabText, "Summary");
			this.mainTabs.Tabs.AddRange(new UltraTab[] { summaryTab, violationsTab, excludedTab, pivotViewTab, metricsTab, statisticsTab });
			statisticsTab.Visible = TalreLio.Core.Constants.Property.IsAdmin();
			this.mainTabs.SelectedTabChanged += new SelectedTabChangedEventHandler(this.HandleTabChanged);
			this.mainSharedControlsPage.Location = new Point(-10000, -10000);
			this.mainSharedControlsPage.Name = "ViolationViewUltraTabSharedControlsPage";
			this.mainSharedControlsPage.Size = new Size(246, 243);
			// secondaryTabs: the excluded lists
			this.secondaryTabs.ActiveTabAppearance = activeTabAppearance;
			this.secondaryTabs.Controls.AddRange(new Control[] { this.secondarySharedControlsPage, this.excludedViolationsTabPage, this.excludedRulesTabPage, this.excludedFilesTabPage, this.excludedProjectsTabPage });
			this.secondaryTabs.Dock = DockStyle.Fill;
			this.secondaryTabs.Name = "ExcludedUltraTabControl";
			this.secondaryTabs.SelectedTabAppearance = selectedTabAppearance;
			this.secondaryTabs.SharedControlsPage = this.secondarySharedControlsPage;
			this.secondaryTabs.Size = new Size(551, 340);
			this.secondaryTabs.SpaceAfterTabs = DefaultableBoolean.True;
			this.secondaryTabs.TabIndex = 10;
			this.secondaryTabs.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;
			this.secondaryTabs.TabOrientation = TabOrientation.TopLeft;
			this.secondaryTabs.Tabs.AddRange(new UltraTab[] { excludedViolationsTab, excludedRulesTab, excludedFilesTab, excludedProjectsTab });
			this.secondaryTabs.SelectedTabChanged += new SelectedTabChangedEventHandler(this.HandleTabChanged);
			this.secondarySharedControlsPage.Location = new Point(-10000, -10000);
			this.secondarySharedControlsPage.Name = "ExcludedUltraTabSharedControlsPage";
			this.secondarySharedControlsPage.Size = new Size(246, 243);
			// the results grid, the splitter and the rule help workspace below it
			this.pageState.Dock = DockStyle.Fill;
			this.pageState.Location = new Point(0, 0);
			this.pageState.Name = "ActiveListGrid";
			this.pageState.TabIndex = 0;
			this.splitter.Dock = DockStyle.Top;
			this.splitter.Location = new Point(0, 100);
			this.splitter.Name = "HSplitter";
			this.splitter.Size = new Size(500, 5);
			this.splitter.TabIndex = 1;
			this.splitter.MinSize = 100;
			this.splitter.TabStop = false;
			this.splitter.MouseDown += new MouseEventHandler(this.RecordMouseDown);
			this.splitter.MouseMove += new MouseEventHandler(this.TrackMouseMove);
			this.workspace.Dock = DockStyle.Fill;
			this.workspace.Location = new Point(259, 0);
			this.workspace.Size = new Size(701, 453);
			this.workspace.TabIndex = 0;
			this.Controls.Add(this.workspace);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.mainTabs);
			this.Controls.Add(this.topDockArea);
			this.Controls.Add(this.leftDockArea);
			this.Controls.Add(this.rightDockArea);
			this.Controls.Add(this.bottomDockArea);
			this.excludedTabPage.Controls.Add(this.secondaryTabs);
			this.Name = "ViolationViewTabUserControl";
			this.Size = new Size(248, 264);
			this.Layout += new LayoutEventHandler(this.LayoutTabs);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			((ISupportInitialize)(this.secondaryTabs)).EndInit();
			((ISupportInitialize)(this.mainTabs)).EndInit();
			this.secondaryTabs.ResumeLayout(false);
			this.mainTabs.ResumeLayout(false);
			this.violationsTabPage.ResumeLayout(false);
			((ISupportInitialize)(this.toolbarsManager)).EndInit();
			this.ResumeLayout(false);
		}

		private void InitializeDockArea(UltraToolbarsDockArea dockArea, DockedPosition position, string name)
		{
			dockArea.AccessibleRole = AccessibleRole.Grouping;
			dockArea.BackColor = SystemColors.Control;
			dockArea.DockedPosition = position;
			dockArea.ForeColor = SystemColors.ControlText;
			dockArea.Name = name;
			dockArea.ToolbarsManager = this.toolbarsManager;
			dockArea.UseAppStyling = false;
		}

		private void InitializeTabPage(UltraTabPageControl page, string name)
		{
			page.Location = new Point(-10000, -10000);
			page.Name = name;
			page.Size = new Size(246, 243);
		}

		private static void InitializeTab(UltraTab tab, string key, UltraTabPageControl page, string text, string toolTip)
		{
			tab.AllowMoving = DefaultableBoolean.False;
			tab.Key = key;
			tab.TabPage = page;
			tab.Text = text;
			tab.ToolTipText = toolTip;
		}
	}
}
