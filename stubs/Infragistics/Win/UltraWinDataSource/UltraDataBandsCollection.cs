// Stand-in for Infragistics.Win.UltraWinDataSource.UltraDataBandsCollection (Infragistics NetAdvantage, not served by any registry): the child bands of a band, by index or key.
namespace Infragistics.Win.UltraWinDataSource
{
    using System.Collections.ObjectModel;

    public class UltraDataBandsCollection : Collection<UltraDataBand>
    {
        public UltraDataBand this[string key]
        {
            get
            {
                foreach (UltraDataBand band in this)
                {
                    if (band.Key == key)
                    {
                        return band;
                    }
                }

                return null;
            }
        }

        public void AddRange(UltraDataBand[] bands)
        {
            foreach (UltraDataBand band in bands)
            {
                this.Add(band);
            }
        }
    }
}
