// Stand-in for Infragistics.Win.AppearanceBase (Infragistics NetAdvantage, not served by any registry): the colours every appearance has.
namespace Infragistics.Win
{
    using System.Drawing;

    public abstract class AppearanceBase
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }
    }
}
