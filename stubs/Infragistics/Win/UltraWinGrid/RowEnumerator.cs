// Stand-in for Infragistics.Win.UltraWinGrid.RowEnumerator (Infragistics NetAdvantage, not served by any registry): walks the rows of a rows collection.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections;
    using System.Collections.Generic;

    public class RowEnumerator : IEnumerator<UltraGridRow>
    {
        private readonly IEnumerator<UltraGridRow> inner;

        internal RowEnumerator(IEnumerable<UltraGridRow> rows)
        {
            this.inner = rows.GetEnumerator();
        }

        public UltraGridRow Current
        {
            get { return this.inner.Current; }
        }

        object IEnumerator.Current
        {
            get { return this.inner.Current; }
        }

        public bool MoveNext()
        {
            return this.inner.MoveNext();
        }

        public void Reset()
        {
            this.inner.Reset();
        }

        public void Dispose()
        {
            this.inner.Dispose();
        }
    }
}
