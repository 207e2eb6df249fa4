// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridLayout (Infragistics NetAdvantage, not served by any registry), the rest: the row selectors' images.
namespace Infragistics.Win.UltraWinGrid
{
    public partial class UltraGridLayout
    {
        public RowSelectorImageInfo RowSelectorImages { get; } = new RowSelectorImageInfo();
    }
}
