// Stand-in for DevExpress.XtraPivotGrid.PivotGridValueType (not served by any registry): the kind of a pivot cell or field value: a value, a total or the grand total.
namespace DevExpress.XtraPivotGrid
{

    public enum PivotGridValueType
    {
        Value,
        Total,
        GrandTotal,
        CustomTotal
    }
}
