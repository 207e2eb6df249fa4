// Stand-in for Infragistics.Win.UltraWinGrid.FilterComparisionOperator (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum FilterComparisionOperator
    {
        Equals,
        NotEquals,
        Contains
    }
}
