// Stand-in for Infragistics.Win.UIElementDrawParams (Infragistics NetAdvantage, not served by any registry): what a draw filter is given to paint with.
namespace Infragistics.Win
{
    using System.Drawing;

    public struct UIElementDrawParams
    {
        public UIElementDrawParams(Graphics graphics)
        {
            this.Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }
    }
}
