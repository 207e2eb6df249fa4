// Stand-in for Infragistics.Win.CheckBoxUIElement (Infragistics NetAdvantage, not served by any registry): the check box drawn for a true/false value.
namespace Infragistics.Win
{
    using System.Drawing;

    public class CheckBoxUIElement : UIElement
    {
        public CheckBoxUIElement(UIElement parent, Rectangle rect, object context)
            : base(parent, rect, context)
        {
        }
    }
}
