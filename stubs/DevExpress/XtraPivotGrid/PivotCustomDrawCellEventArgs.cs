// Stand-in for DevExpress.XtraPivotGrid.PivotCustomDrawCellEventArgs (not served by any registry): a cell about to be painted; Handled: the handler painted it.
namespace DevExpress.XtraPivotGrid
{
    using System.Drawing;
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;

    public class PivotCustomDrawCellEventArgs : PivotCellEventArgs
    {
        internal PivotCustomDrawCellEventArgs(PivotGridControl pivotGrid, PivotGridCells.Cell cell, GraphicsCache cache, AppearanceObject appearance, Rectangle bounds)
            : base(pivotGrid, cell)
        {
            this.GraphicsCache = cache;
            this.Appearance = appearance;
            this.Bounds = bounds;
        }

        public GraphicsCache GraphicsCache { get; }

        public AppearanceObject Appearance { get; }

        public Rectangle Bounds { get; }

        public bool Handled { get; set; }
    }
}
