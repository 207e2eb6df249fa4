/*
 * Shows the global properties as an editable Name/Value grid and sends edits back to the property
 * service. The constructor builds the grid, then loads the service's current properties into a
 * DataTable and binds it, which fires the layout handler that styles the Name and Value columns.
 * Refresh runs the other way: it commits the active row, copies every table row into a
 * GlobalProperty array and passes that array to the same service. Arrow keys move editing from
 * cell to cell, and resizing the panel resizes the grid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace DocumentationMaintenance
{
	internal class GlobalPropertiesPanel: UserControl, IDescribable
	{
		private const string PanelCaption = "Global Properties";
		
		/// <summary>
		/// InitializeComponent must run before LoadProperties, because LoadProperties assigns
		/// _grid.DataSource and _grid does not exist until then.
		/// </summary>
		public GlobalPropertiesPanel()
		{
			InitializeComponent();
			LoadProperties();
			
			Infragistics.Shared.ResourceCustomizer resCustomizer = Infragistics.Win.UltraWinGrid.Resources.Customizer;
			// These strings go to the grid library's static resource customizer and replace the
			// default delete prompt, update error and message titles; the grid fills {0} with the
			// error text.
			resCustomizer.SetCustomizedString("DeleteSingleRowPrompt", "You have selected 1 property for deletion.\nChoose Yes to delete the property or No to exit.");
			resCustomizer.SetCustomizedString("DataErrorRowUpdateUnableToUpdateRow", "Unable to update the property: {0}");
			resCustomizer.SetCustomizedString("DataErrorMessageTitle", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
			resCustomizer.SetCustomizedString("DeleteSingleRowMessageTitle", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
		}

		/// <summary>
		/// Returns the fixed caption for the IDescribable interface.
		/// </summary>
		public string Description2()
		{
			{ return PanelCaption; }
		}
		
		private UltraGrid _grid;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Only the components container is disposed here; the grid is in Controls, and
		/// base.Dispose runs in every case.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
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
			this._grid = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this._grid.SuspendLayout();
			((System.ComponentModel.ISupportInitialize) this._grid).BeginInit();
			this.SuspendLayout();
			// 
			// _grid
			// 
			this._grid.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
																					| System.Windows.Forms.AnchorStyles.Right);
			this._grid.BackColor = System.Drawing.SystemColors.Window;
			this._grid.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this._grid.Location = new System.Drawing.Point(18, 0);
			this._grid.Name = "PropertyUlrtaGrid";
			this._grid.Size = new System.Drawing.Size(402, 295);
			this._grid.TabIndex = 1;
			this._grid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.Grid_InitializeLayout);
			
			this._grid.KeyDown += new KeyEventHandler(this.Grid_KeyDown);
			
			this.Controls.Add(this._grid);
			// 
			// GeneralPanel
			// 
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "GeneralPanel";
			this.Size = new System.Drawing.Size(424, 280);
			this.Resize += new EventHandler(this.Panel_Resize);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			((System.ComponentModel.ISupportInitialize) this._grid).EndInit();
			this._grid.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Each arrow key leaves edit mode, moves the active cell, then re-enters edit mode, so the
		/// user keeps typing in the new cell. Setting Handled stops the grid from also applying its
		/// own arrow handling. The PerformAction results are not checked, and other keys pass
		/// through unchanged.
		/// </summary>
		private void Grid_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Up:
					bool result1 = this._grid.PerformAction(UltraGridAction.ExitEditMode, false, false);
					bool result2 = this._grid.PerformAction(UltraGridAction.AboveCell, false, false);
					e.Handled = true;
					bool result3 = this._grid.PerformAction(UltraGridAction.EnterEditMode, false, false);
					break;

				case Keys.Down:
					bool result4 = this._grid.PerformAction(UltraGridAction.ExitEditMode, false, false);
					bool result5 = this._grid.PerformAction(UltraGridAction.BelowCell, false, false);
					e.Handled = true;
					bool result6 = this._grid.PerformAction(UltraGridAction.EnterEditMode, false, false);
					break;

				// Left and Right follow tab order, so Right on a Value cell goes to the Name cell
				// of the next row instead of stopping.
				case Keys.Right:
					bool result7 = this._grid.PerformAction(UltraGridAction.ExitEditMode, false, false);
					bool result8 = this._grid.PerformAction(UltraGridAction.NextCellByTab, false, false);
					e.Handled = true;
					bool result9 = this._grid.PerformAction(UltraGridAction.EnterEditMode, false, false);
					break;

				case Keys.Left:
					bool result10 = this._grid.PerformAction(UltraGridAction.ExitEditMode, false, false);
					bool result11 = this._grid.PerformAction(UltraGridAction.PrevCellByTab, false, false);
					e.Handled = true;
					bool result12 = this._grid.PerformAction(UltraGridAction.EnterEditMode, false, false);
					break;
			}
		}

		/// <summary>
		/// The grid keeps its left and top offsets and leaves a DPI-scaled margin at the bottom; if
		/// DPI(15) returns 15, a 424x280 panel gives a 406x265 grid.
		/// </summary>
		private void Panel_Resize(object sender, EventArgs e)
		{
			this._grid.Size = new System.Drawing.Size(this.Width
					                                          - this._grid.Left,
			                                   this.Height - this._grid.Top - ControlScale.DPI(15));
		}

		/// <summary>
		/// Runs when the DataTable is bound, and indexes band 0 by the column names "Name" and
		/// "Value" that CreateDataTable creates.
		/// </summary>
		private void Grid_InitializeLayout(object sender, InitializeLayoutEventArgs d)
		{
			UltraGridLayout layout = d.Layout;

			UltraGridBand band = layout.Bands[0];

			//
			// Setup columns
			//
			layout.TabNavigation = TabNavigation.NextControl;
			layout.Scrollbars = Infragistics.Win.UltraWinGrid.Scrollbars.Both;
			layout.MaxColScrollRegions = 1;
			layout.MaxRowScrollRegions = 1;

			UltraGridColumn column;

			column = band.Columns["Name"];
			column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
			column.Format = "g";
			column.CellAppearance.TextHAlign = HAlign.Left;
			column.CellAppearance.TextVAlign = VAlign.Middle;
			column.Header.Caption = " Name";
			column.Header.Appearance.TextHAlign = HAlign.Center;
			column.Header.Appearance.TextHAlign = HAlign.Left;
			column.Header.Fixed = true;
			// Each column starts at half the grid width with a 60-pixel floor; the
			// ResizeAllColumns auto-fit set below then stretches them to fill the grid.
			column.Width = _grid.Width / 2;
			column.MinWidth = 60;
			
			column = band.Columns["Value"];
			column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
			column.CellAppearance.TextHAlign = HAlign.Left;
			column.CellAppearance.TextVAlign = VAlign.Middle;
			column.Header.Caption = " Value";
			column.Header.Appearance.TextHAlign = HAlign.Center;
			column.Header.Appearance.TextHAlign = HAlign.Left;
			column.Header.Fixed = true;
			column.Width = _grid.Width / 2;
			column.MinWidth = 60;

			// Name is placed before Value whatever order the columns are bound in.
			band.Columns["Name"].Header.VisiblePosition = 1;
			band.Columns["Value"].Header.VisiblePosition = 2;
			
			band.ColHeadersVisible = true;

			//
			// Setup layout
			//
			layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
			layout.ViewStyle = ViewStyle.SingleBand;
			layout.ViewStyleBand = ViewStyleBand.Horizontal;
			// New properties are typed into a fixed add row at the top; a blank or duplicate Name
			// breaks the table's constraints and the grid shows the customized update error.
			layout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.FixedAddRowOnTop;
			layout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.True;
			layout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
			layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
			band.Override.ActiveCellAppearance.BorderColor = SystemColors.Highlight;
			band.Override.SelectedRowAppearance.BorderColor = SystemColors.ControlDark;
			band.Override.RowAppearance.BackColor = SystemColors.Window;
			d.Layout.Override.EditCellAppearance.BackColor = Color.FromArgb(255, 255, 192);
			layout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			band.Override.SelectTypeRow = SelectType.Single;
			band.Override.SelectTypeCell = SelectType.None;
			layout.Override.BorderStyleRow = UIElementBorderStyle.Solid;
			layout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
			layout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
			layout.Override.CellClickAction = CellClickAction.EditAndSelectText;
			layout.Override.AllowColMoving = AllowColMoving.WithinGroup;
			layout.Override.AllowColSizing = AllowColSizing.Free;
			layout.RowConnectorStyle = RowConnectorStyle.Dotted;
			layout.RowConnectorColor = SystemColors.ControlDarkDark;
			_grid.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;

			Infragistics.Win.Appearance newAppearance = new Infragistics.Win.Appearance();
			newAppearance.BackColor = SystemColors.Control;
			newAppearance.BorderColor = SystemColors.ControlDarkDark;
			layout.Appearance = newAppearance;
			
			layout.Override.AllowRowFiltering = DefaultableBoolean.False;
			
			// Makes every column header's background transparent; i holds the column count and n
			// walks from 0 up to it.
			for (int i = band.Columns.Count, n = 0; n < i; n++)
			{
				band.Columns[n].Header.Appearance.BackColorAlpha = Alpha.Transparent;
			}
			
			band.Override.RowSizing = RowSizing.Fixed;
			band.ColHeaderLines = 1;
			// Row selector width and row heights are scaled through ControlScale so they match the
			// display's DPI.
			band.Override.RowSelectorWidth = ControlScale.DPI(18);
			band.Override.MinRowHeight = ControlScale.DPI(12);
			band.Override.DefaultRowHeight = ControlScale.DPI(18);

			// The selector images are resized to fit the scaled row selector width.
			RowSelectorImageInfo rowSelectorImageInfo = layout.RowSelectorImages;
			rowSelectorImageInfo.ActiveRowImage = ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.ActiveRowImage);
			rowSelectorImageInfo.ActiveAndAddNewRowImage = ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.ActiveAndAddNewRowImage);
			rowSelectorImageInfo.AddNewRowImage = ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.AddNewRowImage);
			rowSelectorImageInfo.ActiveAndDataChangedImage = ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.ActiveAndDataChangedImage);
			rowSelectorImageInfo.DataChangedImage = ControlScale.ResizeRowSelectorImage(rowSelectorImageInfo.DataChangedImage);

			// This replaces the NextControl value set at the top of the handler, so Tab moves
			// between cells.
			layout.TabNavigation = TabNavigation.NextCell;
		}

		/// <summary>
		/// Hides Control.Refresh, so it runs only when called through this type. If there is no
		/// bound table, props is null and the service is left alone; an empty table gives an empty
		/// array, which is still sent.
		/// </summary>
		public new void Refresh()
		{
			var props = GetProperties();

			if (props != null)
			{
				((IPropertyService) ServiceManager.Services
				                                  .GetService(typeof(IPropertyService)))
					.SetGlobalProperties(props);
			}
		}
		
		/// <summary>
		/// If the service returns null, no data source is bound, and later calls to GetProperties
		/// return null.
		/// </summary>
		private void LoadProperties()
		{
			var globProps = ((IPropertyService) ServiceManager.Services
			                                                  .GetService(typeof(IPropertyService)))
				.GetGlobalProperties();

			if (globProps != null)
			{
				_grid.DataSource = CreateDataTable(globProps);
			}
		}

		/// <summary>
		/// Name is a unique, non-null string and Value a non-null string, so the grid enforces
		/// these rules as rows are edited. A duplicate name in props makes Rows.Add throw a
		/// ConstraintException.
		/// </summary>
		private DataTable CreateDataTable(GlobalProperty[] props)
		{
			var dt = new DataTable();

			DataColumn nameColumn = dt.Columns.Add("Name");
			nameColumn.AllowDBNull = false;
			nameColumn.DataType = typeof(string);
			nameColumn.Unique = true;

			DataColumn valueColumn = dt.Columns.Add("Value");
			valueColumn.AllowDBNull = false;
			valueColumn.DataType = typeof(string);

			if (props != null)
			{
				for (int num = props.Length, i = 0; i < num; i++)
				{
					GlobalProperty prop = props[i];
					DataRow row = dt.NewRow();
					row["Name"] = prop.Name;
					row["Value"] = prop.Value;

					dt.Rows.Add(row);
				}
			}

			return dt;
		}

		/// <summary>
		/// Update pushes the active row's pending cell edits into the DataTable first; otherwise
		/// the last edit would stay only in the grid and be lost.
		/// </summary>
		private GlobalProperty[] GetProperties()
		{
			GlobalProperty[] props = null;

			if (_grid.ActiveRow != null)
			{
				bool b = _grid.ActiveRow.Update();
			}

			// The as cast gives null when no DataTable is bound, and the method then returns null.
			DataTable dt = _grid.DataSource as DataTable;
			if (dt != null)
			{
				DataRowCollection rows = dt.Rows;
				if (rows != null)
				{
					int count = rows.Count;
					props = new GlobalProperty[count];

					for (int i = 0; i < count; i++)
					{
						DataRow row = rows[i];
						// Rows are copied in table order, and each cell is turned into a string
						// with ToString.
						props[i] = new GlobalProperty(row["Name"].ToString(),
						                              row["Value"].ToString());
					}
				}
			}

			return props;
		}
	}
}
