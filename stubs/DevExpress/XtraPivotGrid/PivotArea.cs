// Stand-in for DevExpress.XtraPivotGrid.PivotArea (not served by any registry): the areas a pivot field stands in.
namespace DevExpress.XtraPivotGrid
{

    public enum PivotArea
    {
        RowArea,
        ColumnArea,
        FilterArea,
        DataArea
    }
}
