// Stand-in for Infragistics.Win.UltraWinGrid.CellClickAction (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum CellClickAction
    {
        Default,
        Edit,
        RowSelect,
        CellSelect,
        EditAndSelectText
    }
}
