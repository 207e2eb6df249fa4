// Stand-in for Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum RowSelectorHeaderStyle
    {
        Default,
        None,
        ColumnChooserButton
    }
}
