// Stand-in for DevExpress.XtraPivotGrid.PivotGridCustomSummaryEventHandler (not served by any registry): the handler of the pivot grid event with PivotGridCustomSummaryEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void PivotGridCustomSummaryEventHandler(object sender, PivotGridCustomSummaryEventArgs e);
}
