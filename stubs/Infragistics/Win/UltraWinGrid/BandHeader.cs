// Stand-in for Infragistics.Win.UltraWinGrid.BandHeader (Infragistics NetAdvantage, not served by any registry): the header of a band, its look and height.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Windows.Forms;
    using Appearance = Infragistics.Win.Appearance;

    public class BandHeader
    {
        public Appearance Appearance { get; set; } = new Appearance();

        /// <summary>Height in pixels: one line of the default font and a 2-pixel margin above and below.</summary>
        public int Height
        {
            get { return Control.DefaultFont.Height + 4; }
        }
    }
}
