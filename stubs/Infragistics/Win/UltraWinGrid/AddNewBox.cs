// Stand-in for Infragistics.Win.UltraWinGrid.AddNewBox (Infragistics NetAdvantage, not served by any registry): the grid's add-row box, which the stand-in never shows.
namespace Infragistics.Win.UltraWinGrid
{
    public class AddNewBox
    {
        public bool Hidden { get; set; } = true;

        public Appearance Appearance { get; set; } = new Appearance();
    }
}
