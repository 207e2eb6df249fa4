// Stand-in for Infragistics.Win.UltraWinGrid.BandEventArgs (Infragistics NetAdvantage, not served by any registry): the band an event is about.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class BandEventArgs : EventArgs
    {
        public BandEventArgs(UltraGridBand band)
        {
            this.Band = band;
        }

        public UltraGridBand Band { get; private set; }
    }
}
