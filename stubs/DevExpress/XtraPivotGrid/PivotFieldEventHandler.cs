// Stand-in for DevExpress.XtraPivotGrid.PivotFieldEventHandler (not served by any registry): the handler of the pivot grid event with PivotFieldEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void PivotFieldEventHandler(object sender, PivotFieldEventArgs e);
}
