/*
 * Shows excluded files from a FileCollection in a themed grid, with a single band grouped by
 * project. When the layout initializes, the grid first tries to load a saved layout; success sets
 * isReadOnly, and from then on only the Parse and note columns are adjusted. Otherwise the full
 * column and override setup is applied. The same theme lookup drives the row colours, and a theme
 * change re-runs row initialization through RefreshAllRows. The File cells are filled per row from
 * the project service. The removal methods edit the bound collection inside update brackets and
 * then raise a state change.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.Core.Services;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{

	internal sealed class ExcludedFilesGridLayout : RuleGridBase
	{

		/// <summary>
		/// The handler is attached once, and only when a theme service is registered at
		/// construction; without one, theme changes never trigger a row refresh.
		/// </summary>
		public ExcludedFilesGridLayout()
		{
			ThemeService service = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (service != null)
			{
				service.ThemeChanged += new EventHandler(RefreshAllRows);
			}
		}

		public override string GetCaption()
		{
			return "ExcludedFilesGridLayout2";
		}

		public override string GetDescription()
		{
			return "ExcludedFiles";
		}

		internal void InitializeFiles()
		{
			// Starts the grid with a new, empty FileCollection.
			SetViolations(new FileCollection());
		}

		protected override sealed void HandleInitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			// isReadOnly latches: once a saved layout loads, TryLoadLayout is not attempted again
			// on later layout initializations.
			if (!this.isReadOnly)
			{
				this.isReadOnly = TryLoadLayout();
			}
			UltraGridLayout layout = e.Layout;
			UltraGridBand band = layout.Bands[0];
			// With a loaded layout, column widths, order and overrides come from that layout; the
			// method returns early so the full setup below cannot overwrite them.
			if (this.isReadOnly)
			{
				if (band.Columns.Exists("Parse"))
				{
					// ConfigureParseColumn sets the header alpha to Transparent, so a Parse column
					// that already has it is left alone. Passing false keeps the loaded width and
					// MinWidth.
					if (band.Columns["Parse"].Header.Appearance.BackColorAlpha != Alpha.Transparent)
					{
						ConfigureParseColumn(band, false);
					}
				}
				if (band.Columns.Exists("ExclusionNote"))
				{
					band.Columns["ExclusionNote"].Hidden = true;
					band.Columns["ExclusionNote"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
				}
				// Note columns are forced visible and placed even over a loaded layout, because
				// both branches call this.
				ConfigureNoteColumns(band);
				this.ApplyLayoutTheme(layout);
				return;
			}
			this.ApplyLayoutTheme(layout);
			this.SupportThemes = true;
			layout.MaxColScrollRegions = 1;
			layout.MaxRowScrollRegions = 1;
			// The Project column is read-only and fixed at the left, and it autosizes to the
			// widest value in the band.
			band.Columns["Project"].TabStop = false;
			band.Columns["Project"].CellActivation = Activation.NoEdit;
			band.Columns["Project"].Header.Fixed = true;
			band.Columns["Project"].Width = 170;
			band.Columns["Project"].AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
			band.Columns["Project"].MinWidth = 55;
			band.Columns["Project"].CellAppearance.TextHAlign = HAlign.Right;
			band.Columns["Project"].CellAppearance.TextVAlign = VAlign.Middle;
			band.Columns["Project"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
			// The raw FileName is hidden and kept out of the column chooser; the added File column
			// shows a shorter form of it instead.
			band.Columns["FileName"].Hidden = true;
			band.Columns["FileName"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
			// The File column is added by key rather than coming from the data source, so it
			// exists only after the first full setup. Its cells are filled row by row in
			// OnInitializeRow.
			if (!band.Columns.Exists("File"))
			{
				UltraGridColumn ultraGridColumn = band.Columns.Add("File", "File");
				ultraGridColumn.TabStop = false;
				ultraGridColumn.DataType = typeof(string);
				ultraGridColumn.CellActivation = Activation.NoEdit;
				ultraGridColumn.Header.Fixed = true;
				ultraGridColumn.Width = 290;
				ultraGridColumn.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
				ultraGridColumn.MinWidth = 55;
				ultraGridColumn.CellAppearance.TextHAlign = HAlign.Left;
				ultraGridColumn.CellAppearance.TextVAlign = VAlign.Middle;
				ultraGridColumn.Header.Appearance.BackColorAlpha = Alpha.Transparent;
				ultraGridColumn.Header.VisiblePosition = 1;
			}
			if (band.Columns.Exists("ExclusionNote"))
			{
				band.Columns["ExclusionNote"].Hidden = true;
				band.Columns["ExclusionNote"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
			}
			// Passing true applies the fixed Parse width of 65 with a minimum of 55.
			ConfigureParseColumn(band, true);
			band.ColHeadersVisible = true;
			layout.ViewStyle = ViewStyle.SingleBand;
			layout.ViewStyleBand = ViewStyleBand.OutlookGroupBy;
			layout.ScrollStyle = ScrollStyle.Immediate;
			layout.Override.AllowRowFiltering = DefaultableBoolean.True;
			layout.Override.SelectTypeCell = SelectType.None;
			layout.Override.SelectTypeCol = SelectType.None;
			layout.Override.SelectTypeGroupByRow = SelectType.None;
			layout.Override.SelectTypeRow = SelectType.Extended;
			layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
			layout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
			layout.Override.BorderStyleRow = UIElementBorderStyle.Dotted;
			layout.Override.CellMultiLine = DefaultableBoolean.False;
			layout.Override.CellClickAction = CellClickAction.RowSelect;
			layout.Override.HeaderAppearance.FontData.Bold = DefaultableBoolean.True;
			layout.Override.AllowColSizing = AllowColSizing.Synchronized;
			layout.RowConnectorStyle = RowConnectorStyle.Dotted;
			layout.Override.RowFilterMode = RowFilterMode.AllRowsInBand;
			layout.Override.RowSelectorHeaderStyle = RowSelectorHeaderStyle.ColumnChooserButton;
			this.DisplayLayout.Override.AllowGroupBy = DefaultableBoolean.True;
			layout.GroupByBox.Hidden = true;
			layout.Override.CellMultiLine = DefaultableBoolean.True;
			layout.Override.HeaderStyle = HeaderStyle.Standard;
			layout.Override.AllowGroupBy = DefaultableBoolean.False;
			// Runs last so the note columns' positions 124–126 are applied after the other columns
			// have been placed.
			ConfigureNoteColumns(band);
			this.ApplyLayoutTheme(layout);
		}

		/// <summary>
		/// With a theme service, every row gets the themed warning background, even when its item
		/// has no file name.
		/// </summary>
		protected sealed override void OnInitializeRow(object sender, InitializeRowEventArgs e)
		{
			UltraGridRow row = e.Row;
			// As in the constructor, the theme colour is applied only when a theme service is
			// registered.
			ThemeService service = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (service != null)
			{
				row.Appearance.BackColor = service.GetThemedColor("Warning", Color.Empty);
			}
			// Rows whose item is not a FileItem, or whose FileName is null or empty, keep whatever
			// File value they already had.
			FileCollection.FileItem fileItem = row.ListObject as FileCollection.FileItem;
			if (fileItem != null)
			{
				if (fileItem.FileName != null)
				{
					if (fileItem.FileName.Length > 0)
					{
						IProjectService projService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
						IProjectFile file = projService.GetProjectFileByFileName(fileItem.Project, fileItem.FileName);
						// A file known to the project shows its project-relative path. An unknown
						// one falls back to the bare name, so C:\src\App\Form1.cs shows as
						// Form1.cs.
						if (file != null)
						{
							row.Cells["File"].Value = file.RelativeFilePath;
							return;
						}
						row.Cells["File"].Value = Path.GetFileName(fileItem.FileName);
					}
				}
			}
		}

		public void RefreshDisplay()
		{
			// Invoke blocks until the UI thread has run the refresh, so callers on other threads
			// return only after the rows are updated.
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(this.RefreshDisplay));
			}
			else
			{
				if (this.Rows != null)
				{
					if (this.Rows.Count > 0)
					{
						// Re-fires InitializeRow for every row, descendants included, which
						// reapplies the themed background and recomputes the File text.
						this.Rows.Refresh(RefreshRow.FireInitializeRow, true);
					}
				}
			}
		}

		internal void RemoveProjectFiles(string project)
		{
			// BeginUpdate and SuspendLayout are undone in finally, so painting and layout resume
			// even if RemoveByProject throws.
			try
			{
				this.SuspendLayout();
				this.BeginUpdate();
				FileCollection list = this.DataSource as FileCollection;
				if (list != null)
				{
					list.RemoveByProject(project);
					// A state change is raised only when the data source is a FileCollection; any
					// other data source leaves the grid unchanged and raises nothing.
					this.RaiseStateChanged();
				}
			}
			finally
			{
				this.EndUpdate();
				this.ResumeLayout(false);
			}
		}

		/// <summary>
		/// Acts only when some selected row's FileName matches fileName ignoring case under the
		/// invariant culture, so Form1.CS matches form1.cs. It removes by fileName once and stops
		/// at the first match. With no selection, nothing happens.
		/// </summary>
		internal void RemoveSelectedFiles(string fileName)
		{
			IProjectService projService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			Selected selected = this.Selected;
			if (selected != null)
			{
				SelectedRowsCollection rows = selected.Rows;
				if (rows != null)
				{
					int length = rows.Count;
					for (int i = 0; i < length; i++)
					{
						UltraGridRow row = rows[i];
						FileCollection.FileItem fileItem = row.ListObject as FileCollection.FileItem;
						if (fileItem != null)
						{
							if (string.Compare(fileItem.FileName, fileName, true, CultureInfo.InvariantCulture) == 0)
							{
								try
								{
									this.BeginUpdate();
									FileCollection list = this.DataSource as FileCollection;
									if (list != null)
									{
										list.Remove(fileName);
										this.RaiseStateChanged();
									}
								}
								finally
								{
									this.EndUpdate();
								}
								this.ResumeLayout(false);
								return;
							}
						}
					}
				}
			}
		}

		public override void OnLoadCompleted()
		{
			// Runs only for the freshly configured layout; a loaded layout keeps its own expansion
			// and sorting.
			if (!this.isReadOnly)
			{
				this.Rows.ExpandAll(true);
				// Adds Project as an ascending sort column with group-by enabled, so rows appear
				// grouped under their project.
				int col = this.DisplayLayout.Bands[0].SortedColumns.Add("Project", false, true);
			}
		}

		/// <summary>
		/// Opens the package's shell context menu at the cursor, with the package's service
		/// provider as the command target.
		/// </summary>
		protected sealed override void OnRightButtonReleased()
		{
			PackageService package = (PackageService)ServiceManager.Services.GetService(typeof(PackageService));
			IVsUIShell shell = (IVsUIShell)package.GetService(typeof(IVsUIShell));
			POINTS[] points = new POINTS[1];
			Point screenPosition = Control.MousePosition;
			// Screen coordinates are cast to short to fit POINTS; values beyond the short range
			// would wrap.
			points[0].x = (short)screenPosition.X;
			points[0].y = (short)screenPosition.Y;
			Guid cs = VersionInfo.ComponentIds.ComGuidPackage;
			int hr = shell.ShowContextMenu(0, ref cs, 0x107, points, (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)package.ServiceProvider);
		}

		/// <summary>
		/// No cell in this grid is ever reported as correctable.
		/// </summary>
		protected override sealed bool IsCellCorrectable(UltraGridCell cell)
		{
			return false;
		}

		/// <summary>
		/// File cells are always reported as truncated, whatever their width, and every other
		/// column never is.
		/// </summary>
		protected internal override sealed bool IsTextTruncated(UltraGridCell cell)
		{
			if (cell.Column.Key == "File")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// visible selects whether the fixed widths are applied; with false, the existing width and
		/// MinWidth stay as loaded. In both cases the column is placed at visible position 5 with a
		/// transparent header.
		/// </summary>
		private static void ConfigureParseColumn(UltraGridBand band, bool visible)
		{
			band.Columns["Parse"].TabStop = false;
			band.Columns["Parse"].CellActivation = Activation.NoEdit;
			band.Columns["Parse"].Header.Fixed = true;
			band.Columns["Parse"].AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
			if (visible)
			{
				band.Columns["Parse"].Width = 65;
				band.Columns["Parse"].MinWidth = 55;
			}
			band.Columns["Parse"].CellAppearance.TextHAlign = HAlign.Center;
			band.Columns["Parse"].CellAppearance.TextVAlign = VAlign.Middle;
			band.Columns["Parse"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
			band.Columns["Parse"].Header.VisiblePosition = 5;
		}

		/// <summary>
		/// The three note columns are shown and offered in the column chooser, in the order User,
		/// Date, Notes. Their high visible positions keep them after the other columns. Their
		/// headers are transparent, which is the marker HandleInitializeLayout tests on the Parse
		/// column.
		/// </summary>
		private static void ConfigureNoteColumns(UltraGridBand band)
		{
			band.Columns["ExclusionNoteUser"].TabStop = false;
			band.Columns["ExclusionNoteUser"].Hidden = false;
			band.Columns["ExclusionNoteUser"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
			band.Columns["ExclusionNoteUser"].CellAppearance.TextHAlign = HAlign.Left;
			band.Columns["ExclusionNoteUser"].CellAppearance.TextVAlign = VAlign.Middle;
			band.Columns["ExclusionNoteUser"].Header.Fixed = true;
			band.Columns["ExclusionNoteUser"].Header.Caption = "User";
			band.Columns["ExclusionNoteUser"].ColumnChooserCaption = "User";
			band.Columns["ExclusionNoteUser"].Width = 50;
			band.Columns["ExclusionNoteUser"].MinWidth = 30;
			band.Columns["ExclusionNoteUser"].Header.VisiblePosition = 124;
			band.Columns["ExclusionNoteUser"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
			band.Columns["ExclusionNoteDate"].Hidden = false;
			band.Columns["ExclusionNoteDate"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
			band.Columns["ExclusionNoteDate"].CellAppearance.TextHAlign = HAlign.Center;
			band.Columns["ExclusionNoteDate"].CellAppearance.TextVAlign = VAlign.Middle;
			band.Columns["ExclusionNoteDate"].Header.Fixed = true;
			band.Columns["ExclusionNoteDate"].Header.Caption = "Date";
			band.Columns["ExclusionNoteDate"].ColumnChooserCaption = "Date";
			band.Columns["ExclusionNoteDate"].TabStop = false;
			band.Columns["ExclusionNoteDate"].Width = 60;
			band.Columns["ExclusionNoteDate"].MinWidth = 50;
			band.Columns["ExclusionNoteDate"].Header.VisiblePosition = 125;
			band.Columns["ExclusionNoteDate"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
			band.Columns["ExclusionNoteText"].TabStop = false;
			band.Columns["ExclusionNoteText"].Hidden = false;
			band.Columns["ExclusionNoteText"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.False;
			band.Columns["ExclusionNoteText"].CellAppearance.TextHAlign = HAlign.Left;
			band.Columns["ExclusionNoteText"].CellAppearance.TextVAlign = VAlign.Middle;
			band.Columns["ExclusionNoteText"].Header.Fixed = true;
			band.Columns["ExclusionNoteText"].Header.Caption = "Notes";
			band.Columns["ExclusionNoteText"].ColumnChooserCaption = "Notes";
			band.Columns["ExclusionNoteText"].Width = 100;
			band.Columns["ExclusionNoteText"].MinWidth = 30;
			band.Columns["ExclusionNoteText"].Header.VisiblePosition = 126;
			band.Columns["ExclusionNoteText"].Header.Appearance.BackColorAlpha = Alpha.Transparent;
		}

	}

}
