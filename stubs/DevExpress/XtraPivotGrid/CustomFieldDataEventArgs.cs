// Stand-in for DevExpress.XtraPivotGrid.CustomFieldDataEventArgs (not served by any registry): asks the value of an unbound field for one data source row.
namespace DevExpress.XtraPivotGrid
{
    using System;

    public class CustomFieldDataEventArgs : EventArgs
    {
        public CustomFieldDataEventArgs(PivotGridField field, int listSourceRowIndex, object row)
        {
            this.Field = field;
            this.ListSourceRowIndex = listSourceRowIndex;
            this.Row = row;
        }

        public PivotGridField Field { get; }

        public int ListSourceRowIndex { get; }

        public object Row { get; }

        public object Value { get; set; }
    }
}
