// Stand-in for DevExpress.XtraPivotGrid.PivotFieldImageIndexEventHandler (not served by any registry): the handler of the pivot grid event with PivotFieldImageIndexEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void PivotFieldImageIndexEventHandler(object sender, PivotFieldImageIndexEventArgs e);
}
