// Stand-in for Infragistics.Win.UltraWinDataSource.UltraDataRow (Infragistics NetAdvantage, not served by any registry): a row of a band holding a value per column key,
// with its rows of each child band.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;
    using System.Collections.Generic;

    public class UltraDataRow
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private readonly Dictionary<string, UltraDataRowsCollection> children = new Dictionary<string, UltraDataRowsCollection>();

        internal UltraDataRow(UltraDataBand band, UltraDataRow parentRow)
        {
            this.Band = band;
            this.ParentRow = parentRow;
        }

        public UltraDataBand Band { get; private set; }

        public UltraDataRow ParentRow { get; private set; }

        public object Tag { get; set; }

        /// <summary>The value of the column <paramref name="key"/>; a value never set is the default of the column's type.</summary>
        public object this[string key]
        {
            get
            {
                object value;
                if (this.values.TryGetValue(key, out value))
                {
                    return value;
                }

                UltraDataColumn column = this.Band.Columns[key];
                return column != null && column.DataType.IsValueType ? Activator.CreateInstance(column.DataType) : null;
            }

            set
            {
                this.values[key] = value;
            }
        }

        public object GetCellValue(string key)
        {
            return this[key];
        }

        public void SetCellValue(string key, object value)
        {
            this[key] = value;
        }

        /// <summary>The rows of the child band <paramref name="bandKey"/> under this row, or null when the band has no such child band.</summary>
        public UltraDataRowsCollection GetChildRows(string bandKey)
        {
            UltraDataRowsCollection rows;
            if (!this.children.TryGetValue(bandKey, out rows))
            {
                UltraDataBand band = this.Band.ChildBands[bandKey];
                if (band == null)
                {
                    return null;
                }

                rows = new UltraDataRowsCollection(band, this);
                this.children.Add(bandKey, rows);
            }

            return rows;
        }
    }
}
