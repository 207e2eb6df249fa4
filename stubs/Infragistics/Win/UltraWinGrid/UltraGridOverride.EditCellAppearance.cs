// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridOverride (Infragistics NetAdvantage, not served by any registry), the rest: how a cell looks while
// it is edited.
namespace Infragistics.Win.UltraWinGrid
{
    public partial class UltraGridOverride
    {
        public Appearance EditCellAppearance { get; set; } = new Appearance();
    }
}
