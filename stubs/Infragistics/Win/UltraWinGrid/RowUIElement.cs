// Stand-in for Infragistics.Win.UltraWinGrid.RowUIElement (Infragistics NetAdvantage, not served by any registry): a row of the grid (its context is the row).
namespace Infragistics.Win.UltraWinGrid
{
    using System.Drawing;

    public class RowUIElement : UIElement
    {
        public RowUIElement(UIElement parent, Rectangle rect, object context)
            : base(parent, rect, context)
        {
        }
    }
}
