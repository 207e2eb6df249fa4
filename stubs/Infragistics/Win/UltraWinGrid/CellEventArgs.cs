// Stand-in for Infragistics.Win.UltraWinGrid.CellEventArgs (Infragistics NetAdvantage, not served by any registry): the cell an event is about.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(UltraGridCell cell)
        {
            this.Cell = cell;
        }

        public UltraGridCell Cell { get; private set; }
    }
}
