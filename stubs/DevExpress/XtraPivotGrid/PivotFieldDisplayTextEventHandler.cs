// Stand-in for DevExpress.XtraPivotGrid.PivotFieldDisplayTextEventHandler (not served by any registry): the handler of the pivot grid event with PivotFieldDisplayTextEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void PivotFieldDisplayTextEventHandler(object sender, PivotFieldDisplayTextEventArgs e);
}
