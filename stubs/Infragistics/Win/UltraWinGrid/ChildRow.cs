// Stand-in for Infragistics.Win.UltraWinGrid.ChildRow (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ChildRow
    {
        First,
        Last
    }
}
