// Stand-in for Infragistics.Win.UltraWinDataSource.UltraDataColumnsCollection (Infragistics NetAdvantage, not served by any registry): the columns of a band, by index or key.
namespace Infragistics.Win.UltraWinDataSource
{
    using System.Collections.ObjectModel;

    public class UltraDataColumnsCollection : Collection<UltraDataColumn>
    {
        public UltraDataColumn this[string key]
        {
            get
            {
                foreach (UltraDataColumn column in this)
                {
                    if (column.Key == key)
                    {
                        return column;
                    }
                }

                return null;
            }
        }

        public void AddRange(UltraDataColumn[] columns)
        {
            foreach (UltraDataColumn column in columns)
            {
                this.Add(column);
            }
        }
    }
}
