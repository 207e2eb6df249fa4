/*
 * Shows the current solution's rule data in a pivot grid under a report and export panel, or a
 * themed HTML message when there is no data. The constructor builds the controls, loads named
 * report layouts from an application "Pivot" folder, fills the grid through UpdatePivotData and
 * subscribes to theme changes; Dispose removes that subscription. UpdatePivotData runs at
 * construction, on each report refresh and after the "RunAnalysis" link is clicked, and it
 * switches the grid, the message label and the panel buttons together.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;
using System.Globalization;

namespace Analysis
{
	internal sealed class PivotViewTab : UserControl
	{
		ReportExportPanel statisticsTopPanel;
		ProjectStatisticsPanel statisticsPivotXtraGrid;

		CheckBox showChartsCheckBox;
		HyperLabel noInformationAvailableHyperLabel;

		const string PivotFolderName = "Pivot";
		const string NoInformationAnalyzeHtml = "<html><body><font color='{0}' face='tahoma' size='3'><b>No information available - please <A HREF='exec::RunAnalysis'>analyze</A> the project first.</b></font></body></html>";
		const string NoInformationHtml = "<html><body><font color='{0}' face='tahoma' size='3'><b>No information available.</b></font></body></html>";


		public PivotViewTab()
		{
			// PivotViewTabUserControl
			InitializeComponent();

			statisticsPivotXtraGrid.RefreshGrid(false, false);

			// Set north panel
			statisticsTopPanel.ReportRefreshed += new EventHandler(HandleReportRefreshed);

			// The four report names go to the panel together with the Pivot folder and a file name
			// pattern with two placeholders.
			statisticsTopPanel.LoadReports(statisticsPivotXtraGrid, new string[] { "Project by Category", "Project File by Category", "Project Severity by Category", "Violations by Project" }, GetPivotDirectory(), "{0}_Pivot.{1}");

			UpdatePivotData();

			// Hook for theme change
			var themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (themeService != null)
				themeService.ThemeChanged += HandleSkinChanged;

			ApplySkinColors();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				// Removing the handler stops the theme service's event from keeping this disposed
				// control reachable and calling into it.
				var themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				if (themeService != null)
					themeService.ThemeChanged -= HandleSkinChanged;
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		Container components;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			statisticsTopPanel = new ReportExportPanel();
			statisticsPivotXtraGrid = new ProjectStatisticsPanel(GetPivotDirectory());
			
			showChartsCheckBox = new CheckBox();
			noInformationAvailableHyperLabel = new HyperLabel();
			((ISupportInitialize)statisticsPivotXtraGrid).BeginInit();
			
			SuspendLayout();
			// 
			// StatisticsTopPanel
			// 
			statisticsTopPanel.BorderStyle = BorderStyle.None;
			statisticsTopPanel.Dock = DockStyle.Top;
			statisticsTopPanel.Name = "StatisticsTopPanel";
			statisticsTopPanel.Size = new Size(292, 30);
			statisticsTopPanel.TabIndex = 0;

			statisticsTopPanel.Controls.Add(showChartsCheckBox);
			// 
			// ShowChartsCheckBox
			// 
			showChartsCheckBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			showChartsCheckBox.CheckState = CheckState.Checked;
			showChartsCheckBox.Location = new Point(365, 15);
			showChartsCheckBox.Name = "ShowChartsCheckBox";
			showChartsCheckBox.Size = new Size(128, 20);
			showChartsCheckBox.TabIndex = 4;
			showChartsCheckBox.Text = "Show &Charts";
			showChartsCheckBox.Click += new EventHandler(HandleShowChartsClick);
			showChartsCheckBox.Visible = false;

			// 
			// NoInformationAvailableHyperLabel
			// 
			noInformationAvailableHyperLabel.BackColor = SystemColors.Control;
			noInformationAvailableHyperLabel.BorderStyle = BorderStyle.None;
			noInformationAvailableHyperLabel.Location = new Point(15, 15);
			noInformationAvailableHyperLabel.Name = "NoInformationAvailableHyperLabel";
			noInformationAvailableHyperLabel.Size = new Size(550, 25);
			noInformationAvailableHyperLabel.TabIndex = 1;
			noInformationAvailableHyperLabel.UseGdiPlus = false;
			noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationAnalyzeHtml);
			noInformationAvailableHyperLabel.HyperlinkClick += new HyperLabel.HyperlinkClickEventHandler(HandleHyperlinkClick);

			// 
			// StatisticsPivotXtraGrid
			// 
			statisticsPivotXtraGrid.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			statisticsPivotXtraGrid.Cursor = Cursors.Default;
			statisticsPivotXtraGrid.Location = new Point(0, 64);
			statisticsPivotXtraGrid.Name = "StatisticsPivotXtraGrid";
			statisticsPivotXtraGrid.Size = new Size(365, 472);
			statisticsPivotXtraGrid.TabIndex = 3;
			// 
			// PivotViewTabUserControl
			// 
			Controls.Add(statisticsTopPanel);
			Controls.Add(statisticsPivotXtraGrid);
			Controls.Add(noInformationAvailableHyperLabel);
			Name = "PivotViewTabUserControl";
			Size = new Size(248, 264);
			this.SizeChanged += new EventHandler(HandleSizeChanged);
			AutoScaleMode = AutoScaleMode.Font;
			AutoScaleDimensions = new SizeF(6F, 13F);
			((ISupportInitialize)statisticsPivotXtraGrid).EndInit();
			
			ResumeLayout(false);
		}
		#endregion

		void HandleReportRefreshed(object sender, System.EventArgs e)
		{
			UpdatePivotData();
		}


		void HandleShowChartsClick(object sender, System.EventArgs e)
		{
			statisticsPivotXtraGrid.ShowCharts = showChartsCheckBox.Checked;
		}

		void HandleHyperlinkClick(object sender, HyperlinkClickEventArgs e)
		{
			// Only an href equal to "RunAnalysis", ignoring case, triggers the release and the
			// reload; other links do nothing.
			if(string.Compare(e.HRef, "RunAnalysis", true, CultureInfo.InvariantCulture) == 0)
			{
				CorrectionHelper.CloseDocumentAndRelease();
				UpdatePivotData();
			}
		}

		void HandleSizeChanged(object sender, System.EventArgs e)
		{
			if (Parent != null)
			{
				// The layout follows the parent's size rather than this control's own size.
				LayoutControls(Parent.Width, Parent.Height, true);
			}
		}

		internal void SetPivotLayout(string layout)
		{
			statisticsPivotXtraGrid.ApplyLookAndFeel(layout);
		}

		/// <summary>
		/// When the rules are null or empty, the grid's DataSource is left unchanged but the grid
		/// is hidden, the label is shown and the panel buttons are disabled. Any exception is
		/// logged rather than rethrown, and the finally block always restores the default cursor.
		/// </summary>
		internal void UpdatePivotData()
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				var gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				RulesCollection rules = gridService.CurrentSolutionRules();

				bool hasRules = rules != null ? (rules.Count > 0) : false;
				if (hasRules == true)
				{
					statisticsPivotXtraGrid.DataSource = rules;
				}

				statisticsTopPanel.SetButtonsEnabled(hasRules);
				noInformationAvailableHyperLabel.Visible = !hasRules;

				// Check if 'analyze' is required
				if (!hasRules)
				{
					var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
					// An empty solution gets the message with the analyze link; otherwise the
					// plain message is shown.
					if (analyzeService.IsEmptySolution)
					{
						noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationAnalyzeHtml);
					}
					else
					{
						noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationHtml);
					}
				}

				statisticsPivotXtraGrid.Visible = hasRules;

				if (statisticsPivotXtraGrid.Visible)
				{
					// Default fields are added only when the grid is shown, that is when data is
					// present.
					statisticsPivotXtraGrid.AddDefaultFields();
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void LayoutControls(int width, int height, bool adjustTop)
		{
			if (adjustTop == true)
			{
				var gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (gridService != null)
				{
					if (gridService.SolutionView() != null)
					{
						// The group-by box width is used as the panel height, and the label goes
						// 10 pixels lower; for example, 30 puts the label at y 40.
						var panelHeight = gridService.SolutionView().GetGroupByBoxWidth();
						statisticsTopPanel.Size = new Size(292, panelHeight);
						noInformationAvailableHyperLabel.Location = new Point(noInformationAvailableHyperLabel.Left, panelHeight + 10);
					}
				}
			}

			// The grid fills the space below the panel; for example, height 500 with a 30-pixel
			// panel gives the grid y 30 and height 470.
			statisticsPivotXtraGrid.Location = new Point(0, statisticsTopPanel.Height);
			statisticsPivotXtraGrid.Size = new Size(width, height - statisticsTopPanel.Height);
		}

		private static string GetPivotDirectory()
		{
			// The folder is created on first use, so the grid and the report panel always receive
			// an existing path.
			var directory = Path.Combine(TalreLio.Core.Constants.ApplicationDirectory, PivotFolderName);
			if (!Directory.Exists(directory))
				Directory.CreateDirectory(directory);
			return directory;
		}

		private void HandleSkinChanged(object sender, System.EventArgs e)
		{
			ApplySkinColors();
		}


		void ApplySkinColors()
		{
			var themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

			statisticsTopPanel.BackColor = themeService.GetGroupBoxBackColor();
			ForeColor = themeService.GetPlainTextForeColor();
			BackColor = themeService.GetPlainTextBackColor();

			if ((TalreLio.Core.Constants.Version == "11.0") || (TalreLio.Core.Constants.Version == "12.0") || (TalreLio.Core.Constants.Version == "14.0") || (TalreLio.Core.Constants.Version == "15.0"))
			{
				// For these version strings, the control background is replaced with the themed
				// window color.
				BackColor = themeService.GetThemedSysColor(SystemColors.Window);
			}

			// The label HTML is rebuilt so its font color follows the new theme, and the "please"
			// phrase decides which message is kept. Because the HTML starts with markup, the
			// phrase is never found at index 0.
			var html = noInformationAvailableHyperLabel.Html;
			if (html != null)
			{
				if (html.Length > "No information available - please".Length)
				{
					if (html.IndexOf("No information available - please") > 0)
					{
						noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationAnalyzeHtml);
					}
					else
					{
						noInformationAvailableHyperLabel.Html = FormatHtml(NoInformationHtml);
					}
				}
			}
		}
		
		private string FormatHtml(string template)
		{
			var themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			// The theme's text color becomes an HTML color string and fills the template's {0}
			// font color.
			return string.Format(CultureInfo.InvariantCulture, template, ColorTranslator.ToHtml(themeService.GetPlainTextForeColor()));
		}
	}
}
