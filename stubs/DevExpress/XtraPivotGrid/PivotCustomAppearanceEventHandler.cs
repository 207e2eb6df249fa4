// Stand-in for DevExpress.XtraPivotGrid.PivotCustomAppearanceEventHandler (not served by any registry): the handler of the pivot grid event with PivotCustomAppearanceEventArgs.
namespace DevExpress.XtraPivotGrid
{

    public delegate void PivotCustomAppearanceEventHandler(object sender, PivotCustomAppearanceEventArgs e);
}
