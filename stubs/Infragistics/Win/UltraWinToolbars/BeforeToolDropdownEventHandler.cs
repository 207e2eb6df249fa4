// Stand-in for Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinToolbars
{
    public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);
}
