/*
 * Shows a dialog that lists every file of the open solution, grouped by project, and lets the user
 * pick one or more files to add to an ignore list. The constructor reads the solution's files
 * through the project service, leaving out those whose solution-relative path is already in the
 * given ignore list. On Load the collection is bound to the grid, grouped and sorted by project,
 * and the first file row is selected. Text typed into the filter box becomes a "contains" filter
 * on the grid's File column. After OK, callers read SelectedFiles to get the chosen files.
 */
namespace DocumentationMaintenance
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	using Infragistics.Win;
	using Infragistics.Win.UltraWinGrid;
	using Infragistics.Win.Misc;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.Core.Utils;
	using TalreLio.GhostDoc;
	using TalreLio.GhostDoc.Gui;
	using TalreLio.GhostDoc.Gui.Dialogs;
	using TalreLio.CodeItRight.Gui;

	/// <summary>
	/// This form is used to add files that should be ignored by GhostDoc.
	/// </summary>
	internal class AddExcludeFileForm : Form
	{
		private const string FilterLabelText = "&Start typing to search or select a file from the list:";
		private const string InfoLabelText = "Select file(s) to ignore:\n(use Shift and Ctrl to select multiple items)";
		private Label label2;
		private FlatTextBox FilterTextBox;
		private Label InfoLabel;
		private UltraGrid parametersUltraGrid;
		private UltraButton OKButton;
		private UltraButton CancelBtn;
		/// <summary>
		/// Rows bound to the grid; built once in the constructor and bound in the Load handler.
		/// </summary>
		private FileCollection _filesCollection;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Creates the new instance of AddExcludeFileForm class.
		/// </summary>
		/// <param name="excludeFiles">List of files that already are in ignore list.</param>
		public AddExcludeFileForm(Collection<string> excludeFiles)
		{
			InitializeComponent();

			this.Icon = VsPackage.IconResource400;

			// excludeFiles holds paths relative to the solution folder, so entries are compared
			// after each file's full name is converted the same way.
			this.FillFilesCollection(excludeFiles);
		}

		/// <summary>
		/// Gets collection of the selected files.
		/// </summary>
		public FileCollection SelectedFiles
		{
			// Builds a new collection on each call from the grid's selected rows, so it reflects
			// the selection at the time it is read. Group-by rows have no FileItem behind them and
			// are skipped, so selecting only a project header yields an empty collection.
			get
			{
				FileCollection files = new FileCollection();

				if (this.parametersUltraGrid != null)
				{
					Selected selected = this.parametersUltraGrid.Selected;
					if (selected != null)
					{
						if (selected.Rows != null)
						{
							SelectedRowsCollection rows = selected.Rows;
							int count = rows.Count;

							for (int i = 0; i < count; i++)
							{
								FileCollection.FileItem item = rows[i].ListObject as FileCollection.FileItem;
								if (item != null)
								{
									files.Add(item.Project, item.FileName);
								}
							}
						}
					}
				}

				return files;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.OKButton = new Infragistics.Win.Misc.UltraButton();
            this.CancelBtn = new Infragistics.Win.Misc.UltraButton();
            this.FilterTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.parametersUltraGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.label2 = new System.Windows.Forms.Label();
            this.InfoLabel = new System.Windows.Forms.Label();
            this.parametersUltraGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.parametersUltraGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.Location = new System.Drawing.Point(205, 435);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(74, 25);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(289, 435);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(74, 25);
            this.CancelBtn.TabIndex = 4;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 12);
            this.label2.Name = "FilterLabel";
            this.label2.Size = new System.Drawing.Size(352, 24);
            this.label2.TabIndex = 1;
            this.label2.Text = "&Start typing to search or select a file from the list:";
            // 
            // FilterTextBox
            // 
            this.FilterTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FilterTextBox.Location = new System.Drawing.Point(10, 32);
            this.FilterTextBox.Name = "FilterTextBox";
            this.FilterTextBox.Size = new System.Drawing.Size(352, 22);
            this.FilterTextBox.TabIndex = 2;
            this.FilterTextBox.TextBox.Text = "";
            this.FilterTextBox.TextBox.GotFocus += new System.EventHandler(this.FilterTextBox_GotFocus);
            this.FilterTextBox.TextBox.TextChanged += new System.EventHandler(this.FilterTextBox_TextChanged);
            // 
            // InfoLabel
            // 
            this.InfoLabel.AutoSize = true;
            this.InfoLabel.Location = new System.Drawing.Point(8, 66);
            this.InfoLabel.Name = "InfoLabel";
            this.InfoLabel.Size = new System.Drawing.Size(318, 42);
            this.InfoLabel.TabIndex = 3;
            this.InfoLabel.Text = "Select file(s) to ignore:\n(use Shift and Ctrl to select multiple items)";
            // 
            // parametersUltraGrid
            // 
            this.parametersUltraGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.parametersUltraGrid.Cursor = System.Windows.Forms.Cursors.Default;
            this.parametersUltraGrid.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.parametersUltraGrid.Location = new System.Drawing.Point(10, 99);
            this.parametersUltraGrid.Name = "parametersUltraGrid";
            this.parametersUltraGrid.Size = new System.Drawing.Size(352, 326);
            this.parametersUltraGrid.TabIndex = 2;
            this.parametersUltraGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.FilesUltraGrid_InitializeLayout);
            this.parametersUltraGrid.InitializeGroupByRow += new Infragistics.Win.UltraWinGrid.InitializeGroupByRowEventHandler(this.FilesUltraGrid_InitializeGroupByRow);
            this.parametersUltraGrid.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.FilesUltraGrid_InitializeRow);
            // 
            // AddExcludeFileForm
            // 
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(373, 468);
            this.Controls.Add(this.InfoLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.FilterTextBox);
            this.Controls.Add(this.parametersUltraGrid);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelBtn);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddExcludeFileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ignore Files";
            this.Load += new System.EventHandler(this.AddExcludeFileForm_Load);
            this.Shown += new System.EventHandler(this.AddExcludeFileForm_Shown);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ((System.ComponentModel.ISupportInitialize)(this.parametersUltraGrid)).EndInit();
            this.parametersUltraGrid.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			// Disposes the designer components container before the base form releases its own
			// resources.
			base.Dispose(disposing);
		}

		#region Private methods
		#region Event handlers
		private void FilterTextBox_GotFocus(object sender, System.EventArgs e)
		{
			// Selecting the existing text on focus lets a new search replace the old one with the
			// first keystroke.
			if (this.FilterTextBox.TextBox.Text.Length > 0)
			{
				this.FilterTextBox.TextBox.SelectAll();
			}
		}

		private void FilterTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Any earlier condition on the File column is removed first, so the grid filters by
			// the current text only. An empty string leaves the column unfiltered and shows all
			// rows again.
			UltraGridBand band = this.parametersUltraGrid.DisplayLayout.Bands[0];
			band.ColumnFilters["File"].FilterConditions.Clear();

			string filter = this.FilterTextBox.TextBox.Text;

			if (band.ColumnFilters != null)
			{
				if (band.ColumnFilters.Count > 0 && filter != null)
				{
					if (filter.Length > 0)
					{
						// A "contains" match means typing "Form" keeps both "Forms\Main.cs" and
						// "MainForm.cs".
						band.ColumnFilters["File"].FilterConditions.Add(FilterComparisionOperator.Contains, filter);
					}
				}
			}
		}

		/// <summary>
		/// Runs when the grid binds its data source and sets up the single band. The bound Project,
		/// RelativeFileName and FileName columns come from FileItem; the two name columns are
		/// hidden, and an unbound File column is added to hold the display path that
		/// FilesUltraGrid_InitializeRow fills in for each row.
		/// </summary>
		private void FilesUltraGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			try
			{
				// Set the style characteristics of the grid
				UltraGridLayout layout = e.Layout;
				UltraGridBand band = layout.Bands[0];

				layout.TabNavigation = TabNavigation.NextControl;
				layout.Scrollbars = Scrollbars.Automatic;
				layout.MaxColScrollRegions = 1;
				layout.MaxRowScrollRegions = 1;

				band.Columns["Project"].AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
				band.Columns["Project"].CellActivation = Activation.Disabled;
				band.Columns["Project"].Header.Fixed = true;
				band.Columns["Project"].Width = 170;
				band.Columns["Project"].AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
				band.Columns["Project"].MinWidth = 55;
				band.Columns["Project"].CellAppearance.TextHAlign = HAlign.Right;
				band.Columns["Project"].CellAppearance.TextVAlign = VAlign.Middle;
				band.Columns["Project"].Header.Appearance.BackColorAlpha = Alpha.Transparent;

				band.Columns["RelativeFileName"].Hidden = true;
				band.Columns["RelativeFileName"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
				band.Columns["FileName"].Hidden = true;
				band.Columns["FileName"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

				// The check keeps a second layout pass, for example after rebinding, from adding
				// the File column twice.
				if (!band.Columns.Exists("File"))
				{
					UltraGridColumn column = band.Columns.Add("File", "File");
					column.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
					column.DataType = typeof(string);
					column.CellActivation = Activation.Disabled;
					column.Header.Fixed = true;
					column.Width = 170;
					column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
					column.MinWidth = 55;
					column.CellAppearance.TextHAlign = HAlign.Left;
					column.CellAppearance.TextVAlign = VAlign.Middle;
					column.Header.Appearance.BackColorAlpha = Alpha.Transparent;
					column.Header.VisiblePosition = 1;
				}

				band.HeaderVisible = true;

				layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
				layout.ViewStyle = ViewStyle.SingleBand;
				// OutlookGroupBy is needed for the Load handler to group rows by Project; the
				// group-by box is hidden below, so the user cannot change the grouping.
				layout.ViewStyleBand = ViewStyleBand.OutlookGroupBy;

				layout.GroupByBox.Appearance.BackColor = SystemColors.Window;
				layout.GroupByBox.Appearance.FontData.Bold = DefaultableBoolean.True;
				layout.GroupByBox.BorderStyle = UIElementBorderStyle.None;
				layout.GroupByBox.ButtonBorderStyle = UIElementBorderStyle.RaisedSoft;
				layout.GroupByBox.ShowBandLabels = ShowBandLabels.None;
				layout.GroupByBox.Hidden = true;

				layout.Override.HeaderAppearance.FontData.Bold = DefaultableBoolean.True;
				layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;

				band.Override.RowAppearance.BackColor = SystemColors.Window;
				band.Override.GroupByRowAppearance.BackColor = SystemColors.Control;

				layout.ScrollStyle = ScrollStyle.Immediate;

				// Extended selection allows Shift and Ctrl multi-select of whole rows, which is
				// what SelectedFiles and the OK button read.
				band.Override.SelectTypeRow = SelectType.Extended;
				band.Override.SelectTypeCell = SelectType.None;

				// Set style characteristics of the columns
				layout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
				layout.Override.BorderStyleRow = UIElementBorderStyle.Dotted;
				layout.Override.RowSelectors = DefaultableBoolean.False;
				layout.Override.CellClickAction = CellClickAction.RowSelect;
				layout.Override.AllowColMoving = AllowColMoving.WithinGroup;
				layout.Override.AllowColSizing = AllowColSizing.Free;

				layout.RowConnectorStyle = RowConnectorStyle.Dotted;
				layout.RowConnectorColor = SystemColors.ControlLight;

				this.parametersUltraGrid.UseOsThemes = DefaultableBoolean.True;

				Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
				appearance.BorderColor = SystemColors.ControlDark;
				appearance.BackColor = SystemColors.ControlLight;
				layout.Appearance = appearance;

				// Cells are read-only; the grid is only a picker.
				layout.Override.AllowUpdate = DefaultableBoolean.False;

				for (int count = band.Columns.Count, i = 0; i < count; i++)
				{
					band.Columns[i].Header.Appearance.BackColorAlpha = Alpha.Transparent;
				}

				band.Override.RowSizing = RowSizing.Fixed;
				// Row heights are scaled for the screen DPI so rows keep their proportions at
				// higher scaling.
				band.Override.DefaultRowHeight = ControlScale.DPI(18);
				band.Override.MinRowHeight = ControlScale.DPI(12);

				band.ColHeaderLines = 1;

				// This final assignment replaces the NextControl value set at the top of the
				// method.
				layout.TabNavigation = TabNavigation.NextCell;
			}
			catch (Exception ex)
			{
				// Layout errors are logged rather than thrown, so the dialog still opens with
				// default grid styling.
				UnhandledExceptionManager.LogExceptionHandler("FilesUltraGrid_InitializeLayout: ", ex);
			}
		}

		/// <summary>
		/// Fills the unbound File cell for each data row. When the project service finds the file,
		/// the cell shows its path relative to the solution folder, e.g. C:\Sln\App\Main.cs under
		/// C:\Sln becomes App\Main.cs; otherwise only the bare file name is shown. Rows with a null
		/// or empty FileName keep an empty cell.
		/// </summary>
		private void FilesUltraGrid_InitializeRow(object sender, InitializeRowEventArgs e)
		{
			try
			{
				UltraGridRow row = e.Row;
				row.Appearance.ForeColor = SystemColors.WindowText;

				FileCollection.FileItem item = row.ListObject as FileCollection.FileItem;
				
				if (item != null)
				{
					if (item.FileName != null)
					{
						if (item.FileName.Length > 0)
						{
							IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
							string solutionPath = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
							IProjectFile projectFile = projectService.GetProjectFileByFileName(item.Project, item.FileName);
	                        
							if (projectFile != null)
							{
								row.Cells["File"].Value = FileUtilityService.AbsoluteToRelativePath(solutionPath, projectFile.FullName);
							}
							else
							{
								row.Cells["File"].Value = Path.GetFileName(item.FileName);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("FilesUltraGrid_InitializeRow: ", ex);
			}
		}

		private void FilesUltraGrid_InitializeGroupByRow(object sender, InitializeGroupByRowEventArgs e)
		{
			try
			{
				if (e.Row.IsGroupByRow)
				{
					// Group rows start expanded so every file is visible without clicking each
					// project header.
					e.Row.Expanded = true;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("FilesUltraGrid_InitializeGroupByRow: ", ex);
			}
		}

		private void AddExcludeFileForm_Shown(object sender, System.EventArgs e)
		{
			this.parametersUltraGrid.Focus();
			// Focus ends on the filter box so the user can start typing a search at once.
			this.FilterTextBox.TextBox.Focus();
		}

		private void AddExcludeFileForm_Load(object sender, System.EventArgs e)
		{
			if (this._filesCollection != null)
			{
				this.parametersUltraGrid.DataSource = this._filesCollection;

				// Lets pending window messages run after binding so the grid has built its rows
				// before they are expanded and grouped.
				Application.DoEvents();

				this.parametersUltraGrid.Rows.ExpandAll(true);
				// Sorts ascending by Project and groups by it, which turns the top-level rows into
				// project group rows.
				this.parametersUltraGrid.DisplayLayout.Bands[0].SortedColumns.Add("Project", false, true);

				this.SelectFirstRow();
			}
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			if (this.parametersUltraGrid.Selected != null)
			{
				if (this.parametersUltraGrid.Selected.Rows != null)
				{
					// With nothing selected, OK does nothing and the dialog stays open; the caller
					// only sees DialogResult.OK when at least one row was selected.
					if (this.parametersUltraGrid.Selected.Rows.Count > 0)
					{
						this.DialogResult = DialogResult.OK;
						this.Close();
					}
				}
			}
		}

		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		#endregion Event handlers

		/// <summary>
		/// Fills _filesCollection with one item per project file, storing the project name (null
		/// when the file has no project) and the file's full path. With no open solution, the
		/// collection is left empty and the grid shows no rows.
		/// </summary>
		private void FillFilesCollection(Collection<string> files)
		{
			IProjectService projectService = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService)));
			ISolution solution = projectService.CurrentOpenSolution;
			string solutionPath = solution != null ? Path.GetDirectoryName(solution.Location) : null;

			this._filesCollection = new FileCollection();

			if (solution != null)
			{
				ProjectFileListDictionary allProjectFiles = solution.GetAllProjectFiles();
				
				if (allProjectFiles != null)
				{
					// Gather the information and populate
					for (int j = allProjectFiles.Count, i = 0; i < j; i++)
					{
						IProjectFile projectFile = allProjectFiles[i];
						string relativeFile = FileUtilityService.AbsoluteToRelativePath(solutionPath, projectFile.FullName);

						if (files != null)
						{
							if (files.Count > 0)
							{
								// Skips files already in the ignore list so they cannot be chosen
								// twice.
								if (files.Contains(relativeFile))
								{
									continue;
								}
							}
						}

						this._filesCollection.Add(projectFile.Project != null ? projectFile.Project.Name : null, projectFile.FullName);
					}
				}
			}
		}

		/// <summary>
		/// Clears any existing selection and active row, then activates and selects the first
		/// visible file row, so OK works at once when the user accepts the default.
		/// </summary>
		private void SelectFirstRow()
		{
			this.parametersUltraGrid.ActiveRow = null;

			if (this.parametersUltraGrid.Rows != null)
			{
				if (this.parametersUltraGrid.Rows.Count > 0)
				{
					UltraGridRow firstRow = this.parametersUltraGrid.Rows[0];

					this.parametersUltraGrid.Selected.Cells.Clear();
					this.parametersUltraGrid.Selected.Columns.Clear();
					this.parametersUltraGrid.Selected.Rows.Clear();

					firstRow.Selected = false;

					// The first top-level row is normally a project group row, so the actual file
					// row is found by GetFirstDataRow.
					UltraGridRow row = this.GetFirstDataRow();
					if (row != null)
					{
						if (this.parametersUltraGrid.ActiveRow != row)
						{
							this.parametersUltraGrid.ActiveRow = row;
						}

						this.parametersUltraGrid.ActiveRow.Selected = true;
					}
				}
			}
		}

		/// <summary>
		/// Finds the first file row, honouring any active filter. With no filter condition it
		/// starts from the first top-level row; with one it takes the first row that passes the
		/// filter among the non-group-by rows. Returns null when the grid is empty or nothing
		/// matches.
		/// </summary>
		private UltraGridRow GetFirstDataRow()
		{
			bool isDataCount = false;
			ColumnFiltersCollection cfColl = this.parametersUltraGrid.DisplayLayout.Bands[0].ColumnFilters;
			
			for (int i = 0, count = cfColl.Count; i < count; i++)
			{
				if (cfColl[i].FilterConditions.Count > 0)
				{
					isDataCount = true;
					break;
				}
			}

			UltraGridRow row = null;

			if (this.parametersUltraGrid.Rows.Count > 0)
			{
				if (!isDataCount)
				{
					row = this.parametersUltraGrid.Rows[0];
				}
				else
				{
					UltraGridRow[] rows = this.parametersUltraGrid.Rows.GetFilteredInNonGroupByRows();

					if (rows != null)
					{
						if (rows.Length > 0)
						{
							row = rows[0];
						}
					}
				}
			}

			// Descends through nested group rows: a "Core" project group yields its first child,
			// the first file in Core.
			while (row != null && row.IsGroupByRow)
			{
				row = row.GetChild(ChildRow.First);
			}

			return row;
		}
		#endregion Private methods
	}
}
