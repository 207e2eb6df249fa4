// Stand-in for Infragistics.Win.UltraWinGrid.BeforeSortChangeEventArgs (Infragistics NetAdvantage, not served by any registry): the band about to be sorted again; the handler may cancel.
namespace Infragistics.Win.UltraWinGrid
{
    using System.ComponentModel;

    public class BeforeSortChangeEventArgs : CancelEventArgs
    {
        public BeforeSortChangeEventArgs(UltraGridBand band)
        {
            this.Band = band;
        }

        public UltraGridBand Band { get; private set; }
    }
}
