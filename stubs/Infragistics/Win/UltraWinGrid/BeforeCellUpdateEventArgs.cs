// Stand-in for Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventArgs (Infragistics NetAdvantage, not served by any registry): the cell about to take a new value; the handler may cancel.
namespace Infragistics.Win.UltraWinGrid
{
    using System.ComponentModel;

    public class BeforeCellUpdateEventArgs : CancelEventArgs
    {
        public BeforeCellUpdateEventArgs(UltraGridCell cell, object newValue)
        {
            this.Cell = cell;
            this.NewValue = newValue;
        }

        public UltraGridCell Cell { get; private set; }

        public object NewValue { get; private set; }
    }
}
