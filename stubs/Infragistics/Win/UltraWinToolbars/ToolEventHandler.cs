// Stand-in for Infragistics.Win.UltraWinToolbars.ToolEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinToolbars
{
    public delegate void ToolEventHandler(object sender, ToolEventArgs e);
}
