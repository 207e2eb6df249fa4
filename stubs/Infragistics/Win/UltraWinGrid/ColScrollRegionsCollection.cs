// Stand-in for Infragistics.Win.UltraWinGrid.ColScrollRegionsCollection (Infragistics NetAdvantage, not served by any registry): the grid's column
// scroll regions (one).
namespace Infragistics.Win.UltraWinGrid
{
    public class ColScrollRegionsCollection
    {
        private readonly ColScrollRegion region;

        internal ColScrollRegionsCollection(ColScrollRegion region)
        {
            this.region = region;
        }

        /// <summary>Measures the columns of every region again.</summary>
        public void DirtyMetrics()
        {
            this.region.DirtyMetrics();
        }
    }
}
