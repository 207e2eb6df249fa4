// Stand-in for Infragistics.Win.UltraWinGrid.VisibleRelation (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum VisibleRelation
    {
        First,
        Last,
        Next,
        Previous
    }
}
