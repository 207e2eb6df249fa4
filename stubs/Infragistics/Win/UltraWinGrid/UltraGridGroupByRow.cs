// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridGroupByRow (Infragistics NetAdvantage, not served by any registry): a row that groups the rows sharing one
// value of a group-by column.
namespace Infragistics.Win.UltraWinGrid
{
    public class UltraGridGroupByRow : UltraGridRow
    {
        private string description;

        internal UltraGridGroupByRow(UltraGrid grid, UltraGridColumn column, UltraGridRow parentRow, object value)
            : base(grid, column.Band, parentRow, null)
        {
            this.Column = column;
            this.Value = value;
            this.Rows = new RowsCollection(grid, this);
        }

        public UltraGridColumn Column { get; private set; }

        public object Value { get; private set; }

        public RowsCollection Rows { get; private set; }

        public override bool IsGroupByRow
        {
            get { return true; }
        }

        public override string Description
        {
            get { return this.description ?? string.Format("{0}: {1} ({2} items)", this.Column.Header.Caption, this.Value, this.Rows.Count); }
            set { this.description = value; }
        }

        internal override RowsCollection ChildRows
        {
            get { return this.Rows; }
        }
    }
}
