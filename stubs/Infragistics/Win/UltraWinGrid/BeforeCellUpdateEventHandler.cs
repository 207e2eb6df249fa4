// Stand-in for Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void BeforeCellUpdateEventHandler(object sender, BeforeCellUpdateEventArgs e);
}
