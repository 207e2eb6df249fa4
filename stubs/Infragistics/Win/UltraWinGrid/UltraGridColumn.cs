// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridColumn (Infragistics NetAdvantage, not served by any registry): a column of a band, keyed, bound to a
// property of the listed objects or unbound, with its header and how its cells look and act.
namespace Infragistics.Win.UltraWinGrid
{
    using System;
    using System.ComponentModel;

    public class UltraGridColumn
    {
        internal UltraGridColumn(UltraGridBand band, string key, PropertyDescriptor property)
        {
            this.Band = band;
            this.Key = key;
            this.Property = property;
            this.Header = new ColumnHeader(this);
            this.Width = 100;
        }

        public string Key { get; set; }

        public UltraGridBand Band { get; private set; }

        public ColumnHeader Header { get; private set; }

        public int Index
        {
            get { return this.Band.Columns.IndexOf(this); }
        }

        public bool IsBound
        {
            get { return this.Property != null; }
        }

        public bool IsReadOnly
        {
            get { return this.Property != null && this.Property.IsReadOnly; }
        }

        /// <summary>The type of the cells' values: the bound property's type unless set.</summary>
        public Type DataType
        {
            get { return this.dataType ?? (this.Property != null ? this.Property.PropertyType : typeof(object)); }
            set { this.dataType = value; }
        }

        private Type dataType;

        public DefaultableBoolean AllowGroupBy { get; set; }

        public Appearance CellAppearance { get; set; } = new Appearance();

        public bool Hidden { get; set; }

        public ExcludeFromColumnChooser ExcludeFromColumnChooser { get; set; }

        public string ColumnChooserCaption { get; set; }

        public int Width { get; set; }

        public DefaultableBoolean AllowRowFiltering { get; set; }

        public RowLayoutColumnInfo RowLayoutColumnInfo { get; } = new RowLayoutColumnInfo();

        public int MinWidth { get; set; }

        public int MaxWidth { get; set; }

        /// <summary>Whether the user may not resize the column.</summary>
        public bool LockedWidth { get; set; }

        public ColumnAutoSizeMode AutoSizeMode { get; set; }

        public Activation CellActivation { get; set; }

        public CellClickAction CellClickAction { get; set; }

        /// <summary>The same setting as <see cref="CellActivation"/>, under the name some callers use.</summary>
        public Activation Activation
        {
            get { return this.CellActivation; }
            set { this.CellActivation = value; }
        }

        public bool TabStop { get; set; } = true;

        public AutoCompleteMode AutoCompleteMode { get; set; }

        public ColumnStyle Style { get; set; }

        public ButtonDisplayStyle ButtonDisplayStyle { get; set; }

        public SortIndicator SortIndicator { get; set; }

        public object ValueList { get; set; }

        public object Tag { get; set; }

        /// <summary>The format the cells' values are shown in (for values that take a format).</summary>
        public string Format { get; set; }

        internal PropertyDescriptor Property { get; private set; }

        /// <summary>Widens or narrows the column to the longest text of its header and of its cells in the rows the grid lists.</summary>
        /// <summary>Compares the cells of this column when its rows are sorted by it (null: by value).</summary>
        public System.Collections.IComparer SortComparer { get; set; }

        /// <summary>The shown column first, last, after or before this one in display order, or null.</summary>
        public UltraGridColumn GetRelatedVisibleColumn(VisibleRelation relation)
        {
            System.Collections.Generic.List<UltraGridColumn> shown = this.Band.ShownColumns();
            int index = shown.IndexOf(this);
            switch (relation)
            {
                case VisibleRelation.First:
                    return shown.Count > 0 ? shown[0] : null;
                case VisibleRelation.Last:
                    return shown.Count > 0 ? shown[shown.Count - 1] : null;
                case VisibleRelation.Next:
                    return index >= 0 && index + 1 < shown.Count ? shown[index + 1] : null;
                default:
                    return index > 0 ? shown[index - 1] : null;
            }
        }

        public void PerformAutoResize(PerformAutoSizeType type)
        {
            int longest = this.Header.Caption.Length;
            UltraGrid grid = this.Band.Layout.Grid;
            if (grid != null)
            {
                foreach (UltraGridRow row in grid.Rows.GetAllNonGroupByRows())
                {
                    longest = Math.Max(longest, row.GetCellText(this).Length);
                }
            }

            int width = Math.Max(this.MinWidth, (longest * 7) + 10);
            this.Width = this.MaxWidth > 0 ? Math.Min(this.MaxWidth, width) : width;
        }
    }
}
