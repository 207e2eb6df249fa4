// Stand-in for Infragistics.Win.UltraWinGrid.AllowAddNew (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    public enum AllowAddNew
    {
        Default,
        No,
        Yes,
        TemplateOnBottom,
        FixedAddRowOnTop
    }
}
