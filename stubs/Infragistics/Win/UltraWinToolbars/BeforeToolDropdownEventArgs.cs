// Stand-in for Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventArgs (Infragistics NetAdvantage, not served by any registry): the tool about to drop down (Cancel keeps it closed).
namespace Infragistics.Win.UltraWinToolbars
{
    using System;

    public class BeforeToolDropdownEventArgs : System.ComponentModel.CancelEventArgs
    {
        public BeforeToolDropdownEventArgs(ToolBase tool)
        {
            this.Tool = tool;
        }

        public ToolBase Tool { get; private set; }
    }
}
