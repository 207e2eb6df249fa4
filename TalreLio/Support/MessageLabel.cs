using System.Drawing;
using TalreLio.CodeItRight.Gui;

namespace Support {
    /// <summary>Represents a panel that displays the message.</summary>
    internal sealed class MessageLabel : FramedControl {
        private string str = string.Empty;

        public MessageLabel() {
        }

        /// <summary>Determines the bounds that are used to draw the
        /// text.</summary>
        /// <value>The bounds that are used to draw the text.</value>
        public System.Drawing.Rectangle TextBounds
          => new System.Drawing.Rectangle(
            ClientRectangle.X + BorderWidth + 5,
            ClientRectangle.Y + BorderWidth + 1, ClientRectangle.Width -
            BorderWidth * 2 - 5, ClientRectangle.Height - BorderWidth * 2);

        /// <summary>Handles the paint event.</summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/>
        /// that contains the event data.</param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
            Graphics graphics = e.Graphics;
            SolidBrush brush = new SolidBrush(SystemColors.ControlText);
            graphics.DrawString(this.str, Font, brush,
                (RectangleF)TextBounds);
            brush.Dispose();

            base.OnPaint(e);
        }

        /// <summary>Sets the message and redraws the panel.</summary>
        public void SetMessage(string value) {
            this.str = value;
            this.Invalidate();
            // Update repaints at once, so a message set during long work on the UI thread shows
            // before that work ends.
            this.Update();
        }
    }
}
