// Stand-in for DevExpress.XtraPivotGrid.PivotSortOrder (not served by any registry): the order of a field's values.
namespace DevExpress.XtraPivotGrid
{

    public enum PivotSortOrder
    {
        Ascending,
        Descending
    }
}
