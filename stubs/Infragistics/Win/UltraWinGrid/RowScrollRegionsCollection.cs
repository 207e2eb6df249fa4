// Stand-in for Infragistics.Win.UltraWinGrid.RowScrollRegionsCollection (Infragistics NetAdvantage, not served by any registry): the grid's row
// scroll regions (one).
namespace Infragistics.Win.UltraWinGrid
{
    public class RowScrollRegionsCollection
    {
        private readonly RowScrollRegion region;

        internal RowScrollRegionsCollection(RowScrollRegion region)
        {
            this.region = region;
        }

        /// <summary>Draws the shown rows of every region again.</summary>
        public void DirtyAllVisibleRows()
        {
            this.region.DirtyAllVisibleRows();
        }
    }
}
