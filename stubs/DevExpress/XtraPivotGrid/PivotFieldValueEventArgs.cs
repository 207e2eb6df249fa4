// Stand-in for DevExpress.XtraPivotGrid.PivotFieldValueEventArgs (not served by any registry): a value of a row or column field as the grid shows it.
namespace DevExpress.XtraPivotGrid
{
    public class PivotFieldValueEventArgs : PivotFieldEventArgs
    {
        private readonly PivotGridCells.Header header;

        internal PivotFieldValueEventArgs(PivotGridField field, PivotGridCells.Header header)
            : base(field)
        {
            this.header = header;
        }

        public object Value => this.header.GetFieldValue(this.Field);

        public PivotGridValueType ValueType => this.header.ValueType;

        public object GetFieldValue(PivotGridField field)
        {
            return this.header.GetFieldValue(field);
        }
    }
}
