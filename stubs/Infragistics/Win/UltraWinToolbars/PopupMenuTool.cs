// Stand-in for Infragistics.Win.UltraWinToolbars.PopupMenuTool (Infragistics NetAdvantage, not served by any registry): a toolbar button dropping down a menu of tools.
namespace Infragistics.Win.UltraWinToolbars
{
    public partial class PopupMenuTool : ToolBase
    {
        public PopupMenuTool(string key)
            : base(key)
        {
            this.Tools = new ToolsCollection();
        }

        public ToolsCollection Tools { get; private set; }
    }
}
