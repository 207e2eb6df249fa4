// Stand-in for Infragistics.Win.UltraWinGrid.BeforeRowFilterDropDownEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void BeforeRowFilterDropDownEventHandler(object sender, BeforeRowFilterDropDownEventArgs e);
}
