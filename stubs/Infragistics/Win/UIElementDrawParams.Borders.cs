// Stand-in for Infragistics.Win.UIElementDrawParams (Infragistics NetAdvantage, not served by any registry), continued:
// a draw filter painting an element's border (solid, or raised for the 3D styles) within a clip rectangle.
namespace Infragistics.Win
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial struct UIElementDrawParams
    {
        public void DrawBorders(UIElementBorderStyle borderStyle, Border3DSide sides, Color color, Rectangle rect, Rectangle clipRect)
        {
            Graphics.SetClip(clipRect);
            ButtonBorderStyle style = borderStyle == UIElementBorderStyle.Raised || borderStyle == UIElementBorderStyle.RaisedSoft ? ButtonBorderStyle.Outset : ButtonBorderStyle.Solid;
            ControlPaint.DrawBorder(Graphics, rect,
                color, 1, (sides & Border3DSide.Left) != 0 ? style : ButtonBorderStyle.None,
                color, 1, (sides & Border3DSide.Top) != 0 ? style : ButtonBorderStyle.None,
                color, 1, (sides & Border3DSide.Right) != 0 ? style : ButtonBorderStyle.None,
                color, 1, (sides & Border3DSide.Bottom) != 0 ? style : ButtonBorderStyle.None);
            Graphics.ResetClip();
        }
    }
}
