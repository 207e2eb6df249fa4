// Stand-in for DevExpress.XtraPivotGrid.PivotCustomDrawCellEventHandler (not served by any registry): the handler of the pivot grid event with PivotCustomDrawCellEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void PivotCustomDrawCellEventHandler(object sender, PivotCustomDrawCellEventArgs e);
}
