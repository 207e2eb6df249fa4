// Stand-in for Infragistics.Win.UltraWinGrid.AllowColSizing (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum AllowColSizing
    {
        Default,
        None,
        Synchronized,
        Free
    }
}
