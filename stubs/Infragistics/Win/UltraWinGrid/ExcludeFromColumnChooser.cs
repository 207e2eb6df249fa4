// Stand-in for Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum ExcludeFromColumnChooser
    {
        Default,
        True,
        False
    }
}
