// Stand-in for Infragistics.Win.UltraWinDataSource.RowAddingEventArgs (Infragistics NetAdvantage, not served by any registry): the data of the event raised when a row is about to be added.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;

    public class RowAddingEventArgs : EventArgs
    {
        public RowAddingEventArgs(UltraDataRow row)
        {
            this.Row = row;
        }

        public UltraDataRow Row { get; private set; }
    }
}
