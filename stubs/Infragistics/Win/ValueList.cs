// Stand-in for Infragistics.Win.ValueList (Infragistics NetAdvantage, not served by any registry): a list of values with their texts that a grid cell or column
// offers and shows its value by.
namespace Infragistics.Win
{
    public class ValueList
    {
        public string Key { get; set; }

        public ValueListDisplayStyle DisplayStyle { get; set; }

        public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();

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
