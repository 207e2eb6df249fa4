// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbarsManager (Infragistics NetAdvantage, not served by any registry), the rest:
// the option sets, and a popup menu tool as a control's context menu (its tools as menu items raising the tool events).
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Collections.ObjectModel;
    using System.Windows.Forms;

    public partial class UltraToolbarsManager
    {
        public Collection<OptionSet> OptionSets { get; } = new Collection<OptionSet>();

        /// <summary>Makes the popup menu tool of <paramref name="key"/> the context menu of <paramref name="control"/>; its items are built from the tools' shared settings each time it opens.</summary>
        public void SetContextMenuUltra(Control control, string key)
        {
            PopupMenuTool menu = this.Tools[key] as PopupMenuTool;
            if (menu == null)
            {
                control.ContextMenuStrip = null;
                return;
            }

            ContextMenuStrip strip = new ContextMenuStrip();
            strip.Opening += (sender, e) =>
            {
                e.Cancel = !this.OnBeforeToolDropdown(menu);
                strip.Items.Clear();
                foreach (ToolBase child in menu.Tools)
                {
                    ToolBase tool = this.Resolve(child);
                    ToolStripMenuItem item = new ToolStripMenuItem(tool.SharedProps.Caption) { Name = tool.Key, Enabled = tool.SharedProps.Enabled, Visible = tool.SharedProps.Visible };
                    item.Click += (s, a) => this.OnToolClick(tool);
                    strip.Items.Add(item);
                }
            };
            strip.Opened += (sender, e) => this.OnAfterToolDropdown(menu);
            strip.Closed += (sender, e) => this.OnAfterToolCloseup(menu);
            control.ContextMenuStrip = strip;
        }
    }
}
