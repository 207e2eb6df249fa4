// Stand-in for Infragistics.Win.UltraWinGrid.RowLayoutStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum RowLayoutStyle
    {
        None,
        ColumnLayout,
        GroupLayout
    }
}
