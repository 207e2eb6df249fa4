// Stand-in for Infragistics.Win.UltraWinGrid.Selected (Infragistics NetAdvantage, not served by any registry): the selected rows, cells and columns of a grid.
namespace Infragistics.Win.UltraWinGrid
{
    public class Selected
    {
        internal Selected(UltraGrid grid)
        {
            this.Rows = new SelectedRowsCollection(grid);
            this.Cells = new SelectedCellsCollection(grid);
            this.Columns = new SelectedColsCollection(grid);
        }

        public SelectedRowsCollection Rows { get; private set; }

        public SelectedCellsCollection Cells { get; private set; }

        public SelectedColsCollection Columns { get; private set; }
    }
}
