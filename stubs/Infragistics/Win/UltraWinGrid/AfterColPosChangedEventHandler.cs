// Stand-in for Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win.UltraWinGrid
{
    public delegate void AfterColPosChangedEventHandler(object sender, AfterColPosChangedEventArgs e);
}
