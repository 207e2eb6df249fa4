// Stand-in for DevExpress.XtraPivotGrid.PivotCustomDrawEventHandler (not served by any registry): the handler of the pivot grid event with PivotCustomDrawEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void PivotCustomDrawEventHandler(object sender, PivotCustomDrawEventArgs e);
}
