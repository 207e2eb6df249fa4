using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// A label whose background runs from <see cref="StartColor"/> on the left to <see cref="EndColor"/> on the right.
    /// </summary>
    public class GradientLabel : Label
    {
        private Color startColor = SystemColors.ActiveCaption;
        private Color endColor = SystemColors.Window;

        public Color StartColor
        {
            get { return startColor; }
            set { startColor = value; Invalidate(); }
        }

        public Color EndColor
        {
            get { return endColor; }
            set { endColor = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
            {
                return;
            }

            using (Brush brush = new LinearGradientBrush(ClientRectangle, startColor, endColor, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }
}
