// Stand-in for Infragistics.Win.UltraWinDataSource.UltraDataColumn (Infragistics NetAdvantage, not served by any registry): a keyed, typed column of a band.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;

    public class UltraDataColumn
    {
        public UltraDataColumn(string key)
        {
            this.Key = key;
            this.DataType = typeof(string);
        }

        public string Key { get; private set; }

        public Type DataType { get; set; }
    }
}
