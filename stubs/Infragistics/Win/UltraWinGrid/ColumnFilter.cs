// Stand-in for Infragistics.Win.UltraWinGrid.ColumnFilter (Infragistics NetAdvantage, not served by any registry): the filter of one column; a row shows only when its cell passes
// all the conditions (LogicalOperator And) or any of them (Or).
namespace Infragistics.Win.UltraWinGrid
{
    using System.Linq;

    public class ColumnFilter
    {
        internal ColumnFilter(UltraGridColumn column)
        {
            this.Column = column;
        }

        public UltraGridColumn Column { get; private set; }

        public FilterConditionsCollection FilterConditions { get; } = new FilterConditionsCollection();

        public FilterLogicalOperator LogicalOperator { get; set; }

        public void ClearFilterConditions()
        {
            this.FilterConditions.Clear();
        }

        /// <summary>Whether the row's cell of this column passes the filter (always, without conditions).</summary>
        public bool MeetsCriteria(UltraGridRow row)
        {
            if (this.FilterConditions.Count == 0)
            {
                return true;
            }

            string text = row.GetCellText(this.Column);
            return this.LogicalOperator == FilterLogicalOperator.Or
                ? this.FilterConditions.Any(condition => condition.MeetsCriteria(text))
                : this.FilterConditions.All(condition => condition.MeetsCriteria(text));
        }
    }
}
