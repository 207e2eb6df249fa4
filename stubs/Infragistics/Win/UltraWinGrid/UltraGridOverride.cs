// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridOverride (Infragistics NetAdvantage, not served by any registry): the settings of a layout or band for
// what rows, cells and headers allow and how they look.
namespace Infragistics.Win.UltraWinGrid
{
    public partial class UltraGridOverride
    {
        public DefaultableBoolean AllowRowFiltering { get; set; }

        public DefaultableBoolean AllowDelete { get; set; }

        public DefaultableBoolean AllowUpdate { get; set; }

        public DefaultableBoolean AllowGroupBy { get; set; }

        public DefaultableBoolean RowSelectors { get; set; }

        public DefaultableBoolean CellMultiLine { get; set; }

        public DefaultableBoolean SummaryFooterCaptionVisible { get; set; }

        public AllowAddNew AllowAddNew { get; set; }

        public AllowColSizing AllowColSizing { get; set; }

        public AllowColMoving AllowColMoving { get; set; }

        public RowLayoutSizing AllowRowLayoutCellSizing { get; set; }

        public HeaderClickAction HeaderClickAction { get; set; }

        public HeaderStyle HeaderStyle { get; set; }

        public CellClickAction CellClickAction { get; set; }

        public SelectType SelectTypeRow { get; set; }

        public SelectType SelectTypeCell { get; set; }

        public SelectType SelectTypeCol { get; set; }

        public SelectType SelectTypeGroupByRow { get; set; }

        public RowFilterMode RowFilterMode { get; set; }

        public RowSizing RowSizing { get; set; }

        public RowSelectorHeaderStyle RowSelectorHeaderStyle { get; set; }

        public TipStyle TipStyleCell { get; set; }

        public UIElementBorderStyle BorderStyleRow { get; set; }

        public UIElementBorderStyle BorderStyleCell { get; set; }

        public UIElementBorderStyle BorderStyleCardArea { get; set; }

        public int DefaultRowHeight { get; set; }

        public int MinRowHeight { get; set; }

        public int RowSelectorWidth { get; set; }

        public int CellPadding { get; set; }

        public Appearance Appearance { get; set; } = new Appearance();

        public Appearance HeaderAppearance { get; set; } = new Appearance();

        public Appearance RowAppearance { get; set; } = new Appearance();

        public Appearance RowAlternateAppearance { get; set; } = new Appearance();

        public Appearance RowSelectorAppearance { get; set; } = new Appearance();

        public Appearance CellAppearance { get; set; } = new Appearance();

        public Appearance CardAreaAppearance { get; set; } = new Appearance();

        public Appearance GroupByRowAppearance { get; set; } = new Appearance();

        public Appearance ActiveRowAppearance { get; set; } = new Appearance();

        public Appearance ActiveCellAppearance { get; set; } = new Appearance();

        public Appearance ActiveRowCellAppearance { get; set; } = new Appearance();

        public Appearance SelectedRowAppearance { get; set; } = new Appearance();

        public Appearance TemplateAddRowAppearance { get; set; } = new Appearance();
    }
}
