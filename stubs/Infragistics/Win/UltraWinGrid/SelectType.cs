// Stand-in for Infragistics.Win.UltraWinGrid.SelectType (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum SelectType
    {
        Default,
        None,
        Single,
        Extended
    }
}
