// Stand-in for Infragistics.Win.UltraWinGrid.FilterLogicalOperator (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum FilterLogicalOperator
    {
        And,
        Or
    }
}
