// Stand-in for Infragistics.Win.UltraWinGrid.RowEventArgs (Infragistics NetAdvantage, not served by any registry): the row an event is about.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class RowEventArgs : EventArgs
    {
        public RowEventArgs(UltraGridRow row)
        {
            this.Row = row;
        }

        public UltraGridRow Row { get; private set; }
    }
}
