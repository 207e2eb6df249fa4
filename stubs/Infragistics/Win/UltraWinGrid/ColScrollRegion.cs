// Stand-in for Infragistics.Win.UltraWinGrid.ColScrollRegion (Infragistics NetAdvantage, not served by any registry): the scrolled view of the grid's columns
// (the stand-in has one, showing every column).
namespace Infragistics.Win.UltraWinGrid
{
    public class ColScrollRegion
    {
        private readonly UltraGrid grid;

        internal ColScrollRegion(UltraGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>Measures the columns again.</summary>
        public void DirtyMetrics()
        {
            this.grid.Invalidate();
        }
    }
}
