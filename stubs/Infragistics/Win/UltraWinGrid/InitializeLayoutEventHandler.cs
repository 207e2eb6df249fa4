// Stand-in for Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
}
