// Stand-in for Infragistics.Win.UltraWinGrid.ColumnEnumerator (Infragistics NetAdvantage, not served by any registry): walks the columns of a band.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections;
    using System.Collections.Generic;

    public class ColumnEnumerator : IEnumerator<UltraGridColumn>
    {
        private readonly IEnumerator<UltraGridColumn> inner;

        internal ColumnEnumerator(IEnumerable<UltraGridColumn> columns)
        {
            this.inner = columns.GetEnumerator();
        }

        public UltraGridColumn Current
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
