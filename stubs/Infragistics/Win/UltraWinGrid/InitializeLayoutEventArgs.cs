// Stand-in for Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs (Infragistics NetAdvantage, not served by any registry): the layout of the grid when it binds to its data.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class InitializeLayoutEventArgs : EventArgs
    {
        public InitializeLayoutEventArgs(UltraGridLayout layout)
        {
            this.Layout = layout;
        }

        public UltraGridLayout Layout { get; private set; }
    }
}
