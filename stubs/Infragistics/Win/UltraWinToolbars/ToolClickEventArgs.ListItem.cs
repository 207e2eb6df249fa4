// Stand-in for Infragistics.Win.UltraWinToolbars.ToolClickEventArgs (Infragistics NetAdvantage, not served by any registry):
// the click of a tool and the list item clicked in it (list tools are not stood in, so callers pass none).
namespace Infragistics.Win.UltraWinToolbars
{
    public partial class ToolClickEventArgs
    {
        public ToolClickEventArgs(ToolBase tool, object listToolItem)
            : this(tool)
        {
        }
    }
}
