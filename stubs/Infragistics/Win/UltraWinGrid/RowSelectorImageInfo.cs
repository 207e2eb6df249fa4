// Stand-in for Infragistics.Win.UltraWinGrid.RowSelectorImageInfo (Infragistics NetAdvantage, not served by any registry): the images a layout's row
// selectors show for the active, the add-new and the changed row (the stand-in's grid draws no row selectors; none is set until a caller sets it).
namespace Infragistics.Win.UltraWinGrid
{
    using System.Drawing;

    public class RowSelectorImageInfo
    {
        public Image ActiveRowImage { get; set; }

        public Image AddNewRowImage { get; set; }

        public Image DataChangedImage { get; set; }

        public Image ActiveAndAddNewRowImage { get; set; }

        public Image ActiveAndDataChangedImage { get; set; }
    }
}
