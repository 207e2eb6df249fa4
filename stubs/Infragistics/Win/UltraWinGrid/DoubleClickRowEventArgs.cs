// Stand-in for Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs (Infragistics NetAdvantage, not served by any registry): the row double-clicked.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class DoubleClickRowEventArgs : EventArgs
    {
        public DoubleClickRowEventArgs(UltraGridRow row)
        {
            this.Row = row;
        }

        public UltraGridRow Row { get; private set; }
    }
}
