using System.Drawing;
using System.Windows.Forms;

namespace Support {
    /// <summary>Creates a status bar panel that is drawn by the
    /// status bar itself.</summary>
    internal abstract class OwnerDrawPanel : StatusBarPanel {
        private StringFormat strFormat = new StringFormat();

        public OwnerDrawPanel() {
            // OwnerDraw makes the status bar raise DrawItem for this panel, which FlatStatusBar
            // routes to DrawItemContent.
            this.Style = StatusBarPanelStyle.OwnerDraw;
            // No built-in border, since DrawBorder paints a thin one itself.
            this.BorderStyle = StatusBarPanelBorderStyle.None;
            this.strFormat.LineAlignment = StringAlignment.Center;
        }

        /// <summary>Draws the border of the panel; a derived class may
        /// draw other borders.</summary>
        /// <param name="a">A <see cref="StatusBarDrawItemEventArgs"/> that
        /// contains the event data.</param>
        protected virtual void DrawBorder(StatusBarDrawItemEventArgs a) {
            Graphics graphics = a.Graphics;
            Pen pen = SystemPens.ControlDark;

            // Width and height are reduced by one because DrawRectangle covers one pixel more than
            // the given size; a 100 by 20 bound gives a 99 by 19 outline inside it.
            graphics.DrawRectangle(pen, new Rectangle(a.Bounds.Left, a.Bounds.Top,
                a.Bounds.Width - 1, a.Bounds.Height - 1));
        }

        public virtual void DrawItemContent(StatusBarDrawItemEventArgs a) {
            Graphics graphics = a.Graphics;

            // The panel's Alignment is mapped onto the shared StringFormat on every draw, so
            // changes to it show at the next repaint.
            switch (this.Alignment) {
                case HorizontalAlignment.Left:
                    this.strFormat.Alignment = StringAlignment.Near;
                    break;
                case HorizontalAlignment.Center:
                    this.strFormat.Alignment = StringAlignment.Center;
                    break;
                case HorizontalAlignment.Right:
                    this.strFormat.Alignment = StringAlignment.Far;
                    break;
            }

            graphics.DrawString(Text, a.Font,
                SystemBrushes.ControlText, (RectangleF)a.Bounds,
                this.strFormat);

            // The border is drawn after the text, so text running to the edge never covers it.
            DrawBorder(a);
        }

        /// <summary>Releases all resources used by the
        /// <see cref="T:Support.OwnerDrawPanel"/>.</summary>
        /// <param name="disposing">If set to true, releases both, managed and
        /// unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing) {
                    // The StringFormat belongs to this panel and is released only when disposing
                    // is true.
                    this.strFormat.Dispose();
                }
            } finally {
                base.Dispose(disposing);
            }
        }
    }
}
