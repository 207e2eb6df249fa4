// Stand-in for Infragistics.Win.AppearanceBase (Infragistics NetAdvantage, not served by any registry): the colours and alphas every appearance has.
namespace Infragistics.Win
{
    using System.Drawing;

    public abstract class AppearanceBase
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        /// <summary>Second colour of a gradient background.</summary>
        public Color BackColor2 { get; set; }

        public Color BorderColor { get; set; }

        public Alpha BackColorAlpha { get; set; }

        public Alpha BorderAlpha { get; set; }

        public void ResetBackColor2()
        {
            this.BackColor2 = Color.Empty;
        }
    }
}
