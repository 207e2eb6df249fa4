// Stand-in for DevExpress.XtraPivotGrid.PivotCellDisplayTextEventArgs (not served by any registry): asks the text shown in a cell.
namespace DevExpress.XtraPivotGrid
{
    public class PivotCellDisplayTextEventArgs : PivotCellEventArgs
    {
        internal PivotCellDisplayTextEventArgs(PivotGridControl pivotGrid, PivotGridCells.Cell cell)
            : base(pivotGrid, cell)
        {
        }
    }
}
