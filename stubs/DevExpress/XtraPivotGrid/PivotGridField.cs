// Stand-in for DevExpress.XtraPivotGrid.PivotGridField (not served by any registry): a field of the pivot grid, read from the data source column FieldName
// (or, unbound, from the CustomUnboundFieldData event) and shown in its Area at AreaIndex; a change of Area raises the grid's FieldAreaChanged.
namespace DevExpress.XtraPivotGrid
{
    using DevExpress.Data;
    using DevExpress.Data.PivotGrid;
    using DevExpress.Utils;

    public class PivotGridField
    {
        private PivotArea area;

        public string Name { get; set; } = string.Empty;

        public string FieldName { get; set; } = string.Empty;

        public string Caption { get; set; } = string.Empty;

        public PivotArea Area
        {
            get
            {
                return this.area;
            }

            set
            {
                if (this.area != value)
                {
                    this.area = value;
                    this.Owner?.OnFieldAreaChanged(this);
                }
            }
        }

        public int AreaIndex { get; set; }

        public int Width { get; set; } = 100;

        public bool Visible { get; set; } = true;

        public PivotSortOrder SortOrder { get; set; }

        public PivotSummaryType SummaryType { get; set; }

        public string GrandTotalText { get; set; } = string.Empty;

        public bool ExpandedInFieldsGroup { get; set; } = true;

        public FormatInfo CellFormat { get; } = new FormatInfo();

        public UnboundColumnType UnboundType { get; set; }

        public PivotGridFieldOptions Options { get; } = new PivotGridFieldOptions();

        public PivotGridFieldAppearances Appearance { get; } = new PivotGridFieldAppearances();

        internal PivotGridControl Owner { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.Caption) ? this.FieldName : this.Caption;
        }
    }
}
