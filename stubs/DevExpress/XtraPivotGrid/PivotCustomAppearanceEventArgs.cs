// Stand-in for DevExpress.XtraPivotGrid.PivotCustomAppearanceEventArgs (not served by any registry): a cell whose appearance the handler may change before it is painted.
namespace DevExpress.XtraPivotGrid
{
    using DevExpress.Utils;

    public class PivotCustomAppearanceEventArgs : PivotCellEventArgs
    {
        internal PivotCustomAppearanceEventArgs(PivotGridControl pivotGrid, PivotGridCells.Cell cell, AppearanceObject appearance)
            : base(pivotGrid, cell)
        {
            this.Appearance = appearance;
        }

        public AppearanceObject Appearance { get; }
    }
}
