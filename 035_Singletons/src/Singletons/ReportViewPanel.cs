/*
 * Hosts a report selector (a combo box, or a list box when UseListBox is set) beside buttons that
 * save the current layout as a named view, export to Excel, show a print preview and request a
 * refresh. LoadReports stores the report, the views folder and the export name format, then fills
 * the selector with report names followed by the saved view files. Choosing an entry loads that
 * view into the report and raises Exported. During an export, a worker thread shows a progress
 * dialog and polls the shared exportCompleted flag while the UI thread writes the file;
 * CloseProgressDialog sets the flag and joins the worker.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

using DevExpress.XtraEditors.Controls;

using Infragistics.Win;
using Infragistics.Win.Misc;

namespace Singletons
{
	/// <summary>
	/// Top panel of a report tab: report and view selection, saving views, export, print and refresh.
	/// </summary>
	internal sealed class ReportViewPanel : UltraPanel
	{
		#region Instance Variables

		/// <summary>
		/// Format text for the question asked after an export; {0} is replaced with the full path
		/// of the exported file.
		/// </summary>
		private const string ExportedFileQuestion = "Data was saved.\n\nFile: {0}\n\nDo you want to open it?";

		private System.ComponentModel.Container components;

		private Infragistics.Win.Misc.UltraLabel viewLabel;
		private DevExpress.XtraEditors.ImageComboBoxEdit viewComboBox;
		private DevExpress.XtraEditors.ImageListBoxControl viewListBox;
		private Infragistics.Win.Misc.UltraButton saveViewButton;
		private Infragistics.Win.Misc.UltraButton exportButton;
		private Infragistics.Win.Misc.UltraButton printPreviewButton;
		private Infragistics.Win.Misc.UltraButton refreshButton;

		/// <summary>
		/// Set by LoadReports; the selection handlers, saving, print preview and export all act on
		/// this report.
		/// </summary>
		private ReportDocument report;
		/// <summary>
		/// When null, saving a view writes nothing, even after the user has named the view.
		/// </summary>
		private string viewsFolder;
		private string defaultExportFilename;
		/// <summary>
		/// Shared by ExportData and CloseProgressDialog: the worker runs until exportCompleted
		/// turns true, and CloseProgressDialog then joins it.
		/// </summary>
		private System.Threading.Thread exportWorkerThread;
		private bool exportCompleted = false;
		private bool refreshLocked = false;
		private bool useListBox = false;
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public ReportViewPanel()
		{
			// Controls must exist before ApplyStyles sets their style set names.
			InitializeComponent();

			// Without a theme service the panel keeps the styles applied here and never restyles.
			IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
			if(themeService != null)
				themeService.ThemeChanged += new EventHandler(ThemeChanged);

			ApplyStyles();
		}

		/// <summary>
		/// Releases the resources used by this panel.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();

				// Removing a new delegate works because delegates compare by target and method, so
				// this detaches the handler added in the constructor and the service no longer
				// calls ApplyStyles on a disposed panel.
				IThemeService2 themeService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
				if(themeService != null)
					themeService.ThemeChanged -= new EventHandler(ThemeChanged);
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Public Events

		/// <summary>
		/// Raised after a report view has been loaded.
		/// </summary>
		public event EventHandler Exported;

		/// <summary>
		/// Raised when the user asks for a refresh.
		/// </summary>
		public event EventHandler Refreshed;
		#endregion

		#region Public Properties

		/// <summary>
		/// Index of the selected report or view.
		/// </summary>
		public int SelectedIndex
		{
			// Reads whichever selector is active, so the index counts report names first and then
			// saved views, in the order LoadReports added them.
			get
			{
				if(useListBox)
					return viewListBox.SelectedIndex;
				return viewComboBox.SelectedIndex;
			}
		}

		public int ComboBoxLeft
		{
			get
			{
				return viewComboBox.Left;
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
				return viewComboBox.Top;
			}
		}

		public int ComboBoxWidth
		{
			get
			{
				return viewComboBox.Height;
			}
		}

		public int RefreshButtonRight
		{
			get
			{
				return refreshButton.Left + refreshButton.Width;
			}
		}

		/// <summary>
		/// Shows a list box instead of the combo box.
		/// </summary>
		public bool UseListBox
		{
			get
			{
				return useListBox;
			}
			set
			{
				// Only true swaps the visible selector; false stores the flag and leaves
				// visibility as it is. Set it before LoadReports, which fills only the control
				// chosen by this flag.
				useListBox = value;
				if(useListBox)
				{
					viewComboBox.Visible = false;
					viewListBox.Visible  = true;
				}
			}
		}

		/// <summary>
		/// Hides the refresh button.
		/// </summary>
		public bool RefreshLocked
		{
			get
			{
				return refreshLocked;
			}
			set
			{
				// As with UseListBox, only true changes visibility. The flag also changes the
				// layout, the suggested export name and the save dialog mode.
				refreshLocked = value;
				if(refreshLocked)
					refreshButton.Visible = false;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Arranges the controls of the panel.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="relayout"></param>
		public void LayoutControls(int width, int height, bool relayout)
		{
			// With relayout false nothing moves. Each branch centres the row vertically and then
			// places controls left to right with fixed gaps: 10 after the label, 8 after the
			// selector, 16 after Save View, 8 after Export and 32 before Refresh.
			if(relayout)
			{
				if(!refreshLocked && !useListBox)
				{
					// Example: a panel 40 high and a combo 22 high give top = 20 - 11 = 9, so the
					// label sits at 14 and the buttons at 7. With the label at left 15 and 100
					// wide, the combo starts at 125, Save at 298, Export at 399, Print at 527 and
					// Refresh at 634.
					int top = (this.Height / 2) - (this.viewComboBox.Height / 2);

					this.viewLabel.Location    = new System.Drawing.Point(this.viewLabel.Left, top + 5);
					this.viewComboBox.Location = new System.Drawing.Point(this.viewLabel.Left + this.viewLabel.Width + 10, top);
					this.viewListBox.Location  = new System.Drawing.Point(this.viewLabel.Left + this.viewLabel.Width + 10, top);

					this.saveViewButton.Location = new System.Drawing.Point(
						this.viewComboBox.Left + this.viewComboBox.Width + 8,
						top - 2);

					this.exportButton.Location = new System.Drawing.Point(
						this.saveViewButton.Left + this.saveViewButton.Width + 16,
						top - 2);

					this.printPreviewButton.Location = new System.Drawing.Point(
						this.exportButton.Left + this.exportButton.Width + 8,
						top - 2);

					this.refreshButton.Location = new System.Drawing.Point(
						this.printPreviewButton.Left + this.printPreviewButton.Width + 32,
						top - 2);
					return;
				}

				int diff;

				// With the list box, the row is placed near the upper quarter. Example: height 80
				// and combo height 22 give diff = 20 - 11 + 4 = 13.
				if(useListBox)
				{
					diff = (this.Height / 4)
						- (this.viewComboBox.Height / 2) + 4;

					this.viewLabel.Top         = diff + 3;
					this.viewComboBox.Location = new System.Drawing.Point(this.viewLabel.Left + this.viewLabel.Width + 10, diff);
					this.viewListBox.Location  = new System.Drawing.Point(this.viewLabel.Left + this.viewLabel.Width + 10, diff - 1);

					this.saveViewButton.Location = new System.Drawing.Point(
						this.viewComboBox.Left + this.viewComboBox.Width + 8,
						diff - 2);

					this.exportButton.Location = new System.Drawing.Point(
						this.saveViewButton.Left + this.saveViewButton.Width + 16,
						diff - 2);

					this.printPreviewButton.Location = new System.Drawing.Point(
						this.exportButton.Left + this.exportButton.Width + 8,
						diff - 2);

					this.refreshButton.Location = new System.Drawing.Point(
						this.printPreviewButton.Left + this.printPreviewButton.Width + 32,
						diff - 2);
					return;
				}

				// Refresh is locked here and the combo box is in use, so the hidden refresh button
				// and the list box keep their old places.
				diff = (this.Height / 4)
					- (this.viewComboBox.Height / 2) + 4;

				this.viewLabel.Top         = diff + 5;
				this.viewComboBox.Location = new System.Drawing.Point(this.viewLabel.Left + this.viewLabel.Width + 10, diff);

				this.saveViewButton.Location = new System.Drawing.Point(
					this.viewComboBox.Left + this.viewComboBox.Width + 8,
					diff - 2);

				this.exportButton.Location = new System.Drawing.Point(
					this.saveViewButton.Left + this.saveViewButton.Width + 16,
					diff - 2);

				this.printPreviewButton.Location = new System.Drawing.Point(
					this.exportButton.Left + this.exportButton.Width + 8,
					diff - 2);
			}
		}

		/// <summary>
		/// Fills the selector with the reports and the views saved in the views folder.
		/// </summary>
		/// <param name="report"></param>
		/// <param name="reportNames"></param>
		/// <param name="viewsFolder"></param>
		/// <param name="defaultExportFilename"></param>
		public void LoadReports(ReportDocument report, string[] reportNames, string viewsFolder, string defaultExportFilename)
		{
			this.report                = report;
			this.defaultExportFilename = defaultExportFilename;
			this.viewsFolder           = viewsFolder;

			// Pumps pending UI messages before the selector is filled.
			Application.DoEvents();

			if(reportNames != null)
			{
				for(int i = 0; i < reportNames.Length; i++)
				{
					string reportName = reportNames[i];
					// Each report name goes to the active selector, and a combo item's value is
					// its position i.
					if(!useListBox)
						this.viewComboBox.Properties.Items.Add(new ImageComboBoxItem(reportName, i, -1));
					else
						this.viewListBox.Items.Add(reportName, -1);
				}
			}

			// Saved views are appended after the report names, so their indexes start at
			// reportNames.Length.
			LoadSavedViews(viewsFolder);

			if(!useListBox)
			{
				for(int i = 0; i < this.viewComboBox.Properties.Items.Count; i++)
				{
					// Preselects the entry whose text equals the report's current view name. If
					// none matches, the selection stays as it was.
					if(this.viewComboBox.Properties.Items[i].Description == this.report.GetViewName())
					{
						this.viewComboBox.SelectedIndex = i;
						break;
					}
				}
				// The handler is attached only after the initial selection, so preselecting does
				// not reload the view or raise Exported.
				this.viewComboBox.SelectedIndexChanged += new EventHandler(viewComboBox_SelectedIndexChanged);
			}
			else
			{
				for(int i = 0; i < this.viewListBox.Items.Count; i++)
				{
					if(this.viewListBox.Items[i].Description == this.report.GetViewName())
					{
						this.viewListBox.SelectedIndex = i;
						break;
					}
				}
				this.viewListBox.SelectedIndexChanged += new EventHandler(viewListBox_SelectedIndexChanged);
			}

			this.viewComboBox.LookAndFeel.SetDefaultStyle();
			this.viewListBox.LookAndFeel.SetDefaultStyle();

			// Buttons start disabled; the owner must call SetButtonsEnabled(true) to make them
			// usable.
			SetButtonsEnabled(false);
		}

		/// <summary>
		/// Enables or disables the buttons of the panel.
		/// </summary>
		/// <param name="enabled"></param>
		public void SetButtonsEnabled(bool enabled)
		{
			saveViewButton.Enabled     = enabled;
			exportButton.Enabled       = enabled;
			printPreviewButton.Enabled = enabled;
			refreshButton.Enabled      = enabled;
		}
		#endregion

		#region Event Handler

		private void Panel_ParentChanged(object sender, EventArgs e)
		{
			if(this.Parent != null)
				LayoutControls(this.Parent.Width, this.Parent.Height, true);
		}

		private void viewComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			Application.DoEvents();
			// Stops the parent window from repainting while the view loads. The finally block
			// always unlocks it by passing IntPtr.Zero, even when LoadView throws.
			ComResultChecker.LockWindowUpdate(this.Parent.Handle);
			try
			{
				// The item's text is the view name, either a report name or a saved view file name
				// without ".xml".
				report.LoadView(this.viewComboBox.Properties.Items[this.viewComboBox.SelectedIndex].Description);
				OnExported();
			}
			finally
			{
				ComResultChecker.LockWindowUpdate(IntPtr.Zero);
			}
		}

		private void viewListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			Application.DoEvents();
			ComResultChecker.LockWindowUpdate(this.Parent.Handle);
			try
			{
				report.LoadView(this.viewListBox.Items[this.viewListBox.SelectedIndex].Description);
				OnExported();
			}
			finally
			{
				ComResultChecker.LockWindowUpdate(IntPtr.Zero);
			}
		}

		private void saveViewButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The name is asked for before viewsFolder is checked, so with no folder the
				// dialog still appears but nothing is saved.
				string fileName = AskViewFileName();
				if(viewsFolder != null)
				{
					if(fileName != null)
					{
						report.SaveLayoutToXml(Path.Combine(viewsFolder, fileName));
						// The dialog returns "name.xml", and the selector shows "name" without the
						// extension.
						string viewName = Path.GetFileNameWithoutExtension(fileName);
						// Saving over an existing view reuses its entry instead of adding a
						// duplicate. A new name is appended at the end, and a combo item gets the
						// current count as its value.
						int index = -1;

						if(useListBox)
						{
							for(int i = 0; i < this.viewListBox.Items.Count; i++)
							{
								if(this.viewListBox.Items[i].Description == viewName)
								{
									index = i;
									break;
								}
							}
						}
						else
						{
							for(int i = 0; i < this.viewComboBox.Properties.Items.Count; i++)
							{
								if(this.viewComboBox.Properties.Items[i].Description == viewName)
								{
									index = i;
									break;
								}
							}
						}

						if(index == -1)
						{
							if(useListBox)
							{
								this.viewListBox.Items.Add(viewName, -1);
								index = this.viewListBox.Items.Count - 1;
							}
							else
							{
								this.viewComboBox.Properties.Items.Add(new ImageComboBoxItem(viewName, this.viewComboBox.Properties.Items.Count, -1));
								index = this.viewComboBox.Properties.Items.Count - 1;
							}
						}

						// Selecting the saved entry goes through the selection handler attached by
						// LoadReports whenever the index changes.
						if(useListBox)
							this.viewListBox.SelectedIndex = index;
						else
							this.viewComboBox.SelectedIndex = index;
					}
				}
			}
			catch(Exception exception)
			{
				// Any failure while asking, writing or updating the list is shown as an error
				// message owned by the host application window.
				WinWrapper ww = new WinWrapper();
				ww.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
				((IMessageService)ServiceManager.Services.GetService(typeof(IMessageService))).ShowError(ww, exception.Message, Constants.ApplicationShortName);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ExportToXLS(object sender, EventArgs e)
		{
			// defaultExportFilename is a format string that ExportData fills with the solution
			// name and "xls".
			ExportData("Microsoft Excel Document", "Microsoft Excel|*.xls", defaultExportFilename, "XLS");
		}

		private void CreatePrintPreview(object sender, EventArgs e)
		{
			try 
			{
				report.ShowPrintPreview();
			}
			catch(Exception exception) 
			{
				WinWrapper ww = new WinWrapper();
				ww.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
				((IMessageService)ServiceManager.Services.GetService(typeof(IMessageService))).ShowError(ww, exception.Message, Constants.ApplicationShortName);
			}
		}

		private void RefreshCurrentView(object sender, EventArgs e)
		{
			OnRefreshed();
		}

		private void ThemeChanged(object sender, EventArgs e)
		{
			ApplyStyles();
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Builds the child controls and wires each button to its handler. ParentChanged triggers
		/// the first layout once the panel is placed in a parent.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.viewLabel = new Infragistics.Win.Misc.UltraLabel();
			this.viewComboBox = new DevExpress.XtraEditors.ImageComboBoxEdit();
			this.viewListBox = new DevExpress.XtraEditors.ImageListBoxControl();
			this.saveViewButton = new Infragistics.Win.Misc.UltraButton();
			this.exportButton = new Infragistics.Win.Misc.UltraButton();
			this.printPreviewButton = new Infragistics.Win.Misc.UltraButton();
			this.refreshButton = new Infragistics.Win.Misc.UltraButton();

			((System.ComponentModel.ISupportInitialize)(this.viewComboBox.Properties)).BeginInit();
			this.SuspendLayout();

			this.viewLabel.AutoSize = true;
			this.viewLabel.Location = new System.Drawing.Point(15, 15);
			this.viewLabel.Name     = "ReportsLabel";
			this.viewLabel.Size     = new System.Drawing.Size(100, 22);
			this.viewLabel.TabIndex = 1;
			this.viewLabel.Text     = "Select &Report:";

			this.viewComboBox.Location  = new System.Drawing.Point(125, 15);
			this.viewComboBox.Name      = "ReportsComboBox";
			this.viewComboBox.Size      = new System.Drawing.Size(165, 22);
			this.viewComboBox.TabIndex  = 1;
			this.viewComboBox.EditValue = 0;
			this.viewComboBox.LookAndFeel.SetDefaultStyle();
			this.viewComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});

			this.viewListBox.Location = new System.Drawing.Point(125, 15);
			this.viewListBox.Name     = "ReportsListBox";
			this.viewListBox.Size     = new System.Drawing.Size(165, 50);
			this.viewListBox.TabIndex = 1;
			this.viewListBox.LookAndFeel.SetDefaultStyle();
			this.viewListBox.Visible  = false;

			this.saveViewButton.BackColor = System.Drawing.Color.Transparent;
			this.saveViewButton.Name      = "SaveViewButton";
			this.saveViewButton.Location  = new System.Drawing.Point(15, 15);
			this.saveViewButton.Size      = new System.Drawing.Size(85, 25);
			this.saveViewButton.TabIndex  = 2;
			this.saveViewButton.Text      = "&Save View";
			this.saveViewButton.Click    += new System.EventHandler(this.saveViewButton_Click);

			this.exportButton.BackColor = System.Drawing.Color.Transparent;
			this.exportButton.Location  = new System.Drawing.Point(15, 15);
			this.exportButton.Name      = "ExportButton";
			this.exportButton.Size      = new System.Drawing.Size(120, 25);
			this.exportButton.TabIndex  = 3;
			this.exportButton.Text      = "E&xport To Excel";
			this.exportButton.Click    += new System.EventHandler(this.ExportToXLS);

			this.printPreviewButton.BackColor = System.Drawing.Color.Transparent;
			this.printPreviewButton.Name      = "PrintPreviewButton";
			this.printPreviewButton.Location  = new System.Drawing.Point(15, 15);
			this.printPreviewButton.Size      = new System.Drawing.Size(75, 25);
			this.printPreviewButton.TabIndex  = 4;
			this.printPreviewButton.Text      = "&Print";
			this.printPreviewButton.Click    += new System.EventHandler(this.CreatePrintPreview);

			this.refreshButton.BackColor = System.Drawing.Color.Transparent;
			this.refreshButton.Name      = "RefreshButton";
			this.refreshButton.Location  = new System.Drawing.Point(15, 15);
			this.refreshButton.Size      = new System.Drawing.Size(75, 25);
			this.refreshButton.TabIndex  = 5;
			this.refreshButton.Text      = "&Refresh";
			this.refreshButton.Click    += new System.EventHandler(this.RefreshCurrentView);

			this.BackColor   = System.Drawing.SystemColors.Control;
			this.BorderStyle = UIElementBorderStyle.None;
			this.Dock        = System.Windows.Forms.DockStyle.Top;
			this.Name        = "BaseTabTopPanel";
			this.Size        = new System.Drawing.Size(248, 264);
			this.TabIndex    = 0;

			this.ClientArea.Controls.Add(this.viewLabel);
			this.ClientArea.Controls.Add(this.viewComboBox);
			this.ClientArea.Controls.Add(this.viewListBox);
			this.ClientArea.Controls.Add(this.saveViewButton);
			this.ClientArea.Controls.Add(this.exportButton);
			this.ClientArea.Controls.Add(this.printPreviewButton);
			this.ClientArea.Controls.Add(this.refreshButton);

			this.ParentChanged += new System.EventHandler(this.Panel_ParentChanged);

			((System.ComponentModel.ISupportInitialize)(this.viewComboBox.Properties)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Applies the application style to the panel and its buttons.
		/// </summary>
		private void ApplyStyles()
		{
			// Reapplied on every theme change. The DevExpress selectors are not part of this set
			// and use their own look and feel.
			this.StyleSetName                    = "TalreLio";
			this.viewLabel.StyleSetName          = "TalreLio";
			this.saveViewButton.StyleSetName     = "TalreLio";
			this.exportButton.StyleSetName       = "TalreLio";
			this.printPreviewButton.StyleSetName = "TalreLio";
			this.refreshButton.StyleSetName      = "TalreLio";
		}

		private void OnExported()
		{
			if(Exported != null)
				Exported(this, EventArgs.Empty);
		}

		private void OnRefreshed()
		{
			if(Refreshed != null)
				Refreshed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Exports the report to a file chosen by the user.
		/// </summary>
		/// <param name="title"></param>
		/// <param name="filter"></param>
		/// <param name="initialFileName">Format of the suggested file name.</param>
		/// <param name="extension"></param>
		private void ExportData(string title, string filter, string initialFileName, string extension)
		{
			// Nothing is exported before LoadReports has supplied a report.
			if(report == null)
				return;

			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			string initialPath = String.Empty;
			// With refresh locked, the suggested name is just the extension text, such as "XLS".
			if(refreshLocked)
				initialPath = extension;
			else
			{
				// {0} receives the open solution's name and {1} the lowercase extension; for
				// example, a format "{0}_report.{1}" with solution "Demo" suggests
				// "Demo_report.xls".
				initialPath = String.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					initialFileName,
					projectService.CurrentOpenSolution.Name,
					extension.ToLowerInvariant());
			}

			string filename = GetFilename(title, filter, initialPath);
			if(filename != null)
			{
				// GetFilename returns an empty string on cancel or error, so only a non-empty path
				// starts an export.
				if(filename.Length > 0)
				{
					// Reset before the worker starts; otherwise a flag left true by an earlier
					// export would end the new worker at once.
					exportCompleted = false;

					exportWorkerThread = new System.Threading.Thread(new System.Threading.ThreadStart(
						delegate() {
							// If the export has already finished and set the flag before this
							// thread runs, no progress dialog is shown.
							if(exportCompleted)
							{
								return;
							}

							WinWrapper ww = new WinWrapper();
							ww.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;

							ProgressTask progressDialog = new ProgressTask(this.FindForm());
							progressDialog.Show(ww);
							try 
							{
								// Keeps the dialog responsive by pumping its messages every 100 ms
								// until CloseProgressDialog sets the flag from the UI thread.
								while(!exportCompleted)
								{
									Application.DoEvents();
									System.Threading.Thread.Sleep(100);
								}
							}
							catch {}
							progressDialog.Close();
						}));
					exportWorkerThread.Start();

					// Shows a wait cursor, then pumps messages and pauses 400 ms so the worker has
					// time to show its dialog before the export blocks this thread.
					Cursor currentCursor = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
					Application.DoEvents();
					System.Threading.Thread.Sleep(400);

					try
					{
						// Only the XLS case is reached from this panel. An extension not listed
						// writes nothing, but the progress dialog still closes and the user is
						// still asked to open the file.
						switch(extension)
						{
							case "HTML": report.ExportToHtml(filename); break;
							case "MHT" : report.ExportToMht(filename);  break;
							case "PDF" : report.ExportToPdf(filename);  break;
							case "XLS" : report.ExportToXls(filename);  break;
							case "RTF" : report.ExportToRtf(filename);  break;
							case "TXT" : report.ExportToText(filename); break;
						}
					}
					finally
					{
						// Must run after the export whether it wrote a file or not: it sets the flag
						// that ends the worker loop and joins the thread. It also runs when an export
						// method throws.
						CloseProgressDialog();
						Cursor.Current = currentCursor;
					}
					// Runs only when the export returns normally; an exception skips the offer and
					// propagates after the finally block.
					OfferToOpenSavedFile(filename);
				}
			}
		}

		private void CloseProgressDialog()
		{
			exportCompleted = true;
			// Blocks until the worker has seen the flag, closed its dialog and exited, so a later
			// export never overlaps the old worker.
			exportWorkerThread.Join();
		}

		/// <summary>
		/// Asks the user for the export file.
		/// </summary>
		/// <returns>The chosen file, or an empty string.</returns>
		private string GetFilename(string title, string filter, string initialPath)
		{
			// Any error inside is passed to the handled exception service, and the method then
			// returns an empty string just as it does on cancel.
			try
			{
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				using(SaveFileDialog dialog = new SaveFileDialog())
				{
					dialog.Title           = "Export To " + title;
					dialog.AddExtension    = true;
					dialog.Filter          = filter;
					dialog.CheckFileExists = false;
					dialog.FileName        = initialPath;

					// Opens the dialog in the solution's folder when the solution has a location
					// whose folder exists; otherwise the dialog picks its own folder.
					if(projectService.CurrentOpenSolution != null)
					{
						if(projectService.CurrentOpenSolution.Location != null)
						{
							if(Directory.Exists(Path.GetDirectoryName(projectService.CurrentOpenSolution.Location)))
								dialog.InitialDirectory = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
						}
					}

					dialog.RestoreDirectory = true;

					WinWrapper ww = new WinWrapper();
					ww.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
					if(dialog.ShowDialog(ww) == DialogResult.OK)
						return dialog.FileName;
				}
			}
			catch(Exception exception)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(exception);
			}
			return string.Empty;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="filename"></param>
		private void OfferToOpenSavedFile(string filename)
		{
			WinWrapper ww = new WinWrapper();
			ww.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
			IMessageService msg = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
			// Shell execution with the "Open" verb opens the file with whatever application is
			// associated with its type.
			if(msg.AskQuestion(ww,
				string.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					ExportedFileQuestion, filename), Constants.ApplicationShortName))
			{
				try
				{
					System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo();
					processInfo.UseShellExecute = true;
					processInfo.FileName = filename;
					processInfo.Verb = "Open";
					processInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
					System.Diagnostics.Process.Start(processInfo);
				}
				catch(Exception exception)
				{
					// A failed start is logged, and the user is told that no suitable application
					// was found.
					IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.LogExceptionHandler(exception);
					msg.ShowExclamation(ww, "Cannot find an application on your system suitable for openning the file with exported data.", Constants.ApplicationShortName);
				}
			}
		}

		/// <summary>
		/// Asks the user for the name of the view to save.
		/// </summary>
		/// <returns>The view file name, or null.</returns>
		private string AskViewFileName()
		{
			// Collects every selector entry's text so the dialog receives both report names and
			// saved view names, together with the current selection.
			StringCollection names = new StringCollection();
			int mode = 0;
			int count = 0;

			if(useListBox)
			{
				// Mode 3 is used for the list box and mode 4 for the combo box, or 2 when refresh
				// is locked; these values are passed unchanged to ExportDialog.
				mode = 3;
				count = this.viewListBox.Items.Count;
				for(int i = 0; i < count; i++)
					names.Add(this.viewListBox.Items[i].Description);
			}
			else
			{
				mode = 4;
				count = this.viewComboBox.Properties.Items.Count;
				for(int i = 0; i < count; i++)
					names.Add(this.viewComboBox.Properties.Items[i].Description);

				if(refreshLocked)
					mode = 2;
			}

			string[] viewNames = new string[count];
			names.CopyTo(viewNames, 0);

			using(ExportDialog dialog = new ExportDialog(viewNames, SelectedIndex, mode))
			{
				WinWrapper ww = new WinWrapper();
				ww.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
				// ".xml" is appended here, matching the pattern LoadSavedViews searches for; null
				// means cancelled.
				if(dialog.ShowDialog(ww) == DialogResult.OK)
					return dialog.GetViewName() + ".xml";
			}
			return null;
		}

		/// <summary>
		/// Adds the views saved in the given folder to the selector.
		/// </summary>
		/// <param name="folder"></param>
		private void LoadSavedViews(string folder)
		{
			// A missing or null folder adds no views.
			if(Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder, "*.xml");
				if(files != null)
				{
					// Each view is named after its file without the extension, and in the combo
					// box its value is its position.
					foreach(string file in files)
					{
						if(!useListBox)
							this.viewComboBox.Properties.Items.Add(new ImageComboBoxItem(Path.GetFileNameWithoutExtension(file), this.viewComboBox.Properties.Items.Count, -1));
						else
							this.viewListBox.Items.Add(Path.GetFileNameWithoutExtension(file), -1);
					}
				}
			}
		}
		#endregion
	}
}
