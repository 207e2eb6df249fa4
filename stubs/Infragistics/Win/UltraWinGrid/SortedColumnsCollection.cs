// Stand-in for Infragistics.Win.UltraWinGrid.SortedColumnsCollection (Infragistics NetAdvantage, not served by any registry): the columns a band sorts its rows by,
// the group-by ones first; adding or clearing re-sorts the grid's rows.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections;
    using System.Collections.Generic;

    public class SortedColumnsCollection : IEnumerable
    {
        private readonly List<UltraGridColumn> columns = new List<UltraGridColumn>();

        private readonly UltraGridBand band;

        internal SortedColumnsCollection(UltraGridBand band)
        {
            this.band = band;
        }

        public int Count
        {
            get { return this.columns.Count; }
        }

        public UltraGridColumn this[int index]
        {
            get { return this.columns[index]; }
        }

        internal List<UltraGridColumn> GroupByColumns { get; } = new List<UltraGridColumn>();

        /// <summary>Sorts by the column <paramref name="key"/> after the columns already sorted by; returns its place among them.</summary>
        public int Add(string key, bool descending, bool groupBy)
        {
            UltraGridColumn column = this.band.Columns[key];
            UltraGrid grid = this.band.Layout.Grid;
            if (grid != null && !grid.RaiseBeforeSortChange(this.band))
            {
                return this.columns.IndexOf(column);
            }

            // By key: a source bound again brings new column objects of the same keys.
            this.columns.RemoveAll(c => c.Key == column.Key);
            this.GroupByColumns.RemoveAll(c => c.Key == column.Key);
            column.SortIndicator = descending ? SortIndicator.Descending : SortIndicator.Ascending;
            if (groupBy)
            {
                this.GroupByColumns.Add(column);
            }

            this.columns.Add(column);
            this.Changed();
            return this.columns.IndexOf(column);
        }

        public int Add(string key, bool descending)
        {
            return this.Add(key, descending, false);
        }

        public void Clear()
        {
            this.columns.Clear();
            this.GroupByColumns.Clear();
            this.Changed();
        }

        public IEnumerator GetEnumerator()
        {
            return this.columns.GetEnumerator();
        }

        private void Changed()
        {
            UltraGrid grid = this.band.Layout.Grid;
            if (grid != null && this.band.Index == 0)
            {
                grid.Rows.Regroup();
            }

            if (grid != null)
            {
                grid.RaiseAfterSortChange(this.band);
            }
        }
    }
}
