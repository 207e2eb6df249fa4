/*
 * Shows a small fixed-border window, kept out of the taskbar, that draws a line of text next to an
 * animated image. The constructor registers the image with ImageAnimator. Each frame change
 * refreshes the form on its own thread, and the Paint handler redraws the text and the current
 * frame. Dispose unregisters the animation. The window size is scaled by screen DPI and centered
 * on the owner or the screen.
 */
using System.Drawing;
using System.Windows.Forms;
using System;
using TalreLio.Core.Win32;
namespace Singletons
{
    /// <summary>
    /// Used to show a message with an animated image in a small form
    /// </summary>
    internal sealed class SplashForm : Form
    {
        /// <summary>
        /// Text drawn by the paint handler; the constructor fills it from the caption argument.
        /// </summary>
        private string message;
        private Bitmap image;

        public SplashForm()
            : this(string.Empty)
        {

        }

        public SplashForm(string caption)
            : this(caption, string.Empty)
        {
        }

        public SplashForm(string caption, Size size)
            : this(caption, string.Empty, size)
        {
        }

        public SplashForm(string caption, string message)
            : this(caption, message, new Size(260, 50))
        {
        }

        public SplashForm(string caption, string message, Size size)
            : this(caption, message, size, null)
        {

        }
        /// <summary>
        /// Every other constructor chains to this one; the two-string overload supplies a default
        /// size of 260 by 50.
        /// </summary>
        public SplashForm(string caption, string message, Size size, Form owner)
        {
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.message = caption;
            this.image = MarkerImages.bigrotation;
            ImageAnimator.Animate(this.image, this.OnFrameChanged);
            Application.EnableVisualStyles();
            this.CreateControl();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;

            int dpi = GuiHelper.GetDPI();
            // Above 96 DPI the scale grows at half the DPI ratio. For example, 96 DPI gives 1.0,
            // and 144 DPI gives (144 - 24) / 96 = 1.25.
            float sizeConst = ((int)dpi - ((int)dpi - 96f) / ((int)2f)) / 96f;

            this.Size = new Size((int)Math.Round(size.Width * sizeConst), (int)Math.Round(size.Height * sizeConst));
            if (owner == null) this.StartPosition = FormStartPosition.CenterScreen;
            else
            {
                // Left and Top are only honored with a manual start position; together they center
                // the form over the owner's bounds.
                this.StartPosition = FormStartPosition.Manual;
                this.Left = owner.Left + (owner.Width - this.Width) / 2;
                this.Top = owner.Top + (owner.Height - this.Height) / 2;
            }
            this.Font = new Font("Tahoma", 10, FontStyle.Bold);
            this.ControlBox = false;
            this.ShowIcon = true;
            this.Paint += (res);
            this.TopMost = false;
        }

        /// <summary>
        /// Draws the text in a band one third of the clip height tall. The band is shifted 30
        /// pixels right to leave room for the image drawn at x = 8. Its top sits half the form
        /// height minus 8 below the clip top. Any exception is swallowed so a failed paint does not
        /// propagate.
        /// </summary>
        private void res(object sender, PaintEventArgs e)
        {
            try
            {
                using (StringFormat f = new StringFormat())
                {
                    using (SolidBrush b = new SolidBrush(SystemColors.WindowFrame))
                    {
                        f.Alignment = f.LineAlignment = StringAlignment.Center;
                        f.Trimming = StringTrimming.EllipsisCharacter;
                        Rectangle r = e.ClipRectangle;
                        r.X = r.X + 30;
                        r.Width = r.Width - 30;
                        r.Height = r.Height / 3;
                        int y = r.Top;
                        Size q = this.Size;
                        r.Y = y + (q.Height / 2 - 8);
                        e.Graphics.DrawString(this.message, this.Font, b, r, f);
                    }
                    // Places the image's top 16 pixels above the form's vertical middle.
                    e.Graphics.DrawImage(this.image, new Point(8, this.Size.Height / 2 - 16));
                }
            }
            catch (Exception)
            {

            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unregistering stops frame callbacks from reaching a disposed form. It happens only
            // when disposing is true.
            if (disposing) ImageAnimator.StopAnimate(this.image, this.OnFrameChanged);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Frame callbacks can arrive off the UI thread. In that case BeginInvoke reposts this
        /// handler to the form's thread and returns. On the UI thread, UpdateFrames advances the
        /// frame and Refresh repaints immediately. Exceptions are swallowed.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(this.OnFrameChanged), sender, e);
                    return;
                }
                ImageAnimator.UpdateFrames();
                this.Refresh();
            }
            catch (Exception)
            {

            }
        }
    }
}
