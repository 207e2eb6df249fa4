// Stand-in for Infragistics.Win.UltraWinGrid.GroupByBoxUIElement (Infragistics NetAdvantage, not served by any registry): the group-by area above the grid's rows (its context is the group-by box).
namespace Infragistics.Win.UltraWinGrid
{
    using System.Drawing;

    public class GroupByBoxUIElement : UIElement
    {
        public GroupByBoxUIElement(UIElement parent, Rectangle rect, object context)
            : base(parent, rect, context)
        {
        }
    }
}
