// Stand-in for Infragistics.Win.DefaultableInteger (Infragistics NetAdvantage, not served by any registry): an integer setting that may be left at its default.
namespace Infragistics.Win
{
    public struct DefaultableInteger
    {
        public DefaultableInteger(int value)
        {
            this.Value = value;
            this.IsDefault = false;
        }

        public int Value { get; private set; }

        public bool IsDefault { get; private set; }
    }
}
