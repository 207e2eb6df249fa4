// Stand-in for DevExpress.XtraPivotGrid.PivotCustomDrawEventArgs (not served by any registry): an area of the pivot grid about to be painted.
namespace DevExpress.XtraPivotGrid
{
    using System;
    using System.Drawing;
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;

    public class PivotCustomDrawEventArgs : EventArgs
    {
        public PivotCustomDrawEventArgs(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds)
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
