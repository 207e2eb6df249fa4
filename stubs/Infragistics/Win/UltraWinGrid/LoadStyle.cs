// Stand-in for Infragistics.Win.UltraWinGrid.LoadStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum LoadStyle
    {
        PreloadRows,
        LoadOnDemand
    }
}
