// Stand-in for Infragistics.Win.UltraWinGrid.HeaderClickAction (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum HeaderClickAction
    {
        Default,
        Select,
        SortSingle,
        SortMulti
    }
}
