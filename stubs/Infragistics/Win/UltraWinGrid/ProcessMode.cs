// Stand-in for Infragistics.Win.UltraWinGrid.ProcessMode (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ProcessMode
    {
        Synchronous,
        Lazy
    }
}
