// Stand-in for Infragistics.Win.ValueListItemsCollection (Infragistics NetAdvantage, not served by any registry): the entries of a value list.
namespace Infragistics.Win
{
    using System.Collections.ObjectModel;

    public class ValueListItemsCollection : Collection<ValueListItem>
    {
        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem { DataValue = dataValue, DisplayText = displayText };
            this.Add(item);
            return item;
        }
    }
}
