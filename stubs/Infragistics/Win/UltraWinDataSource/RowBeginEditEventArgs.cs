// Stand-in for Infragistics.Win.UltraWinDataSource.RowBeginEditEventArgs (Infragistics NetAdvantage, not served by any registry): the data of the event raised when the editing of a row begins.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;

    public class RowBeginEditEventArgs : EventArgs
    {
        public RowBeginEditEventArgs(UltraDataRow row)
        {
            this.Row = row;
        }

        public UltraDataRow Row { get; private set; }
    }
}
