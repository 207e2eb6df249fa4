// Stand-in for Infragistics.Win.ValueList (Infragistics NetAdvantage, not served by any registry): a list of values with their texts that a grid cell or column
// offers and shows its value by.
namespace Infragistics.Win
{
    using System.Collections.Generic;
    using System.Linq;

    public class ValueList
    {
        public string Key { get; set; }

        public ValueListDisplayStyle DisplayStyle { get; set; }

        public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();

        /// <summary>The order the entries are offered in; DescendingByValue orders them by value, highest first.</summary>
        public ValueListSortStyle SortStyle
        {
            get { return this.sortStyle; }
            set
            {
                this.sortStyle = value;
                if (value == ValueListSortStyle.DescendingByValue)
                {
                    List<ValueListItem> items = this.ValueListItems.OrderByDescending(item => item.DataValue).ToList();
                    this.ValueListItems.Clear();
                    items.ForEach(this.ValueListItems.Add);
                }
            }
        }

        private ValueListSortStyle sortStyle;

        /// <summary>The text of the entry holding <paramref name="dataValue"/>, or null when none does.</summary>
        public string GetText(object dataValue)
        {
            foreach (ValueListItem item in this.ValueListItems)
            {
                if (Equals(item.DataValue, dataValue))
                {
                    return item.ToString();
                }
            }

            return null;
        }
    }
}
