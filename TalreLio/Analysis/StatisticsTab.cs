/*
 * Shows rule statistics in a pivot grid, filtered by a date range chosen in a top strip that also
 * holds a Show Report button. The constructor builds the controls and seeds the dates from a
 * stored property and today's date. It then loads saved report layouts from a Pivot\Statistics
 * folder under the application directory, and starts with the grid hidden behind an instruction
 * label. Report changes, report refreshes and the button all end in
 * _showReportHyperLabel_LinkClicked, which reloads the rows, filters them by the pickers and swaps
 * the grid and label visibility. Theme changes recolour the controls and the no-statistics
 * message, and the start date is written back to the property store whenever it changes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;

namespace Analysis
{
	internal sealed class StatisticsTab : System.Windows.Forms.UserControl
	{
		#region Constants
		private const string PIVOT_DIRECTORY_NAME = "Pivot";
		private const string STATISTICS_DIRECTORY_NAME = "Statistics";

		private const string INIT_START_DATE_PROPERTY = "EEStatistics_StartDate";
		private const string INIT_END_DATE_PROPERTY = "EEStatistics_EndDate";

		/// <summary>
		/// FormatMessage fills {0} with the theme text colour as #RRGGBB. ApplyColorScheme detects
		/// this message by its literal text, so the wording here and there must stay the same.
		/// </summary>
		private const string NO_STATISTICS_MESSAGE = "<html><body><font color='{0}' face='tahoma' size='3'><b>No statistics available yet.</b></font></body></html>";
		#endregion

		#region Fields
		private ReportExportPanel _pivot;
		private PivotReportForm _pivotXtra;

		private HyperLabel _showReportHyperLabel;
		private System.Windows.Forms.Label _dateLabel;
		private System.Windows.Forms.Label _fromLabel;
		private System.Windows.Forms.Label _toLabel;
		private ColoredDatePicker _startDateTimePicker;
		private ColoredDatePicker _endDateTimePicker;
		private UltraButton _showReportButton;
		private System.ComponentModel.Container components;
		#endregion

		#region Constructors
		public StatisticsTab()
		{
			InitializeComponent();
			// Lets pending window messages run between the setup steps so the control can paint
			// while loading continues.
			Application.DoEvents();

			// Setting the pickers' values raises ValueChanged, so the start handler already writes
			// the start date back to the property store here.
			RecalculateDateRange();

			_pivotXtra.RefreshGrid(false, false);
			Application.DoEvents();

			// ReportChanged rebinds the data without a wait window, while ReportRefreshed shows
			// one; both reload from the store.
			_pivot.ReportChanged += new EventHandler(Pivot_ReportChanged);
			_pivot.ReportRefreshed += new EventHandler(Pivot_ReportRefreshed);
			_pivot.UseFixedFileName = true;

			_pivot.LoadReports(_pivotXtra, new string[] { "Statistics by Rule", "Statistics by Solution" },
				GetStatisticsDirectory(), "CodeIt.Right.Use.Statistics.xml");

			Application.DoEvents();

			// Until a report has data, export buttons stay disabled and only the instruction label
			// shows; the report method reverses this once a data source is bound.
			_pivot.SetButtonsEnabled(false);
			_showReportHyperLabel.Visible = true;
			_pivotXtra.Visible = false;

			ThemeService themeService =
				(ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (themeService != null)
			{
				themeService.ThemeChanged += new EventHandler(ApplicationColorScheme_ThemeChanged);
			}

			ApplyColorScheme();
		}
		#endregion

		#region Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				ThemeService themeService =
					(ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				if (themeService != null)
				{
					// A new delegate on the same method and target compares equal, so this removes
					// the handler added in the constructor.
					themeService.ThemeChanged -= new EventHandler(ApplicationColorScheme_ThemeChanged);
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			this.components = new System.ComponentModel.Container();
			this._pivot = new ReportExportPanel();
			this._pivotXtra = new PivotReportForm(GetStatisticsDirectory());
			this._dateLabel = new System.Windows.Forms.Label();
			this._fromLabel = new System.Windows.Forms.Label();
			this._toLabel = new System.Windows.Forms.Label();
			this._showReportHyperLabel = new HyperLabel();
			this._startDateTimePicker = new ColoredDatePicker();
			this._endDateTimePicker = new ColoredDatePicker();
			this._showReportButton = new UltraButton();
			((System.ComponentModel.ISupportInitialize)(this._pivotXtra)).BeginInit();
			this.SuspendLayout();
			// 
			// _pivot
			// 
			this._pivot.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._pivot.Dock = System.Windows.Forms.DockStyle.Top;
			this._pivot.Name = "StatisticsTopPanel";
			this._pivot.Size = new System.Drawing.Size(292, 15);
			this._pivot.TabIndex = 0;
			this._pivot.Controls.Add(this._dateLabel);
			this._pivot.Controls.Add(this._fromLabel);
			this._pivot.Controls.Add(this._toLabel);

			this._pivot.Controls.Add(this._startDateTimePicker);
			this._pivot.Controls.Add(this._endDateTimePicker);
			this._pivot.Controls.Add(this._showReportButton);
			// 
			// _pivotXtra
			// 
			this._pivotXtra.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this._pivotXtra.Cursor = Cursors.Arrow;
			this._pivotXtra.Location = new System.Drawing.Point(0, 64);
			this._pivotXtra.Name = "StatisticsPivotXtraGrid";
			this._pivotXtra.Size = new System.Drawing.Size(365, 472);
			this._pivotXtra.TabIndex = 3;
			// 
			// _dateLabel
			// 
			this._dateLabel.AutoSize = true;
			this._dateLabel.Location = new System.Drawing.Point(15, 15);
			this._dateLabel.Name = "DateLabel";
			this._dateLabel.Size = new System.Drawing.Size(100, 22);
			this._dateLabel.TabIndex = 1;
			this._dateLabel.Text = "&Date:";
			// 
			// _fromLabel
			// 
			this._fromLabel.AutoSize = true;
			this._fromLabel.Location = new System.Drawing.Point(15, 15);
			this._fromLabel.Name = "FromLabel";
			this._fromLabel.Size = new System.Drawing.Size(100, 22);
			this._fromLabel.TabIndex = 1;
			this._fromLabel.Text = "from";
			// 
			// _toLabel
			// 
			this._toLabel.AutoSize = true;
			this._toLabel.Location = new System.Drawing.Point(15, 15);
			this._toLabel.Name = "ToLabel";
			this._toLabel.Size = new System.Drawing.Size(100, 22);
			this._toLabel.TabIndex = 1;
			this._toLabel.Text = "to";
			// 
			// _showReportHyperLabel
			// 
			this._showReportHyperLabel.BackColor = System.Drawing.Color.Transparent;
			this._showReportHyperLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._showReportHyperLabel.Location = new System.Drawing.Point(15, 10);
			this._showReportHyperLabel.Name = "ShowReportHyperLabel";
			this._showReportHyperLabel.Size = new System.Drawing.Size(350, 25);
			this._showReportHyperLabel.TabIndex = 1;
			this._showReportHyperLabel.UseGdiPlus = false;
			this._showReportHyperLabel.Html = "<html><body><font color='black' face='tahoma' size='3'>Choose date range and press <b>Show Report</b>.</font></body></html>";
			// 
			// _startDateTimePicker
			// 
			this._startDateTimePicker.Format = DateTimePickerFormat.Short;
			this._startDateTimePicker.Location = new System.Drawing.Point(15, 236);
			this._startDateTimePicker.Name = "StartDateTimePicker";
			this._startDateTimePicker.Size = new System.Drawing.Size(100, 20);
			this._startDateTimePicker.TabIndex = 24;
			this._startDateTimePicker.ValueChanged += new System.EventHandler(this._startDateTimePicker_ValueChanged);
			// 
			// _endDateTimePicker
			// 
			this._endDateTimePicker.Format = DateTimePickerFormat.Short;
			this._endDateTimePicker.Location = new System.Drawing.Point(32, 236);
			this._endDateTimePicker.Name = "EndDateTimePicker";
			this._endDateTimePicker.Size = new System.Drawing.Size(100, 20);
			this._endDateTimePicker.TabIndex = 25;
			this._endDateTimePicker.ValueChanged += new System.EventHandler(this._endDateTimePicker_ValueChanged);
			// 
			// _showReportButton
			// 
			this._showReportButton.BackColor = System.Drawing.Color.Transparent;
			this._showReportButton.Name = "ShowReportButton";
			this._showReportButton.Location = new System.Drawing.Point(15, 62);
			this._showReportButton.Size = new System.Drawing.Size(95, 25);
			this._showReportButton.TabIndex = 26;
			this._showReportButton.Text = "Show &Report";
			this._showReportButton.Click += new System.EventHandler(this._showReportButton_Click);
			// 
			// StatisticsTab
			// 
			this.Controls.Add(this._pivot);
			this.Controls.Add(this._pivotXtra);
			this.Controls.Add(this._showReportHyperLabel);
			this.Name = "EEStatisticsTabUserControl";
			this.Size = new System.Drawing.Size(248, 264);
			this.Resize += new System.EventHandler(this.StatisticsTab_Resize);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			((System.ComponentModel.ISupportInitialize)(this._pivotXtra)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void Pivot_ReportChanged(object sender, EventArgs e)
		{
			this._showReportHyperLabel_LinkClicked(false);
		}

		private void Pivot_ReportRefreshed(object sender, EventArgs e)
		{
			this._showReportHyperLabel_LinkClicked(true);
		}

		private void _startDateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			this.UpdateStatisticsPersistentValues();
		}

		private void _endDateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			this.HandleEndDateChanged();
		}

		private void _showReportButton_Click(object sender, EventArgs e)
		{
			this._showReportHyperLabel_LinkClicked(true);
		}

		private void StatisticsTab_Resize(object sender, EventArgs e)
		{
			// Layout is sized from the parent, so nothing is resized before the control has one.
			if (this.Parent != null)
			{
				this.ShowReportHyperLabelResize(this.Parent.Width, this.Parent.Height, true);
			}
		}
		internal void ShowStatisticsFile(string rule)
		{
			this._pivotXtra.ApplyLookAndFeel(rule);
		}
		/// <summary>
		/// Data is reloaded on every call; refreshData only decides whether a centred "Preparing
		/// Report..." window is shown while it runs.
		/// </summary>
		private void _showReportHyperLabel_LinkClicked(bool refreshData)
		{
			Application.DoEvents();
			SplashForm waitWindow = null;
			if (refreshData)
			{
				waitWindow = new SplashForm("Preparing Report...");
				Point p = this.Parent.PointToScreen(new Point(this.Parent.Left, this.Parent.Top));
				waitWindow.StartPosition = FormStartPosition.Manual;
				// Centres the wait window over the parent, e.g. a parent 800 wide and window 300
				// wide gives Left = p.X + 250.
				waitWindow.Left = p.X + (this.Parent.Width - waitWindow.Width) / 2;
				waitWindow.Top = p.Y + (this.Parent.Height - waitWindow.Height) / 2;
				waitWindow.Show();
			}
			Application.DoEvents();

			this.Cursor = Cursors.WaitCursor;
			try
			{
				try
				{
					StatisticsStore store = new StatisticsStore();
					DataTable table = store.GetStatisticsRules();
					if (table != null)
					{
						// The Date column is built from the Year, Month and Day columns. An
						// invalid combination makes the DateTime constructor throw; that is caught
						// below, so DataSource keeps its previous value.
						DataColumn dateTimeColumn = new DataColumn("Date", typeof(DateTime));
						table.Columns.Add(dateTimeColumn);
						DataRowCollection rows = table.Rows;
						int count = rows.Count;
						for (int i = 0; i < count; i++)
						{
							DataRow row = rows[i];
							int year = Convert.ToInt32(row["Year"].ToString());
							int month = Convert.ToInt32(row["Month"].ToString());
							int day = Convert.ToInt32(row["Day"].ToString());
							DateTime cDateTime;
							cDateTime = new DateTime(year, month, day);
							row["Date"] = cDateTime;
						}
						DataView dataview = table.DefaultView;
						// The formatted picker values drop the time of day and the built dates are
						// at midnight, so both ends are inclusive. For example, a range of 01/01
						// to 03/15 keeps rows dated 03/15.
						dataview.RowFilter = "Date >= '" + this._startDateTimePicker.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "' AND Date <= '" + this._endDateTimePicker.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "'";
						this._pivotXtra.DataSource = dataview;
					}
					else
					{
						// Binding null makes the check below show the no-statistics message
						// instead of the grid.
						this._pivotXtra.DataSource = table;
					}
				}
				catch (Exception ex)
				{
					// The exception is logged and swallowed, and the method goes on to the
					// visibility step with whatever DataSource already holds.
					IHandledExceptionService ihes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					ihes.LogExceptionHandler(ex);
				}

				Application.DoEvents();

				if (this._pivotXtra.DataSource != null)
				{
					// The grid only becomes visible when a source is bound; otherwise the label
					// returns with the no-statistics message in the theme colour.
					this._pivotXtra.ConfigureFieldLayout();

					if (!this._pivotXtra.Visible)
					{
						this._showReportHyperLabel.Visible = false;
						this._pivotXtra.Visible = true;
					}

					this._pivot.SetButtonsEnabled(true);
				}
				else
				{
					this._pivot.SetButtonsEnabled(false);
					this._showReportHyperLabel.Html = this.FormatMessage(NO_STATISTICS_MESSAGE);
					this._showReportHyperLabel.Visible = true;
					this._pivotXtra.Visible = false;
				}
			}
			finally
			{
				if (refreshData)
				{
					// waitWindow is non-null exactly when refreshData is true, so this closes the
					// window shown above.
					waitWindow.Close();
				}
				this.Cursor = Cursors.Default;
			}
		}

		private void ShowReportHyperLabelResize(int width, int height, bool adjust)
		{
			if (adjust)
			{
				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (gridService != null)
				{
					if (gridService.SolutionView() != null)
					{
						// The strip height is the solution view's group-by box width plus 22, and
						// the pickers are centred on the line three quarters down. For example, a
						// height of 40 and a picker height of 20 give top 30 - 10 - 2 = 18, with
						// the date label 5 pixels lower at 23.
						int size = gridService.SolutionView().GetGroupByBoxWidth() + 22;
						this._pivot.Height = size;
						this._dateLabel.Location = new Point(this._dateLabel.Left, this._pivot.Height / 4 * 3
							- this._startDateTimePicker.Height / 2 - 2 + 5);
						// The start picker lines up with the panel's ComboBoxLeft; the "from"
						// label sits just left of it, and the "to" label, end picker and button
						// follow to the right.
						this._fromLabel.Location = new Point(this._pivot.ComboBoxLeft - this._fromLabel.Width - 2, this._dateLabel.Top);
						this._startDateTimePicker.Location = new Point(this._pivot.ComboBoxLeft, this._pivot.Height / 4 * 3
							- this._startDateTimePicker.Height / 2 - 2);
						this._toLabel.Location = new Point(this._startDateTimePicker.Location.X + this._startDateTimePicker.Width + 10,
							this._fromLabel.Top);
						this._endDateTimePicker.Location = new Point(this._toLabel.Left + this._toLabel.Width + 2,
							this._startDateTimePicker.Top);
						this._showReportButton.Left = this._endDateTimePicker.Left + this._endDateTimePicker.Width + 12;
						this._showReportButton.Top = this._endDateTimePicker.Top - 1;
						this._showReportHyperLabel.Location = new Point(this._showReportHyperLabel.Left, size + 10);
					}
				}
			}
			// The grid always fills the area below the strip, even when adjust is false or the
			// grid service is missing.
			this._pivotXtra.Location = new Point(0, this._pivot.Height);
			this._pivotXtra.Size = new Size(width, height - this._pivot.Height);
		}

		private void RecalculateDateRange()
		{
			DateTime currentDate = DateTime.Now;
			IPropertyService ips = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			// The stored start date must be in yyyy-MM-dd form or ParseExact throws. Without a
			// stored value it defaults to January 1 of the current year.
			this._startDateTimePicker.Value = DateTime.ParseExact(ips.GetProperty(
				INIT_START_DATE_PROPERTY, new DateTime(currentDate.Year, 1, 1).ToString("yyyy-MM-dd")),
				"yyyy-MM-dd", CultureInfo.InvariantCulture);
			// Round-tripping through the date string drops the time, so the end date is today at
			// midnight.
			this._endDateTimePicker.Value = DateTime.ParseExact(currentDate.ToString("yyyy-MM-dd"),
				"yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		private void UpdateStatisticsPersistentValues()
		{
			IPropertyService ips = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			// Only the start date is persisted; the end date is reset to today whenever the tab is
			// constructed.
			ips.SetProperty(INIT_START_DATE_PROPERTY,
				this._startDateTimePicker.Value.ToString("yyyy-MM-dd"));
		}

		private void HandleEndDateChanged()
		{
		}

		private void ApplicationColorScheme_ThemeChanged(object sender, System.EventArgs e)
		{
			this.ApplyColorScheme();
		}

		private void ApplyColorScheme()
		{
			ThemeService acss = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			this.ForeColor = acss.GetPlainTextForeColor();
			this.BackColor = acss.GetPlainTextBackColor();
			// For the listed Constants.Version values, the back colour comes from the themed
			// window colour instead of the plain text back colour.
			if (Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0"
				|| Constants.Version == "15.0")
			{
				this.BackColor = acss.GetThemedSysColor(System.Drawing.SystemColors.Window);
			}
			this._pivot.BackColor = acss.GetGroupBoxBackColor();
			if (Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0"
				|| Constants.Version == "15.0")
			{
				// App styling is turned off so the explicit Appearance colours below take effect
				// on the button.
				this._showReportButton.UseAppStyling = false;
				this._showReportButton.Appearance.ForeColor = acss.GetPlainTextForeColor();
				this._showReportButton.Appearance.BackColor = acss.GetButtonFaceColor();
				this._showReportButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;

				this._startDateTimePicker.ForeColor = acss.GetPlainTextForeColor();
				this._startDateTimePicker.BackColor = acss.GetPlainTextBackColor();

				this._startDateTimePicker.CalendarForeColor = acss.GetPlainTextForeColor();
				this._startDateTimePicker.CalendarMonthBackground = acss.GetPlainTextBackColor();
				this._startDateTimePicker.CalendarTitleForeColor = acss.GetPlainTextForeColor();
				this._startDateTimePicker.CalendarTitleBackColor = acss.GetPlainTextBackColor();

				this._endDateTimePicker.ForeColor = acss.GetPlainTextForeColor();
				this._endDateTimePicker.BackColor = acss.GetPlainTextBackColor();

				this._endDateTimePicker.CalendarForeColor = acss.GetPlainTextForeColor();
				this._endDateTimePicker.CalendarMonthBackground = acss.GetPlainTextBackColor();
				this._endDateTimePicker.CalendarTitleForeColor = acss.GetPlainTextForeColor();
				this._endDateTimePicker.CalendarTitleBackColor = acss.GetPlainTextBackColor();
			}
			// Whenever the label holds the no-statistics message, it is replaced with the same
			// message in the new foreground colour.
			String temp = this._showReportHyperLabel.Html;
			if (temp != null)
			{
				if (temp.IndexOf("No statistics available yet.", StringComparison.Ordinal) >= 0)
				{
					this._showReportHyperLabel.Html = this.FormatMessage(
						NO_STATISTICS_MESSAGE);
				}
			}
		}
		/// <summary>
		/// Creates the folder on demand. Since InitializeComponent and the constructor both call
		/// GetStatisticsDirectory, building the tab ensures Pivot\Statistics exists.
		/// </summary>
		private static string GetPivotDirectory()
		{
			string directoryName = Constants.ApplicationDirectory;
			string pivotDirectory = System.IO.Path.Combine(
				directoryName, PIVOT_DIRECTORY_NAME);
			if (!System.IO.Directory.Exists(pivotDirectory))
			{
				System.IO.Directory.CreateDirectory(pivotDirectory);
			}
			return pivotDirectory;
		}
		private static string GetStatisticsDirectory()
		{
			string pivotDirectory = GetPivotDirectory();
			string statisticsDirectory = System.IO.Path.Combine(
				pivotDirectory, STATISTICS_DIRECTORY_NAME);
			if (!System.IO.Directory.Exists(statisticsDirectory))
			{
				System.IO.Directory.CreateDirectory(statisticsDirectory);
			}
			return statisticsDirectory;
		}
		private string FormatMessage(string message)
		{
			ThemeService acss = (ThemeService)
				ServiceManager.Services.GetService(typeof(ThemeService));
			Color color = acss.GetPlainTextForeColor();

			// Turns the colour into a hex string and substitutes it for {0}, e.g. RGB (0, 128,
			// 255) gives #0080FF.
			return String.Format(
				CultureInfo.InvariantCulture,
				message,
				"#" +
				color.R.ToString("X2") +
				color.G.ToString("X2") +
				color.B.ToString("X2"));
		}
		#endregion

		/// <summary>
		/// A date picker that keeps a solid brush matching its BackColor and uses it to paint its
		/// own background on erase.
		/// </summary>
		private sealed class ColoredDatePicker : DateTimePicker
		{
			System.Drawing.SolidBrush brush;

			public ColoredDatePicker()
				: base()
			{
				this.brush = new SolidBrush(System.Drawing.SystemColors.ButtonFace);
			} // .ctor

			public override System.Drawing.Color BackColor
			{
				get
				{
					return base.BackColor;
				}
				set
				{
					// The old brush is disposed before a new one is made for the new colour, and
					// Invalidate triggers a repaint with it.
					if (this.brush != null)
					{
						this.brush.Dispose();
					} // if
					base.BackColor = value;
					this.brush = new System.Drawing.SolidBrush(value);
					this.Invalidate();
				}
			} // BackColor

			protected override void WndProc(ref Message m)
			{
				switch (m.Msg)
				{
					case 0x0014:  // Windows message WM_ERASEBKGND.

						// For this message WParam carries the device context to paint on. The
						// message is not passed to the base, so the default erase does not paint
						// over the fill.
						Graphics g = Graphics.FromHdc(m.WParam);
						g.FillRectangle(this.brush, this.ClientRectangle);
						g.Dispose();

						break;
					default:
						base.WndProc(ref m);
						break;
				} // switch
			} // WndProc
		} // class ColoredDatePicker
	} // class StatisticsTab
} // namespace Analysis
