// Stand-in for Infragistics.Win.UltraWinGrid.Activation (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum Activation
    {
        AllowEdit,
        ActivateOnly,
        NoEdit,
        Disabled
    }
}
