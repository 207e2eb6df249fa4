// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridBand (Infragistics NetAdvantage, not served by any registry): a level of rows in the grid with its columns,
// sort order and settings.
namespace Infragistics.Win.UltraWinGrid
{
    public partial class UltraGridBand
    {
        internal UltraGridBand(UltraGridLayout layout, string key, int index)
        {
            this.Layout = layout;
            this.Key = key;
            this.Index = index;
            this.Columns = new ColumnsCollection(this);
            this.SortedColumns = new SortedColumnsCollection(this);
            this.ColumnFilters = new ColumnFiltersCollection(this);
        }

        public string Key { get; private set; }

        public int Index { get; private set; }

        public UltraGridLayout Layout { get; private set; }

        public ColumnsCollection Columns { get; private set; }

        public SortedColumnsCollection SortedColumns { get; private set; }

        /// <summary>The filters of the band's columns; rows whose cells fail them are not shown.</summary>
        public ColumnFiltersCollection ColumnFilters { get; private set; }

        public UltraGridOverride Override { get; } = new UltraGridOverride();

        public BandHeader Header { get; } = new BandHeader();

        public bool ColHeadersVisible { get; set; } = true;

        public int ColHeaderLines { get; set; } = 1;

        public RowLayoutStyle RowLayoutStyle { get; set; }

        public bool Hidden { get; set; }

        public bool UseRowLayout { get; set; }

        /// <summary>The number of lines each row of the band takes.</summary>
        public int LevelCount { get; set; } = 1;

        /// <summary>Whether the headers of column groups show (the stand-in has no column groups).</summary>
        public bool GroupHeadersVisible { get; set; }

        /// <summary>The first shown column in display order, or null (one scroll region: the region is not consulted).</summary>
        public UltraGridColumn GetFirstVisibleCol(ColScrollRegion region, bool includeRowSelectors)
        {
            System.Collections.Generic.List<UltraGridColumn> shown = this.ShownColumns();
            return shown.Count > 0 ? shown[0] : null;
        }

        /// <summary>The columns not hidden, in display order.</summary>
        internal System.Collections.Generic.List<UltraGridColumn> ShownColumns()
        {
            System.Collections.Generic.List<UltraGridColumn> columns = new System.Collections.Generic.List<UltraGridColumn>();
            foreach (UltraGridColumn column in this.Columns)
            {
                if (!column.Hidden)
                {
                    columns.Add(column);
                }
            }

            columns.Sort((a, b) => a.Header.VisiblePosition.CompareTo(b.Header.VisiblePosition));
            return columns;
        }
    }
}
