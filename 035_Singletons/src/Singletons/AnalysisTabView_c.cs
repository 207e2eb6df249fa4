/*
 * Builds a tabbed view of analysis results, with violations, excluded items, metrics, a pivot
 * view, statistics and a summary, framed by toolbar dock areas. The constructor creates the layout
 * in two steps and only then uses the services found through ServiceManager: it applies the
 * code-review style, reads the stored description-layout setting, and subscribes to theme changes.
 * Services that are not found are skipped. Dispose removes the theme subscription that the
 * constructor added.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using TalreLio.CodeItRight.Controls;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Analysis;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Rule;
using TalreLio.CodeObjectModel.Rule.Localization;
using TalreLio.CodeObjectModel.Rule.Violation;
using TalreLio.CodeObjectModel.Statistics;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;
using System.Runtime.CompilerServices;

namespace Singletons
{
	internal sealed partial class AnalysisTabView : UserControl
	{
		private const int DefaultSelectedIndex = 1;

		private const string ViewTitle = "Violation Statistics";

		private const string SavedFileMessage = "Violation Statistics was saved.\n\nFile: {0}\n\nDo you want to open it?";

		private const string StopAnalysisQuestion = "Are you sure want to stop the analysis process?";

		/// <summary>
		/// The ampersand in each tab caption makes the next letter the tab's keyboard access key,
		/// so Alt+V selects this tab.
		/// </summary>
		private const string ViolationsTabText = "&Violations";

		/// <summary>
		/// Here the access key is X, because "E" is already taken by other captions.
		/// </summary>
		private const string ExcludedTabText = "E&xcluded";

		private const string ExcludedViolationsTabText = "Excluded &Violations";

		private const string ExcludedRulesTabText = "Excluded &Rules";

		private const string ExcludedProjectsTabText = "Excluded &Projects";

		private const string ExcludedFilesTabText = "Excluded &Files";

		private const string MetricsTabText = "&Metrics";

		private const string PivotViewTabText = "&Pivot View";

		private const string StatisticsTabText = "&Statistics";

		private const string SummaryTabText = "S&ummary";

		private UltraToolbarsManager toolbarsManager;

		private UltraToolbarsDockArea topDockArea;

		private UltraToolbarsDockArea leftDockArea;

		private UltraToolbarsDockArea rightDockArea;

		private UltraToolbarsDockArea bottomDockArea;

		private Splitter splitter;

		private ViewControlHost statisticsNavigator;

		private UltraTabControl mainTabControl;

		private UltraTabSharedControlsPage mainSharedControlsPage;

		private UltraTabControl excludedTabs;

		private UltraTabSharedControlsPage summarySharedControlsPage;

		private UltraTabPageControl violationsPage;

		private UltraTabPageControl excludedPage;

		private UltraTabPageControl excludedViolationsPage;

		private UltraTabPageControl excludedRulesPage;

		private UltraTabPageControl excludedProjectsPage;

		private UltraTabPageControl bottomTabPage;

		private UltraTabPageControl metricsPage;

		private UltraTabPageControl pivotViewPage;

		private UltraTabPageControl statisticsPage;

		private UltraTabPageControl summaryPage;

		private UltraPanel contentPanel;

		private AnalysisRequiredPanel statisticsView;

		private PivotGrid pivotGrid;

		private ViolationGrid violationGrid;

		private ExcludedGrid excludedGrid;

		private MetricsGrid metricsGrid;

		private UltraPanel headerPanel;

		private SummaryChart summaryChart;

		private PivotChart pivotChart;

		private AddNewButtonPanel statisticsChart;

		private PivotViewTab ruleList;

		private ProjectList projectList;

		private FileList fileList;

		private DashboardTabUserControl dashboardControl;

		private AnalysisSettings analysisSettings;

		private LabelTool violationCountLabel;

		private LabelTool excludedCountLabel;

		private LabelTool ruleCountLabel;

		private LabelTool projectCountLabel;

		private LabelTool fileCountLabel;

		private System.Windows.Forms.Timer refreshTimer;

		private SplashForm progressDialog;

		private bool dragged;

		private int pressedPosition;

		/// <summary>
		/// Holds the designer-created components; Dispose releases them when it is not null.
		/// </summary>
		private Container components;

		private AnalysisProgressForm progressForm;

		public AnalysisTabView()
		{
			try
			{
				// Both layout steps must finish before anything below uses statisticsView or
				// mainTabControl, because those controls are created here.
				InitializeComponent1();
				InitializeComponent2();
				CodeReviewService codeReviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
				if (codeReviewService != null)
				{
					// Style is applied only when the code-review service is registered; otherwise
					// the view keeps its designer appearance.
					codeReviewService.ApplyUIStyleSetting(statisticsView);
					codeReviewService.RefreshStyles();
				}
				// Registers SetCollapsed as the dashboard's visibility handler, so later
				// visibility changes collapse or expand this layout.
				statisticsView.DashboardTabHandler(new VisibilityChangedHandler(SetCollapsed));
				// Clears the selection on the first tab that the designer set up.
				mainTabControl.Tabs[0].Selected = false;
				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (propertyService != null)
				{
					// If no value has been stored yet, the property service returns the default
					// true, and Convert.ToBoolean turns the stored object into the flag passed to
					// SetCollapsed.
					SetCollapsed(Convert.ToBoolean(propertyService.GetProperty("ShowDescriptionLayout", true)));
				}
				IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
				if (themeService != null)
				{
					// The theme service keeps a reference to this control through this handler,
					// which is why Dispose removes it.
					themeService.ThemeChanged += OnRefreshTimerTick;
				}
				// Applies the current theme now, because ThemeChanged fires only on later changes.
				ApplyTheme();
			}
			catch (Exception e)
			{
				// A failure anywhere in construction is sent to the handled-exception service
				// instead of being thrown, so the control can exist with only some of the setup
				// steps above completed.
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(e);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// The theme handler is removed only on an explicit Dispose, since other managed
			// objects should not be touched from a finalizer.
			if (disposing)
			{
				IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
				if (themeService != null)
				{
					themeService.ThemeChanged -= OnRefreshTimerTick;
				}
			}
			base.Dispose(disposing);
		}
	}
}
