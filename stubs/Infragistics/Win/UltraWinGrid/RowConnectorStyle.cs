// Stand-in for Infragistics.Win.UltraWinGrid.RowConnectorStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum RowConnectorStyle
    {
        Default,
        None,
        Dotted,
        Dashed,
        Solid
    }
}
