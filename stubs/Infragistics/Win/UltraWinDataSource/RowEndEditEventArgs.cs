// Stand-in for Infragistics.Win.UltraWinDataSource.RowEndEditEventArgs (Infragistics NetAdvantage, not served by any registry): the data of the event raised when the editing of a row ends.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;

    public class RowEndEditEventArgs : EventArgs
    {
        public RowEndEditEventArgs(UltraDataRow row)
        {
            this.Row = row;
        }

        public UltraDataRow Row { get; private set; }
    }
}
