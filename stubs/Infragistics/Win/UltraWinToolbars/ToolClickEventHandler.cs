// Stand-in for Infragistics.Win.UltraWinToolbars.ToolClickEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinToolbars
{
    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
}
