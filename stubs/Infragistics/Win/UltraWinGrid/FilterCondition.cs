// Stand-in for Infragistics.Win.UltraWinGrid.FilterCondition (Infragistics NetAdvantage, not served by any registry): one test a column filter puts the cells' shown texts to.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    public class FilterCondition
    {
        public FilterCondition(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            this.ComparisionOperator = comparisionOperator;
            this.CompareValue = compareValue;
        }

        public FilterComparisionOperator ComparisionOperator { get; set; }

        public object CompareValue { get; set; }

        /// <summary>Whether <paramref name="text"/> passes the test (texts compared without regard to case).</summary>
        public bool MeetsCriteria(string text)
        {
            string compareText = Convert.ToString(this.CompareValue) ?? string.Empty;
            text = text ?? string.Empty;
            switch (this.ComparisionOperator)
            {
                case FilterComparisionOperator.Contains:
                    return text.IndexOf(compareText, StringComparison.OrdinalIgnoreCase) >= 0;
                case FilterComparisionOperator.NotEquals:
                    return !string.Equals(text, compareText, StringComparison.OrdinalIgnoreCase);
                default:
                    return string.Equals(text, compareText, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
