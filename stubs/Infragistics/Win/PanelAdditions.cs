// Stand-in for Infragistics.Win.UltraWinToolbars.LabelToolUIElement (Infragistics NetAdvantage, not served by any registry): the drawn part of a
// toolbar's label tool, holding the tool it shows; the analysis window's draw filter outlines the labels of its filters by it.
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Drawing;

    public class LabelToolUIElement : UIElement
    {
        public LabelToolUIElement(UIElement parent, Rectangle rect, LabelTool tool)
            : base(parent, rect, tool)
        {
            this.Tool = tool;
        }

        public ToolBase Tool { get; }
    }
}
