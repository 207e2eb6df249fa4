// Stand-in for Infragistics.Win.UltraWinToolbars.ToolClickEventArgs (Infragistics NetAdvantage, not served by any registry): the tool clicked.
namespace Infragistics.Win.UltraWinToolbars
{
    using System;

    public partial class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase tool)
        {
            this.Tool = tool;
        }

        public ToolBase Tool { get; private set; }
    }
}
