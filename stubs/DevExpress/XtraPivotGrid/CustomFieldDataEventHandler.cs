// Stand-in for DevExpress.XtraPivotGrid.CustomFieldDataEventHandler (not served by any registry): the handler of the pivot grid event with CustomFieldDataEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void CustomFieldDataEventHandler(object sender, CustomFieldDataEventArgs e);
}
