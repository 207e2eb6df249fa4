// Stand-in for Infragistics.Win.UIElementDrawParams (Infragistics NetAdvantage, not served by any registry): what a draw filter is given to paint with.
namespace Infragistics.Win
{
    using System.Drawing;

    public partial struct UIElementDrawParams
    {
        public UIElementDrawParams(Graphics graphics)
            : this(graphics, null)
        {
        }

        public UIElementDrawParams(Graphics graphics, UIElement element)
        {
            this.Graphics = graphics;
            this.Element = element;
        }

        public Graphics Graphics { get; private set; }

        /// <summary>The element being drawn.</summary>
        public UIElement Element { get; private set; }
    }
}
