// Stand-in for Infragistics.Win.UltraWinGrid.AfterRowFilterChangedEventArgs (Infragistics NetAdvantage, not served by any registry): the column whose filter changed.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class AfterRowFilterChangedEventArgs : EventArgs
    {
        public AfterRowFilterChangedEventArgs(UltraGridColumn column)
        {
            this.Column = column;
        }

        public UltraGridColumn Column { get; private set; }
    }
}
