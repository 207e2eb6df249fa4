// Stand-in for Infragistics.Win.UltraWinDataSource.InitializeDataRowEventArgs (Infragistics NetAdvantage, not served by any registry): the data of the event raised when a row of the data source is set up.
namespace Infragistics.Win.UltraWinDataSource
{
    using System;

    public class InitializeDataRowEventArgs : EventArgs
    {
        public InitializeDataRowEventArgs(UltraDataRow row)
        {
            this.Row = row;
        }

        public UltraDataRow Row { get; private set; }
    }
}
