// Stand-in for Infragistics.Win.UltraWinGrid.UltraGrid (Infragistics NetAdvantage, not served by any registry): a control listing the objects of its DataSource
// (a list, a list source such as a DataTable, or an UltraDataSource) as rows with a column per property, sorted and grouped as the top band says; it draws the
// header and rows, selects and activates the row clicked, and raises the events the code handles where the grid would raise them.
namespace Infragistics.Win.UltraWinGrid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.UltraWinDataSource;

    public partial class UltraGrid : Control, ISupportInitialize
    {
        private const int RowHeight = 20;

        /// <summary>The group-by box's height: room for a line of group-by buttons, with a margin.</summary>
        private const int GroupByBoxHeight = 40;

        private object dataSource;

        private bool suspendRefresh;

        private UltraGridRow activeRow;

        private int firstVisibleRow;

        private UIElement hoverElement;

        private int updateDepth;

        private int synchronizationDepth;

        private bool rowsOutOfDate;

        private IBindingList boundList;

        private ToolTip cellTip;

        private int initializingRows;

        public UltraGrid()
        {
            this.DisplayLayout = new UltraGridLayout(this);
            this.Rows = new RowsCollection(this, null);
            this.Selected = new Selected(this);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor, true);
        }

        public event InitializeLayoutEventHandler InitializeLayout;

        public event InitializeRowEventHandler InitializeRow;

        public event InitializeGroupByRowEventHandler InitializeGroupByRow;

        public event AfterSelectChangeEventHandler AfterSelectChange;

        public event DoubleClickRowEventHandler DoubleClickRow;

        public event CellEventHandler ClickCellButton;

        public event CancelableRowEventHandler BeforeRowExpanded;

        public event CancelableRowEventHandler BeforeRowCollapsed;

        public event RowEventHandler AfterRowExpanded;

        public event RowEventHandler AfterRowCollapsed;

        public event EventHandler AfterRowActivate;

        public event CancelableCellEventHandler BeforeCellActivate;

        public event CellEventHandler AfterCellActivate;

        public event CancelEventHandler BeforeEnterEditMode;

        public event BeforeRowFilterDropDownEventHandler BeforeRowFilterDropDown;

        public event BeforeRowFilterChangedEventHandler BeforeRowFilterChanged;

        public event AfterRowFilterChangedEventHandler AfterRowFilterChanged;

        public event BeforeColumnChooserDisplayedEventHandler BeforeColumnChooserDisplayed;

        public event AfterColPosChangedEventHandler AfterColPosChanged;

        public event BeforeSortChangeEventHandler BeforeSortChange;

        public event BandEventHandler AfterSortChange;

        public event BeforeCellUpdateEventHandler BeforeCellUpdate;

        public event CellEventHandler AfterCellUpdate;

        public event CellEventHandler CellChange;

        public event UIElementEventHandler MouseEnterElement;

        public event UIElementEventHandler MouseLeaveElement;

        /// <summary>Raised after a row is added through the add-row box (which the stand-in never shows).</summary>
        public event RowEventHandler AfterRowInsert;

        public UltraGridLayout DisplayLayout { get; private set; }

        public RowsCollection Rows { get; private set; }

        public Selected Selected { get; private set; }

        public string DataMember { get; set; }

        public bool SyncWithCurrencyManager { get; set; }

        public DefaultableBoolean UseFlatMode { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public bool SupportThemes { get; set; } = true;

        public string StyleLibraryName { get; set; }

        public IUIElementDrawFilter DrawFilter { get; set; }

        public string StyleSetName { get; set; }

        public bool IsInEditMode { get; private set; }

        /// <summary>The list the grid shows; setting it lists its objects as rows and raises InitializeLayout and InitializeRow.</summary>
        public object DataSource
        {
            get { return this.dataSource; }
            set { this.dataSource = value; this.DataBind(); }
        }

        /// <summary>While true the grid does not repaint; setting it false repaints.</summary>
        public bool SuspendRefresh
        {
            get
            {
                return this.suspendRefresh;
            }

            set
            {
                this.suspendRefresh = value;
                if (!value)
                {
                    this.Invalidate();
                }
            }
        }

        public UltraGridRow ActiveRow
        {
            get
            {
                return this.activeRow;
            }

            set
            {
                if (value != this.activeRow)
                {
                    this.activeRow = value;
                    this.ActiveCell = null;
                    this.ScrollIntoView(value);
                    EventHandler handler = this.AfterRowActivate;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        public UltraGridCell ActiveCell { get; set; }

        public ColScrollRegion ActiveColScrollRegion
        {
            get { return this.DisplayLayout.ActiveColScrollRegion; }
        }

        /// <summary>The first or last top-level row, or null when there is none.</summary>
        public UltraGridRow GetRow(ChildRow child)
        {
            if (this.Rows.Count == 0)
            {
                return null;
            }

            return child == ChildRow.First ? this.Rows[0] : this.Rows[this.Rows.Count - 1];
        }

        /// <summary>Puts the layout back to its defaults and sets it up again through InitializeLayout.</summary>
        public void ResetDisplayLayout()
        {
            this.DisplayLayout = new UltraGridLayout(this);
            this.DataBind();
        }

        public void BeginInit()
        {
            this.BeginUpdate();
        }

        public void EndInit()
        {
            this.EndUpdate();
        }

        /// <summary>The border around the grid (its layout's).</summary>
        public UIElementBorderStyle BorderStyle
        {
            get { return this.DisplayLayout.BorderStyle; }
            set { this.DisplayLayout.BorderStyle = value; }
        }

        /// <summary>Stops repainting until the matching EndUpdate.</summary>
        public void BeginUpdate()
        {
            this.updateDepth++;
        }

        /// <summary>Ends an update; the grid is repainted only when asked (the stand-in repaints on the outermost end either way).</summary>
        public void EndUpdate(bool invalidate)
        {
            this.EndUpdate();
        }

        public void EndUpdate()
        {
            if (this.updateDepth > 0 && --this.updateDepth == 0)
            {
                this.Invalidate();
            }
        }

        /// <summary>Stops following changes of the bound list until the matching ResumeRowSynchronization.</summary>
        public void SuspendRowSynchronization()
        {
            this.synchronizationDepth++;
        }

        /// <summary>Lists the bound objects again when the list changed while suspended (or, unannounced, lost or gained items).</summary>
        public void ResumeRowSynchronization()
        {
            if (this.synchronizationDepth > 0 && --this.synchronizationDepth == 0 && (this.rowsOutOfDate || (this.boundList != null && this.boundList.Count != this.Rows.GetAllNonGroupByRows().Length)))
            {
                this.LoadRows();
            }
        }

        /// <summary>Lists the objects of the DataSource again.</summary>
        public void DataBind()
        {
            UltraGridBand band = this.DisplayLayout.Bands[0];
            band.Columns.Clear();
            UltraDataSource ultraData = this.dataSource as UltraDataSource;
            IList list = ultraData != null ? ultraData.Rows : this.dataSource == null ? null : ListBindingHelper.GetList(this.dataSource, this.DataMember) as IList;
            if (ultraData != null)
            {
                foreach (UltraDataColumn column in ultraData.Band.Columns)
                {
                    band.Columns.AddBound(new UltraDataColumnDescriptor(column));
                }

                this.BindChildBands(ultraData.Band);
            }
            else if (list != null)
            {
                // The list's typed indexer gives the columns, as .NET's binding does for any list without ITypedList (Mono's
                // takes the first item's own type, whose browsable properties differ from rule to rule).
                System.Reflection.PropertyInfo indexer = list is ITypedList ? null : list.GetType().GetProperty("Item", new[] { typeof(int) });
                bool typed = indexer != null && indexer.PropertyType != typeof(object) && !typeof(ICustomTypeDescriptor).IsAssignableFrom(indexer.PropertyType);
                foreach (PropertyDescriptor property in typed ? TypeDescriptor.GetProperties(indexer.PropertyType, new Attribute[] { BrowsableAttribute.Yes }) : ListBindingHelper.GetListItemProperties(list))
                {
                    band.Columns.AddBound(property);
                }
            }

            if (this.boundList != null)
            {
                this.boundList.ListChanged -= this.OnListChanged;
            }

            this.boundList = list as IBindingList;
            if (this.boundList != null)
            {
                this.boundList.ListChanged += this.OnListChanged;
            }

            this.OnInitializeLayout(new InitializeLayoutEventArgs(this.DisplayLayout));
            this.LoadRows();
        }

        /// <summary>Does <paramref name="action"/> as if pressed with Shift and Ctrl as given (the stand-in's actions do not depend on them).</summary>
        public bool PerformAction(UltraGridAction action, bool shift, bool control)
        {
            return this.PerformAction(action);
        }

        /// <summary>Does <paramref name="action"/> and tells whether it could.</summary>
        public bool PerformAction(UltraGridAction action)
        {
            switch (action)
            {
                case UltraGridAction.EnterEditMode:
                    CancelEventArgs e = new CancelEventArgs();
                    this.OnBeforeEnterEditMode(e);
                    this.IsInEditMode = !e.Cancel && this.ActiveCell != null;
                    return this.IsInEditMode;
                case UltraGridAction.ExitEditMode:
                    bool was = this.IsInEditMode;
                    this.IsInEditMode = false;
                    return was;
                case UltraGridAction.AboveCell:
                case UltraGridAction.BelowCell:
                    return this.MoveRow(action == UltraGridAction.BelowCell ? SiblingRow.Next : SiblingRow.Previous);
                default:
                    return this.MoveCell(action == UltraGridAction.NextCellByTab ? 1 : -1);
            }
        }

        /// <summary>Makes a row for each object of the bound list, raising InitializeRow for each.</summary>
        private void LoadRows()
        {
            this.rowsOutOfDate = false;
            this.activeRow = null;
            this.ActiveCell = null;
            this.Selected.Rows.Clear();
            List<UltraGridRow> rows = new List<UltraGridRow>();
            UltraDataSource ultraData = this.dataSource as UltraDataSource;
            IList list = ultraData != null ? ultraData.Rows : this.dataSource == null ? null : ListBindingHelper.GetList(this.dataSource, this.DataMember) as IList;
            if (list != null)
            {
                foreach (object item in list)
                {
                    rows.Add(new UltraGridRow(this, this.DisplayLayout.Bands[0], null, item));
                }
            }

            this.Rows.Load(rows);
            foreach (UltraGridRow row in rows)
            {
                this.RaiseInitializeRow(row, false);
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                this.Invalidate();
            }
            else if (this.synchronizationDepth > 0)
            {
                this.rowsOutOfDate = true;
            }
            else
            {
                this.LoadRows();
            }
        }

        internal void ScrollIntoView(UltraGridRow row)
        {
            List<UltraGridRow> shown = this.ShownRows();
            int index = shown.IndexOf(row);
            int visible = Math.Max(1, ((this.ClientSize.Height - this.HeadersTop) / RowHeight) - 1);
            if (index >= 0 && (index < this.firstVisibleRow || index >= this.firstVisibleRow + visible))
            {
                this.firstVisibleRow = Math.Max(0, index - visible + 1);
            }

            this.Invalidate();
        }

        /// <summary>Where the column headers start: under the caption (a band header high) and the group-by box, where they show.</summary>
        private int HeadersTop
        {
            get
            {
                int captionHeight = this.DisplayLayout.CaptionVisible == DefaultableBoolean.True ? this.DisplayLayout.Bands[0].Header.Height : 0;
                return captionHeight + (this.DisplayLayout.GroupByBox.Hidden ? 0 : GroupByBoxHeight);
            }
        }

        /// <summary>The elements in view: the group-by box where shown, a row element per shown row with a cell element per shown column (a check box inside for true/false values).</summary>
        internal UIElement BuildElements()
        {
            UIElement root = new UIElement(null, this.ClientRectangle, this) { Control = this };
            if (!this.DisplayLayout.GroupByBox.Hidden)
            {
                new GroupByBoxUIElement(root, new Rectangle(0, this.HeadersTop - GroupByBoxHeight, this.ClientSize.Width, GroupByBoxHeight), this.DisplayLayout.GroupByBox);
            }

            List<UltraGridColumn> columns = this.ShownColumns();
            List<UltraGridRow> rows = this.ShownRows();
            int y = this.HeadersTop + RowHeight;
            for (int i = this.firstVisibleRow; i < rows.Count && y < this.ClientSize.Height; i++, y += RowHeight)
            {
                UltraGridRow row = rows[i];
                RowUIElement rowElement = new RowUIElement(root, new Rectangle(0, y, this.ClientSize.Width, RowHeight), row);
                int x = 0;
                foreach (UltraGridColumn column in row.IsGroupByRow ? new List<UltraGridColumn>() : columns)
                {
                    UltraGridCell cell = row.Cells[column];
                    Rectangle area = new Rectangle(x, y, column.Width, RowHeight);
                    CellUIElement cellElement = new CellUIElement(rowElement, area, cell);
                    if (row.GetCellValue(column) is bool)
                    {
                        new CheckBoxUIElement(cellElement, new Rectangle(area.X + 2, area.Y + 3, 14, 14), cell);
                    }

                    x += column.Width;
                }
            }

            return root;
        }

        internal bool RaiseBeforeCellUpdate(UltraGridCell cell, object newValue)
        {
            BeforeCellUpdateEventArgs e = new BeforeCellUpdateEventArgs(cell, newValue);
            if (this.BeforeCellUpdate != null && this.initializingRows == 0)
            {
                this.BeforeCellUpdate(this, e);
            }

            return !e.Cancel;
        }

        internal void RaiseAfterCellUpdate(UltraGridCell cell)
        {
            if (this.AfterCellUpdate != null && this.initializingRows == 0)
            {
                this.AfterCellUpdate(this, new CellEventArgs(cell));
            }
        }

        internal bool RaiseBeforeSortChange(UltraGridBand band)
        {
            BeforeSortChangeEventArgs e = new BeforeSortChangeEventArgs(band);
            if (this.BeforeSortChange != null)
            {
                this.BeforeSortChange(this, e);
            }

            return !e.Cancel;
        }

        internal void RaiseAfterSortChange(UltraGridBand band)
        {
            if (this.AfterSortChange != null)
            {
                this.AfterSortChange(this, new BandEventArgs(band));
            }
        }

        /// <summary>Raises InitializeRow; cell values its handlers set raise no Before/AfterCellUpdate (the grid's event manager keeps them off meanwhile).</summary>
        internal void RaiseInitializeRow(UltraGridRow row, bool reInitialize)
        {
            this.initializingRows++;
            try
            {
                this.OnInitializeRow(new InitializeRowEventArgs(row, reInitialize));
            }
            finally
            {
                this.initializingRows--;
            }
        }

        internal void RaiseInitializeGroupByRow(UltraGridGroupByRow row)
        {
            InitializeGroupByRowEventHandler handler = this.InitializeGroupByRow;
            if (handler != null)
            {
                handler(this, new InitializeGroupByRowEventArgs(row, false));
            }
        }

        internal void RaiseAfterSelectChange(Type type)
        {
            this.OnAfterSelectChange(new AfterSelectChangeEventArgs(type));
            this.Invalidate();
        }

        /// <summary>Raises BeforeRowExpanded or BeforeRowCollapsed; false when a handler cancels.</summary>
        internal bool RaiseExpansion(UltraGridRow row, bool expanding)
        {
            CancelableRowEventHandler handler = expanding ? this.BeforeRowExpanded : this.BeforeRowCollapsed;
            CancelableRowEventArgs e = new CancelableRowEventArgs(row);
            if (handler != null)
            {
                handler(this, e);
            }

            return !e.Cancel;
        }

        internal void RaiseExpanded(UltraGridRow row, bool expanded)
        {
            RowEventHandler handler = expanded ? this.AfterRowExpanded : this.AfterRowCollapsed;
            if (handler != null)
            {
                handler(this, new RowEventArgs(row));
            }

            this.Invalidate();
        }

        protected virtual void OnInitializeLayout(InitializeLayoutEventArgs e)
        {
            InitializeLayoutEventHandler handler = this.InitializeLayout;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnInitializeRow(InitializeRowEventArgs e)
        {
            InitializeRowEventHandler handler = this.InitializeRow;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnAfterSelectChange(AfterSelectChangeEventArgs e)
        {
            AfterSelectChangeEventHandler handler = this.AfterSelectChange;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnBeforeEnterEditMode(CancelEventArgs e)
        {
            CancelEventHandler handler = this.BeforeEnterEditMode;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDoubleClickRow(DoubleClickRowEventArgs e)
        {
            DoubleClickRowEventHandler handler = this.DoubleClickRow;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnClickCellButton(CellEventArgs e)
        {
            CellEventHandler handler = this.ClickCellButton;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Activates and selects the row under the mouse (a group-by row toggles open); a button cell raises ClickCellButton.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.Focus();
            UltraGridRow row = this.RowAt(e.Y);
            if (row != null)
            {
                if (row.IsGroupByRow && e.Button == MouseButtons.Left)
                {
                    row.Expanded = !row.Expanded;
                }

                if ((Control.ModifierKeys & Keys.Control) == 0)
                {
                    this.Selected.Rows.Clear();
                }

                this.ActiveRow = row;
                row.Selected = true;
                UltraGridColumn column = this.ColumnAt(e.X);
                CancelableCellEventArgs before = column == null || row.IsGroupByRow ? null : new CancelableCellEventArgs(row.Cells[column]);
                if (before != null && this.BeforeCellActivate != null)
                {
                    this.BeforeCellActivate(this, before);
                }

                if (before != null && !before.Cancel)
                {
                    this.ActiveCell = before.Cell;
                    CellEventHandler handler = this.AfterCellActivate;
                    if (handler != null)
                    {
                        handler(this, new CellEventArgs(before.Cell));
                    }

                    if (column.Style == ColumnStyle.Button)
                    {
                        this.OnClickCellButton(new CellEventArgs(this.ActiveCell));
                    }
                }
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            UltraGridRow row = this.RowAt(e.Y);
            if (row != null && !row.IsGroupByRow)
            {
                this.OnDoubleClickRow(new DoubleClickRowEventArgs(row));
            }

            base.OnMouseDoubleClick(e);
        }

        /// <summary>Raises MouseLeaveElement and MouseEnterElement as the mouse moves from one cell or row to another.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            UIElement element = this.BuildElements().ElementFromPoint(e.Location);
            object context = element == null ? null : element.GetContext(typeof(object), false);
            object last = this.hoverElement == null ? null : this.hoverElement.GetContext(typeof(object), false);
            if (!Equals(context, last))
            {
                if (this.hoverElement != null && this.MouseLeaveElement != null)
                {
                    this.MouseLeaveElement(this, new UIElementEventArgs(this.hoverElement));
                }

                this.hoverElement = element;
                if (element != null && this.MouseEnterElement != null)
                {
                    this.MouseEnterElement(this, new UIElementEventArgs(element));
                }

                UltraGridCell cell = context as UltraGridCell;
                this.Cursor = cell == null ? null : cell.Column.CellAppearance.Cursor;
                this.cellTip = this.cellTip ?? new ToolTip();
                this.cellTip.SetToolTip(this, cell == null ? null : cell.ToolTipText);
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            this.firstVisibleRow = Math.Max(0, Math.Min(this.ShownRows().Count - 1, this.firstVisibleRow - (e.Delta / 40)));
            this.Invalidate();
            base.OnMouseWheel(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
            {
                e.Handled = this.PerformAction(e.KeyCode == Keys.Down ? UltraGridAction.BelowCell : UltraGridAction.AboveCell);
            }
        }

        /// <summary>Draws the column headers and the rows in view: group-by rows by their description, data rows by their cells' text.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            this.DisplayLayout.Appearance.ApplyTo(this);
            e.Graphics.Clear(this.BackColor);
            if (this.suspendRefresh || this.updateDepth > 0)
            {
                return;
            }

            List<UltraGridColumn> columns = this.ShownColumns();
            int x = 0;
            foreach (UltraGridColumn column in columns)
            {
                Rectangle cell = new Rectangle(x, this.HeadersTop, column.Width, RowHeight);
                ControlPaint.DrawButton(e.Graphics, cell, ButtonState.Flat);
                TextRenderer.DrawText(e.Graphics, column.Header.Caption, this.Font, cell, this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                x += column.Width;
            }

            List<UltraGridRow> rows = this.ShownRows();
            int y = this.HeadersTop + RowHeight;
            for (int i = this.firstVisibleRow; i < rows.Count && y < this.ClientSize.Height; i++, y += RowHeight)
            {
                UltraGridRow row = rows[i];
                bool selected = row.Selected;
                if (selected)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, y, this.ClientSize.Width, RowHeight);
                }

                Color fore = selected ? SystemColors.HighlightText : this.ForeColor;
                if (row.IsGroupByRow)
                {
                    string text = (row.Expanded ? "- " : "+ ") + row.Description;
                    TextRenderer.DrawText(e.Graphics, text, this.Font, new Rectangle(0, y, this.ClientSize.Width, RowHeight), fore, TextFormatFlags.VerticalCenter);
                    continue;
                }

                x = 0;
                foreach (UltraGridColumn column in columns)
                {
                    Rectangle cell = new Rectangle(x, y, column.Width, RowHeight);
                    TextRenderer.DrawText(e.Graphics, row.GetCellText(column), this.Font, cell, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    x += column.Width;
                }
            }
        }

        private List<UltraGridColumn> ShownColumns()
        {
            return this.DisplayLayout.Bands[0].ShownColumns();
        }

        /// <summary>The rows in display order: top rows, and the rows of expanded group-by rows under them.</summary>
        private List<UltraGridRow> ShownRows()
        {
            List<UltraGridRow> shown = new List<UltraGridRow>();
            this.AddShown(this.Rows, shown);
            return shown;
        }

        private void AddShown(RowsCollection rows, List<UltraGridRow> shown)
        {
            foreach (UltraGridRow row in rows)
            {
                if (!row.Hidden && (row.IsGroupByRow || row.Band.ColumnFilters.MeetsCriteria(row)))
                {
                    shown.Add(row);
                    if (row.Expanded && row.HasChild())
                    {
                        this.AddShown(row.ChildRows, shown);
                    }
                }
            }
        }

        private UltraGridRow RowAt(int y)
        {
            List<UltraGridRow> rows = this.ShownRows();
            y -= this.HeadersTop;
            int index = y < RowHeight ? -1 : this.firstVisibleRow + ((y - RowHeight) / RowHeight);
            return index >= 0 && index < rows.Count ? rows[index] : null;
        }

        private UltraGridColumn ColumnAt(int x)
        {
            foreach (UltraGridColumn column in this.ShownColumns())
            {
                if (x < column.Width)
                {
                    return column;
                }

                x -= column.Width;
            }

            return null;
        }

        private bool MoveRow(SiblingRow direction)
        {
            List<UltraGridRow> rows = this.ShownRows();
            int index = rows.IndexOf(this.activeRow) + (direction == SiblingRow.Next ? 1 : -1);
            if (this.activeRow == null || index < 0 || index >= rows.Count)
            {
                return false;
            }

            this.Selected.Rows.Clear();
            this.ActiveRow = rows[index];
            this.activeRow.Selected = true;
            return true;
        }

        private bool MoveCell(int step)
        {
            if (this.activeRow == null || this.activeRow.IsGroupByRow)
            {
                return false;
            }

            List<UltraGridColumn> columns = this.ShownColumns().FindAll(c => c.TabStop);
            int index = this.ActiveCell == null ? (step > 0 ? 0 : columns.Count - 1) : columns.IndexOf(this.ActiveCell.Column) + step;
            if (index < 0 || index >= columns.Count)
            {
                return false;
            }

            this.ActiveCell = this.activeRow.Cells[columns[index]];
            return true;
        }
    }
}
