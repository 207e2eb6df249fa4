// Stand-in for Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs (Infragistics NetAdvantage, not served by any registry): the kind of item whose selection changed.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class AfterSelectChangeEventArgs : EventArgs
    {
        public AfterSelectChangeEventArgs(System.Type type)
        {
            this.Type = type;
        }

        public System.Type Type { get; private set; }
    }
}
