// Stand-in for Infragistics.Win.UltraWinGrid.ColumnStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ColumnStyle
    {
        Default,
        Edit,
        Button,
        DropDownList
    }
}
