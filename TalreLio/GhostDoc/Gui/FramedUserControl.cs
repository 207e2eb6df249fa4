using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// This class is a base for a UserControl. It contains paint logic to draw a border frame around the control.
    /// </summary>
    public class FramedUserControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FramedUserControl"/> class.
        /// </summary>
        public FramedUserControl()
        {
            // ResizeRedraw repaints the whole area on resize so the frame moves with the edge, and
            // double buffering with all painting in WM_PAINT reduces flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.DoubleBuffer, true);
            // No automatic form scaling; BorderWidth scales itself by DPI instead.
            this.AutoScaleMode = AutoScaleMode.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FramedUserControl"/> class with the colour of its frame.
        /// </summary>
        public FramedUserControl(Color frameColor) : this()
        {
            this.frameColor = frameColor;
        }

        #region fields

        private Color frameColor = Color.DarkGray;
        private int borderWidth = (int)Pens.DarkGray.Width;

        #endregion

        /// <summary>
        /// Gets or sets the colour of the frame.
        /// </summary>
        public Color BorderColor
        {
            get { return frameColor; }
            set
            {
                frameColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the border width size.
        /// </summary>
        public int BorderWidth
        {
            get
            {
                int dpi = TalreLio.Core.Win32.GuiHelper.GetDPI();
                // Scales the base width to the screen DPI relative to 96; for example, width 1 at
                // 192 dpi gives 2.
                return (int)Math.Round((float)(borderWidth * dpi / 96), 0, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, frameColor, ButtonBorderStyle.Solid);
        }
    }
}
