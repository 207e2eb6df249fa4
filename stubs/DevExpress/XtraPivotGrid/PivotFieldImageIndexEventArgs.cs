// Stand-in for DevExpress.XtraPivotGrid.PivotFieldImageIndexEventArgs (not served by any registry): asks the image (of ValueImages) shown beside a field value.
namespace DevExpress.XtraPivotGrid
{
    public class PivotFieldImageIndexEventArgs : PivotFieldValueEventArgs
    {
        internal PivotFieldImageIndexEventArgs(PivotGridField field, PivotGridCells.Header header)
            : base(field, header)
        {
        }

        public int ImageIndex { get; set; } = -1;
    }
}
