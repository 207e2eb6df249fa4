// Stand-in for DevExpress.XtraPivotGrid.PivotGridHitTest (not served by any registry): what a point of the pivot grid is over.
namespace DevExpress.XtraPivotGrid
{

    public enum PivotGridHitTest
    {
        None,
        Cell,
        Value,
        HeadersArea
    }
}
