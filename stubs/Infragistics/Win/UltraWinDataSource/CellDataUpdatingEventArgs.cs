// Stand-in for Infragistics.Win.UltraWinDataSource.CellDataUpdatingEventArgs (Infragistics NetAdvantage, not served by any registry): the data of the event raised when a cell's value is about to be stored.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;

    public class CellDataUpdatingEventArgs : EventArgs
    {
        public CellDataUpdatingEventArgs(UltraDataRow row, UltraDataColumn column)
        {
            this.Row = row;
            this.Column = column;
        }

        public UltraDataRow Row { get; private set; }

        public UltraDataColumn Column { get; private set; }

        /// <summary>Whether the data source keeps the value it is given (true unless a handler says otherwise).</summary>
        public bool CacheData { get; set; } = true;
    }
}
