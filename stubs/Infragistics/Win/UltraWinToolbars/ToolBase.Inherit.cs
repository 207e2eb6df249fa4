// Stand-in for Infragistics.Win.UltraWinToolbars.ToolBase (Infragistics NetAdvantage, not served by any registry), the rest:
// whether a tool instance takes its shared settings from the manager's tool of its key (as the dock areas show every instance).
namespace Infragistics.Win.UltraWinToolbars
{
    using Infragistics.Win;

    public abstract partial class ToolBase
    {
        public DefaultableBoolean InheritSharedProps { get; set; }
    }
}
