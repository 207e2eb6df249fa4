// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabSettings (Infragistics NetAdvantage, not served by any registry): the settings of one tab.
namespace Infragistics.Win.UltraWinTabControl
{
    public class UltraTabSettings
    {
        private readonly UltraTab tab;

        internal UltraTabSettings(UltraTab tab)
        {
            this.tab = tab;
        }

        /// <summary>The width of the tab (its fixed width).</summary>
        public int TabWidth
        {
            get { return this.tab.FixedWidth; }
            set { this.tab.FixedWidth = value; }
        }
    }
}
