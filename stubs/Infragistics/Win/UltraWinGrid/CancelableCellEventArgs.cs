// Stand-in for Infragistics.Win.UltraWinGrid.CancelableCellEventArgs (Infragistics NetAdvantage, not served by any registry): the cell an event is about; the
// handler may cancel.
namespace Infragistics.Win.UltraWinGrid
{
    using System.ComponentModel;

    public class CancelableCellEventArgs : CancelEventArgs
    {
        public CancelableCellEventArgs(UltraGridCell cell)
        {
            this.Cell = cell;
        }

        public UltraGridCell Cell { get; private set; }
    }
}
