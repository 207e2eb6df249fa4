// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridAction (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum UltraGridAction
    {
        AboveCell,
        BelowCell,
        NextCellByTab,
        PrevCellByTab,
        EnterEditMode,
        ExitEditMode
    }
}
