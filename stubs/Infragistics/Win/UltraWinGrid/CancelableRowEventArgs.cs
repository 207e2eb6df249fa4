// Stand-in for Infragistics.Win.UltraWinGrid.CancelableRowEventArgs (Infragistics NetAdvantage, not served by any registry): the row an event is about; the handler may cancel.
namespace Infragistics.Win.UltraWinGrid
{
    using System.ComponentModel;

    public class CancelableRowEventArgs : CancelEventArgs
    {
        public CancelableRowEventArgs(UltraGridRow row)
        {
            this.Row = row;
        }

        public UltraGridRow Row { get; private set; }
    }
}
