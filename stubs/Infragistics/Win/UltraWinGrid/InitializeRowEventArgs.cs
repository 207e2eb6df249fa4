// Stand-in for Infragistics.Win.UltraWinGrid.InitializeRowEventArgs (Infragistics NetAdvantage, not served by any registry): a row as the grid creates or refreshes it.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class InitializeRowEventArgs : EventArgs
    {
        public InitializeRowEventArgs(UltraGridRow row, bool reInitialize)
        {
            this.Row = row;
            this.ReInitialize = reInitialize;
        }

        public UltraGridRow Row { get; private set; }

        public bool ReInitialize { get; private set; }
    }
}
