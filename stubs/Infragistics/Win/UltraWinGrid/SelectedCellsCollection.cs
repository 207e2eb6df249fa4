// Stand-in for Infragistics.Win.UltraWinGrid.SelectedCellsCollection (Infragistics NetAdvantage, not served by any registry): the selected cells of a grid; each change raises the grid's
// AfterSelectChange.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections;
    using System.Collections.Generic;

    public class SelectedCellsCollection : IEnumerable
    {
        private readonly List<UltraGridCell> items = new List<UltraGridCell>();

        private readonly UltraGrid grid;

        internal SelectedCellsCollection(UltraGrid grid)
        {
            this.grid = grid;
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public UltraGridCell this[int index]
        {
            get { return this.items[index]; }
        }

        public bool Contains(UltraGridCell item)
        {
            return this.items.Contains(item);
        }

        public void Add(UltraGridCell item)
        {
            this.Set(item, true);
        }

        public void AddRange(UltraGridCell[] items)
        {
            this.items.AddRange(items);
            this.grid.RaiseAfterSelectChange(typeof(UltraGridCell));
        }

        public void Remove(UltraGridCell item)
        {
            this.Set(item, false);
        }

        public void Clear()
        {
            if (this.items.Count > 0)
            {
                this.items.Clear();
                this.grid.RaiseAfterSelectChange(typeof(UltraGridCell));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return this.items.ToArray().GetEnumerator();
        }

        internal void Set(UltraGridCell item, bool selected)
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

                this.grid.RaiseAfterSelectChange(typeof(UltraGridCell));
            }
        }
    }
}
