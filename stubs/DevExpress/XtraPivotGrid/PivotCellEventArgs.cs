// Stand-in for DevExpress.XtraPivotGrid.PivotCellEventArgs (not served by any registry): a cell of the pivot grid: its indexes, data field,
// summary value and the row and column field values it sums.
namespace DevExpress.XtraPivotGrid
{
    using System;

    public class PivotCellEventArgs : EventArgs
    {
        private readonly PivotGridCells.Cell cell;

        internal PivotCellEventArgs(PivotGridControl pivotGrid, PivotGridCells.Cell cell)
        {
            this.PivotGrid = pivotGrid;
            this.cell = cell;
            this.DisplayText = cell.Text;
        }

        public PivotGridControl PivotGrid { get; }

        public int ColumnIndex => this.cell.ColumnIndex;

        public int RowIndex => this.cell.RowIndex;

        public PivotGridField DataField => this.cell.Column.DataField;

        public object Value => this.cell.Value;

        public PivotGridValueType ColumnValueType => this.cell.Column.ValueType;

        public PivotGridValueType RowValueType => this.cell.Row.ValueType;

        public PivotGridValueType ValueType => this.RowValueType != PivotGridValueType.Value ? this.RowValueType : this.ColumnValueType;

        public string DisplayText { get; set; }

        public object GetFieldValue(PivotGridField field)
        {
            return this.cell.Row.GetFieldValue(field) ?? this.cell.Column.GetFieldValue(field);
        }
    }
}
