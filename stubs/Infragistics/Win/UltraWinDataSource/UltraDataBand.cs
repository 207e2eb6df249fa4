// Stand-in for Infragistics.Win.UltraWinDataSource.UltraDataBand (Infragistics NetAdvantage, not served by any registry): a level of a data source: its columns and child bands.
namespace Infragistics.Win.UltraWinDataSource
{
    public class UltraDataBand
    {
        public UltraDataBand(string key)
        {
            this.Key = key;
        }

        public string Key { get; private set; }

        public UltraDataColumnsCollection Columns { get; } = new UltraDataColumnsCollection();

        public UltraDataBandsCollection ChildBands { get; } = new UltraDataBandsCollection();
    }
}
