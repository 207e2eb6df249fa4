// Stand-in for DevExpress.XtraPivotGrid.PivotGridAppearances (not served by any registry): how each part of the pivot grid is painted.
namespace DevExpress.XtraPivotGrid
{
    using DevExpress.Utils;

    public class PivotGridAppearances
    {
        public AppearanceObject Cell { get; } = new AppearanceObject();

        public AppearanceObject FieldHeader { get; } = new AppearanceObject();

        public AppearanceObject FieldValue { get; } = new AppearanceObject();

        public AppearanceObject FieldValueTotal { get; } = new AppearanceObject();

        public AppearanceObject FieldValueGrandTotal { get; } = new AppearanceObject();

        public AppearanceObject GrandTotalCell { get; } = new AppearanceObject();

        public AppearanceObject TotalCell { get; } = new AppearanceObject();

        public AppearanceObject FilterHeaderArea { get; } = new AppearanceObject();

        public AppearanceObject RowHeaderArea { get; } = new AppearanceObject();

        public AppearanceObject ColumnHeaderArea { get; } = new AppearanceObject();

        public AppearanceObject FilterSeparator { get; } = new AppearanceObject();

        public AppearanceObject DataHeaderArea { get; } = new AppearanceObject();

        public AppearanceObject Lines { get; } = new AppearanceObject();
    }
}
