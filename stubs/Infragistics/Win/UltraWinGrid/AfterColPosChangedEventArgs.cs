// Stand-in for Infragistics.Win.UltraWinGrid.AfterColPosChangedEventArgs (Infragistics NetAdvantage, not served by any registry): the column moved or resized.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class AfterColPosChangedEventArgs : EventArgs
    {
        public AfterColPosChangedEventArgs(UltraGridColumn column)
        {
            this.Column = column;
        }

        public UltraGridColumn Column { get; private set; }
    }
}
