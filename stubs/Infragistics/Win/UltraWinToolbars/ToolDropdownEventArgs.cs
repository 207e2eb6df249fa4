// Stand-in for Infragistics.Win.UltraWinToolbars.ToolDropdownEventArgs (Infragistics NetAdvantage, not served by any registry): the tool dropped down or closed up.
namespace Infragistics.Win.UltraWinToolbars
{
    using System;

    public class ToolDropdownEventArgs : EventArgs
    {
        public ToolDropdownEventArgs(ToolBase tool)
        {
            this.Tool = tool;
        }

        public ToolBase Tool { get; private set; }
    }
}
