// Stand-in for Infragistics.Win.UltraWinGrid.BandsCollection (Infragistics NetAdvantage, not served by any registry): the bands of a layout; band 0 lists the grid's rows.
namespace Infragistics.Win.UltraWinGrid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class BandsCollection : IEnumerable
    {
        private readonly List<UltraGridBand> bands = new List<UltraGridBand>();

        private readonly UltraGridLayout layout;

        internal BandsCollection(UltraGridLayout layout)
        {
            this.layout = layout;
            this.bands.Add(new UltraGridBand(layout, "Band 0", 0));
        }

        public int Count
        {
            get { return this.bands.Count; }
        }

        public UltraGridBand this[int index]
        {
            get { return this.bands[index]; }
        }

        public UltraGridBand this[string key]
        {
            get { return this.bands.Find(b => string.Equals(b.Key, key, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator GetEnumerator()
        {
            return this.bands.GetEnumerator();
        }

        /// <summary>The band <paramref name="key"/> at depth <paramref name="index"/>, made on first use.</summary>
        internal UltraGridBand GetOrAdd(string key, int index)
        {
            UltraGridBand band = this[key];
            if (band == null)
            {
                band = new UltraGridBand(this.layout, key, this.bands.Count);
                this.bands.Add(band);
            }

            return band;
        }
    }
}
