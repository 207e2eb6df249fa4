// Stand-in for Infragistics.Win.UltraWinGrid.CellsCollection (Infragistics NetAdvantage, not served by any registry): the cells of a row by column key, index or column.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections;
    using System.Collections.Generic;

    public class CellsCollection : IEnumerable
    {
        private readonly Dictionary<UltraGridColumn, UltraGridCell> cells = new Dictionary<UltraGridColumn, UltraGridCell>();

        private readonly UltraGridRow row;

        internal CellsCollection(UltraGridRow row)
        {
            this.row = row;
        }

        public int Count
        {
            get { return this.row.Band.Columns.Count; }
        }

        public UltraGridCell this[string key]
        {
            get { return this[this.row.Band.Columns[key]]; }
        }

        public UltraGridCell this[int index]
        {
            get { return this[this.row.Band.Columns[index]]; }
        }

        public UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                UltraGridCell cell;
                if (!this.cells.TryGetValue(column, out cell))
                {
                    cell = new UltraGridCell(this.row, column);
                    this.cells.Add(column, cell);
                }

                return cell;
            }
        }

        public bool Exists(string key)
        {
            return this.row.Band.Columns.Exists(key);
        }

        public IEnumerator GetEnumerator()
        {
            foreach (UltraGridColumn column in this.row.Band.Columns)
            {
                yield return this[column];
            }
        }
    }
}
