// Stand-in for Infragistics.Win.UltraWinGrid.SelectedRowsCollection (Infragistics NetAdvantage, not served by any registry): the selected rows of a grid; each change raises the grid's
// AfterSelectChange.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections;
    using System.Collections.Generic;

    public class SelectedRowsCollection : IEnumerable
    {
        private readonly List<UltraGridRow> items = new List<UltraGridRow>();

        private readonly UltraGrid grid;

        internal SelectedRowsCollection(UltraGrid grid)
        {
            this.grid = grid;
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public UltraGridRow this[int index]
        {
            get { return this.items[index]; }
        }

        public bool Contains(UltraGridRow item)
        {
            return this.items.Contains(item);
        }

        public void Add(UltraGridRow item)
        {
            this.Set(item, true);
        }

        public void AddRange(UltraGridRow[] items)
        {
            this.items.AddRange(items);
            this.grid.RaiseAfterSelectChange(typeof(UltraGridRow));
        }

        public void Remove(UltraGridRow item)
        {
            this.Set(item, false);
        }

        public void Clear()
        {
            if (this.items.Count > 0)
            {
                this.items.Clear();
                this.grid.RaiseAfterSelectChange(typeof(UltraGridRow));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return this.items.ToArray().GetEnumerator();
        }

        internal void Set(UltraGridRow item, bool selected)
        {
            if (selected != this.items.Contains(item))
            {
                if (selected)
                {
                    this.items.Add(item);
                }
                else
                {
                    this.items.Remove(item);
                }

                this.grid.RaiseAfterSelectChange(typeof(UltraGridRow));
            }
        }
    }
}
