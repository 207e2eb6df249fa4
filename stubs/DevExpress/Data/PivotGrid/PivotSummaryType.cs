// Stand-in for DevExpress.Data.PivotGrid.PivotSummaryType (not served by any registry): how a data field's values are summarised (Custom: by the CustomSummary event).
namespace DevExpress.Data.PivotGrid
{

    public enum PivotSummaryType
    {
        Sum,
        Count,
        Max,
        Min,
        Average,
        Custom
    }
}
