// Stand-in for Infragistics.Win.UltraWinDataSource.RowDeletingEventArgs (Infragistics NetAdvantage, not served by any registry): the data of the event raised when a row is about to be deleted.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;

    public class RowDeletingEventArgs : EventArgs
    {
        public RowDeletingEventArgs(UltraDataRow row)
        {
            this.Row = row;
        }

        public UltraDataRow Row { get; private set; }
    }
}
