// Stand-in for Infragistics.Win.UltraWinGrid.SelectedColsCollection (Infragistics NetAdvantage, not served by any registry): the selected columns of a grid; each change raises the grid's
// AfterSelectChange.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections;
    using System.Collections.Generic;

    public class SelectedColsCollection : IEnumerable
    {
        private readonly List<UltraGridColumn> items = new List<UltraGridColumn>();

        private readonly UltraGrid grid;

        internal SelectedColsCollection(UltraGrid grid)
        {
            this.grid = grid;
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public UltraGridColumn this[int index]
        {
            get { return this.items[index]; }
        }

        public bool Contains(UltraGridColumn item)
        {
            return this.items.Contains(item);
        }

        public void Add(UltraGridColumn item)
        {
            this.Set(item, true);
        }

        public void AddRange(UltraGridColumn[] items)
        {
            this.items.AddRange(items);
            this.grid.RaiseAfterSelectChange(typeof(UltraGridColumn));
        }

        public void Remove(UltraGridColumn item)
        {
            this.Set(item, false);
        }

        public void Clear()
        {
            if (this.items.Count > 0)
            {
                this.items.Clear();
                this.grid.RaiseAfterSelectChange(typeof(UltraGridColumn));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return this.items.ToArray().GetEnumerator();
        }

        internal void Set(UltraGridColumn item, bool selected)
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

                this.grid.RaiseAfterSelectChange(typeof(UltraGridColumn));
            }
        }
    }
}
