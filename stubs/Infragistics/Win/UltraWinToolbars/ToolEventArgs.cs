// Stand-in for Infragistics.Win.UltraWinToolbars.ToolEventArgs (Infragistics NetAdvantage, not served by any registry): the tool whose value changed.
namespace Infragistics.Win.UltraWinToolbars
{
    using System;

    public class ToolEventArgs : EventArgs
    {
        public ToolEventArgs(ToolBase tool)
        {
            this.Tool = tool;
        }

        public ToolBase Tool { get; private set; }
    }
}
