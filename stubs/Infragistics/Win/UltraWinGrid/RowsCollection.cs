// Stand-in for Infragistics.Win.UltraWinGrid.RowsCollection (Infragistics NetAdvantage, not served by any registry): the rows the grid lists at one level, sorted
// by the band's sorted columns and, at the top, grouped by its group-by columns.
namespace Infragistics.Win.UltraWinGrid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class RowsCollection : IEnumerable
    {
        private readonly List<UltraGridRow> items = new List<UltraGridRow>();

        private readonly UltraGrid grid;

        private readonly UltraGridRow parentRow;

        private List<UltraGridRow> dataRows = new List<UltraGridRow>();

        internal RowsCollection(UltraGrid grid, UltraGridRow parentRow)
        {
            this.grid = grid;
            this.parentRow = parentRow;
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public UltraGridRow[] All
        {
            get { return this.items.ToArray(); }
        }

        public UltraGridRow this[int index]
        {
            get { return this.items[index]; }
        }

        public int IndexOf(UltraGridRow row)
        {
            return this.items.IndexOf(row);
        }

        public bool Contains(UltraGridRow row)
        {
            return this.items.Contains(row);
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)this.items).CopyTo(array, index);
        }

        public RowEnumerator GetEnumerator()
        {
            return new RowEnumerator(this.items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void ExpandAll(bool recursive)
        {
            foreach (UltraGridRow row in this.items.ToArray())
            {
                row.Expanded = true;
                if (recursive && row.HasChild())
                {
                    row.ChildRows.ExpandAll(true);
                }
            }
        }

        public void Refresh(RefreshRow action)
        {
            foreach (UltraGridRow row in this.GetAllNonGroupByRows())
            {
                row.Refresh(action);
            }
        }

        /// <summary>Refreshes these rows and, when <paramref name="recursive"/>, the rows under them too.</summary>
        public void Refresh(RefreshRow action, bool recursive)
        {
            this.Refresh(action);
            if (recursive)
            {
                foreach (UltraGridRow row in this.GetAllNonGroupByRows())
                {
                    if (row.HasChild())
                    {
                        row.ChildRows.Refresh(action, true);
                    }
                }
            }
        }

        /// <summary>The data rows under this collection that pass their band's column filters, group-by rows left out.</summary>
        public UltraGridRow[] GetFilteredInNonGroupByRows()
        {
            return this.GetAllNonGroupByRows().Where(row => row.Band.ColumnFilters.MeetsCriteria(row)).ToArray();
        }

        public UltraGridRow[] GetAllNonGroupByRows()
        {
            List<UltraGridRow> rows = new List<UltraGridRow>();
            foreach (UltraGridRow row in this.items)
            {
                if (row.IsGroupByRow)
                {
                    rows.AddRange(((UltraGridGroupByRow)row).Rows.GetAllNonGroupByRows());
                }
                else
                {
                    rows.Add(row);
                }
            }

            return rows.ToArray();
        }

        /// <summary>Lists <paramref name="rows"/>, sorted and grouped as the top band says.</summary>
        internal void Load(List<UltraGridRow> rows)
        {
            this.dataRows = rows;
            this.Regroup();
        }

        internal void Regroup()
        {
            UltraGridBand band = this.grid.DisplayLayout.Bands[0];
            IEnumerable<UltraGridRow> sorted = this.dataRows;
            foreach (UltraGridColumn column in band.SortedColumns.Cast<UltraGridColumn>().Reverse())
            {
                UltraGridColumn key = column;
                sorted = key.SortIndicator == SortIndicator.Descending
                    ? sorted.OrderByDescending(r => r.GetCellValue(key), Comparer.Instance)
                    : sorted.OrderBy(r => r.GetCellValue(key), Comparer.Instance);
            }

            this.Fill(sorted.ToList(), band.SortedColumns.GroupByColumns, 0);
            this.grid.Invalidate();
        }

        private void Fill(List<UltraGridRow> rows, List<UltraGridColumn> groupBy, int level)
        {
            this.items.Clear();
            if (level == groupBy.Count)
            {
                foreach (UltraGridRow row in rows)
                {
                    row.ParentCollection = this;
                    this.items.Add(row);
                }

                return;
            }

            UltraGridColumn column = groupBy[level];
            foreach (IGrouping<string, UltraGridRow> group in rows.GroupBy(r => r.GetCellText(column)))
            {
                UltraGridGroupByRow groupRow = new UltraGridGroupByRow(this.grid, column, this.parentRow, group.First().GetCellValue(column));
                groupRow.ParentCollection = this;
                groupRow.Rows.Fill(group.ToList(), groupBy, level + 1);
                this.items.Add(groupRow);
                this.grid.RaiseInitializeGroupByRow(groupRow);
            }
        }

        private sealed class Comparer : IComparer<object>
        {
            public static readonly Comparer Instance = new Comparer();

            public int Compare(object x, object y)
            {
                if (x is IComparable && x.GetType() == (y == null ? null : y.GetType()))
                {
                    return ((IComparable)x).CompareTo(y);
                }

                return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCulture);
            }
        }
    }
}
