/*
 * Builds the view's controls: a filter toolbar with count labels, nested tab controls, a splitter
 * and a navigator host.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win.UltraWinToolbars;

using TalreLio.Core.Services;
#endregion

namespace Singletons
{
    internal sealed partial class AnalysisTabView : UserControl
    {
        /// <summary>
        /// Needs IThemeService2 registered with ServiceManager before it runs.
        /// </summary>
        private void InitializeComponent()
        {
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
            this.mainTabControl = new UltraTabControl();
            this.mainSharedControlsPage = new UltraTabSharedControlsPage();
            this.excludedTabs = new UltraTabControl();
            this.summarySharedControlsPage = new UltraTabSharedControlsPage();
            this.violationsPage = new UltraTabPageControl();
            this.excludedPage = new UltraTabPageControl();
            this.excludedViolationsPage = new UltraTabPageControl();
            this.excludedRulesPage = new UltraTabPageControl();
            this.excludedProjectsPage = new UltraTabPageControl();
            this.bottomTabPage = new UltraTabPageControl();
            this.pivotViewPage = new UltraTabPageControl();
            this.metricsPage = new UltraTabPageControl();
            this.statisticsPage = new UltraTabPageControl();
            this.summaryPage = new UltraTabPageControl();
            this.contentPanel = new UltraPanel();
            this.contentPanel.StyleSetName = "TalreLio";
            Infragistics.Win.Appearance activeTabAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance selectedTabAppearance = new Infragistics.Win.Appearance();
            this.statisticsView = new AnalysisRequiredPanel();
            ManagedResource managedResource = new ManagedResource();
            this.toolbarsManager = new UltraToolbarsManager(this.components);
            this.topDockArea = new UltraToolbarsDockArea();
            this.leftDockArea = new UltraToolbarsDockArea();
            this.rightDockArea = new UltraToolbarsDockArea();
            this.bottomDockArea = new UltraToolbarsDockArea();
            IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
            this.statisticsNavigator = new ViewControlHost(managedResource, themeService.GetEnvBorderColor());
            this.analysisSettings = new AnalysisSettings();
            ((ISupportInitialize)(this.mainTabControl)).BeginInit();
            ((ISupportInitialize)(this.excludedTabs)).BeginInit();
            this.contentPanel.SuspendLayout();
            this.mainTabControl.SuspendLayout();
            this.excludedTabs.SuspendLayout();
            this.violationsPage.SuspendLayout();
            ((ISupportInitialize)(this.toolbarsManager)).BeginInit();
            ((ISupportInitialize)(this.statisticsView)).BeginInit();
            this.SuspendLayout();
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.ShowFullMenusDelay = 500;
            this.toolbarsManager.ShowQuickCustomizeButton = false;
            this.toolbarsManager.LockToolbars = true;
            this.toolbarsManager.RuntimeCustomizationOptions = RuntimeCustomizationOptions.None;
            this.toolbarsManager.ShowShortcutsInToolTips = true;
            this.toolbarsManager.DrawFilter = new AnalysisTabView.BaselineBadgeDrawFilter();
            this.toolbarsManager.UseAppStyling = false;
            this.toolbarsManager.AfterToolDropdown += new ToolDropdownEventHandler(this.HandleDropdownShown);
            this.toolbarsManager.BeforeToolDropdown += new BeforeToolDropdownEventHandler(this.HandleBeforeDropdown);
            this.toolbarsManager.AfterToolCloseup += new ToolDropdownEventHandler(this.HandleDropdownClosed);
            this.toolbarsManager.ToolClick += new ToolClickEventHandler(this.HandleToolClick);
            UltraToolbar filterToolbar = new UltraToolbar("Filter");
            filterToolbar.DockedColumn = 0;
            filterToolbar.DockedRow = 2;
            filterToolbar.DockedPosition = DockedPosition.Top;
            filterToolbar.Text = "Filter";
            filterToolbar.ShowInToolbarList = false;
            filterToolbar.Settings.ToolSpacing = 5;
            this.toolbarsManager.Toolbars.AddRange(new UltraToolbar[] { filterToolbar });
            // 
            // analysisSettings
            // 
            this.analysisSettings.Size = new Size(265, 155);
            PopupControlContainerTool filteringPopupTool = new PopupControlContainerTool("BaselineFilteringPopupControl");
            filteringPopupTool.Control = this.analysisSettings;
            this.analysisSettings.ParentTool = filteringPopupTool;
            filteringPopupTool.DropDownArrowStyle = DropDownArrowStyle.Segmented;
            filteringPopupTool.AllowTearaway = false;
            filteringPopupTool.SharedPropsInternal.Caption = "Solution Filtering...";
            filteringPopupTool.SharedPropsInternal.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
            this.toolbarsManager.Tools.Add(filteringPopupTool);
            filterToolbar.Tools.AddTool("BaselineFilteringPopupControl");
            this.violationCountLabel = new LabelTool("BaselineFilterAnalyzeFilesAfterRelDateLabel");
            this.excludedCountLabel = new LabelTool("BaselineFilterAnalyzeFilesAfterLabel");
            this.ruleCountLabel = new LabelTool("BaselineFilterAnalyzeOpenedFilesLabel");
            this.projectCountLabel = new LabelTool("BaselineFilterAnalyzeCheckedOutFilesLabel");
            this.fileCountLabel = new LabelTool("BaselineFilterAnalyzeSpecifiedFilesLabelTool");
            LabelTool[] labelTools = new LabelTool[] {
                this.violationCountLabel,
                this.excludedCountLabel,
                this.ruleCountLabel,
                this.projectCountLabel,
                this.fileCountLabel};
            foreach (LabelTool labelTool in labelTools)
            {
                labelTool.SharedPropsInternal.Caption = "";
                labelTool.SharedPropsInternal.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
                labelTool.SharedPropsInternal.AppearancesSmall.Appearance.TextHAlign = HAlign.Center;
                labelTool.SharedPropsInternal.AppearancesSmall.Appearance.TextVAlign = VAlign.Middle;
                labelTool.SharedPropsInternal.AppearancesSmall.Appearance.ForeColor = SystemColors.ControlText;
                labelTool.SharedPropsInternal.AppearancesSmall.Appearance.FontData.Bold = DefaultableBoolean.True;
            }
            this.toolbarsManager.Tools.AddRange(new ToolBase[] {
                this.violationCountLabel,
                this.excludedCountLabel,
                this.ruleCountLabel,
                this.projectCountLabel,
                this.fileCountLabel});
            filterToolbar.Tools.AddRange(new ToolBase[] {
                this.violationCountLabel,
                this.excludedCountLabel,
                this.ruleCountLabel,
                this.projectCountLabel,
                this.fileCountLabel});
            // 
            // topDockArea
            // 
            this.topDockArea.AccessibleRole = AccessibleRole.Grouping;
            this.topDockArea.BackColor = SystemColors.Control;
            this.topDockArea.DockedPosition = DockedPosition.Left;
            this.topDockArea.ForeColor = SystemColors.ControlText;
            this.topDockArea.Location = new Point(0, 71);
            this.topDockArea.Name = "_Editor_Toolbars_Dock_Area_Left";
            this.topDockArea.Size = new Size(0, 635);
            this.topDockArea.ToolbarsManager = this.toolbarsManager;
            this.topDockArea.UseAppStyling = false;
            // 
            // leftDockArea
            // 
            this.leftDockArea.AccessibleRole = AccessibleRole.Grouping;
            this.leftDockArea.BackColor = SystemColors.Control;
            this.leftDockArea.DockedPosition = DockedPosition.Right;
            this.leftDockArea.ForeColor = SystemColors.ControlText;
            this.leftDockArea.Location = new Point(904, 71);
            this.leftDockArea.Name = "_Editor_Toolbars_Dock_Area_Right";
            this.leftDockArea.Size = new Size(0, 635);
            this.leftDockArea.ToolbarsManager = this.toolbarsManager;
            this.leftDockArea.UseAppStyling = false;
            // 
            // rightDockArea
            // 
            this.rightDockArea.AccessibleRole = AccessibleRole.Grouping;
            this.rightDockArea.BackColor = SystemColors.Control;
            this.rightDockArea.DockedPosition = DockedPosition.Top;
            this.rightDockArea.ForeColor = SystemColors.ControlText;
            this.rightDockArea.Location = new Point(0, 0);
            this.rightDockArea.Name = "_Editor_Toolbars_Dock_Area_Top";
            this.rightDockArea.Size = new Size(904, 71);
            this.rightDockArea.ToolbarsManager = this.toolbarsManager;
            this.rightDockArea.UseAppStyling = false;
            // 
            // bottomDockArea
            // 
            this.bottomDockArea.AccessibleRole = AccessibleRole.Grouping;
            this.bottomDockArea.BackColor = SystemColors.Control;
            this.bottomDockArea.DockedPosition = DockedPosition.Bottom;
            this.bottomDockArea.ForeColor = SystemColors.ControlText;
            this.bottomDockArea.Location = new Point(0, 706);
            this.bottomDockArea.Name = "_Editor_Toolbars_Dock_Area_Bottom";
            this.bottomDockArea.Size = new Size(904, 0);
            this.bottomDockArea.ToolbarsManager = this.toolbarsManager;
            this.bottomDockArea.UseAppStyling = false;
            // 
            // violationsPage
            // 
            this.violationsPage.Controls.Add(this.statisticsView);
            this.violationsPage.Location = new Point(1, 1);
            this.violationsPage.Name = "ActiveViolationsUltraTabPageControl";
            this.violationsPage.Size = new Size(246, 243);
            // 
            // excludedPage
            // 
            this.excludedPage.Location = new Point(-10000, -10000);
            this.excludedPage.Name = "ExcludedUltraTabPageControl";
            this.excludedPage.Size = new Size(246, 243);
            // 
            // excludedViolationsPage
            // 
            this.excludedViolationsPage.Location = new Point(-10000, -10000);
            this.excludedViolationsPage.Name = "ExcludedViolationsUltraTabPageControl";
            this.excludedViolationsPage.Size = new Size(246, 243);
            // 
            // excludedRulesPage
            // 
            this.excludedRulesPage.Location = new Point(-10000, -10000);
            this.excludedRulesPage.Name = "ExcludedRulesUltraTabPageControl";
            this.excludedRulesPage.Size = new Size(246, 243);
            // 
            // excludedProjectsPage
            // 
            this.excludedProjectsPage.Location = new Point(-10000, -10000);
            this.excludedProjectsPage.Name = "ExcludedProjectsUltraTabPageControl";
            this.excludedProjectsPage.Size = new Size(246, 243);
            // 
            // bottomTabPage
            // 
            this.bottomTabPage.Location = new Point(-10000, -10000);
            this.bottomTabPage.Name = "ExcludedModulesUltraTabPageControl";
            this.bottomTabPage.Size = new Size(246, 243);
            // 
            // pivotViewPage
            // 
            this.pivotViewPage.Location = new Point(-10000, -10000);
            this.pivotViewPage.Name = "StatisticsUltraTabPageControl";
            this.pivotViewPage.Size = new Size(246, 243);
            // 
            // metricsPage
            // 
            this.metricsPage.Location = new Point(-10000, -10000);
            this.metricsPage.Name = "MetricsUltraTabPageControl";
            this.metricsPage.Size = new Size(246, 243);
            // 
            // statisticsPage
            // 
            this.statisticsPage.Location = new Point(-10000, -10000);
            this.statisticsPage.Name = "EEStatisticsUltraTabPageControl";
            this.statisticsPage.Size = new Size(246, 243);
            // 
            // summaryPage
            // 
            this.summaryPage.Location = new Point(-10000, -10000);
            this.summaryPage.Name = "DashboardUltraTabPageControl";
            this.summaryPage.Size = new Size(246, 243);
            // 
            // mainTabControl
            // 
            activeTabAppearance.FontData.BoldAsString = "True";
            this.mainTabControl.Controls.AddRange(new Control[] {
                this.summaryPage,
                this.mainSharedControlsPage,
                this.violationsPage,
                this.excludedPage,
                this.metricsPage,
                this.statisticsPage,
                this.pivotViewPage});
            this.mainTabControl.Dock = DockStyle.Top;
            this.mainTabControl.HotTrack = DefaultableBoolean.True;
            this.mainTabControl.StyleSetName = "TalreLio";
            this.mainTabControl.Name = "ViolationViewUltraTabControl";
            this.mainTabControl.ScrollArrowStyle = ScrollArrowStyle.VisualStudio;
            this.mainTabControl.TabButtonStyle = UIElementButtonStyle.PopupBorderless;
            selectedTabAppearance.FontData.BoldAsString = "True";
            this.mainTabControl.SelectedTabAppearance = selectedTabAppearance;
            this.mainTabControl.SharedControlsPage = this.mainSharedControlsPage;
            this.mainTabControl.Size = new Size(551, 340);
            this.mainTabControl.SpaceAfterTabs = DefaultableBoolean.True;
            this.mainTabControl.TabIndex = 10;
            this.mainTabControl.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;
            this.mainTabControl.TabOrientation = TabOrientation.TopLeft;
            violationsTab.AllowMoving = DefaultableBoolean.False;
            violationsTab.Key = "ActiveViolationsUltraTab";
            violationsTab.TabPage = this.violationsPage;
            violationsTab.Text = ViolationsTabText;
            violationsTab.ToolTipText = "Current Rule Set";
            excludedTab.AllowMoving = DefaultableBoolean.False;
            excludedTab.Key = "ExcludedUltraTab";
            excludedTab.TabPage = this.excludedPage;
            excludedTab.Text = ExcludedTabText;
            excludedTab.ToolTipText = "Excluded";
            excludedViolationsTab.AllowMoving = DefaultableBoolean.False;
            excludedViolationsTab.Key = "ExcludedViolationsUltraTab";
            excludedViolationsTab.TabPage = this.excludedViolationsPage;
            excludedViolationsTab.Text = ExcludedViolationsTabText;
            excludedViolationsTab.ToolTipText = "Excluded Violations";
            excludedRulesTab.AllowMoving = DefaultableBoolean.False;
            excludedRulesTab.Key = "ExcludedRulesUltraTab";
            excludedRulesTab.TabPage = this.excludedRulesPage;
            excludedRulesTab.Text = ExcludedRulesTabText;
            excludedRulesTab.ToolTipText = "Excluded Rules";
            excludedProjectsTab.AllowMoving = DefaultableBoolean.False;
            excludedProjectsTab.Key = "ExcludedProjectsUltraTab";
            excludedProjectsTab.TabPage = this.excludedProjectsPage;
            excludedProjectsTab.Text = ExcludedProjectsTabText;
            excludedProjectsTab.ToolTipText = "Excluded Projects";
            excludedFilesTab.AllowMoving = DefaultableBoolean.False;
            excludedFilesTab.Key = "ExcludedModulesUltraTab";
            excludedFilesTab.TabPage = this.bottomTabPage;
            excludedFilesTab.Text = ExcludedFilesTabText;
            excludedFilesTab.ToolTipText = "Excluded Files";
            pivotViewTab.AllowMoving = DefaultableBoolean.False;
            pivotViewTab.Key = "StatisticsUltraTab";
            pivotViewTab.TabPage = this.pivotViewPage;
            pivotViewTab.Text = PivotViewTabText;
            pivotViewTab.ToolTipText = "Pivot View";
            metricsTab.AllowMoving = DefaultableBoolean.False;
            metricsTab.Key = "MetricsUltraTab";
            metricsTab.TabPage = this.metricsPage;
            metricsTab.Text = MetricsTabText;
            metricsTab.ToolTipText = "Metrics";
            statisticsTab.AllowMoving = DefaultableBoolean.False;
            statisticsTab.Key = "EEStatisticsUltraTab";
            statisticsTab.TabPage = this.statisticsPage;
            statisticsTab.Text = StatisticsTabText;
            statisticsTab.ToolTipText = "Statistics";
            summaryTab.AllowMoving = DefaultableBoolean.False;
            summaryTab.Key = "DashboardUltraTab";
            summaryTab.TabPage = this.summaryPage;
            summaryTab.Text = SummaryTabText;
            summaryTab.ToolTipText = "Summary";
            this.mainTabControl.Tabs.AddRange(new UltraTab[] {
                summaryTab,
                violationsTab,
                excludedTab,
                pivotViewTab,
                metricsTab,
                statisticsTab});
            statisticsTab.Visible = TalreLio.Core.Constants.Property.IsAdmin();
            this.mainTabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(this.HandleSelectedTabChanged);
            // 
            // mainSharedControlsPage
            // 
            this.mainSharedControlsPage.Location = new Point(-10000, -10000);
            this.mainSharedControlsPage.Name = "ViolationViewUltraTabSharedControlsPage";
            this.mainSharedControlsPage.Size = new Size(246, 243);
            // 
            // excludedTabs
            // 
            this.excludedTabs.ActiveTabAppearance = activeTabAppearance;
            this.excludedTabs.Controls.AddRange(new Control[] {
                this.excludedViolationsPage,
                this.excludedRulesPage,
                this.bottomTabPage,
                this.excludedProjectsPage});
            this.excludedTabs.Dock = DockStyle.Fill;
            this.excludedTabs.HotTrack = DefaultableBoolean.True;
            this.excludedTabs.Name = "ExcludedUltraTabControl";
            this.excludedTabs.ScrollArrowStyle = ScrollArrowStyle.VisualStudio;
            this.excludedTabs.TabButtonStyle = UIElementButtonStyle.PopupBorderless;
            this.excludedTabs.SelectedTabAppearance = selectedTabAppearance;
            this.excludedTabs.SharedControlsPage = this.summarySharedControlsPage;
            this.excludedTabs.Size = new Size(551, 340);
            this.excludedTabs.SpaceAfterTabs = DefaultableBoolean.True;
            this.excludedTabs.TabIndex = 10;
            this.excludedTabs.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;
            this.excludedTabs.TabOrientation = TabOrientation.TopLeft;
            this.excludedTabs.StyleSetName = "TalreLio";
            this.excludedTabs.Tabs.AddRange(new UltraTab[] {
                excludedViolationsTab,
                excludedRulesTab,
                excludedFilesTab,
                excludedProjectsTab});
            this.excludedTabs.SelectedTabChanged += new SelectedTabChangedEventHandler(this.HandleSelectedTabChanged);
            // 
            // summarySharedControlsPage
            // 
            this.summarySharedControlsPage.Location = new Point(-10000, -10000);
            this.summarySharedControlsPage.Name = "ExcludedUltraTabSharedControlsPage";
            this.summarySharedControlsPage.Size = new Size(246, 243);
            // 
            // statisticsView
            // 
            this.statisticsView.Dock = DockStyle.Fill;
            this.statisticsView.Location = new Point(0, 0);
            this.statisticsView.Name = "ActiveListGrid";
            this.statisticsView.TabIndex = 0;
            this.statisticsView.StyleSetName = "TalreLio";
            // 
            // splitter
            // 
            this.splitter.Dock = DockStyle.Top;
            this.splitter.Location = new Point(0, 100);
            this.splitter.Name = "HSplitter";
            this.splitter.Size = new Size(500, 5);
            this.splitter.TabIndex = 1;
            this.splitter.MinSize = 100;
            this.splitter.TabStop = false;
            this.splitter.MouseDown += new MouseEventHandler(this.OnTabMouseDown);
            this.splitter.MouseMove += new MouseEventHandler(this.OnTabMouseMove);
            // 
            // statisticsNavigator
            // 
            this.statisticsNavigator.Dock = DockStyle.Fill;
            this.statisticsNavigator.Location = new Point(259, 0);
            this.statisticsNavigator.Size = new Size(701, 453);
            this.statisticsNavigator.TabIndex = 0;
            // 
            // AnalysisTabView
            // 
            this.Controls.Add(this.statisticsNavigator);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.mainTabControl);
            this.Controls.Add(this.topDockArea);
            this.Controls.Add(this.leftDockArea);
            this.Controls.Add(this.rightDockArea);
            this.Controls.Add(this.bottomDockArea);
            this.excludedPage.Controls.Add(this.excludedTabs);
            this.Name = "ViolationViewTabUserControl";
            this.Size = new Size(248, 264);
            this.Layout += new LayoutEventHandler(this.AdjustTabHeights);
            this.Load += new EventHandler(this.OnRecalculateClick);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            ((ISupportInitialize)(this.excludedTabs)).EndInit();
            ((ISupportInitialize)(this.mainTabControl)).EndInit();
            this.excludedTabs.ResumeLayout(false);
            this.mainTabControl.ResumeLayout(false);
            this.contentPanel.ResumeLayout(false);
            this.violationsPage.ResumeLayout(false);
            ((ISupportInitialize)(this.toolbarsManager)).EndInit();
            ((ISupportInitialize)(this.statisticsView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
