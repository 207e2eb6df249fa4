// Stand-in for Infragistics.Win.UltraWinGrid.RowScrollRegion (Infragistics NetAdvantage, not served by any registry): the scrolled view of the grid's rows.
namespace Infragistics.Win.UltraWinGrid
{
    public class RowScrollRegion
    {
        private readonly UltraGrid grid;

        internal RowScrollRegion(UltraGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>Scrolls so that <paramref name="row"/> is in view.</summary>
        public void ScrollRowIntoView(UltraGridRow row)
        {
            this.grid.ScrollIntoView(row);
        }

        public void RegenerateVisibleRows()
        {
            this.grid.Invalidate();
        }

        public void DirtyAllVisibleRows()
        {
            this.grid.Invalidate();
        }
    }
}
