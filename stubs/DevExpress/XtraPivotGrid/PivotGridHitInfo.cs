// Stand-in for DevExpress.XtraPivotGrid.PivotGridHitInfo (not served by any registry): what a point of the pivot grid is over: a cell or a field value.
namespace DevExpress.XtraPivotGrid
{
    public class PivotGridHitInfo
    {
        internal PivotGridHitInfo(PivotGridHitTest hitTest, PivotCellEventArgs cellInfo, PivotFieldValueEventArgs valueInfo)
        {
            this.HitTest = hitTest;
            this.CellInfo = cellInfo;
            this.ValueInfo = valueInfo;
        }

        public PivotGridHitTest HitTest { get; }

        public PivotCellEventArgs CellInfo { get; }

        public PivotFieldValueEventArgs ValueInfo { get; }
    }
}
