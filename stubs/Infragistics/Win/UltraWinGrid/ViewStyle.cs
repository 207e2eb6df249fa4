// Stand-in for Infragistics.Win.UltraWinGrid.ViewStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ViewStyle
    {
        MultiBand,
        SingleBand
    }
}
