// Stand-in for Infragistics.Win.UltraWinToolbars.ToolDropdownEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinToolbars
{
    public delegate void ToolDropdownEventHandler(object sender, ToolDropdownEventArgs e);
}
