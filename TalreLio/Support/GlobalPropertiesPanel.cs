/*
 * Loads the global properties from the property service into an editable two-column grid and
 * writes the edited rows back to that service. The constructor builds the designer controls and
 * then calls InitializeUI, which turns the service's array into a DataTable and binds it as the
 * grid's DataSource. Binding raises InitializeLayout, which configures the Name and Value columns
 * that the table defined. Refresh reads every table row back into a GlobalProperty array and
 * passes it to SetGlobalProperties. The propertyService field is resolved once per instance and is
 * used for both the load and the save.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using System.Drawing;

#endregion

namespace Support
{
    /// <summary>
    /// GlobalPropertiesPanel class, user control class representing the panel for reading/writing global properties
    /// </summary>
    internal sealed partial class GlobalPropertiesPanel : UserControl, ITitled
    {
        #region Fields

        #region Constants

        /// <summary>
        /// The tab page name
        /// </summary>
        private const string TAB_PAGE_NAME = "Global Properties";

        #endregion

        /// <summary>
        /// Property service 
        /// </summary>
        private IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

        #endregion



        #region Methods

        #region Public Methods

        /// <summary>
        /// Gets the name by which to identify the options tab
        /// </summary>
        public string Title
        {
            get
            {
                return TAB_PAGE_NAME;
            }
        }

        /// <summary>
        /// Saves the global properties.
        /// </summary>
        public new void Refresh()
        {
            // GetGlobalProperties returns null when no DataTable was bound, for example when the
            // service returned null at construction. In that case nothing is saved. Because this
            // method is declared with new, a call made through a Control-typed reference runs the
            // base Control.Refresh instead.
            GlobalProperty[] props = this.GetGlobalProperties();
            if (props != null)
            {
                // The array holds one entry per table row, including rows the user added through
                // the template row.
                propertyService.SetGlobalProperties(props);
            }
        }

        #endregion//Public Methods

        #region Private Methods
        #region Construction and Finalization

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalPropertiesPanel"></see> class.
        /// </summary>
        public GlobalPropertiesPanel()
        {
            // InitializeComponent must run first so that propertiesGrid exists before InitializeUI
            // assigns its DataSource.
            this.InitializeComponent();
            this.InitializeUI();

            //Expose the delete row prompt and title inforagistic resources
            ResourceCustomizer infragisticsResourceCustomizer = ResourceCustomizer.Current;
            // These strings replace the grid's stock delete prompt and data-error texts. The {0}
            // in the update-error text is a format placeholder left for the grid to fill.
            infragisticsResourceCustomizer.SetCustomizedString("DeleteSingleRowPrompt", "You have selected 1 property for deletion.\nChoose Yes to delete the property or No to exit.");
            infragisticsResourceCustomizer.SetCustomizedString("DataErrorRowUpdateUnableToUpdateRow", "Unable to update the property: {0}");
            // Both message box titles show the application short name.
            infragisticsResourceCustomizer.SetCustomizedString("DataErrorMessageTitle", Constants.ApplicationShortName);
            infragisticsResourceCustomizer.SetCustomizedString("DeleteSingleRowMessageTitle", Constants.ApplicationShortName);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Moves between the grid cells with the arrow keys.
        /// </summary>
        private void OnPropertyGridKeyUp(object sender, KeyEventArgs e)
        {
            // Each arrow key leaves edit mode, moves the active cell, and then re-enters edit
            // mode, so the user can keep typing in the new cell. Left and Right use the tab-order
            // actions rather than strictly sideways moves. Other keys are ignored.
            switch (e.KeyCode)
            {
                case Keys.Up:
                    // Exiting edit mode first ends the edit of the current cell before the active
                    // cell changes. The two false arguments mean that neither Shift nor Ctrl is
                    // applied to the action.
                    this.propertiesGrid.PerformAction(UltraGridAction.ExitEditMode, false, false);
                    this.propertiesGrid.PerformAction(UltraGridAction.AboveCell, false, false);
                    e.Handled = true;
                    this.propertiesGrid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                    break;
                case Keys.Down:
                    this.propertiesGrid.PerformAction(UltraGridAction.ExitEditMode, false, false);
                    this.propertiesGrid.PerformAction(UltraGridAction.BelowCell, false, false);
                    e.Handled = true;
                    this.propertiesGrid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                    break;
                case Keys.Right:
                    this.propertiesGrid.PerformAction(UltraGridAction.ExitEditMode, false, false);
                    this.propertiesGrid.PerformAction(UltraGridAction.NextCellByTab, false, false);
                    e.Handled = true;
                    this.propertiesGrid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                    break;
                case Keys.Left:
                    this.propertiesGrid.PerformAction(UltraGridAction.ExitEditMode, false, false);
                    this.propertiesGrid.PerformAction(UltraGridAction.PrevCellByTab, false, false);
                    e.Handled = true;
                    this.propertiesGrid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fits the grid to the panel.
        /// </summary>
        private void OnPanelResize(object sender, EventArgs e)
        {
            // The grid is stretched from its left offset to the panel's right edge, and a 15-pixel
            // strip is left below it. For example, the designer panel of 424x280 with the grid at
            // (18,0) gives a grid of 406x265.
            this.propertiesGrid.Size = new Size(this.Width - this.propertiesGrid.Left, this.Height - this.propertiesGrid.Top - 15);
        }

        /// <summary>
        /// Sets up the columns and the appearance of the grid.
        /// </summary>
        private void OnPropertiesGridInitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // Band 0 is the bound DataTable, so its columns carry the names created in
            // InitializeGlobalPropertiesFromReader. Renaming a column there requires changing the
            // lookups below as well.
            UltraGridLayout layout = e.Layout;
            UltraGridBand band = layout.Bands[0];
            layout.TabNavigation = TabNavigation.NextControl;
            layout.Scrollbars = Scrollbars.Automatic;
            layout.MaxColScrollRegions = 1;
            layout.MaxRowScrollRegions = 1;

            UltraGridColumn column = null;
            column = band.Columns["Name"];
            column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            column.Format = "g";
            column.CellAppearance.TextHAlign = HAlign.Left;
            column.CellAppearance.TextVAlign = VAlign.Middle;
            column.Header.Caption = " Name";
            // The second TextHAlign assignment overrides the first, so the header text ends up
            // left-aligned.
            column.Header.Appearance.TextHAlign = HAlign.Center;
            column.Header.Appearance.TextHAlign = HAlign.Left;
            column.Header.Enabled = true;
            // Both columns start at half the grid width, which is 201 for the designer width of
            // 402. ResizeAllColumns then scales them to fill the grid, and MinWidth keeps each
            // column at least 60 pixels wide.
            column.Width = this.propertiesGrid.Width / 2;
            column.MinWidth = 60;

            column = band.Columns["Value"];
            column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            column.CellAppearance.TextHAlign = HAlign.Left;
            column.CellAppearance.TextVAlign = VAlign.Middle;
            column.Header.Caption = " Value";
            column.Header.Appearance.TextHAlign = HAlign.Center;
            column.Header.Appearance.TextHAlign = HAlign.Left;
            column.Header.Enabled = true;
            column.Width = this.propertiesGrid.Width / 2;
            column.MinWidth = 60;

            // VisiblePosition 1 and 2 place Name to the left of Value.
            band.Columns["Name"].Header.VisiblePosition = 1;
            band.Columns["Value"].Header.VisiblePosition = 2;
            band.ColHeadersVisible = true;

            layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            layout.ViewStyle = ViewStyle.SingleBand;
            layout.ViewStyleBand = ViewStyleBand.Horizontal;
            // TemplateOnBottom shows an empty add row at the bottom, tinted pale yellow below.
            // Deleting a row uses the customized prompt set in the constructor.
            layout.Override.AllowAddNew = AllowAddNew.TemplateOnBottom;
            layout.Override.AllowDelete = DefaultableBoolean.True;
            layout.Override.AllowUpdate = DefaultableBoolean.True;
            layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
            band.Override.ActiveRowAppearance.ForeColor = SystemColors.WindowText;
            band.Override.SelectedRowAppearance.ForeColor = SystemColors.HighlightText;
            band.Override.RowAppearance.BackColor = SystemColors.Window;
            e.Layout.Override.TemplateAddRowAppearance.BackColor = Color.FromArgb(255, 255, 192);
            layout.ScrollStyle = ScrollStyle.Immediate;
            band.Override.SelectTypeRow = SelectType.Single;
            band.Override.SelectTypeCol = SelectType.None;
            layout.Override.BorderStyleRow = UIElementBorderStyle.Solid;
            layout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
            layout.Override.CellMultiLine = DefaultableBoolean.True;
            layout.Override.CellClickAction = CellClickAction.EditAndSelectText;
            layout.Override.AllowColMoving = AllowColMoving.WithinGroup;
            layout.Override.AllowColSizing = AllowColSizing.Synchronized;
            layout.RowConnectorStyle = RowConnectorStyle.Dotted;
            layout.RowConnectorColor = SystemColors.ControlText;
            // Keeps the grid's active row aligned with the binding's current position.
            this.propertiesGrid.SyncWithCurrencyManager = true;

            Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
            appearance.BackColor = SystemColors.Window;
            appearance.ForeColor = SystemColors.ControlText;
            layout.Appearance = appearance;
            layout.Override.RowSelectors = DefaultableBoolean.False;

            // Makes the header background transparent for every column in the band.
            int columnCount = band.Columns.Count;
            for (int i = 0; i < columnCount; i++)
            {
                UltraGridColumn headerColumn = band.Columns[i];
                headerColumn.Header.Appearance.BackColorAlpha = Alpha.Transparent;
            }

            band.Override.RowSizing = RowSizing.Fixed;
            // Rows take the header's height and cannot be resized by the user, and 12 pixels is
            // the floor for row height.
            band.Override.DefaultRowHeight = band.Header.Height;
            band.Override.MinRowHeight = 12;
            band.ColHeaderLines = 1;
        }

        #endregion

        #endregion//Private Methods

        #region Class InitStructure Methods

        /// <summary>
        /// Loads the global properties into the grid.
        /// </summary>
        private void InitializeUI()
        {
            // When the service returns null, the grid stays unbound and empty, and a later Refresh
            // saves nothing.
            GlobalProperty[] props = this.propertyService.GetGlobalProperties();
            if (props != null)
            {
                this.propertiesGrid.DataSource = this.InitializeGlobalPropertiesFromReader(props);
            }
        }

        /// <summary>
        /// Initializes the global properties table from the given properties.
        /// </summary>
        /// <returns>System.Data.DataTable.</returns>
        private DataTable InitializeGlobalPropertiesFromReader(GlobalProperty[] props)
        {
            // Both columns hold editable strings. Name allows DBNull explicitly, and Value keeps
            // the DataColumn default, which also allows it.
            DataTable ret = new DataTable();
            DataColumn dataColumn = ret.Columns.Add("Name");
            dataColumn.ReadOnly = false;
            dataColumn.DataType = typeof(string);
            dataColumn.AllowDBNull = true;
            dataColumn = ret.Columns.Add("Value");
            dataColumn.ReadOnly = false;
            dataColumn.DataType = typeof(string);
            // A null argument yields an empty table that still has both columns, so the layout
            // handler finds them.
            if (props != null)
            {
                int propsCt = props.Length;
                for (int i = 0; i < propsCt; i++)
                {
                    GlobalProperty property = props[i];
                    // A property whose Name or Value is null is logged with its array index and
                    // skipped. For example, a null Value at index 2 logs "property (2) value is
                    // Null". Name is checked first, so a property with both values null logs only
                    // the name message. Skipped properties never reach the table, so Refresh does
                    // not send them back.
                    if (property.Name == null)
                    {
                        UnhandledExceptionManager.LogHandler("GlobalPropertiesPanel->PopulateDataTable: property (" + i + ") name is Null");
                        continue;
                    }
                    else if (property.Value == null)
                    {
                        UnhandledExceptionManager.LogHandler("GlobalPropertiesPanel->PopulateDataTable: property (" + i + ") value is Null");
                        continue;
                    }
                    else
                    {
                        DataRow row = ret.NewRow();
                        row["Name"] = property.Name;
                        row["Value"] = property.Value;
                        ret.Rows.Add(row);
                    }
                }
            }
            return ret;
        }

        #endregion //Class InitStructure Methods

        #region Class CodeObjectModel Methods
        /// <summary>
        /// Retrieve and assemble the GlobalProperty array.
        /// </summary>
        /// <returns>GlobalProperty[].</returns>
        private GlobalProperty[] GetGlobalProperties()
        {
            GlobalProperty[] properties = null;
            // Update commits the pending edits in the row being edited to the DataTable. Without
            // it, the value typed last would be missing from the saved array.
            if (this.propertiesGrid.ActiveRow != null)
            {
                this.propertiesGrid.ActiveRow.Update();
            }
            // DataSource is a DataTable only when InitializeUI bound one. Otherwise properties
            // stays null.
            DataTable table = this.propertiesGrid.DataSource as DataTable;
            if (table != null)
            {
                DataRowCollection rows = table.Rows;
                if (rows != null)
                {
                    int rowsCnt = rows.Count;
                    // The array length equals the row count, and entries follow the table's row
                    // order.
                    properties = new GlobalProperty[rowsCnt];
                    for (int i = 0; i < rowsCnt; i++)
                    {
                        DataRow row = rows[i];
                        // A blank cell holds DBNull, whose ToString returns an empty string, so
                        // empty cells are saved as empty names or values rather than null.
                        properties[i] = new GlobalProperty(row["Name"].ToString(), row["Value"].ToString());
                    }
                }
            }
            return properties;
        }
        #endregion

        #endregion//Methods
    }
}
