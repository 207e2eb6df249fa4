// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridBand (Infragistics NetAdvantage, not served by any registry), the rest: whether the band's own
// header (its caption above the column headers) shows; the stand-in's grid draws no band header.
namespace Infragistics.Win.UltraWinGrid
{
    public partial class UltraGridBand
    {
        public bool HeaderVisible { get; set; }
    }
}
