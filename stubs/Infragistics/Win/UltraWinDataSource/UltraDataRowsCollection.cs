// Stand-in for Infragistics.Win.UltraWinDataSource.UltraDataRowsCollection (Infragistics NetAdvantage, not served by any registry): the rows of one band (under one parent row).
namespace Infragistics.Win.UltraWinDataSource
{
    using System.Collections.ObjectModel;

    public class UltraDataRowsCollection : ReadOnlyCollection<UltraDataRow>
    {
        private readonly UltraDataRow parentRow;

        internal UltraDataRowsCollection(UltraDataBand band, UltraDataRow parentRow)
            : base(new System.Collections.Generic.List<UltraDataRow>())
        {
            this.Band = band;
            this.parentRow = parentRow;
        }

        public UltraDataBand Band { get; private set; }

        public UltraDataRow Add()
        {
            UltraDataRow row = new UltraDataRow(this.Band, this.parentRow);
            this.Items.Add(row);
            return row;
        }

        public void Clear()
        {
            this.Items.Clear();
        }

        /// <summary>Takes <paramref name="row"/> out of the band; the stand-in raises no row events either way.</summary>
        public void Remove(UltraDataRow row, bool raiseEvents)
        {
            this.Items.Remove(row);
        }
    }
}
