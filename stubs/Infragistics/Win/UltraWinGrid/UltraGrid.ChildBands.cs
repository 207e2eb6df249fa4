// Stand-in for Infragistics.Win.UltraWinGrid.UltraGrid (Infragistics NetAdvantage, not served by any registry), the rest: the layout's bands
// for the child bands of a bound UltraDataSource, each with a column per data column (the rows of band 0 are listed; child rows stay in the source).
namespace Infragistics.Win.UltraWinGrid
{
    using Infragistics.Win.UltraWinDataSource;

    public partial class UltraGrid
    {
        private void BindChildBands(UltraDataBand parent)
        {
            foreach (UltraDataBand child in parent.ChildBands)
            {
                UltraGridBand band = this.DisplayLayout.Bands.GetOrAdd(child.Key, this.DisplayLayout.Bands.Count);
                band.Columns.Clear();
                foreach (UltraDataColumn column in child.Columns)
                {
                    band.Columns.AddBound(new UltraDataColumnDescriptor(column));
                }

                this.BindChildBands(child);
            }
        }
    }
}
