// Stand-in for Infragistics.Win.UltraWinToolbars.SharedProps (Infragistics NetAdvantage, not served by any registry): the settings every instance of a tool shares.
namespace Infragistics.Win.UltraWinToolbars
{
    public class SharedProps
    {
        public string Caption { get; set; } = string.Empty;

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        public string ToolTipText { get; set; } = string.Empty;

        public ToolDisplayStyle DisplayStyle { get; set; }

        public int Width { get; set; }

        public AppearancesSmall AppearancesSmall { get; } = new AppearancesSmall();
    }
}
