// Stand-in for Infragistics.Win.ValueListItem (Infragistics NetAdvantage, not served by any registry): an entry of a combo editor, a value shown as its text.
namespace Infragistics.Win
{
    public class ValueListItem
    {
        public object DataValue { get; set; }

        public string DisplayText { get; set; }

        public Appearance Appearance { get; } = new Appearance();

        public override string ToString()
        {
            return this.DisplayText ?? (this.DataValue == null ? string.Empty : this.DataValue.ToString());
        }
    }
}
