// Stand-in for Infragistics.Win.UltraWinDataSource.RowCancelEditEventArgs (Infragistics NetAdvantage, not served by any registry): the data of the event raised when the editing of a row is cancelled.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;

    public class RowCancelEditEventArgs : EventArgs
    {
        public RowCancelEditEventArgs(UltraDataRow row)
        {
            this.Row = row;
        }

        public UltraDataRow Row { get; private set; }
    }
}
