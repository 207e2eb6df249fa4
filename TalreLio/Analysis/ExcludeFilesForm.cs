/*
 * Builds a fixed-size dialog that lists the current solution's files not already in the violation
 * view grid, lets the user pick several, and hands the picks back as a FileCollection. The
 * constructor creates the controls and computes filesToExclude from the project service and the
 * violation grid service. The Load handler binds that collection to the grid, which raises the
 * layout and row events that hide the internal columns and fill the unbound "File" column. It then
 * groups the rows by project and selects the first file row. The Exclude button closes with OK
 * only when rows are selected, after which the caller reads them through GetSelectedFiles.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;

using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinGrid.ExcelExport;

using TalreLio.Util;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeItRight;
using System.IO;

#endregion

namespace Analysis
{
	/// <summary>
	/// File selection for exclusion form.
	/// </summary>
	internal sealed class ExcludeFilesForm : Form
	{
		#region Private Fields

		/// <summary>
		/// The embedded newline splits the prompt over two lines of the auto-sized label.
		/// </summary>
		private const string cstrInfoText = "Select file(s) to exclude:" + "\n" +
			"(use Shift and Ctrl to select multiple items)";
		
		/// <summary>
		/// Created in InitForm and released in Dispose when disposing is true.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label infoLabel;
		private Infragistics.Win.UltraWinGrid.UltraGrid filesGrid;
		private Infragistics.Win.Misc.UltraButton btnOK;
		private Infragistics.Win.Misc.UltraButton btnCancel;
		/// <summary>
		/// Filled by FillFilteredGridByFiles during construction and used as the grid's DataSource
		/// in the Load handler, which binds nothing while this is null.
		/// </summary>
		private FileCollection filesToExclude;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public ExcludeFilesForm()
		{
			// The icon is set before InitForm creates the controls. The grid is then filled
			// here in the constructor but only bound in the Load handler, so the list is fixed
			// when the form is built.
			this.Icon = IconResources.App;
			InitForm();
			FillFilteredGridByFiles();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the selected file collection.
		/// </summary>
		public FileCollection GetSelectedFiles()
		{
			// Returns a new collection built from copies of the selected items, not the bound
			// FileItem objects themselves; with nothing selected it comes back empty rather than
			// null.
			FileCollection flcRes = new FileCollection();

			if( filesGrid != null )
			{
				Infragistics.Win.UltraWinGrid.Selected sdSelected = filesGrid.Selected;

				if( sdSelected != null )
				{
					if( sdSelected.Rows != null )
					{
						Infragistics.Win.UltraWinGrid.SelectedRowsCollection rosSelectedRows = sdSelected.Rows;

						// The row count is read once into iIndex before the loop starts.
						for( int iIndex = rosSelectedRows.Count, i = 0; i < iIndex; i++ )
						{
							UltraGridRow oRow = rosSelectedRows[i];
							// Rows whose list object is not a FileItem are skipped.
							FileCollection.FileItem oItem = oRow.ListObject as FileCollection.FileItem;
							if( oItem != null )
							{
								// Parse is read as a string, so only the exact text "Yes" becomes
								// true and any other value, null included, becomes false.
								flcRes.Add(oItem.Project, oItem.FileName, oItem.Parse == "Yes", oItem.ExclusionNote);
							}
						}
					}
				}
			}
			return flcRes;
		}

		#endregion
		#region Windows Form Designer generated code

		/// <summary>
		/// Form initialization.
		/// </summary>
		private void InitForm()
		{
			this.components = new System.ComponentModel.Container();
			this.infoLabel = new System.Windows.Forms.Label();
			this.filesGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.btnOK = new Infragistics.Win.Misc.UltraButton();
			this.btnCancel = new Infragistics.Win.Misc.UltraButton();
			((System.ComponentModel.ISupportInitialize)(this.filesGrid)).BeginInit();
			// Layout stays suspended and the grid stays in its init phase until the matching
			// EndInit and ResumeLayout calls at the end of this method.
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(137, 474);
			this.btnOK.Name = "OKButton";
			this.btnOK.Size = new System.Drawing.Size(74, 25);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "Exclude";
			// The Exclude button has no DialogResult of its own, so the dialog closes through
			// btnOK_Click, which checks the selection first; as AcceptButton it also handles
			// Enter.
			this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			// As the form's CancelButton this also answers Esc, which is the only keyboard way out
			// because ControlBox is turned off below.
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(221, 474);
			this.btnCancel.Name = "CancelBtn";
			this.btnCancel.Size = new System.Drawing.Size(74, 25);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler( this.btnCancel_Click );
			// 
			// infoLabel
			// 
			this.infoLabel.AutoSize = true;
			this.infoLabel.Location = new System.Drawing.Point(10, 12);
			this.infoLabel.Name = "InfoLabel";
			this.infoLabel.Size = new System.Drawing.Size(318, 42);
			this.infoLabel.TabIndex = 1;
			this.infoLabel.Text = ExcludeFilesForm.cstrInfoText;
			// 
			// filesGrid
			// 
			this.filesGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.filesGrid.Cursor = System.Windows.Forms.Cursors.Default;
			this.filesGrid.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.filesGrid.Location = new System.Drawing.Point(10, 56);
			this.filesGrid.Name = "FilesUltraGrid";
			this.filesGrid.Size = new System.Drawing.Size(414, 405);
			this.filesGrid.TabIndex = 2;
			// These grid events fire when the DataSource is assigned in the Load handler, not
			// during this method.
			this.filesGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler( this.filesGrid_InitializeLayout );
			this.filesGrid.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler( this.filesGrid_InitializeRow );
			this.filesGrid.InitializeGroupByRow += new Infragistics.Win.UltraWinGrid.InitializeGroupByRowEventHandler( this.filesGrid_InitializeGroupByRow );
			// 
			// ExcludeFilesForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(433, 508);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.filesGrid);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AddNewExcludedModulesForm";
			this.ControlBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Exclude File(s)";
			// Load binds and selects rows before Shown moves keyboard focus to the grid.
			this.Load += new System.EventHandler( this.AddNewExcludedModulesForm_Load );
			this.Shown += new System.EventHandler( this.AddNewExcludedModulesForm_Shown );
			((System.ComponentModel.ISupportInitialize)(this.filesGrid)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// See <see cref="M:Control.Dispose"/>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The column keys used here must match the properties of the bound FileItem objects. Only
		/// Project and the added File column stay visible, and every other column named here is
		/// hidden and kept out of the column chooser.
		/// </summary>
		private void filesGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			UltraGridLayout layout = e.Layout;
			UltraGridBand band0 = layout.Bands[0];

			layout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
			layout.Scrollbars = Infragistics.Win.UltraWinGrid.Scrollbars.Both;
			layout.MaxColScrollRegions = 1;
			layout.MaxRowScrollRegions = 1;
			UltraGridColumn projCol = null;

			band0.Columns["Project"].Hidden = false;
			// Disabled activation keeps the cell read-only, so a click selects the row instead of
			// editing the cell.
			band0.Columns["Project"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
			band0.Columns["Project"].Header.Fixed = true;
			band0.Columns["Project"].Width = 170;
			band0.Columns["Project"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
			band0.Columns["Project"].MinWidth = 55;
			band0.Columns["Project"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
			band0.Columns["Project"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
			band0.Columns["Project"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;

			band0.Columns["FileName"].Hidden = true;
			band0.Columns["FileName"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True; 

			band0.Columns["Parse"].Hidden = true;
			band0.Columns["Parse"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True; 

			band0.Columns["ExclusionNote"].Hidden = true;
			band0.Columns["ExclusionNote"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True; 

			band0.Columns["ExclusionNoteUser"].Hidden = true;
			band0.Columns["ExclusionNoteUser"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True; 

			band0.Columns["ExclusionNoteDate"].Hidden = true;
			band0.Columns["ExclusionNoteDate"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True; 

			band0.Columns["ExclusionNoteText"].Hidden = true;
			band0.Columns["ExclusionNoteText"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True; 

			// File is an unbound column whose cells are filled in filesGrid_InitializeRow. The
			// Exists check stops a second add if the layout is initialized again.
			if( !band0.Columns.Exists("File") )
			{
				projCol = band0.Columns.Add("File", "File");
				projCol.Hidden = false;
				projCol.DataType = typeof(string);
				projCol.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
				projCol.Header.Fixed = true;
				projCol.Width = 170;
				projCol.AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
				projCol.MinWidth = 55;
				projCol.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
				projCol.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
				projCol.Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
				// Visible position 1 places File after the Project column.
				projCol.Header.VisiblePosition = 1;
			}

			band0.UseRowLayout = true;
			layout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			layout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			// OutlookGroupBy lets the Load handler group by Project, and the group-by box hidden
			// below keeps users from changing that grouping.
			layout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;

			layout.GroupByBox.Appearance.BackColor = System.Drawing.SystemColors.Control;
			layout.GroupByBox.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
			layout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			layout.GroupByBox.ButtonBorderStyle = Infragistics.Win.UIElementBorderStyle.RaisedSoft;
			layout.GroupByBox.ShowBandLabels = Infragistics.Win.UltraWinGrid.ShowBandLabels.All;
			layout.GroupByBox.Hidden = true;

			layout.Override.HeaderAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
			layout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
			band0.Override.HeaderAppearance.BackColor = System.Drawing.SystemColors.Control;
			band0.Override.Appearance.BackColor = System.Drawing.SystemColors.Window;
			layout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			// Extended row selection is what lets Shift and Ctrl pick several rows, as the info
			// label says, while cell selection stays off.
			band0.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
			band0.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
			layout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
			layout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
			layout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
			// Clicking any cell selects its whole row, and that row selection is all
			// GetSelectedFiles reads.
			layout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
			layout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
			layout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
			layout.RowConnectorStyle = Infragistics.Win.UltraWinGrid.RowConnectorStyle.Dotted;
			layout.RowConnectorColor = System.Drawing.SystemColors.ButtonShadow;
			filesGrid.SyncWithCurrencyManager = true;

			Infragistics.Win.Appearance splitterAppearance = new Infragistics.Win.Appearance();
			splitterAppearance.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			splitterAppearance.BackColor = System.Drawing.SystemColors.ButtonShadow;
			layout.SplitterBarHorizontalAppearance = splitterAppearance;
			// With row filtering off, users cannot add column filters, so GetFirstVisibleRow
			// normally takes its unfiltered branch.
			layout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;

			// Runs after the File column is added, so that header gets the transparent background
			// too.
			for( int i = 0, j = band0.Columns.Count; i < j; i++ )
			{
				UltraGridColumn column = band0.Columns[ i ];
				column.Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
			}

			band0.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
			// The active row is drawn like a selected row, so the row chosen by
			// SelectFirstVisibleRow looks selected.
			band0.Override.ActiveRowAppearance = band0.Override.SelectedRowAppearance;
			band0.Override.RowSelectorWidth = 12;
			band0.ColHeaderLines = 1;
		}
		#endregion
		#region Form Event Handlers
		/// <summary>
		/// Rows with a null or empty FileName keep an empty File cell. Otherwise the project
		/// service is asked for the file, once per row.
		/// </summary>
		private void filesGrid_InitializeRow(object sender, InitializeRowEventArgs e)
		{
			UltraGridRow row = e.Row;
			row.Appearance.BackColor = Color.Transparent;

			FileCollection.FileItem fileItem = row.ListObject as FileCollection.FileItem;

			if( fileItem != null )
			{
				if( fileItem.FileName != null )
				{
					if( fileItem.FileName.Length > 0 )
					{
						IProjectService oService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
						IProjectFile file = oService.GetProjectFileByFileName( fileItem.Project, fileItem.FileName );
						if( file != null )
						{
							// A file the service resolves shows its path relative to the project.
							row.Cells["File"].Value = file.RelativeFilePath;
						}
						else
						{
							// An unresolved file shows only its name, so "C:\src\App\Foo.cs"
							// appears as "Foo.cs".
							row.Cells["File"].Value = Path.GetFileName(fileItem.FileName);
						}
					}
				}
			}
		}

		private void filesGrid_InitializeGroupByRow(object sender, InitializeGroupByRowEventArgs e)
		{
			if( e.Row.IsGroupByRow )
			{
				// Expanding each group row as it is created keeps the project groups from the
				// Load-time grouping open.
				e.Row.Expanded = true;
			}
		}

		private void AddNewExcludedModulesForm_Shown( object sender, EventArgs e )
		{
			filesGrid.Focus();
		}

		private void btnCancel_Click( object sender, EventArgs e )
		{
			// The form's DialogResult comes from the Cancel button, so the caller sees Cancel.
			Close();
		}

		private void btnOK_Click( object sender, EventArgs e )
		{
			if( filesGrid.Selected != null )
			{
				if( filesGrid.Selected.Rows != null )
				{
					// With no selected rows the click does nothing and the dialog stays open.
					if( filesGrid.Selected.Rows.Count > 0 )
					{
						DialogResult = DialogResult.OK;
						Close();
					}
				}
			}
		}
		#endregion
		#region Private Methods
		private void AddNewExcludedModulesForm_Load( object sender, System.EventArgs e )
		{
			if( filesToExclude != null )
			{
				// Binding here raises InitializeLayout and InitializeRow for the rows.
				filesGrid.DataSource = filesToExclude;
				// Pending window messages are processed before the rows are expanded and sorted.
				Application.DoEvents();
				filesGrid.Rows.ExpandAll( true );
				// Sorts ascending on Project and groups by it, since the third argument turns on
				// group-by. The new group rows open through filesGrid_InitializeGroupByRow.
				filesGrid.DisplayLayout.Bands[0].SortedColumns.Add( "Project", false, true );
				SelectFirstVisibleRow();
			}
		}

		/// <summary>
		/// Clears the active row and every selection, then activates and selects the first file
		/// row, so Exclude works at once on a single file.
		/// </summary>
		private void SelectFirstVisibleRow()
		{
			filesGrid.ActiveRow = null;
			if( filesGrid.Rows != null && filesGrid.Rows.Count > 0 )
			{
				UltraGridRow firstRow = filesGrid.Rows[0];
				// Each selection is cleared in its own try block, so a failure in one clear still
				// lets the others run.
				try
				{
					filesGrid.Selected.Cells.Clear();
				}
				catch( Exception )
				{
				}
				try
				{
					filesGrid.Selected.Columns.Clear();
				}
				catch( Exception )
				{
				}
				try
				{
					filesGrid.Selected.Rows.Clear();
				}
				catch( Exception )
				{
				}
				// After grouping, Rows[0] is usually a group row rather than a file row, so it is
				// deselected here before the real target is looked up.
				firstRow.Selected = false;

				UltraGridRow row = GetFirstVisibleRow();
				if( row != null )
				{
					if( filesGrid.ActiveRow != row )
					{
						filesGrid.ActiveRow = row;
					}
					filesGrid.ActiveRow.Selected = true;
				}
			}
		}

		/// <summary>
		/// Returns null when the grid has no rows. A column filter with at least one condition
		/// switches from Rows[0] to the first row that passes the filters.
		/// </summary>
		private UltraGridRow GetFirstVisibleRow()
		{
			bool isFiltered = false;
			ColumnFiltersCollection filters = filesGrid.DisplayLayout.Bands[0].ColumnFilters;
			for( int i = filters.Count, j = 0; j < i; j++ )
			{
				if( filters[j].FilterConditions.Count > 0 )
				{
					isFiltered = true;
					break;
				}
			}

			UltraGridRow row = null;
			if( filesGrid.Rows.Count > 0 )
			{
				if( !isFiltered )
				{
					row = filesGrid.Rows[0];
				}
				else
				{
					UltraGridRow[] filteredRows = filesGrid.Rows.GetFilteredInNonGroupByRows();
					if( filteredRows != null && filteredRows.Length > 0 )
					{
						row = filteredRows[0];
					}
				}
			}

			// Walks down through group rows, so a top row "ProjA" grouping two files yields its
			// first file row.
			while( row != null && row.IsGroupByRow )
			{
				row = row.GetChild( Infragistics.Win.UltraWinGrid.ChildRow.First );
			}
			return row;
		}

		/// <summary>
		/// Works in two passes. The first copies every project file of the open solution into
		/// oAllFiles, with Parse set to true and no exclusion note. The second keeps only the files
		/// the violation view grid does not already contain.
		/// </summary>
		private void FillFilteredGridByFiles()
		{
			ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService( typeof(ViolationViewGridService) );
			IProjectService service = (IProjectService)ServiceManager.Services.GetService( typeof(IProjectService) );
			IProjectFile projFile = null;
			ISolution solution = service.CurrentOpenSolution;
			FileCollection oAllFiles = new FileCollection();
			// With no solution open, filesToExclude stays empty and the dialog shows an empty
			// grid.
			if( solution != null )
			{
				ProjectFileListDictionary oList = solution.GetAllProjectFiles();
				if( oList != null )
				{
					for( int i = oList.Count, j = 0; j < i; j++ )
					{
						projFile = oList[j];
						// A file with no project is added with a null project name.
						oAllFiles.Add( projFile.Project == null ? null : projFile.Project.Name, projFile.FullName, 
							true, null);
					}
				}
			}


			this.filesToExclude = new FileCollection();
			if( oAllFiles != null )
			{
				for( int i = oAllFiles.Count, j = 0; j < i; j++ )
				{
					FileCollection.FileItem oItem = oAllFiles[j];
					// The file is looked up again by project and name because ContainsFile takes
					// an IProjectFile; a file the service cannot resolve is never checked and is
					// always kept.
					projFile = service.GetProjectFileByFileName( oItem.Project, oItem.FileName );
					if( projFile != null )
					{
						if( gridService.ContainsFile( projFile ) )
						{
							continue;
						}
					}
					filesToExclude.Add( oItem.Project, oItem.FileName, oItem.Parse == "Yes", oItem.ExclusionNote );
				}
			}
		}
		#endregion

    }
}
