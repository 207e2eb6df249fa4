// Stand-in for Infragistics.Win.UltraWinGrid.SiblingRow (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum SiblingRow
    {
        First,
        Last,
        Next,
        Previous
    }
}
