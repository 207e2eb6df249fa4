// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbar (Infragistics NetAdvantage, not served by any registry): a named row of tools docked at one side.
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Drawing;

    public class UltraToolbar
    {
        public UltraToolbar(string key)
        {
            this.Key = key;
            this.Text = key;
        }

        public string Key { get; private set; }

        public string Text { get; set; }

        public int DockedRow { get; set; }

        public System.Drawing.Point FloatingLocation { get; set; }

        public int DockedColumn { get; set; }

        public DockedPosition DockedPosition { get; set; }

        public bool ShowInToolbarList { get; set; } = true;

        public Size FloatingSize { get; set; }

        public ToolsCollection Tools { get; } = new ToolsCollection();

        public ToolsCollection NonInheritedTools { get; } = new ToolsCollection();

        public ToolbarSettings Settings { get; } = new ToolbarSettings();
    }
}
