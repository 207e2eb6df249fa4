/*
 * Shows code metrics for the open solution in a pivot grid, with a report panel above it to pick
 * one of three views and radio buttons to pick the scope that metrics are normalized within. The
 * constructor builds the controls, hooks the panel's Exported and Refreshed events and the theme
 * service, loads the report list and then calls LoadMetrics. LoadMetrics can first re-analyse the
 * solution, then reads the loaded files and projects from services, gives the grid the data for
 * the selected view and limits the normalization choices to those that suit it. When the analyzer
 * reports no content, the grid is hidden and an HTML label with an analyze link is shown instead;
 * clicking the link runs analysis and reloads. A theme change reapplies the grid skin and recolors
 * that label, and each visibility change lays the controls out again to fill the parent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.Misc;

using TalreLio.CodeItRight.Controls.Metrics;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;

namespace Singletons
{
    internal sealed class ProjectList : UserControl
    {
        /// <summary>
        /// Subfolder name that GetMetricsDirectory joins under the application directory and
        /// creates on demand.
        /// </summary>
        private const string metricsDirectory = "Metrics";
        /// <summary>
        /// Goes through string.Format in FormatHyperLabelMessage, so {0} is the only placeholder
        /// (it gets a "#RRGGBB" color) and any literal brace added here must be doubled; the link
        /// is handled by OnHyperlinkClick, which acts when HRef equals "RunAnalysis" ignoring case.
        /// </summary>
        private const string noInformationText =
            "<html><body><font color='{0}' face='tahoma' size='3'>" +
            "<b>No metrics information available - please <A HREF='exec::RunAnalysis'>analyze</A> the project first." +
            "</b></font></body></html>";

        private ReportViewPanel topPanel;
        private MetricsPivotGrid pivotGrid;
        private HyperLabel noInformationAvailableHyperLabel;
        private UltraLabel normalizeLabel;
        private GroupBox normalizeGroupBox;
        private RadioButton normalizeByTypeRadioButton;
        private RadioButton normalizeByNamespaceRadioButton;
        private RadioButton normalizeByProjectRadioButton;
        private RadioButton normalizeBySolutionRadioButton;
        /// <summary>
        /// Holds designer-created components and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// InitializeComponent must run first because it creates every control field used below.
        /// </summary>
        public ProjectList()
        {
            InitializeComponent();

            this.pivotGrid.ConfigureLayout(false, false);

            // Exported reloads the current data only, while Refreshed reloads after re-analysing
            // the solution.
            this.topPanel.Exported +=
                new EventHandler(OnExported);
            this.topPanel.Refreshed +=
                new EventHandler(OnRefreshed);
            this.topPanel.UseListBox = true;

            // The order of these names gives the view indexes 0, 1 and 2 that the switch in
            // LoadMetrics maps to member, type and namespace data.
            this.topPanel.LoadReports(this.pivotGrid, new string[]
            {
                "Member Metrics",
                "Type Metrics",
                "Code Metrics"
            },
            GetMetricsDirectory(), "{0}_Metrics.{1}");
            // Runs after the reports are loaded because LoadMetrics reads topPanel.SelectedIndex
            // to choose the view; false shows whatever analysis results already exist.
            this.LoadMetrics(false);

            IThemeService2 themeService =
                (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
            if (themeService != null)
            {
                // The service keeps a delegate to this control, so Dispose removes the
                // subscription again.
                themeService.ThemeChanged += new EventHandler(OnThemeChanged);
            }

            this.SetSkinFromTheme();
        }

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                IThemeService2 themeService =
                    (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
                if (themeService != null)
                {
                    // Removing a new delegate works because delegates compare equal when target
                    // and method match, so the handler added in the constructor is removed.
                    themeService.ThemeChanged -= new EventHandler(OnThemeChanged);
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.topPanel = new ReportViewPanel();
            this.pivotGrid = new MetricsPivotGrid(GetMetricsDirectory());
            this.noInformationAvailableHyperLabel = new TalreLio.WinForms.Controls.HyperLabel();
            this.normalizeByTypeRadioButton = new RadioButton();
            this.normalizeByNamespaceRadioButton = new RadioButton();
            this.normalizeByProjectRadioButton = new RadioButton();
            this.normalizeBySolutionRadioButton = new RadioButton();
            this.normalizeLabel = new UltraLabel();
            this.normalizeGroupBox = new GroupBox();
            ((ISupportInitialize)(this.pivotGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.BorderStyle =
                Infragistics.Win.UIElementBorderStyle.None;
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Name = "MetricsTopPanel";
            this.topPanel.Size = new System.Drawing.Size(292, 30);
            this.topPanel.TabIndex = 0;
            // 
            // normalizeLabel
            // 
            this.normalizeLabel.AutoSize = true;
            this.normalizeLabel.Location = new Point(15, 15);
            this.normalizeLabel.Name = "NormalizeLabel";
            this.normalizeLabel.Size = new Size(100, 22);
            this.normalizeLabel.TabIndex = 1;
            this.normalizeLabel.Text = "Normalize within:";
            // 
            // normalizeGroupBox
            // 
            this.normalizeGroupBox.Location = new Point(20, 15);
            this.normalizeGroupBox.Name = "NormalizeGroupBox";
            this.normalizeGroupBox.Size = new Size(100, 28);
            this.normalizeGroupBox.TabIndex = 1;
            // 
            // normalizeByTypeRadioButton
            // 
            this.normalizeByTypeRadioButton.AutoSize = true;
            this.normalizeByTypeRadioButton.Checked = true;
            this.normalizeByTypeRadioButton.Location = new Point(15, 8);
            this.normalizeByTypeRadioButton.Name = "NormalizeByTypeRadioButton";
            this.normalizeByTypeRadioButton.Size = new Size(80, 22);
            this.normalizeByTypeRadioButton.TabIndex = 4;
            this.normalizeByTypeRadioButton.Text = "Type";
            this.normalizeByTypeRadioButton.CheckedChanged += new System.EventHandler(normalizeByTypeRadioButton_CheckedChanged);
            // 
            // normalizeByNamespaceRadioButton
            // 
            this.normalizeByNamespaceRadioButton.AutoSize = true;
            this.normalizeByNamespaceRadioButton.Checked = false;
            this.normalizeByNamespaceRadioButton.Location = new Point(146, 8);
            this.normalizeByNamespaceRadioButton.Name = "NormalizeByNamespaceRadioButton";
            this.normalizeByNamespaceRadioButton.Size = new Size(80, 22);
            this.normalizeByNamespaceRadioButton.TabIndex = 5;
            this.normalizeByNamespaceRadioButton.Text = "Namespace";
            this.normalizeByNamespaceRadioButton.CheckedChanged += new System.EventHandler(normalizeByNamespaceRadioButton_CheckedChanged);
            // 
            // normalizeByProjectRadioButton
            // 
            this.normalizeByProjectRadioButton.AutoSize = true;
            this.normalizeByProjectRadioButton.Checked = false;
            this.normalizeByProjectRadioButton.Location = new Point(146, 8);
            this.normalizeByProjectRadioButton.Name = "NormalizeByProjectRadioButton";
            this.normalizeByProjectRadioButton.Size = new Size(80, 22);
            this.normalizeByProjectRadioButton.TabIndex = 6;
            this.normalizeByProjectRadioButton.Text = "Project";
            this.normalizeByProjectRadioButton.CheckedChanged += new System.EventHandler(normalizeByProjectRadioButton_CheckedChanged);
            // 
            // normalizeBySolutionRadioButton
            // 
            this.normalizeBySolutionRadioButton.AutoSize = true;
            this.normalizeBySolutionRadioButton.Checked = false;
            this.normalizeBySolutionRadioButton.Location = new Point(146, 8);
            this.normalizeBySolutionRadioButton.Name = "NormalizeBySolutionRadioButton";
            this.normalizeBySolutionRadioButton.Size = new Size(80, 22);
            this.normalizeBySolutionRadioButton.TabIndex = 6;
            this.normalizeBySolutionRadioButton.Text = "Solution";
            this.normalizeBySolutionRadioButton.CheckedChanged += new System.EventHandler(normalizeBySolutionRadioButton_CheckedChanged);
            // 
            // noInformationAvailableHyperLabel
            // 
            this.noInformationAvailableHyperLabel.BackColor = SystemColors.Control;
            this.noInformationAvailableHyperLabel.BorderStyle = BorderStyle.None;
            this.noInformationAvailableHyperLabel.Location = new Point(15, 15);
            this.noInformationAvailableHyperLabel.Name = "NoInformationAvailableHyperLabel";
            this.noInformationAvailableHyperLabel.Size = new Size(550, 25);
            this.noInformationAvailableHyperLabel.TabIndex = 1;
            this.noInformationAvailableHyperLabel.UseGdiPlus = false;
            this.noInformationAvailableHyperLabel.Html =
                this.FormatHyperLabelMessage(noInformationText);
            this.noInformationAvailableHyperLabel.HyperlinkClick += new TalreLio.WinForms.Controls.HyperLabel.HyperlinkClickEventHandler(this.OnHyperlinkClick);
            // 
            // pivotGrid
            // 
            this.pivotGrid.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left | AnchorStyles.Right;
            this.pivotGrid.Cursor = Cursors.Default;
            this.pivotGrid.Location = new Point(0, 64);
            this.pivotGrid.Name = "MetricsPivotXtraGrid";
            this.pivotGrid.Size = new Size(365, 472);
            this.pivotGrid.TabIndex = 3;
            this.normalizeGroupBox.Controls.Add(this.normalizeByTypeRadioButton);
            this.normalizeGroupBox.Controls.Add(this.normalizeByNamespaceRadioButton);
            this.normalizeGroupBox.Controls.Add(this.normalizeByProjectRadioButton);
            this.normalizeGroupBox.Controls.Add(this.normalizeBySolutionRadioButton);
            this.topPanel.ClientArea.Controls.Add(this.normalizeGroupBox);
            this.topPanel.ClientArea.Controls.Add(this.normalizeLabel);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.pivotGrid);
            this.Controls.Add(this.noInformationAvailableHyperLabel);
            // 
            // ProjectList
            // 
            this.Name = "MetricsTabUserControl";
            this.Size = new System.Drawing.Size(248, 264);
            this.VisibleChanged += new System.EventHandler(this.ProjectList_VisibleChanged);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ((ISupportInitialize)(this.pivotGrid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private void OnExported(object source, EventArgs e)
        {
            this.LoadMetrics(false);
        }

        private void OnRefreshed(object source, EventArgs e)
        {
            this.LoadMetrics(true);
        }

        /// <summary>
        /// Reacts only to the RunAnalysis link. It runs the analyze command, then reloads with
        /// analysis; a FileNotFoundException is swallowed and any other exception is logged through
        /// the handled-exception service.
        /// </summary>
        private void OnHyperlinkClick(object source, HyperlinkClickEventArgs e)
        {
            if (string.Compare(e.HRef, "RunAnalysis", true,
                CultureInfo.InvariantCulture) == 0)
            {
                CorrectionHelper.ExecuteAnalyzeCommandAndRelease();
                try
                {
                    LicenseFacade.IsTrialExpired();
                    this.LoadMetrics(true);
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                catch (Exception ex)
                {
                    IHandledExceptionService service =
                        (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                    service.LogExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Sizes the grid to the parent's client size and rearranges the top panel; nothing happens
        /// while the control has no parent.
        /// </summary>
        private void ProjectList_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {
                LayoutControls(this.Parent.Width, this.Parent.Height, true);
            }
        }

        /// <summary>
        /// Each of these four handlers maps one option onto the grid's RecalculationBy.
        /// </summary>
        private void normalizeByTypeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.pivotGrid.RecalculationBy =
                NormalizationBy.Type;
        }

        private void normalizeByNamespaceRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.pivotGrid.RecalculationBy =
                NormalizationBy.Namespace;
        }

        private void normalizeByProjectRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.pivotGrid.RecalculationBy =
                NormalizationBy.Project;
        }

        private void normalizeBySolutionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.pivotGrid.RecalculationBy =
                NormalizationBy.Solution;
        }

        /// <summary>
        /// Sets the skin.
        /// </summary>
        /// <param name="name">The name.</param>
        internal void SetSkin(string name)
        {
            this.pivotGrid.SetSkin(name);
        }

        /// <summary>
        /// Shared reload path for the constructor, the panel events and the analyze link; analyze
        /// decides whether the open solution is re-analysed before the data is read.
        /// </summary>
        internal void LoadMetrics(bool analyze)
        {
            try
            {
                // The finally block puts the cursor back even when loading throws.
                this.Cursor = Cursors.WaitCursor;
                // Re-analysis runs for all languages with the status bar's progress monitor, and
                // is skipped when there is no project service or no open solution.
                if (analyze)
                {
                    IProjectService service = (IProjectService)ServiceManager.Services.GetService(
                        typeof(IProjectService));
                    if (service != null)
                    {
                        ISolution solution = service.CurrentOpenSolution;
                        if (null != solution)
                        {
                            IStatusBarService barService =
                                (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
                            IDoubleProgressMonitor monitor = barService.ProgressMonitor;

                            ICompilationUnitService resolverService =
                                (ICompilationUnitService)ServiceManager.Services.GetService(
                                typeof(ICompilationUnitService));
                            resolverService.AnalyseSolution(solution, Languages.All,
                                monitor, false);
                        }
                    }
                }

                // The file and project collections loaded by the review service are the input to
                // every metrics query below.
                CodeReviewService businessService = (CodeReviewService)ServiceManager.Services.GetService(
                    typeof(CodeReviewService));
                FileCollection solutionFiles = (FileCollection)businessService.FilesLoaded;
                ProjectCollection solutionProjects = (ProjectCollection)businessService.ProjectsLoaded;

                SolutionAnalyzer analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(
                    typeof(SolutionAnalyzer));
                // Without content the data source and radio buttons are left as they are, and only
                // visibility and the panel buttons change below.
                bool hasContent = !analyzer.HasNoContent();
                if (hasContent)
                {
                    ICodeMetricsService resolution =
                        (ICodeMetricsService)ServiceManager.Services.GetService(typeof(ICodeMetricsService));
                    // Falls back to the grid's own view when the panel has no valid selection; for
                    // example SelectedIndex -1 uses pivotGrid.ViewIndex, and if that is also
                    // outside 0..2 no case matches and the grid keeps its old data.
                    int viewIndex = this.topPanel.SelectedIndex;
                    if (viewIndex < 0 || viewIndex > 2)
                    {
                        viewIndex = this.pivotGrid.ViewIndex;
                    }

                    // Each view allows only scopes coarser than its rows: members allow type,
                    // namespace or project; types allow namespace or project; namespaces allow
                    // project or solution. A checked option that is now disabled is moved to the
                    // finest allowed one, and setting Checked raises CheckedChanged, which updates
                    // the grid's RecalculationBy.
                    switch (viewIndex)
                    {
                        case 0:
                            {
                                this.pivotGrid.DataSource = resolution.GetMemberMetrics(solutionFiles,
                                    solutionProjects);
                                this.normalizeByTypeRadioButton.Enabled = true;
                                this.normalizeByNamespaceRadioButton.Enabled = true;
                                this.normalizeByProjectRadioButton.Enabled = true;
                                this.normalizeBySolutionRadioButton.Enabled = false;
                                if (this.normalizeBySolutionRadioButton.Checked)
                                {
                                    this.normalizeByTypeRadioButton.Checked = true;
                                }
                                break;
                            }
                        case 1:
                            {
                                this.pivotGrid.DataSource = resolution.GetTypeMetrics(solutionFiles,
                                    solutionProjects);
                                this.normalizeByTypeRadioButton.Enabled = false;
                                this.normalizeByNamespaceRadioButton.Enabled = true;
                                this.normalizeByProjectRadioButton.Enabled = true;
                                this.normalizeBySolutionRadioButton.Enabled = false;
                                if (this.normalizeByTypeRadioButton.Checked ||
                                    this.normalizeBySolutionRadioButton.Checked)
                                {
                                    this.normalizeByNamespaceRadioButton.Checked = true;
                                }
                                break;
                            }
                        case 2:
                            {
                                this.pivotGrid.DataSource = resolution.GetNamespaceMetrics(solutionFiles,
                                    solutionProjects);
                                this.normalizeByTypeRadioButton.Enabled = false;
                                this.normalizeByNamespaceRadioButton.Enabled = false;
                                this.normalizeByProjectRadioButton.Enabled = true;
                                this.normalizeBySolutionRadioButton.Enabled = true;
                                if (this.normalizeByTypeRadioButton.Checked ||
                                    this.normalizeByNamespaceRadioButton.Checked)
                                {
                                    this.normalizeByProjectRadioButton.Checked = true;
                                }
                                break;
                            }
                    }
                }

                // The label and grid are shown one at a time, and the panel's buttons are enabled
                // only when there is data.
                topPanel.SetButtonsEnabled(hasContent);
                noInformationAvailableHyperLabel.Visible = !hasContent;
                pivotGrid.Visible = hasContent;
                // Only called once the grid has a window handle, so a load made before it is
                // created, such as the one from the constructor, skips this step.
                if (pivotGrid.IsHandleCreated)
                {
                    pivotGrid.DoChartDataSourceHandling();
                }
            }
            // we don't want to throw exceptions in user handler
            catch (Exception exc)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                    typeof(IHandledExceptionService));
                service.LogExceptionHandler(exc);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Top panel height is the review service's top offset plus 24; with offset 6 it is 30 and
        /// the no-data label sits at y 40.
        /// </summary>
        private void LayoutControls(int parentWidth, int parentHeight, bool arrangeTopPanel)
        {
            if (arrangeTopPanel)
            {
                CodeReviewService reviewService =
                    (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
                int heightToSet = reviewService.GetLayoutInfo().GetTopOffset() + 24;

                this.topPanel.Size = new Size(292, heightToSet);
                this.noInformationAvailableHyperLabel.Location =
                    new Point(this.noInformationAvailableHyperLabel.Left, heightToSet + 10);
                // The label lines up one pixel left of the panel's save-view button, and the group
                // box follows 10 pixels after the label.
                this.normalizeLabel.Left = this.topPanel.SaveViewButtonLeft - 1;
                this.normalizeGroupBox.Left =
                    this.normalizeLabel.Left + this.normalizeLabel.Width + 10;
                // Centers the group box on the line three quarters down the panel; Height / 4
                // truncates before the multiply, so height 30 and box height 28 give 30/4=7,
                // 7*3=21, 21-14-2=5.
                this.normalizeGroupBox.Top = this.topPanel.Height / 4 * 3 -
                    this.normalizeGroupBox.Height / 2 - 2;
                // Centers the label on the group box with a 2 pixel shift; box top 5, box height
                // 28 and label height 22 give 5+14-11+2=10.
                this.normalizeLabel.Top = this.normalizeGroupBox.Top +
                    this.normalizeGroupBox.Height / 2 -
                    this.normalizeLabel.Height / 2 + 2;
                // Places the radio buttons left to right with 10 pixel gaps, then ends the box 15
                // pixels past the last one so its width follows the buttons' sizes.
                this.normalizeByNamespaceRadioButton.Left =
                    this.normalizeByTypeRadioButton.Left + this.normalizeByTypeRadioButton.Width + 10;
                this.normalizeByProjectRadioButton.Left =
                    this.normalizeByNamespaceRadioButton.Left + this.normalizeByNamespaceRadioButton.Width + 10;
                this.normalizeBySolutionRadioButton.Left =
                    this.normalizeByProjectRadioButton.Left + this.normalizeByProjectRadioButton.Width + 10;
                this.normalizeGroupBox.Width =
                    this.normalizeBySolutionRadioButton.Left + this.normalizeBySolutionRadioButton.Width + 15;
            }

            // Fills the parent below the top panel; this runs even when arrangeTopPanel is false.
            this.pivotGrid.Location = new Point(0, this.topPanel.Height);
            this.pivotGrid.Size = new Size(parentWidth, parentHeight - this.topPanel.Height);
        }

        /// <summary>
        /// Returns the application directory joined with the metrics folder, creating the folder if
        /// it is missing; the constructor path calls it twice, and the second call finds it already
        /// there.
        /// </summary>
        private static string GetMetricsDirectory()
        {
            string desDir = Constants.ApplicationDirectory;
            string fin = System.IO.Path.Combine(desDir, metricsDirectory);

            if (!System.IO.Directory.Exists(fin))
            {
                System.IO.Directory.CreateDirectory(fin);
            }
            return fin;
        }

        private void OnThemeChanged(object sender, EventArgs e)
        {
            SetSkinFromTheme();
        }

        /// <summary>
        /// Only the exact theme names "Light" and "Dark" switch the grid skin; any other name keeps
        /// the current skin. The label HTML is always rebuilt so its text color follows the new
        /// theme.
        /// </summary>
        private void SetSkinFromTheme()
        {
            IThemeService2 themeService =
                (IThemeService2)ServiceManager.Services.GetService(
                typeof(IThemeService2));
            string name = themeService.CurrentTheme;
            if (name == "Light")
            {
                this.SetSkin("Office 2013 Light Gray");
            }
            else if (name == "Dark")
            {
                this.SetSkin("Visual Studio 2013 Dark");
            }
            this.normalizeLabel.StyleSetName = "TalreLio";
            this.noInformationAvailableHyperLabel.Html =
                this.FormatHyperLabelMessage(noInformationText);
        }

        /// <summary>
        /// Builds the color as "#" plus two uppercase hex digits for each of red, green and blue,
        /// dropping alpha; red 30, green 30, blue 30 gives "#1E1E1E". Invariant culture keeps the
        /// formatting the same under any locale.
        /// </summary>
        private string FormatHyperLabelMessage(string rawHtml)
        {
            IThemeService2 themeService =
                (IThemeService2)ServiceManager.Services.GetService(
                typeof(IThemeService2));
            Color foreColor = themeService.GetPlainTextForeColor();
            CultureInfo provider = CultureInfo.InvariantCulture;
            string format = rawHtml;
            object[] args = new object[1];
            args[0] = "#" + foreColor.R.ToString("X2") + foreColor.G.ToString("X2") + foreColor.B.ToString("X2");
            return string.Format(provider, format, args);
        }
    }
}
