/*
 * Shows code metrics for the open solution in a grid, with a top report panel that picks one of
 * three report kinds and four radio buttons that pick the normalization scope. The constructor
 * builds the controls, hooks the panel's change and refresh events, loads the report list, and
 * does a first load without reparsing. LoadMetrics does the main work: it can reparse the current
 * solution, then gets file and project collections from services, picks a report by index and
 * binds it to the grid. It also limits which normalization scopes are enabled for that report.
 * When the analyze service reports an empty solution, the grid is hidden and an HTML label with an
 * analyze link is shown instead. Colors come from the theme service, whose ThemeChanged
 * subscription is added in the constructor and removed in Dispose.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using TalreLio.CodeItRight.Controls.Metrics;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;

namespace Analysis
{
    internal sealed class MetricsTabControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Folder name that GetOutputPath combines with the application directory.
        /// </summary>
        private const string RootMetricsDirectoryName = "Metrics";

        /// <summary>
        /// Passed through String.Format, so {0} becomes a hex color such as #0080FF and any literal
        /// brace added here must be doubled. A click on the link is handled by
        /// NoInformationAvailableHyperLabelHyperlinkClick, which acts only when the HRef it
        /// receives equals "RunAnalysis", ignoring case.
        /// </summary>
        private const string NoMetricsInfoAvailable =
            "<html><body>" +
            "<font color='{0}' face='tahoma' size='3'>" +
            "<b>No metrics information available - please " +
            "<A HREF='exec::RunAnalysis'>analyze</A> the project first.</b>" +
            "</font>" +
            "</body></html>";

        private ReportExportPanel metricsTopPanel;
        private MetricsReportGrid metricsPivotXtraGrid;
        private HyperLabel pivotGridHyperLabel;
        private Label NormalizeLabel;
        private GroupBox NormalizeGroupBox;
        private RadioButton NormalizeByTypeRadioButton;
        private RadioButton NormalizeByNamespaceRadioButton;
        private RadioButton NormalizeByProjectRadioButton;
        private RadioButton NormalizeBySolutionRadioButton;
        private System.ComponentModel.Container components;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// InitializeComponent must run first because it creates every control used below.
        /// ReportChanged reloads from current data, while ReportRefreshed reloads after a reparse.
        /// </summary>
        public MetricsTabControl()
        {
            InitializeComponent();

            metricsPivotXtraGrid.RefreshGrid(false, false);

            metricsTopPanel.ReportChanged += MetricsTopPanelMetricsTypeSelectedIndexChanged;
            metricsTopPanel.ReportRefreshed += MetricsTopPanelMetricsTypeSelectedIndexChangedForRefreshingNoMetricsInfoLabel;
            metricsTopPanel.UseListBox = true;

            // The three names are listed in the order that LoadMetrics' switch expects: index 0 is
            // member, 1 is type and 2 is project/file metrics.
            metricsTopPanel.LoadReports(
                metricsPivotXtraGrid,
                new[] { "Member Metrics", "Type Metrics", "Code Metrics" },
                GetOutputPath(),
                "{0}_Metrics.{1}");

            LoadMetrics(false);

            var themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService != null) themeService.ThemeChanged += ThemeHasChanged;
            
            SetColors();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Removing the ThemeChanged handler stops the theme service from calling SetColors on a
        /// disposed control and from keeping it reachable.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();

                var themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
                if (themeService != null) themeService.ThemeChanged -= ThemeHasChanged;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sizes and locations set here are starting values; LayoutControls recomputes the top
        /// panel, normalization controls and grid on each resize. The four radio buttons share one
        /// GroupBox, so checking one unchecks the others.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            metricsTopPanel = new ReportExportPanel();
            metricsPivotXtraGrid = new MetricsReportGrid(GetOutputPath());
            pivotGridHyperLabel = new HyperLabel();
            NormalizeByTypeRadioButton = new RadioButton();
            NormalizeByNamespaceRadioButton = new RadioButton();
            NormalizeByProjectRadioButton = new RadioButton();
            NormalizeBySolutionRadioButton = new RadioButton();
            NormalizeLabel = new Label();
            NormalizeGroupBox = new GroupBox();
            ((System.ComponentModel.ISupportInitialize)metricsPivotXtraGrid).BeginInit();
            SuspendLayout();

            metricsTopPanel.BorderStyle = BorderStyle.None;
            metricsTopPanel.Dock = DockStyle.Top;
            metricsTopPanel.Name = "MetricsTopPanel";
            metricsTopPanel.Size = new Size(292, 30);
            metricsTopPanel.TabIndex = 0;

            NormalizeLabel.AutoSize = true;
            NormalizeLabel.Location = new Point(15, 15);
            NormalizeLabel.Name = "NormalizeLabel";
            NormalizeLabel.Size = new Size(100, 22);
            NormalizeLabel.TabIndex = 1;
            NormalizeLabel.Text = "Normalize within:";

            NormalizeGroupBox.Location = new Point(20, 15);
            NormalizeGroupBox.Name = "NormalizeGroupBox";
            NormalizeGroupBox.Size = new Size(100, 28);
            NormalizeGroupBox.TabIndex = 1;

            NormalizeByTypeRadioButton.AutoSize = true;
            NormalizeByTypeRadioButton.Checked = true;
            NormalizeByTypeRadioButton.Location = new Point(15, 8);
            NormalizeByTypeRadioButton.Name = "NormalizeByTypeRadioButton";
            NormalizeByTypeRadioButton.Size = new Size(80, 22);
            NormalizeByTypeRadioButton.TabIndex = 4;
            NormalizeByTypeRadioButton.Text = "Type";
            NormalizeByTypeRadioButton.CheckedChanged += NormalizeByTypeRadioButtonCheckedChanged;

            NormalizeByNamespaceRadioButton.AutoSize = true;
            NormalizeByNamespaceRadioButton.Checked = false;
            NormalizeByNamespaceRadioButton.Location = new Point(146, 8);
            NormalizeByNamespaceRadioButton.Name = "NormalizeByNamespaceRadioButton";
            NormalizeByNamespaceRadioButton.Size = new Size(80, 22);
            NormalizeByNamespaceRadioButton.TabIndex = 5;
            NormalizeByNamespaceRadioButton.Text = "Namespace";
            NormalizeByNamespaceRadioButton.CheckedChanged += NormalizeByNamespaceRadioButtonCheckedChanged;

            NormalizeByProjectRadioButton.AutoSize = true;
            NormalizeByProjectRadioButton.Checked = false;
            NormalizeByProjectRadioButton.Location = new Point(146, 8);
            NormalizeByProjectRadioButton.Name = "NormalizeByProjectRadioButton";
            NormalizeByProjectRadioButton.Size = new Size(80, 22);
            NormalizeByProjectRadioButton.TabIndex = 6;
            NormalizeByProjectRadioButton.Text = "Project";
            NormalizeByProjectRadioButton.CheckedChanged += NormalizeByProjectRadioButtonCheckedChanged;

            NormalizeBySolutionRadioButton.AutoSize = true;
            NormalizeBySolutionRadioButton.Checked = false;
            NormalizeBySolutionRadioButton.Location = new Point(146, 8);
            NormalizeBySolutionRadioButton.Name = "NormalizeBySolutionRadioButton";
            NormalizeBySolutionRadioButton.Size = new Size(80, 22);
            NormalizeBySolutionRadioButton.TabIndex = 6;
            NormalizeBySolutionRadioButton.Text = "Solution";
            NormalizeBySolutionRadioButton.CheckedChanged += NormalizeBySolutionRadioButtonCheckedChanged;

            pivotGridHyperLabel.BackColor = SystemColors.Window;
            pivotGridHyperLabel.BorderStyle = BorderStyle.None;
            pivotGridHyperLabel.Location = new Point(15, 15);
            pivotGridHyperLabel.Name = "NoInformationAvailableHyperLabel";
            pivotGridHyperLabel.Size = new Size(550, 25);
            pivotGridHyperLabel.TabIndex = 1;
            pivotGridHyperLabel.UseGdiPlus = false;
            pivotGridHyperLabel.Html = GetColorModifiedNoMetricsInfoAvailableText(NoMetricsInfoAvailable);
            pivotGridHyperLabel.HyperlinkClick +=
                new HyperLabel.HyperlinkClickEventHandler(NoInformationAvailableHyperLabelHyperlinkClick);

            metricsPivotXtraGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            metricsPivotXtraGrid.Cursor = Cursors.Default;
            metricsPivotXtraGrid.Location = new Point(0, 64);
            metricsPivotXtraGrid.Name = "MetricsPivotXtraGrid";
            metricsPivotXtraGrid.Size = new Size(365, 472);
            metricsPivotXtraGrid.TabIndex = 3;

            NormalizeGroupBox.Controls.Add(NormalizeByTypeRadioButton);
            NormalizeGroupBox.Controls.Add(NormalizeByNamespaceRadioButton);
            NormalizeGroupBox.Controls.Add(NormalizeByProjectRadioButton);
            NormalizeGroupBox.Controls.Add(NormalizeBySolutionRadioButton);
            metricsTopPanel.Controls.Add(NormalizeGroupBox);
            metricsTopPanel.Controls.Add(NormalizeLabel);
            Controls.Add(metricsTopPanel);
            Controls.Add(metricsPivotXtraGrid);
            Controls.Add(pivotGridHyperLabel);

            Name = "MetricsTabUserControl";
            Size = new Size(248, 264);
            Resize += MetricsTabUserControlResize;
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6f, 13f);
            ((System.ComponentModel.ISupportInitialize)metricsPivotXtraGrid).EndInit();
            ResumeLayout(false);
        }

        #region Event handlers

        /// <summary>
        /// Report selection changed: rebind the grid without reparsing.
        /// </summary>
        private void MetricsTopPanelMetricsTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            LoadMetrics(false);
        }

        /// <summary>
        /// Report refresh requested: reparse the solution before rebinding, which also updates
        /// whether the no-metrics label or the grid is shown.
        /// </summary>
        private void MetricsTopPanelMetricsTypeSelectedIndexChangedForRefreshingNoMetricsInfoLabel(
            object sender,
            EventArgs e)
        {
            LoadMetrics(true);
        }

        /// <summary>
        /// Runs only for the analyze link in the no-metrics label. A FileNotFoundException is
        /// ignored on purpose, and other exceptions are logged instead of propagating into the UI
        /// event loop.
        /// </summary>
        private void NoInformationAvailableHyperLabelHyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            if (string.Compare(e.HRef, "RunAnalysis", true, CultureInfo.InvariantCulture) == 0)
            {
                CorrectionHelper.CloseDocumentAndRelease();

                try
                {
                    HostBridge.HasAccess();

                    LoadMetrics(true);
                }
                catch (FileNotFoundException)
                {                    
                }
                catch (Exception exception)
                {
                    IHandledExceptionService handledExceptionService =
                        (IHandledExceptionService)ServiceManager.Services.GetService(
                            typeof(IHandledExceptionService));

                    handledExceptionService.LogExceptionHandler(exception);
                }
            }
        }

        private void MetricsTabUserControlResize(object sender, EventArgs e)
        {
            if (ParentForm != null)
            {
                // Sizes from this control's client area, so the grid fills the control's
                // width and height below the top panel.
                LayoutControls(ClientSize.Width, ClientSize.Height, true);
            }
        }

        /// <summary>
        /// None of the four handlers tests Checked, so each one also runs when its button becomes
        /// unchecked and writes its own scope to the grid at that moment.
        /// </summary>
        private void NormalizeByTypeRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            metricsPivotXtraGrid.Normalization = NormalizationBy.Type;
        }

        private void NormalizeByNamespaceRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            metricsPivotXtraGrid.Normalization = NormalizationBy.Namespace;
        }

        private void NormalizeByProjectRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            metricsPivotXtraGrid.Normalization = NormalizationBy.Project;
        }

        private void NormalizeBySolutionRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            metricsPivotXtraGrid.Normalization = NormalizationBy.Solution;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forwards the filter text to the grid's ApplyLookAndFeel.
        /// </summary>
        internal void SetFilterText(string filterText)
        {
            metricsPivotXtraGrid.ApplyLookAndFeel(filterText);
        }

        /// <summary>
        /// With refresh true, the solution is reparsed before metrics are collected; with false,
        /// metrics are collected from the current service data. Any exception is logged, and the
        /// outer finally restores the cursor even if logging throws.
        /// </summary>
        internal void LoadMetrics(bool refresh)
        {
            try
            {
                try
                {
                    Cursor = Cursors.WaitCursor;

                    if (refresh)
                    {
                        IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
                             typeof(IProjectService));

                        // Reparsing is skipped when no project service or no open solution exists;
                        // metrics are then collected from whatever data is already loaded.
                        if (projectService != null)
                        {
                            ISolution currentSolution = projectService.CurrentOpenSolution;

                            if (currentSolution != null)
                            {
                                IStatusBarService statusBarService
                                    = (IStatusBarService)ServiceManager.Services.GetService(
                                         typeof(IStatusBarService));

                                IDoubleProgressMonitor progressMonitor = statusBarService.ProgressMonitor;

                                SolutionParserService solutionParserService
                                    = (SolutionParserService)ServiceManager.Services.GetService(
                                         typeof(SolutionParserService));

                                solutionParserService.ParseSolutionWithProgress(
                                    currentSolution,
                                    Languages.CSharp,
                                    progressMonitor,
                                    false);
                            }
                        }
                    }

                    // The casts to FileCollection and ProjectCollection throw if the service
                    // returns other types, and that exception reaches the catch below.
                    ViolationViewGridService violationViewGridService
                        = (ViolationViewGridService)ServiceManager.Services.GetService(
                             typeof(ViolationViewGridService));

                    FileCollection fileCollection = (FileCollection)violationViewGridService.Files;
                    ProjectCollection projectCollection = (ProjectCollection)violationViewGridService.Projects;

                    AnalyzeService analyzeService
                        = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

                    // Metrics count as available whenever the analyzed solution is not empty; this
                    // one flag drives the data binding, panel buttons and visibility below.
                    bool isMetricsInfoAvailable = !analyzeService.IsEmptySolution;

                    if (isMetricsInfoAvailable)
                    {
                        MetricsService metricsService
                            = (MetricsService)ServiceManager.Services.GetService(typeof(MetricsService));

                        int metricsIndex = metricsTopPanel.SelectedIndex;

                        // An index outside 0–2, such as -1 when nothing is selected, falls back to
                        // the grid's detail level. If that value is also outside 0–2, no case
                        // matches and the previous data source stays bound.
                        if (metricsIndex < 0 || metricsIndex > 2)
                        {
                            metricsIndex = metricsPivotXtraGrid.GetDetailLevel();
                        }

                        switch (metricsIndex)
                        {
                            // Member report: Type, Namespace and Project are allowed. A checked
                            // Solution moves to Type, and the CheckedChanged handlers then update
                            // the grid's Normalization.
                            case 0:
                                metricsPivotXtraGrid.DataSource =
                                    metricsService.CollectMemberMetrics(
                                        fileCollection,
                                        projectCollection);
                                NormalizeByTypeRadioButton.Enabled = true;
                                NormalizeByNamespaceRadioButton.Enabled = true;
                                NormalizeByProjectRadioButton.Enabled = true;
                                NormalizeBySolutionRadioButton.Enabled = false;
                                if (NormalizeBySolutionRadioButton.Checked)
                                {
                                    NormalizeByTypeRadioButton.Checked = true;
                                }

                                break;
                            // Type report: Type and Solution are disabled. For example, if Type
                            // was checked, Namespace becomes checked.
                            case 1:
                                metricsPivotXtraGrid.DataSource =
                                    metricsService.CollectTypeMetrics(fileCollection, projectCollection);
                                NormalizeByTypeRadioButton.Enabled = false;
                                NormalizeByNamespaceRadioButton.Enabled = true;
                                NormalizeByProjectRadioButton.Enabled = true;
                                NormalizeBySolutionRadioButton.Enabled = false;
                                if (NormalizeByTypeRadioButton.Checked
                                    || NormalizeBySolutionRadioButton.Checked)
                                {
                                    NormalizeByNamespaceRadioButton.Checked = true;
                                }

                                break;
                            // Project/file report: only Project and Solution stay enabled, and a
                            // checked Type or Namespace moves to Project.
                            case 2:
                                metricsPivotXtraGrid.DataSource =
                                    metricsService.CollectProjectFileMetrics(fileCollection, projectCollection);
                                NormalizeByTypeRadioButton.Enabled = false;
                                NormalizeByNamespaceRadioButton.Enabled = false;
                                NormalizeByProjectRadioButton.Enabled = true;
                                NormalizeBySolutionRadioButton.Enabled = true;
                                if (NormalizeByTypeRadioButton.Checked
                                    || NormalizeByNamespaceRadioButton.Checked)
                                {
                                    NormalizeByProjectRadioButton.Checked = true;
                                }

                                break;
                        }
                    }

                    // The grid and the no-metrics label are never both visible: exactly one is
                    // shown, depending on availability.
                    metricsTopPanel.SetButtonsEnabled(isMetricsInfoAvailable);
                    pivotGridHyperLabel.Visible = !isMetricsInfoAvailable;
                    metricsPivotXtraGrid.Visible = isMetricsInfoAvailable;

                    // Count fields are added only when the grid is shown, after its data source
                    // has been set above.
                    if (metricsPivotXtraGrid.Visible)
                    {
                        metricsPivotXtraGrid.AddCountFields();
                    }
                }
                catch (Exception exception)
                {
                    IHandledExceptionService handledExceptionService =
                        (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                    handledExceptionService.LogExceptionHandler(exception);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Example with GetGroupByBoxWidth returning 30: the panel is 54 high and the label top is
        /// 64. The group box top is 54/4*3 − 28/2 − 2 = 13*3 − 14 − 2 = 23, using integer division.
        /// The radio buttons are chained left to right with 10-pixel gaps, and the group box ends
        /// 15 pixels past the last button.
        /// </summary>
        private void LayoutControls(int width, int height, bool layoutTopPanel)
        {
            if (layoutTopPanel)
            {
                ViolationViewGridService violationViewGridService
                    = (ViolationViewGridService)ServiceManager.Services.GetService(
                         typeof(ViolationViewGridService));

                int topPanelHeight = violationViewGridService.SolutionView().GetGroupByBoxWidth() + 24;

                metricsTopPanel.Size = new Size(292, topPanelHeight);
                pivotGridHyperLabel.Location = new Point(pivotGridHyperLabel.Left, topPanelHeight + 10);

                // ButtonsRight places the normalization label just after the panel's own buttons.
                NormalizeLabel.Left = metricsTopPanel.ButtonsRight - 1;
                NormalizeGroupBox.Left = NormalizeLabel.Left + NormalizeLabel.Width + 10;
                NormalizeGroupBox.Top = metricsTopPanel.Height / 4 * 3 - NormalizeGroupBox.Height / 2 - 2;
                NormalizeLabel.Top = NormalizeGroupBox.Top + NormalizeGroupBox.Height / 2 - NormalizeLabel.Height / 2 + 2;

                NormalizeByNamespaceRadioButton.Left =
                    NormalizeByTypeRadioButton.Left + NormalizeByTypeRadioButton.Width + 10;
                NormalizeByProjectRadioButton.Left =
                    NormalizeByNamespaceRadioButton.Left + NormalizeByNamespaceRadioButton.Width + 10;
                NormalizeBySolutionRadioButton.Left =
                    NormalizeByProjectRadioButton.Left + NormalizeByProjectRadioButton.Width + 10;
                NormalizeGroupBox.Width =
                    NormalizeBySolutionRadioButton.Left + NormalizeBySolutionRadioButton.Width + 15;
            }

            // The grid always starts below the top panel and takes the remaining height, so the
            // panel height must be final before this runs.
            metricsPivotXtraGrid.Location = new Point(0, metricsTopPanel.Height);
            metricsPivotXtraGrid.Size = new Size(width, height - metricsTopPanel.Height);
        }

        /// <summary>
        /// Creates the metrics folder if it is missing. It is called both by InitializeComponent
        /// and by the constructor, and the second call finds the folder already present.
        /// </summary>
        private static string GetOutputPath()
        {
            string applicationDirectory = TalreLio.Core.Constants.ApplicationDirectory;
            string outputPath = Path.Combine(applicationDirectory, RootMetricsDirectoryName);

            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            return outputPath;
        }

        #endregion

        #region colors

        /// <summary>
        /// BackColor is first set from the plain-text theme color and then overridden by the themed
        /// window color when Version equals one of the four listed strings. The label HTML is
        /// rebuilt so its text color follows the current theme.
        /// </summary>
        private void SetColors()
        {
            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

            this.metricsTopPanel.BackColor = themeService.GetGroupBoxBackColor();
            this.ForeColor = themeService.GetPlainTextForeColor();
            this.BackColor = themeService.GetPlainTextBackColor();
            if (TalreLio.Core.Constants.Version == "11.0" ||
                TalreLio.Core.Constants.Version == "12.0" ||
                TalreLio.Core.Constants.Version == "14.0" ||
                TalreLio.Core.Constants.Version == "15.0")
            {
                this.BackColor = themeService.GetThemedSysColor(SystemColors.Window);
            }
            this.pivotGridHyperLabel.Html = GetColorModifiedNoMetricsInfoAvailableText(NoMetricsInfoAvailable);
        }

        private void ThemeHasChanged(object sender, EventArgs e)
        {
            SetColors();
        }

        /// <summary>
        /// The fore color becomes two uppercase hex digits per channel. For example, R=0, G=128,
        /// B=255 gives "#0080FF", which is inserted at {0} in the given format string.
        /// </summary>
        private string GetColorModifiedNoMetricsInfoAvailableText(string text)
        {
            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            Color linkColor = themeService.GetPlainTextForeColor();
            return String.Format(CultureInfo.InvariantCulture, text,"#" + linkColor.R.ToString("X2") + linkColor.G.ToString("X2") + linkColor.B.ToString("X2"));
        }

        #endregion

        #endregion
    }
}
