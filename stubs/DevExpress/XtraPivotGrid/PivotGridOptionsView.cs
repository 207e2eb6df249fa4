// Stand-in for DevExpress.XtraPivotGrid.PivotGridOptionsView (not served by any registry): what the pivot grid shows; the grand totals add a total row and total columns.
namespace DevExpress.XtraPivotGrid
{
    public class PivotGridOptionsView
    {
        public bool ShowColumnGrandTotals { get; set; } = true;

        public bool ShowColumnTotals { get; set; } = true;

        public bool ShowRowGrandTotals { get; set; } = true;

        public bool ShowRowTotals { get; set; } = true;

        public bool ShowDataHeaders { get; set; } = true;

        public bool ShowFilterHeaders { get; set; } = true;
    }
}
