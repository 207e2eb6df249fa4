// Stand-in for Infragistics.Win.UltraWinGrid.ColumnsCollection (Infragistics NetAdvantage, not served by any registry): the columns of a band by key or index.
namespace Infragistics.Win.UltraWinGrid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class ColumnsCollection : IEnumerable
    {
        private readonly List<UltraGridColumn> columns = new List<UltraGridColumn>();

        private readonly UltraGridBand band;

        internal ColumnsCollection(UltraGridBand band)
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

        /// <summary>The column <paramref name="key"/>; a key the band lacks throws, as the grid does.</summary>
        public UltraGridColumn this[string key]
        {
            get
            {
                UltraGridColumn column = this.Find(key);
                if (column == null)
                {
                    throw new ArgumentException("Key not found: " + key, "key");
                }

                return column;
            }
        }

        public bool Exists(string key)
        {
            return this.Find(key) != null;
        }

        /// <summary>Adds an unbound column <paramref name="key"/>.</summary>
        public UltraGridColumn Add(string key)
        {
            return this.Add(key, null);
        }

        public UltraGridColumn Add(string key, string caption)
        {
            UltraGridColumn column = new UltraGridColumn(this.band, key, null);
            if (caption != null)
            {
                column.Header.Caption = caption;
            }

            this.columns.Add(column);
            return column;
        }

        public void Remove(string key)
        {
            this.columns.Remove(this.Find(key));
        }

        public void Remove(UltraGridColumn column)
        {
            this.columns.Remove(column);
        }

        public void Clear()
        {
            this.columns.Clear();
        }

        public int IndexOf(UltraGridColumn column)
        {
            return this.columns.IndexOf(column);
        }

        public ColumnEnumerator GetEnumerator()
        {
            return new ColumnEnumerator(this.columns);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        internal void AddBound(PropertyDescriptor property)
        {
            if (!this.Exists(property.Name))
            {
                this.columns.Add(new UltraGridColumn(this.band, property.Name, property));
            }
        }

        private UltraGridColumn Find(string key)
        {
            return this.columns.Find(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
        }
    }
}
