// Stand-in for Infragistics.Win.UltraWinGrid.FilterConditionsCollection (Infragistics NetAdvantage, not served by any registry): the tests of a column filter.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Collections.ObjectModel;

    public class FilterConditionsCollection : Collection<FilterCondition>
    {
        public FilterCondition Add(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            FilterCondition condition = new FilterCondition(comparisionOperator, compareValue);
            this.Add(condition);
            return condition;
        }
    }
}
