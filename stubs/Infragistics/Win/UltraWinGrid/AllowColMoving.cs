// Stand-in for Infragistics.Win.UltraWinGrid.AllowColMoving (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum AllowColMoving
    {
        Default,
        NotAllowed,
        WithinBand,
        WithinGroup
    }
}
