// Stand-in for Infragistics.Win.UltraWinGrid.TabNavigation (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum TabNavigation
    {
        NextCell,
        NextControl,
        NextControlOnLastCell
    }
}
