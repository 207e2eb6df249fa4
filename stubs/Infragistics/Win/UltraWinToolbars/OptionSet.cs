// Stand-in for Infragistics.Win.UltraWinToolbars.OptionSet (Infragistics NetAdvantage, not served by any registry): a named group of state buttons.
namespace Infragistics.Win.UltraWinToolbars
{
    public class OptionSet
    {
        public OptionSet(string key)
        {
            this.Key = key;
        }

        public string Key { get; private set; }

        public bool AllowAllUp { get; set; } = true;
    }
}
