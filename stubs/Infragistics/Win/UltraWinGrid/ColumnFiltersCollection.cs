// Stand-in for Infragistics.Win.UltraWinGrid.ColumnFiltersCollection (Infragistics NetAdvantage, not served by any registry): a band's column filters, one per column, by column
// key or index.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections.Generic;
    using System.Linq;

    public class ColumnFiltersCollection
    {
        private readonly UltraGridBand band;

        private readonly Dictionary<UltraGridColumn, ColumnFilter> filters = new Dictionary<UltraGridColumn, ColumnFilter>();

        internal ColumnFiltersCollection(UltraGridBand band)
        {
            this.band = band;
        }

        public int Count
        {
            get { return this.band.Columns.Count; }
        }

        public ColumnFilter this[int index]
        {
            get { return this[this.band.Columns[index]]; }
        }

        public ColumnFilter this[string key]
        {
            get { return this[this.band.Columns[key]]; }
        }

        public ColumnFilter this[UltraGridColumn column]
        {
            get
            {
                ColumnFilter filter;
                if (!this.filters.TryGetValue(column, out filter))
                {
                    filter = new ColumnFilter(column);
                    this.filters.Add(column, filter);
                }

                return filter;
            }
        }

        /// <summary>Whether the row passes the filters of every column.</summary>
        internal bool MeetsCriteria(UltraGridRow row)
        {
            return this.filters.Values.All(filter => filter.MeetsCriteria(row));
        }
    }
}
