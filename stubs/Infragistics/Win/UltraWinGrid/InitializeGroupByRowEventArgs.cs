// Stand-in for Infragistics.Win.UltraWinGrid.InitializeGroupByRowEventArgs (Infragistics NetAdvantage, not served by any registry): a group-by row as the grid creates it.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class InitializeGroupByRowEventArgs : EventArgs
    {
        public InitializeGroupByRowEventArgs(UltraGridGroupByRow row, bool reInitialize)
        {
            this.Row = row;
            this.ReInitialize = reInitialize;
        }

        public UltraGridGroupByRow Row { get; private set; }

        public bool ReInitialize { get; private set; }
    }
}
