// Stand-in for DevExpress.Utils.Drawing.GraphicsCache (not served by any registry): the Graphics a cell is custom-drawn on, with its fill and text calls.
namespace DevExpress.Utils.Drawing
{
    using System.Drawing;

    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics)
        {
            this.Graphics = graphics;
        }

        public Graphics Graphics { get; }

        public void FillRectangle(Color color, Rectangle bounds)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                this.Graphics.FillRectangle(brush, bounds);
            }
        }

        public void FillRectangle(Brush brush, Rectangle bounds)
        {
            this.Graphics.FillRectangle(brush, bounds);
        }

        public void DrawString(string text, Font font, Brush brush, Rectangle bounds, StringFormat format)
        {
            this.Graphics.DrawString(text, font, brush, bounds, format);
        }
    }
}
