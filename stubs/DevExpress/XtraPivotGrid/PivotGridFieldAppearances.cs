// Stand-in for DevExpress.XtraPivotGrid.PivotGridFieldAppearances (not served by any registry): how a field's header and values are painted.
namespace DevExpress.XtraPivotGrid
{
    using DevExpress.Utils;

    public class PivotGridFieldAppearances
    {
        public AppearanceObject Header { get; } = new AppearanceObject();

        public AppearanceObject Value { get; } = new AppearanceObject();
    }
}
