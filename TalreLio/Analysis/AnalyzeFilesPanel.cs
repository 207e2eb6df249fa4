using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;
using XmlNode = System.Xml.XmlNode;
using XmlDocument = System.Xml.XmlDocument;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeItRight.Gui;
using Infragistics.Excel;
using Infragistics.Win.UltraWinGrid.ExcelExport;

namespace Analysis
{
	/// <summary>
	/// This class is responsible for displaying violations.
	/// </summary>
	internal sealed partial class AnalyzeFilesPanel : UserControl
	{
		#region Constants

		private const int DefaultLevel = 1;
		private const string StatisticsTitle = "Violation Statistics";
		/// <summary>
		/// {0} is replaced with the saved file path.
		/// </summary>
		private const string SavedFileMessage = "Violation Statistics was saved.\n\nFile: {0}\n\nDo you want to open it?";
		private const string StopAnalysisPrompt = "Are you sure want to stop the analysis process?";
		private const string ViolationsTabText = "&Violations";
		private const string ExcludedTabText = "E&xcluded";
		private const string ExcludedViolationsTabText = "Excluded &Violations";
		private const string ExcludedRulesTabText = "Excluded &Rules";
		private const string ExcludedProjectsTabText = "Excluded &Projects";
		private const string ExcludedFilesTabText = "Excluded &Files";
		private const string MetricsTabText = "&Metrics";
		private const string PivotViewTabText = "&Pivot View";
		private const string StatisticsTabText = "&Statistics";
		private const string SummaryTabText = "S&ummary";

		#endregion
		#region Instance Variables

		/// <summary>
		/// Represents a toolbars manager.
		/// </summary>
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
		/// <summary>
		/// Represents the top tool bar's dock area.
		/// </summary>
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea topDockArea;
		/// <summary>
		/// Represents the bottom tool bar's dock area.
		/// </summary>
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea bottomDockArea;
		/// <summary>
		/// Represents the left tool bar's dock area.
		/// </summary>
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea leftDockArea;
		/// <summary>
		/// Represents the right tool bar's dock area.
		/// </summary>
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea rightDockArea;
		/// <summary>
		/// Represents a splitter.
		/// </summary>
		private Splitter splitter;
		/// <summary>
		/// Represents the main control.
		/// </summary>
		private FramedControlHost workspace;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl mainTabs;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage mainSharedControlsPage;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl secondaryTabs;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage secondarySharedControlsPage;
		private UltraTabPageControl violationsTabPage;
		private UltraTabPageControl excludedTabPage;
		private UltraTabPageControl excludedViolationsTabPage;
		private UltraTabPageControl excludedRulesTabPage;
		private UltraTabPageControl excludedProjectsTabPage;
		private UltraTabPageControl excludedFilesTabPage;
		private UltraTabPageControl metricsTabPage;
		private UltraTabPageControl pivotViewTabPage;
		private UltraTabPageControl statisticsTabPage;
		private UltraTabPageControl summaryTabPage;
		private Panel contentPanel;
		private AnalysisGridPanel pageState;
		private ExcludedViolationsLayout metricsModel;
		private ExcludedRulesGrid violationsModel;
		private ExcludedProjectsPane excludedModel;
		private ExcludedFilesGridLayout summaryModel;
		private Panel footerPanel;
		private RulesButtonPanel pivotPresenter;
		private AddProjectPanel metricsPresenter;
		private PageCache statisticsPresenter;
		private PivotViewTab summaryPresenter;
		private MetricsTabControl violationsPresenter;
		private StatisticsTab excludedPresenter;
		private TalreLio.CodeItRight.Controls.DashboardTabUserControl dashboardControl;
		private BaselineFilteringPanel exportHelper;
		/// <summary>
		/// Represents a label tool.
		/// </summary>
		private LabelTool modifiedSinceRelLabel;
		/// <summary>
		/// Represents a label tool.
		/// </summary>
		private LabelTool excludedLabel;
		/// <summary>
		/// Represents a label tool.
		/// </summary>
		private LabelTool filesLabel;
		/// <summary>
		/// Represents a label tool.
		/// </summary>
		private LabelTool checkedOutFilesLabel;
		/// <summary>
		/// Represents a label tool.
		/// </summary>
		private LabelTool projectsLabel;
		/// <summary>
		/// Represents a timer.
		/// </summary>
		private Timer refreshTimer;
		private SplashForm analysisController;
		/// <summary>
		/// Indicates whether the analysis is being stopped.
		/// </summary>
		private bool isAnalysisStopping = false;
		private System.Drawing.Point progressValue;
		/// <summary>
		/// Represents the Windows Forms designer container.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private AnalysisProgressForm analysisProgressForm;

		#endregion



		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the AnalyzeFilesPanel class.
		/// </summary>
		public AnalyzeFilesPanel() {
			// Any failure during construction is reported to the handled-exception service instead
			// of being thrown, so the panel can still be created with only part of its setup done.
			// Every service lookup other than the exception service may return null and is skipped
			// when it does.
			try {
				InitializeComponent();

				// Options are loaded after InitializeComponent because they are applied to
				// controls that only exist once the designer code has run.
				LoadAnalyzeOptions();

				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (gridService != null)
				{
					// The grid service is pointed at pageState before NotifySolutionChanged, so
					// the notification fills this panel's grid. If the service is not registered,
					// the grid stays empty and no error is raised.
					gridService.SolutionView(pageState);
					gridService.NotifySolutionChanged();
				}

				// The handler is attached before the saved option is applied below, so later
				// layout changes reach SetPanelVisible. The initial call below is still needed
				// because attaching a handler does not replay the current state.
				pageState.AddChangeHandler(new VisibilityChangedHandler(SetPanelVisible));
				mainTabs.Tabs[0].Selected = false;

				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (propertyService != null)
				{
					// When the option has never been saved, the description layout is shown by
					// default (true).
					SetPanelVisible(propertyService.GetProperty("ShowDescriptionLayout", true));
				}

				ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				if (themeService != null)
				{
					// A theme change is routed to OnRefreshTimerTick instead of ApplyTheme
					// directly, so whatever that handler does runs on every theme switch. The
					// subscription is undone in Dispose; without that, the service would keep this
					// panel alive after it closes.
					themeService.ThemeChanged += new EventHandler(OnRefreshTimerTick);
				}

				// The current theme is applied once at startup, since the ThemeChanged event only
				// fires on later changes.
				ApplyTheme();
			} catch (Exception ex) {
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.HandledExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Releases all resources used by this Control.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					// The designer container is only released when disposing is true; a finalizer
					// call must not touch other managed objects.
					components.Dispose();
				}

				// The service is looked up again here instead of being stored, so if it is no
				// longer registered at disposal time, the handler stays attached.
				ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				if (themeService != null)
				{
					// Removing a newly created delegate still detaches the handler added in the
					// constructor, because delegates for the same method on the same instance
					// compare equal.
					themeService.ThemeChanged -= new EventHandler(OnRefreshTimerTick);
				}
			}
			base.Dispose(disposing);
		}

		#endregion

	}
}
