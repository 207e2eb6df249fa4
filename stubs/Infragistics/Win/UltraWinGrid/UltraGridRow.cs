// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridRow (Infragistics NetAdvantage, not served by any registry): a row of the grid showing one listed object,
// with its cells, selection, expansion and place among its siblings.
namespace Infragistics.Win.UltraWinGrid
{
    using System;
    using System.Collections.Generic;

    public class UltraGridRow
    {
        private readonly Dictionary<UltraGridColumn, object> unboundValues = new Dictionary<UltraGridColumn, object>();

        private CellsCollection cells;

        private bool expanded;

        internal UltraGridRow(UltraGrid grid, UltraGridBand band, UltraGridRow parentRow, object listObject)
        {
            this.Grid = grid;
            this.Band = band;
            this.ParentRow = parentRow;
            this.ListObject = listObject;
        }

        public UltraGridBand Band { get; private set; }

        public UltraGridRow ParentRow { get; private set; }

        public object ListObject { get; private set; }

        public RowsCollection ParentCollection { get; internal set; }

        public CellsCollection Cells
        {
            get { return this.cells ?? (this.cells = new CellsCollection(this)); }
        }

        public int Index
        {
            get { return this.ParentCollection != null ? this.ParentCollection.IndexOf(this) : -1; }
        }

        public virtual bool IsGroupByRow
        {
            get { return false; }
        }

        public virtual string Description { get; set; }

        public Activation Activation { get; set; }

        public Appearance Appearance { get; set; } = new Appearance();

        /// <summary>How the row's cells look.</summary>
        public Appearance CellAppearance { get; set; } = new Appearance();

        /// <summary>True once the row is no longer among its collection's rows.</summary>
        public bool IsDeleted
        {
            get { return this.ParentCollection == null || !this.ParentCollection.Contains(this); }
        }

        public bool Hidden { get; set; }

        /// <summary>Whether the band's column filters leave this row out.</summary>
        public bool IsFilteredOut
        {
            get { return !this.Band.ColumnFilters.MeetsCriteria(this); }
        }

        public bool Selected
        {
            get { return this.Grid.Selected.Rows.Contains(this); }
            set { this.Grid.Selected.Rows.Set(this, value); }
        }

        public bool IsExpanded
        {
            get { return this.expanded; }
            set { this.Expanded = value; }
        }

        /// <summary>Expands or collapses the row, raising the grid's Before/After events; a handler may cancel.</summary>
        public bool Expanded
        {
            get
            {
                return this.expanded;
            }

            set
            {
                if (value != this.expanded && this.Grid.RaiseExpansion(this, value))
                {
                    this.expanded = value;
                    this.Grid.RaiseExpanded(this, value);
                }
            }
        }

        internal UltraGrid Grid { get; private set; }

        internal virtual RowsCollection ChildRows
        {
            get { return null; }
        }

        public bool HasChild()
        {
            return this.ChildRows != null && this.ChildRows.Count > 0;
        }

        public UltraGridRow GetChild(ChildRow child)
        {
            if (!this.HasChild())
            {
                return null;
            }

            return child == ChildRow.First ? this.ChildRows[0] : this.ChildRows[this.ChildRows.Count - 1];
        }

        /// <summary>The first, last, next or previous row of the collection holding this row, or null past either end.</summary>
        public UltraGridRow GetSibling(SiblingRow sibling)
        {
            RowsCollection rows = this.ParentCollection;
            int index = this.Index;
            if (rows == null || index < 0)
            {
                return null;
            }

            switch (sibling)
            {
                case SiblingRow.First:
                    return rows[0];
                case SiblingRow.Last:
                    return rows[rows.Count - 1];
                case SiblingRow.Next:
                    return index + 1 < rows.Count ? rows[index + 1] : null;
                default:
                    return index > 0 ? rows[index - 1] : null;
            }
        }

        public bool HasNextSibling()
        {
            return this.GetSibling(SiblingRow.Next) != null;
        }

        public bool HasPrevSibling()
        {
            return this.GetSibling(SiblingRow.Previous) != null;
        }

        public bool IsActiveRow
        {
            get { return this.Grid != null && this.Grid.ActiveRow == this; }
        }

        /// <summary>Expands this row and every row below it.</summary>
        public void ExpandAll()
        {
            this.Expanded = true;
            if (this.HasChild())
            {
                this.ChildRows.ExpandAll(true);
            }
        }

        /// <summary>Collapses this row and every row below it.</summary>
        public void CollapseAll()
        {
            if (this.HasChild())
            {
                foreach (UltraGridRow row in this.ChildRows.All)
                {
                    row.CollapseAll();
                }
            }
            this.Expanded = false;
        }

        /// <summary>The value of the cell as shown: its value list's text for it, else the value in the column's format.</summary>
        public string GetCellText(UltraGridColumn column)
        {
            object value = this.GetCellValue(column);
            ValueList list = (this.Cells[column].ValueList ?? column.ValueList) as ValueList;
            string text = list == null ? null : list.GetText(value);
            IFormattable formattable = value as IFormattable;
            return text ?? (formattable != null && column.Format != null ? formattable.ToString(column.Format, null) : Convert.ToString(value));
        }

        public object GetCellValue(UltraGridColumn column)
        {
            if (column.Property != null && this.ListObject != null)
            {
                return column.Property.GetValue(this.ListObject);
            }

            object value;
            return this.unboundValues.TryGetValue(column, out value) ? value : null;
        }

        /// <summary>The element showing this row, or null when it is out of view.</summary>
        public UIElement GetUIElement(bool ensureInView)
        {
            if (ensureInView)
            {
                this.Grid.ScrollIntoView(this);
            }

            return this.Grid.BuildElements().GetDescendant(typeof(RowUIElement), this);
        }

        /// <summary>Makes the row the grid's active row; true when it is.</summary>
        public bool Activate()
        {
            this.Grid.ActiveRow = this;
            return true;
        }

        /// <summary>Commits pending edits; the stand-in writes values at once, so there is nothing left to commit.</summary>
        public bool Update()
        {
            return true;
        }

        public void Refresh()
        {
            this.Grid.Invalidate();
        }

        public void Refresh(RefreshRow action)
        {
            if (action != RefreshRow.RefreshDisplay)
            {
                this.Grid.RaiseInitializeRow(this, true);
            }

            this.Grid.Invalidate();
        }

        internal void SetCellValue(UltraGridColumn column, object value)
        {
            if (column.Property != null && this.ListObject != null)
            {
                column.Property.SetValue(this.ListObject, value == DBNull.Value ? null : value);
            }
            else
            {
                this.unboundValues[column] = value;
            }

            this.Grid.Invalidate();
        }
    }
}
