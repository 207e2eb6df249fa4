// Stand-in for Infragistics.Win.UltraWinGrid.ColumnHeader (Infragistics NetAdvantage, not served by any registry): the caption, look and place of a column's header.
namespace Infragistics.Win.UltraWinGrid
{
    public class ColumnHeader
    {
        private string caption;

        internal ColumnHeader(UltraGridColumn column)
        {
            this.Column = column;
        }

        public UltraGridColumn Column { get; private set; }

        public string Caption
        {
            get { return this.caption ?? this.Column.Key; }
            set { this.caption = value; }
        }

        public Appearance Appearance { get; set; } = new Appearance();

        public bool Fixed { get; set; }

        public FixedHeaderIndicator FixedHeaderIndicator { get; set; }

        public int VisiblePosition { get; set; }

        public bool Enabled { get; set; } = true;

        public int Height { get; set; }
    }
}
