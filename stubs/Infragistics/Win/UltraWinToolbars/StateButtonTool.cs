// Stand-in for Infragistics.Win.UltraWinToolbars.StateButtonTool (Infragistics NetAdvantage, not served by any registry): a toolbar button that stays pressed (Checked) until clicked again.
namespace Infragistics.Win.UltraWinToolbars
{
    public class StateButtonTool : ButtonTool
    {
        public StateButtonTool(string key)
            : this(key, string.Empty)
        {
        }

        public StateButtonTool(string key, string optionSetKey)
            : base(key)
        {
            this.OptionSetKey = optionSetKey;
        }

        public string OptionSetKey { get; private set; }

        public bool Checked { get; set; }
    }
}
