// Stand-in for DevExpress.XtraPivotGrid.PivotFieldDisplayTextEventArgs (not served by any registry): asks the text shown for a field value.
namespace DevExpress.XtraPivotGrid
{
    public class PivotFieldDisplayTextEventArgs : PivotFieldValueEventArgs
    {
        internal PivotFieldDisplayTextEventArgs(PivotGridField field, PivotGridCells.Header header, string displayText)
            : base(field, header)
        {
            this.DisplayText = displayText;
        }

        public string DisplayText { get; set; }
    }
}
