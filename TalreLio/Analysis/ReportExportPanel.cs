/*
 * Provides the toolbar panel above a ThemedPivotGrid that lets the user pick a report or saved
 * view, save the grid layout as a view, export, print and request a refresh. LoadReports must be
 * called first. It stores the grid, the views directory and the export file-name format, fills the
 * combo box or the list box with report names plus the .xml views in that directory, and hooks the
 * selection handler. Choosing an entry writes its name into the grid's SkinName and raises
 * ReportChanged, and Refresh raises ReportRefreshed for the host. Exports run on the UI thread
 * while a second thread shows a progress window, and the two coordinate through the exportFinished
 * flag.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Analysis
{
	internal sealed class ReportExportPanel : Panel
	{
		/// <summary>
		/// Composite format for the question shown after an export; {0} receives the full path of
		/// the written file.
		/// </summary>
		private const string SavedMessage = "Data was saved.\n\nFile: {0}\n\nDo you want to open it?";
		private Label reportsLabel;
		private ImageComboBoxEdit reportsComboBox;
		private ImageListBoxControl reportsListBox;
		private UltraButton saveViewButton;
		private UltraButton exportButton;
		private UltraButton printPreviewButton;
		private UltraButton refreshButton;
		private Container components;
		/// <summary>
		/// Set only by LoadReports; until then ExportReport returns without doing anything.
		/// </summary>
		private ThemedPivotGrid pivotGrid;
		/// <summary>
		/// Folder where saved views are written as .xml and from which LoadSavedViews reads them;
		/// while null, Save View still shows its dialog but writes nothing.
		/// </summary>
		private string viewsDirectory;
		/// <summary>
		/// Composite format for the suggested export name: {0} gets the open solution's name and
		/// {1} the lower-cased format key, so "{0}_data.{1}" with a solution named Sales suggests
		/// "Sales_data.pdf" for a PDF export.
		/// </summary>
		private string fileNameFormat;
		private Thread progressThread;
		/// <summary>
		/// Written by StopProgress on the UI thread and polled by ShowProgress on progressThread;
		/// it is reset to false before each new progress thread starts.
		/// </summary>
		private bool exportFinished;
		private bool useFixedFileName;
		private bool useListBox;

		public ReportExportPanel()
		{
			InitializeComponent();
			// Subscribes to theme changes only when the service is registered, then applies the
			// current colors at once so the panel starts out themed.
			ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (themeService != null)
			{
				themeService.ThemeChanged += new EventHandler(HandleThemeChanged);
			}
			ApplyThemeColors();
		}

		public event EventHandler ReportChanged;

		public event EventHandler ReportRefreshed;

		/// <summary>
		/// Reads the selection from whichever control is in use, so callers need not know whether
		/// list mode is on.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				if (useListBox)
				{
					return reportsListBox.SelectedIndex;
				}
				return reportsComboBox.SelectedIndex;
			}
		}

		/// <summary>
		/// These position getters report where LayoutControls last placed the selector and buttons,
		/// so code outside the panel can line up with them.
		/// </summary>
		public int ComboBoxLeft
		{
			get
			{
				return reportsComboBox.Left;
			}
		}

		public int SaveViewButtonLeft
		{
			get
			{
				return saveViewButton.Left;
			}
		}

		public int ComboBoxTop
		{
			get
			{
				return reportsComboBox.Top;
			}
		}

		public int ComboBoxHeight
		{
			get
			{
				return reportsComboBox.Height;
			}
		}

		/// <summary>
		/// Right edge of the Refresh button, Left plus Width; a button at Left 500 with Width 75
		/// gives 575.
		/// </summary>
		public int ButtonsRight
		{
			get
			{
				return refreshButton.Left + refreshButton.Width;
			}
		}

		/// <summary>
		/// Must be set before LoadReports, which reads it to choose the control to fill and the
		/// event to hook. Setting true hides the combo and shows the list box; setting false leaves
		/// visibility unchanged.
		/// </summary>
		public bool UseListBox
		{
			get
			{
				return useListBox;
			}
			set
			{
				useListBox = value;
				if (useListBox)
				{
					reportsComboBox.Visible = false;
					reportsListBox.Visible = true;
				}
			}
		}

		/// <summary>
		/// Fixed-file-name mode hides Refresh, suggests only the bare format key as the export
		/// name, uses the quarter-height layout without Refresh, and changes the mode passed to
		/// SaveViewForm in combo mode.
		/// </summary>
		public bool UseFixedFileName
		{
			get
			{
				return useFixedFileName;
			}
			set
			{
				useFixedFileName = value;
				if (useFixedFileName)
				{
					refreshButton.Visible = false;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// A freshly created delegate compares equal to the one added in the constructor
				// because delegates match by target and method, so this detaches the handler and
				// the theme service no longer references the panel.
				ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				if (themeService != null)
				{
					themeService.ThemeChanged -= new EventHandler(HandleThemeChanged);
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Every child starts at (15, 15) and gets its real position only from LayoutControls; the
		/// list box starts hidden, and Resize is wired to relayout.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			reportsLabel = new Label();
			reportsComboBox = new ImageComboBoxEdit();
			reportsListBox = new ImageListBoxControl();
			saveViewButton = new UltraButton();
			exportButton = new UltraButton();
			printPreviewButton = new UltraButton();
			refreshButton = new UltraButton();
			((ISupportInitialize)reportsComboBox.Properties).BeginInit();
			SuspendLayout();
			reportsLabel.AutoSize = true;
			reportsLabel.Location = new Point(15, 15);
			reportsLabel.Name = "ReportsLabel";
			reportsLabel.Size = new Size(100, 22);
			reportsLabel.TabIndex = 1;
			reportsLabel.Text = "Select &Report:";
			reportsComboBox.Location = new Point(125, 15);
			reportsComboBox.Name = "ReportsComboBox";
			reportsComboBox.Size = new Size(165, 22);
			reportsComboBox.TabIndex = 1;
			reportsComboBox.EditValue = 0;
			reportsComboBox.LookAndFeel.SetDefaultStyle();
			reportsComboBox.Properties.Buttons.AddRange(new EditorButton[]
			{
				new EditorButton(ButtonPredefines.Combo)
			});
			reportsListBox.Location = new Point(125, 15);
			reportsListBox.Name = "ReportsListBox";
			reportsListBox.Size = new Size(165, 50);
			reportsListBox.TabIndex = 1;
			reportsListBox.LookAndFeel.SetDefaultStyle();
			reportsListBox.Visible = false;
			saveViewButton.BackColor = SystemColors.Control;
			saveViewButton.Name = "SaveViewButton";
			saveViewButton.Location = new Point(15, 15);
			saveViewButton.Size = new Size(85, 25);
			saveViewButton.TabIndex = 2;
			saveViewButton.Text = "&Save View";
			saveViewButton.Click += new EventHandler(HandleSaveViewClick);
			exportButton.BackColor = SystemColors.Control;
			exportButton.Location = new Point(15, 15);
			exportButton.Name = "ExportButton";
			exportButton.Size = new Size(120, 25);
			exportButton.TabIndex = 3;
			exportButton.Text = "E&xport To Excel";
			exportButton.Click += new EventHandler(HandleExportClick);
			printPreviewButton.BackColor = SystemColors.Control;
			printPreviewButton.Name = "PrintPreviewButton";
			printPreviewButton.Location = new Point(15, 15);
			printPreviewButton.Size = new Size(75, 25);
			printPreviewButton.TabIndex = 4;
			printPreviewButton.Text = "&Print";
			printPreviewButton.Click += new EventHandler(HandlePrintClick);
			refreshButton.BackColor = SystemColors.Control;
			refreshButton.Name = "RefreshButton";
			refreshButton.Location = new Point(15, 15);
			refreshButton.Size = new Size(75, 25);
			refreshButton.TabIndex = 5;
			refreshButton.Text = "&Refresh";
			refreshButton.Click += new EventHandler(HandleRefreshClick);
			BackColor = SystemColors.ButtonShadow;
			BorderStyle = System.Windows.Forms.BorderStyle.None;
			Dock = DockStyle.Top;
			Name = "BaseTabTopPanel";
			Size = new Size(248, 264);
			TabIndex = 0;
			Controls.Add(reportsLabel);
			Controls.Add(reportsComboBox);
			Controls.Add(reportsListBox);
			Controls.Add(saveViewButton);
			Controls.Add(exportButton);
			Controls.Add(printPreviewButton);
			Controls.Add(refreshButton);
			Resize += new EventHandler(HandleResize);
			((ISupportInitialize)reportsComboBox.Properties).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// Positions come from this panel's own Height and flow left to right from the label: 10 px
		/// after the label, 8 px gaps, 16 px before Export, 32 px before Refresh, with buttons 2 px
		/// above the selector. Nothing moves when relayout is false.
		/// </summary>
		public void LayoutControls(int width, int height, bool relayout)
		{
			if (relayout)
			{
				int top;
				if (!useFixedFileName && !useListBox)
				{
					// Centers the combo vertically: with Height 40 and combo Height 22, top is 20
					// - 11 = 9, the label goes to 14 and the buttons to 7.
					top = Height / 2 - reportsComboBox.Height / 2;
					reportsLabel.Location = new Point(reportsLabel.Left, top + 5);
					reportsComboBox.Location = new Point(reportsLabel.Left + reportsLabel.Width + 10, top);
					reportsListBox.Location = new Point(reportsLabel.Left + reportsLabel.Width + 10, top);
					saveViewButton.Location = new Point(reportsComboBox.Left + reportsComboBox.Width + 8, top - 2);
					exportButton.Location = new Point(saveViewButton.Left + saveViewButton.Width + 16, top - 2);
					printPreviewButton.Location = new Point(exportButton.Left + exportButton.Width + 8, top - 2);
					refreshButton.Location = new Point(printPreviewButton.Left + printPreviewButton.Width + 32, top - 2);
					return;
				}
				int listTop;
				if (useListBox)
				{
					// List mode places the row near the top quarter instead of the middle: with
					// Height 80 and combo Height 22, listTop is 20 - 11 + 4 = 13, and the 50 px
					// list box starts one pixel higher.
					listTop = Height / 4 - reportsComboBox.Height / 2 + 4;
					reportsLabel.Top = listTop + 3;
					reportsComboBox.Location = new Point(reportsLabel.Left + reportsLabel.Width + 10, listTop);
					reportsListBox.Location = new Point(reportsLabel.Left + reportsLabel.Width + 10, listTop - 1);
					saveViewButton.Location = new Point(reportsComboBox.Left + reportsComboBox.Width + 8, listTop - 2);
					exportButton.Location = new Point(saveViewButton.Left + saveViewButton.Width + 16, listTop - 2);
					printPreviewButton.Location = new Point(exportButton.Left + exportButton.Width + 8, listTop - 2);
					refreshButton.Location = new Point(printPreviewButton.Left + printPreviewButton.Width + 32, listTop - 2);
					return;
				}
				// Same quarter-height rule as list mode, but the list box and the hidden Refresh
				// button keep their positions.
				int fixedTop = Height / 4 - reportsComboBox.Height / 2 + 4;
				reportsLabel.Top = fixedTop + 5;
				reportsComboBox.Location = new Point(reportsLabel.Left + reportsLabel.Width + 10, fixedTop);
				saveViewButton.Location = new Point(reportsComboBox.Left + reportsComboBox.Width + 8, fixedTop - 2);
				exportButton.Location = new Point(saveViewButton.Left + saveViewButton.Width + 16, fixedTop - 2);
				printPreviewButton.Location = new Point(exportButton.Left + exportButton.Width + 8, fixedTop - 2);
			}
		}

		/// <summary>
		/// Relayouts on each resize once the panel has a parent; the parent's size is passed along,
		/// but LayoutControls places controls from this panel's Height.
		/// </summary>
		private void HandleResize(object sender, EventArgs e)
		{
			if (Parent != null)
			{
				LayoutControls(Parent.Width, Parent.Height, true);
			}
		}

		/// <summary>
		/// Hooked by LoadReports in combo mode only after the initial selection is made, so loading
		/// raises no ReportChanged.
		/// </summary>
		private void HandleComboSelectedIndexChanged(object sender, EventArgs e)
		{
			Application.DoEvents();
			// Freezes redraw of the parent window while the grid switches report, and the finally
			// releases the lock even when a ReportChanged handler throws.
			bool locked = NativeMethods.LockWindowUpdate(Parent.Handle);
			try
			{
				// The entry's description, a report or saved view name, goes into the grid's
				// SkinName before the event fires, so handlers can read the choice from the grid.
				pivotGrid.SkinName = reportsComboBox.Properties.Items[reportsComboBox.SelectedIndex].Description;
				OnReportChanged();
			}
			finally
			{
				bool unlocked = NativeMethods.LockWindowUpdate(IntPtr.Zero);
			}
		}

		/// <summary>
		/// List-mode counterpart: a double-click, not a selection change, commits the choice, and
		/// the item text becomes the SkinName.
		/// </summary>
		private void HandleListBoxDoubleClick(object sender, EventArgs e)
		{
			Application.DoEvents();
			bool locked = NativeMethods.LockWindowUpdate(Parent.Handle);
			try
			{
				pivotGrid.SkinName = reportsListBox.Items[reportsListBox.SelectedIndex].ToString();
				OnReportChanged();
			}
			finally
			{
				bool unlocked = NativeMethods.LockWindowUpdate(IntPtr.Zero);
			}
		}

		/// <summary>
		/// The dialog returns the entered name with .xml appended, or null on cancel. The layout is
		/// written into viewsDirectory, then the name is found or added in the selector and
		/// selected; a view named Weekly is saved as Weekly.xml and listed as Weekly.
		/// </summary>
		private void HandleSaveViewClick(object sender, EventArgs e)
		{
			try
			{
				string text = ShowSaveViewDialog();
				if (viewsDirectory != null)
				{
					if (text != null)
					{
						pivotGrid.SaveLayoutToXml(Path.Combine(viewsDirectory, text));
						string value = Path.GetFileNameWithoutExtension(text);
						int num = -1;
						if (useListBox)
						{
							for (int i = 0; i < reportsListBox.Items.Count; i++)
							{
								if (string.Equals(reportsListBox.Items[i].ToString(), value))
								{
									num = i;
									break;
								}
							}
						}
						else
						{
							for (int j = 0; j < reportsComboBox.Properties.Items.Count; j++)
							{
								if (string.Equals(reportsComboBox.Properties.Items[j].Description, value))
								{
									num = j;
									break;
								}
							}
						}
						// A new name goes at the end, so its index is the old count; in combo mode
						// the item's value is that same count.
						if (num == -1)
						{
							if (useListBox)
							{
								int newIndex = reportsListBox.Items.Add(value, -1);
								num = reportsListBox.Items.Count - 1;
							}
							else
							{
								int newIndex2 = reportsComboBox.Properties.Items.Add(new ImageComboBoxItem(value, reportsComboBox.Properties.Items.Count, -1));
								num = reportsComboBox.Properties.Items.Count - 1;
							}
						}
						// In combo mode a changed index goes through
						// HandleComboSelectedIndexChanged and raises ReportChanged; in list mode
						// setting the index triggers no handler of this panel.
						if (useListBox)
						{
							reportsListBox.SelectedIndex = num;
						}
						else
						{
							reportsComboBox.SelectedIndex = num;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while saving, including I/O errors, is reported through the message
				// service with a WinWrapper around the add-in's application object as owner.
				WinWrapper winWrapper = new WinWrapper();
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				winWrapper.applicationObject = ambienceAddInService.ApplicationObject;
				IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowError(winWrapper, ex.Message, Constants.ApplicationShortName);
			}
		}

		/// <summary>
		/// The Export button produces Excel, the same as the Excel toolbar entry.
		/// </summary>
		private void HandleExportClick(object sender, EventArgs e)
		{
			ExportReport("Microsoft Excel Document", "Microsoft Excel|*.xls", fileNameFormat, "XLS");
		}

		private void HandlePrintClick(object sender, EventArgs e)
		{
			try
			{
				pivotGrid.ShowPrintPreview();
			}
			catch (Exception ex)
			{
				WinWrapper winWrapper = new WinWrapper();
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				winWrapper.applicationObject = ambienceAddInService.ApplicationObject;
				IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowError(winWrapper, ex.Message, Constants.ApplicationShortName);
			}
		}

		private void HandleRefreshClick(object sender, EventArgs e)
		{
			OnReportRefreshed();
		}

		/// <summary>
		/// Maps toolbar keys to an export description, filter and format key; keys not listed do
		/// nothing.
		/// </summary>
		private void HandleExportToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			string key = e.Tool.Key;
			switch (key)
			{
				case "PdfButtonTool":
					ExportReport("PDF Document", "PDF Documents|*.pdf", fileNameFormat, "PDF");
					break;
				case "ExcelButtonTool":
					ExportReport("Microsoft Excel Document", "Microsoft Excel|*.xls", fileNameFormat, "XLS");
					break;
				case "RtfButtonTool":
					ExportReport("RTF Document", "RTF Documents|*.rtf", fileNameFormat, "RTF");
					break;
				case "TextButtonTool":
					ExportReport("Text Document", "Text Files|*.txt", fileNameFormat, "TXT");
					break;
			}
		}

		/// <summary>
		/// Stores the grid and settings and appends the given names, each combo item taking its
		/// array index as value. It then appends the saved views and preselects the entry matching
		/// the grid's current SkinName. Repeated calls add to the existing entries rather than
		/// replacing them. Buttons end disabled, so the host enables them through
		/// SetButtonsEnabled.
		/// </summary>
		public void LoadReports(ThemedPivotGrid grid, string[] reportNames, string directory, string fileFormat)
		{
			pivotGrid = grid;
			fileNameFormat = fileFormat;
			viewsDirectory = directory;
			Application.DoEvents();
			if (reportNames != null)
			{
				for (int i = 0; i < reportNames.Length; i++)
				{
					string item = reportNames[i];
					if (!useListBox)
					{
						int comboIndex = reportsComboBox.Properties.Items.Add(new ImageComboBoxItem(item, i, -1));
					}
					else
					{
						int listIndex = reportsListBox.Items.Add(item, -1);
					}
				}
			}
			LoadSavedViews(directory);
			// When no entry matches SkinName, nothing is preselected.
			if (!useListBox)
			{
				for (int j = 0; j < reportsComboBox.Properties.Items.Count; j++)
				{
					if (string.Equals(reportsComboBox.Properties.Items[j].Description, pivotGrid.SkinName))
					{
						reportsComboBox.SelectedIndex = j;
						break;
					}
				}
				reportsComboBox.SelectedIndexChanged += new EventHandler(HandleComboSelectedIndexChanged);
			}
			else
			{
				for (int k = 0; k < reportsListBox.Items.Count; k++)
				{
					if (string.Equals(reportsListBox.Items[k].ToString(), pivotGrid.SkinName))
					{
						reportsListBox.SelectedIndex = k;
						break;
					}
				}
				reportsListBox.DoubleClick += new EventHandler(HandleListBoxDoubleClick);
			}
			reportsComboBox.LookAndFeel.SetDefaultStyle();
			reportsListBox.LookAndFeel.SetDefaultStyle();
			SetButtonsEnabled(false);
		}

		public void SetButtonsEnabled(bool enabled)
		{
			saveViewButton.Enabled = enabled;
			exportButton.Enabled = enabled;
			printPreviewButton.Enabled = enabled;
			refreshButton.Enabled = enabled;
		}

		private void OnReportChanged()
		{
			if (ReportChanged != null)
			{
				ReportChanged(this, EventArgs.Empty);
			}
		}

		private void OnReportRefreshed()
		{
			if (ReportRefreshed != null)
			{
				ReportRefreshed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Builds a suggested name and asks for a path. It then exports on the UI thread while
		/// ShowProgress shows a window on its own thread, and finally offers to open the file. A
		/// cancelled dialog yields an empty string and stops here.
		/// </summary>
		private void ExportReport(string documentName, string filter, string nameFormat, string format)
		{
			if (pivotGrid == null)
			{
				return;
			}
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			string fileName = string.Empty;
			if (useFixedFileName)
			{
				// Fixed mode suggests only the format key, for example "XLS", with no solution
				// name.
				fileName = format;
			}
			else
			{
				CultureInfo provider = CultureInfo.CurrentCulture;
				string formatString = nameFormat;
				object[] array = new object[2];
				// This branch reads the open solution's name, so it expects a solution to be open.
				array[0] = projectService.CurrentOpenSolution.Name;
				array[1] = format.ToLowerInvariant();
				fileName = string.Format(provider, formatString, array);
			}
			string filePath = ShowSaveFileDialog(documentName, filter, fileName);
			if (filePath != null)
			{
				if (filePath.Length > 0)
				{
					// Reset before the new thread starts so ShowProgress does not see the previous
					// export's true value and return at once.
					exportFinished = false;
					progressThread = new Thread(new ThreadStart(ShowProgress));
					progressThread.Start();
					Cursor current = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
					Application.DoEvents();
					// Gives the progress thread 400 ms to create and show its window before the
					// export occupies this thread.
					Thread.Sleep(400);
					try
					{
						// The format key picks the grid's matching export method; the caller
						// supplies it together with the matching filter.
						switch (format)
						{
							case "HTML":
								pivotGrid.ExportToHtml(filePath);
								break;
							case "MHT":
								pivotGrid.ExportToMht(filePath);
								break;
							case "PDF":
								pivotGrid.ExportToPdf(filePath);
								break;
							case "XLS":
								pivotGrid.ExportToXls(filePath);
								break;
							case "RTF":
								pivotGrid.ExportToRtf(filePath);
								break;
							case "TXT":
								pivotGrid.ExportToText(filePath);
								break;
						}
					}
					finally
					{
						// StopProgress must run before AskToOpenFile, also when an export throws:
						// it sets the flag the progress loop polls and joins that thread, so the
						// wait window closes before the question box shows.
						StopProgress();
						Cursor.Current = current;
					}
					AskToOpenFile(filePath);
				}
			}
		}

		/// <summary>
		/// Runs on progressThread. It creates the progress form there and pumps that thread's
		/// messages every 100 ms until exportFinished is set, then closes the form. If the flag is
		/// already set when the thread starts, no window is created, and exceptions in the loop are
		/// swallowed so the form still closes.
		/// </summary>
		private void ShowProgress()
		{
			if (exportFinished)
			{
				return;
			}
			WinWrapper owner = new WinWrapper();
			IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			owner.applicationObject = ambienceAddInService.ApplicationObject;
			ExportProgressForm progressForm = new ExportProgressForm(FindForm());
			progressForm.Show(owner);
			try
			{
				while (!exportFinished)
				{
					Application.DoEvents();
					Thread.Sleep(100);
				}
			}
			catch
			{
			}
			progressForm.Close();
		}

		/// <summary>
		/// Join blocks the UI thread until ShowProgress leaves its loop and closes the form, which
		/// can take up to one 100 ms poll.
		/// </summary>
		private void StopProgress()
		{
			exportFinished = true;
			progressThread.Join();
		}

		/// <summary>
		/// Returns the chosen path, or an empty string on cancel or when anything throws, with
		/// exceptions passed to the handled-exception service. The dialog starts in the folder of
		/// the open solution's file when that folder exists and asks before overwriting.
		/// </summary>
		private string ShowSaveFileDialog(string documentName, string filter, string fileName)
		{
			try
			{
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				try
				{
					saveFileDialog.Title = string.Concat("Export To ", documentName);
					saveFileDialog.AddExtension = true;
					saveFileDialog.Filter = filter;
					saveFileDialog.CheckFileExists = false;
					saveFileDialog.FileName = fileName;
					if (projectService.CurrentOpenSolution != null && projectService.CurrentOpenSolution.Location != null && Directory.Exists(Path.GetDirectoryName(projectService.CurrentOpenSolution.Location)))
					{
						saveFileDialog.InitialDirectory = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
					}
					saveFileDialog.OverwritePrompt = true;
					WinWrapper iWin = new WinWrapper();
					IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
					iWin.applicationObject = ambienceAddInService.ApplicationObject;
					DialogResult dialogResult = saveFileDialog.ShowDialog(iWin);
					if (dialogResult == DialogResult.OK)
					{
						return saveFileDialog.FileName;
					}
				}
				finally
				{
					if (saveFileDialog != null)
					{
						saveFileDialog.Dispose();
					}
				}
			}
			catch (Exception e)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(e);
			}
			return string.Empty;
		}

		/// <summary>
		/// Shows SavedMessage with the path through the message service. On yes, the shell opens
		/// the file with its associated program, and a failure is logged and reported as an
		/// exclamation rather than an error.
		/// </summary>
		private void AskToOpenFile(string filePath)
		{
			WinWrapper iWin = new WinWrapper();
			IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			iWin.applicationObject = ambienceAddInService.ApplicationObject;
			IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
			IMessageService messageService2 = messageService;
			WinWrapper iWin2 = iWin;
			CultureInfo provider = CultureInfo.CurrentCulture;
			string format = SavedMessage;
			object[] array = new object[1];
			array[0] = filePath;
			if (messageService2.AskQuestion(iWin2, string.Format(provider, format, array), Constants.ApplicationShortName))
			{
				try
				{
					ProcessStartInfo processStartInfo = new ProcessStartInfo();
					processStartInfo.UseShellExecute = true;
					processStartInfo.FileName = filePath;
					processStartInfo.Verb = "Open";
					processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
					Process process = Process.Start(processStartInfo);
				}
				catch (Exception e)
				{
					IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.LogExceptionHandler(e);
					messageService.ShowExclamation(iWin, "Cannot find an application on your system suitable for openning the file with exported data.", Constants.ApplicationShortName);
				}
			}
		}

		/// <summary>
		/// Copies every entry name into an array for SaveViewForm, along with the current selection
		/// and a mode: 3 in list mode, 4 in combo mode, 2 in combo mode with a fixed file name.
		/// Returns the entered name plus .xml, or null when the dialog is not confirmed.
		/// </summary>
		private string ShowSaveViewDialog()
		{
			StringCollection stringCollection = new StringCollection();
			int mode = 0;
			int count = 0;
			if (useListBox)
			{
				mode = 3;
				count = reportsListBox.Items.Count;
				for (int k = 0; k < count; k++)
				{
					stringCollection.Add(reportsListBox.Items[k].ToString());
				}
			}
			else
			{
				mode = 4;
				count = reportsComboBox.Properties.Items.Count;
				for (int l = 0; l < count; l++)
				{
					stringCollection.Add(reportsComboBox.Properties.Items[l].Description);
				}
				if (useFixedFileName)
				{
					mode = 2;
				}
			}
			string[] array = (string[])Array.CreateInstance(typeof(string), count);
			stringCollection.CopyTo(array, 0);
			SaveViewForm saveViewForm = new SaveViewForm(array, SelectedIndex, mode);
			try
			{
				WinWrapper iWin = new WinWrapper();
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				iWin.applicationObject = ambienceAddInService.ApplicationObject;
				if (saveViewForm.ShowDialog(iWin) == DialogResult.OK)
				{
					return string.Concat(saveViewForm.NewViewName, ".xml");
				}
			}
			finally
			{
				if (saveViewForm != null)
				{
					saveViewForm.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Adds one entry per .xml file, named without its extension, and adds none when the
		/// directory is missing. Combo items take the running item count as their value, continuing
		/// after the report names.
		/// </summary>
		private void LoadSavedViews(string directory)
		{
			if (Directory.Exists(directory))
			{
				string[] files = Directory.GetFiles(directory, "*.xml");
				if (files != null)
				{
					for (int i = 0; i < files.Length; i++)
					{
						string file = files[i];
						if (!useListBox)
						{
							int comboIndex = reportsComboBox.Properties.Items.Add(new ImageComboBoxItem(Path.GetFileNameWithoutExtension(file), reportsComboBox.Properties.Items.Count, -1));
						}
						else
						{
							int listIndex = reportsListBox.Items.Add(Path.GetFileNameWithoutExtension(file), -1);
						}
					}
				}
			}
		}

		private void HandleThemeChanged(object sender, EventArgs e)
		{
			ApplyThemeColors();
		}

		/// <summary>
		/// Sets plain-text colors from the theme service. When Constants.Version equals one of the
		/// four listed strings, it also uses the themed control color as background and styles the
		/// selector and buttons directly, turning off app styling so those appearance colors take
		/// effect.
		/// </summary>
		private void ApplyThemeColors()
		{
			ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			ForeColor = themeService.GetPlainTextForeColor();
			BackColor = themeService.GetPlainTextBackColor();
			if (string.Equals(Constants.Version, "11.0") || string.Equals(Constants.Version, "12.0") || string.Equals(Constants.Version, "14.0") || string.Equals(Constants.Version, "15.0"))
			{
				BackColor = themeService.GetThemedSysColor(SystemColors.Control);
			}
			if (string.Equals(Constants.Version, "11.0") || string.Equals(Constants.Version, "12.0") || string.Equals(Constants.Version, "14.0") || string.Equals(Constants.Version, "15.0"))
			{
				saveViewButton.UseAppStyling = exportButton.UseAppStyling = printPreviewButton.UseAppStyling = refreshButton.UseAppStyling = false;
				reportsComboBox.ForeColor = themeService.GetPlainTextForeColor();
				reportsComboBox.BackColor = themeService.GetPlainTextBackColor();
				reportsListBox.ForeColor = themeService.GetPlainTextForeColor();
				reportsListBox.BackColor = themeService.GetPlainTextBackColor();
				saveViewButton.Appearance.ForeColor = exportButton.Appearance.ForeColor = printPreviewButton.Appearance.ForeColor = refreshButton.Appearance.ForeColor = themeService.GetPlainTextForeColor();
				saveViewButton.Appearance.BackColor = exportButton.Appearance.BackColor = printPreviewButton.Appearance.BackColor = refreshButton.Appearance.BackColor = themeService.GetButtonFaceColor();
				saveViewButton.ButtonStyle = exportButton.ButtonStyle = printPreviewButton.ButtonStyle = refreshButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
			}
		}
	}
}
