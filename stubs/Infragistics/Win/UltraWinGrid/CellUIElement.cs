// Stand-in for Infragistics.Win.UltraWinGrid.CellUIElement (Infragistics NetAdvantage, not served by any registry): a cell of the grid (its context is the cell).
namespace Infragistics.Win.UltraWinGrid
{
    using System.Drawing;

    public class CellUIElement : UIElement
    {
        public CellUIElement(UIElement parent, Rectangle rect, object context)
            : base(parent, rect, context)
        {
        }

        /// <summary>The column of the cell.</summary>
        public UltraGridColumn Column
        {
            get { return ((UltraGridCell)this.GetContext(typeof(UltraGridCell))).Column; }
        }
    }
}
