/*
 * Hosts a pivot grid over the current code review rules inside a user control. A top panel lets
 * the user pick a saved layout, and an HTML label replaces the grid when there are no rules. The
 * constructor builds the controls, loads layouts from a Pivot folder beside the application, fills
 * the grid through RefreshContent and hooks theme changes. Later refreshes come from layout
 * changes and from the label's analyze link. ApplyTheme re-skins the grid and redraws the label in
 * the theme's text color, and a separate web browser subclass alters its window style at creation.
 */
namespace Singletons {
    internal sealed class BorderlessWebBrowser : AxSHDocVw.AxWebBrowser {
        public BorderlessWebBrowser () {
        }

        protected override System.Windows.Forms.CreateParams CreateParams {
            get {
                System.Windows.Forms.CreateParams createParams = base.CreateParams;
                // XOR flips this one style bit relative to what the base control asks for: a set
                // bit is cleared and a clear one is set, so the result depends on the base value.
                createParams.Style ^= 8388608;
                return createParams;
            }
        }
    }

    internal sealed class PivotViewTab : System.Windows.Forms.UserControl {
        /// <summary>
        /// This folder name is combined with the application directory by GetPivotLayoutFolder. In
        /// the HTML templates below, {0} is the text color that FormatHtml fills in.
        /// </summary>
        private const string PivotFolderName = "Pivot"
        ;        private const string NoInformationAnalyzeHtml = "<html>" +
            "<body>" +
            "<font color='{0}' face='tahoma' size='3'>" +
            "<b>No information available - please <A HREF='exec::RunAnalysis'>analyze</A> the project first.</b></font>" +
            "</body>" +
            "</html>"
        ;        private const string NoInformationHtml = "<html>" +
            "<body>" +
            "<font color='{0}' face='tahoma' size='3'>" +
            "<b>No information available.</b></font>" +
            "</body>" +
            "</html>"
        ;        private UltraPanelControl statisticsTopPanel;
        private PivotGridControl statisticsPivotGrid;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor showChartsCheckBox;
        private TalreLio.WinForms.Controls.HyperLabel noInformationAvailableHyperLabel;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The controls must exist before the grid is initialized. The layout-changed handler is
        /// attached before the saved layouts load, so any layout switch leads to RefreshContent.
        /// The DoEvents calls let pending window messages run between steps.
        /// </summary>
        public PivotViewTab () : base() {
            InitializeComponent();
            System.Windows.Forms.Application.DoEvents();
            statisticsPivotGrid.InitializeGrid(false, false);
            System.Windows.Forms.Application.DoEvents();
            statisticsTopPanel.SubscribeLayoutChanged(new System.EventHandler(OnLayoutChanged));
            // Offers four named layouts, whose files are looked up in the Pivot folder by the name
            // pattern {0}_Pivot.{1}.
            statisticsTopPanel.LoadLayoutFromFile(statisticsPivotGrid, new string[] {
                        "Project by Category",
                        "Project File by Category",
                        "Project Severity by Category",
                        "Violations by Project"
                    }, GetPivotLayoutFolder(), "{0}_Pivot.{1}");
            RefreshContent();
            System.Windows.Forms.Application.DoEvents();
            // The theme handler is attached only if the service exists. Dispose detaches it again,
            // so the service's event no longer references this control.
            IThemeService2 themeService = (IThemeService2)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IThemeService2));
            if (themeService != null) {
                themeService.ThemeChanged += new System.EventHandler(OnThemeChanged);
            }
            ApplyTheme();
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
                // Removing a new delegate for the same method and target detaches the one added in
                // the constructor.
                IThemeService2 themeService = (IThemeService2)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IThemeService2));
                if (themeService != null) {
                    themeService.ThemeChanged -= new System.EventHandler(OnThemeChanged);
                }
            }
            base.Dispose(disposing);
        }
        
        #region Windows Form Designer generated code
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.statisticsTopPanel = new UltraPanelControl();
            this.statisticsPivotGrid = new PivotGridControl(GetPivotLayoutFolder());
            this.showChartsCheckBox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.noInformationAvailableHyperLabel = new TalreLio.WinForms.Controls.HyperLabel();
            ((System.ComponentModel.ISupportInitialize)(this.statisticsPivotGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // statisticsTopPanel
            // 
            this.statisticsTopPanel.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
            this.statisticsTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.statisticsTopPanel.Name = "StatisticsTopPanel";
            this.statisticsTopPanel.Size = new System.Drawing.Size(292, 30);
            this.statisticsTopPanel.TabIndex = 0;
            this.statisticsTopPanel.ClientArea.Controls.Add(this.showChartsCheckBox);
            this.showChartsCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.showChartsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showChartsCheckBox.Location = new System.Drawing.Point(365, 15);
            this.showChartsCheckBox.Name = "ShowChartsCheckBox";
            this.showChartsCheckBox.Size = new System.Drawing.Size(128, 20);
            this.showChartsCheckBox.TabIndex = 4;
            this.showChartsCheckBox.Text = "Show &Charts";
            this.showChartsCheckBox.CheckedChanged += new System.EventHandler(OnShowChartsCheckedChanged);
            this.showChartsCheckBox.Visible = false;
            // 
            // noInformationAvailableHyperLabel
            // 
            this.noInformationAvailableHyperLabel.BackColor = System.Drawing.SystemColors.Control;
            this.noInformationAvailableHyperLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.noInformationAvailableHyperLabel.Location = new System.Drawing.Point(15, 15);
            this.noInformationAvailableHyperLabel.Name = "NoInformationAvailableHyperLabel";
            this.noInformationAvailableHyperLabel.Size = new System.Drawing.Size(550, 25);
            this.noInformationAvailableHyperLabel.TabIndex = 1;
            this.noInformationAvailableHyperLabel.UseGdiPlus = false;
            this.noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationAnalyzeHtml);
            this.noInformationAvailableHyperLabel.HyperlinkClick += new TalreLio.WinForms.Controls.HyperLabel.HyperlinkClickEventHandler(OnHyperlinkClick);
            this.statisticsPivotGrid.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.statisticsPivotGrid.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.statisticsPivotGrid.Location = new System.Drawing.Point(0, 64);
            this.statisticsPivotGrid.Name = "StatisticsPivotXtraGrid";
            this.statisticsPivotGrid.Size = new System.Drawing.Size(365, 472);
            this.statisticsPivotGrid.TabIndex = 3;
            this.Controls.Add(this.statisticsTopPanel);
            this.Controls.Add(this.statisticsPivotGrid);
            this.Controls.Add(this.noInformationAvailableHyperLabel);
            this.Name = "PivotViewTabUserControl";
            this.Size = new System.Drawing.Size(248, 264);
            this.Load += new System.EventHandler(OnLoad);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            ((System.ComponentModel.ISupportInitialize)(this.statisticsPivotGrid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        
        void OnLayoutChanged(object sender, System.EventArgs e) {
            RefreshContent();
        }
        
        /// <summary>
        /// Passes the new checked state to the grid's chart toggle; the box starts checked but
        /// hidden.
        /// </summary>
        void OnShowChartsCheckedChanged(object sender, System.EventArgs e) {
            this.statisticsPivotGrid.Chart(this.showChartsCheckBox.Checked);
        }
        
        void OnHyperlinkClick(object sender, TalreLio.WinForms.Controls.HyperlinkClickEventArgs e) {
            // The match ignores case and uses the invariant culture; any other link is ignored.
            // After the analysis is started, the view is refreshed straight away.
            if (string.Compare(e.HRef, "RunAnalysis", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                AnalysisRunner.RunAsync();
                RefreshContent();
            }
        }
        
        /// <summary>
        /// Fits the grid to the parent's size with firsttime set; with no parent, the designer
        /// layout stays.
        /// </summary>
        void OnLoad(object sender, System.EventArgs e) {
            if (this.Parent != null) {
                AdjustLayout(this.Parent.Width, this.Parent.Height, true);
            }
        }
        
        internal void SetPivotSkin(string skinName) {
            this.statisticsPivotGrid.SetPivotSkin(skinName);
        }
        
        /// <summary>
        /// Shows either the grid or the label, never both. For example, with rules null or Count 0,
        /// hasRules is false: the label shows, the layout selector and grid hide, and the grid
        /// keeps its earlier data source.
        /// </summary>
        internal void RefreshContent() {
            try {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                CodeReviewService rulesEngineService = (CodeReviewService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService));
                TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection rules = rulesEngineService.CurrentRules;
                
                bool hasRules = rules != null && rules.Count > 0;
                
                if (hasRules) {
                    this.statisticsPivotGrid.DataSource = rules;
                }
                
                this.statisticsTopPanel.ShowLayoutSelector(hasRules);
                this.noInformationAvailableHyperLabel.Visible = !hasRules;
                
                // The label text depends on the analyzer. If it reports no content, the version
                // with the analyze link is used; otherwise the plain message is shown.
                if (!hasRules) {
                    SolutionAnalyzer analyzer = (SolutionAnalyzer)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
                    if (analyzer.HasNoContent()) {
                        this.noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationAnalyzeHtml);
                    } else {
                        this.noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationHtml);
                    }
                }
                
                this.statisticsPivotGrid.Visible = hasRules ;
                
                // Data is refreshed only when the grid is shown, which is exactly when rules
                // exist.
                if (this.statisticsPivotGrid.Visible) {
                    this.statisticsPivotGrid.RefreshData();
                }
            } catch (System.Exception ex) {
                // Any failure, including a NullReferenceException from a missing service, is
                // logged rather than thrown, and the finally block still restores the default
                // cursor.
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService service = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                
                service.LogExceptionHandler(ex);
            } finally {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }
        
        /// <summary>
        /// Example: if the rules report a preferred height of 40, the top panel becomes 292x40, the
        /// label moves to y=50, and the grid sits at y=40 with a height of height-40. When
        /// firsttime is false or there are no rules, only the grid is fitted below the panel's
        /// current height.
        /// </summary>
        void AdjustLayout(int width, int height, bool firsttime) {
            if (firsttime) {
                CodeReviewService service = (CodeReviewService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService));
                if (service != null) {
                    if (service.CurrentRules != null) {
                        int preferredHeight = service.CurrentRules.PreferredHeight();
                        this.statisticsTopPanel.Size = new System.Drawing.Size(292, preferredHeight);
                        this.noInformationAvailableHyperLabel.Location = new System.Drawing.Point(this.noInformationAvailableHyperLabel.Location.X, (preferredHeight + 10));
                    }
                }
            }
            this.statisticsPivotGrid.Location = new System.Drawing.Point(0, this.statisticsTopPanel.Height);
            this.statisticsPivotGrid.Size = new System.Drawing.Size(width, (height - this.statisticsTopPanel.Height));
        }
        
        /// <summary>
        /// Creates the folder if it is missing, so both the grid constructor in InitializeComponent
        /// and the layout loader in the constructor get a path that exists.
        /// </summary>
        private static string GetPivotLayoutFolder() {
            string applicationDirectory = TalreLio.Core.Constants.ApplicationDirectory;
            
            string folder = System.IO.Path.Combine(applicationDirectory, PivotFolderName);
            
            if (!System.IO.Directory.Exists(folder)) {
                System.IO.DirectoryInfo directoryInfo = System.IO.Directory.CreateDirectory(folder);
            }
            
            return folder;
        }
        
        void OnThemeChanged(object sender, System.EventArgs e) {
            ApplyTheme();
        }
        
        /// <summary>
        /// Only the theme names Light and Dark change the skin; any other value leaves the current
        /// skin. The label is then rebuilt so its text color follows the theme.
        /// </summary>
        void ApplyTheme() {
            IThemeService2 themeService = (IThemeService2)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IThemeService2));
            string theme = themeService.CurrentTheme;
            if (string.Equals(theme, "Light")) {
                this.SetPivotSkin("Office 2013 Light Gray");
            } else if(string.Equals(theme, "Dark")) {
                this.SetPivotSkin("Visual Studio 2013 Dark");
            }
            
            if (this.noInformationAvailableHyperLabel.Html != null)
            {
                // The stored HTML starts with <html>, so the phrase can never sit at index 0. A
                // positive index means the analyze version is showing and is rebuilt as such;
                // otherwise the plain version is rebuilt.
                if (this.noInformationAvailableHyperLabel.Html.Length > "No information available - please".Length)
                {
                    if (this.noInformationAvailableHyperLabel.Html.IndexOf("No information available - please") > 0)
                    {
                        this.noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationAnalyzeHtml);
                    }
                    else
                    {
                        this.noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationHtml);
                    }
                }
            }
        }
        
        /// <summary>
        /// Replaces {0} with the theme's plain text fore color as an HTML color string, formatted
        /// with the invariant culture.
        /// </summary>
        private string FormatHtml(string htmlFormat) {
            IThemeService2 service = (IThemeService2)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IThemeService2));
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, htmlFormat, System.Drawing.ColorTranslator.ToHtml(service.GetPlainTextForeColor()));
        }
    }
}
