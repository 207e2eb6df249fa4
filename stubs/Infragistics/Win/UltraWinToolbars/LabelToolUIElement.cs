// Stand-in for Infragistics.Win.UltraWinToolbars.LabelToolUIElement (Infragistics NetAdvantage, not served by any registry): the drawn part of a label tool.
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Drawing;

    public class LabelToolUIElement : UIElement
    {
        public LabelToolUIElement(UIElement parent, Rectangle rect, LabelTool tool)
            : base(parent, rect, tool)
        {
        }

        /// <summary>The label tool this element shows.</summary>
        public LabelTool Tool
        {
            get { return (LabelTool)this.GetContext(typeof(LabelTool)); }
        }
    }
}
