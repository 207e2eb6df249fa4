// Stand-in for Infragistics.Win.UltraWinGrid.BeforeRowFilterChangedEventArgs (Infragistics NetAdvantage, not served by any registry): the column whose filter is about to change; the handler may cancel or ask for lazy processing.
namespace Infragistics.Win.UltraWinGrid
{
    using System.ComponentModel;

    public class BeforeRowFilterChangedEventArgs : CancelEventArgs
    {
        public BeforeRowFilterChangedEventArgs(UltraGridColumn column)
        {
            this.Column = column;
        }

        public UltraGridColumn Column { get; private set; }

        public ProcessMode ProcessMode { get; set; }
    }
}
