// Stand-in for DevExpress.XtraPivotGrid.PivotCellDisplayTextEventHandler (not served by any registry): the handler of the pivot grid event with PivotCellDisplayTextEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void PivotCellDisplayTextEventHandler(object sender, PivotCellDisplayTextEventArgs e);
}
