/*
 * Shows a small fixed dialog with an animated image on the left and one line of centered text. The
 * constructor sizes the window for the screen DPI, places it, and registers timer_Tick with
 * ImageAnimator. Each frame change runs timer_Tick on the UI thread, which advances the frame and
 * invalidates the form so Form_Paint redraws it. Dispose unregisters the animation.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TalreLio.Core.Win32;

namespace Analysis
{
	internal sealed class SplashForm : Form
	{
		private string text;
		private Bitmap image;
		public SplashForm() : this(string.Empty)
		{
		}
		public SplashForm(string text) : this(text, string.Empty)
		{
		}
		public SplashForm(string text, Size size) : this(text, string.Empty, size, null)
		{
		}
		public SplashForm(string text, string caption) : this(text, caption, new Size(260, 50), null)
		{
		}
		public SplashForm(string text, string caption, Size size) : this(text, caption, size, null)
		{
		}
		public SplashForm(string text, string caption, Size size, Form parent)
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);
			this.text = text;
			image = IconResources.bigrotation;
			// From here ImageAnimator calls timer_Tick whenever the image's frame should change.
			ImageAnimator.Animate(image, timer_Tick);
			Application.DoEvents();
			SuspendLayout();
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowIcon = false;
			
			int dpi = GuiHelper.GetDPI();
			float dpiValue = dpi;
			// Applies only half of the DPI increase above 96. At 144 dpi: 144 - 24 = 120, scale
			// 1.25, so the default 260x50 becomes 325x62.
			float scaledDpi = dpiValue - (dpiValue - 96f) / 2;
			float scale = scaledDpi / 96f;
			
			ClientSize = new Size((int)Math.Round(size.Width * scale), (int)Math.Round(size.Height * scale));
			if (parent == null) {
				StartPosition = FormStartPosition.CenterScreen;
			} else {
				StartPosition = FormStartPosition.Manual;
				// Uses the outer Width and Height, which already reflect the ClientSize set above.
				Left = parent.Left + (parent.Width - Width) / 2;
				Top = parent.Top + (parent.Height - Height) / 2;
			}
			Font = new Font("Tahoma", 10, FontStyle.Bold);
			
			ControlBox = false;
			DoubleBuffered = true;
			
			Paint += Form_Paint;
			
			ShowInTaskbar = false;
		}
		private void Form_Paint(object sender, PaintEventArgs e)
		{
			try {
				using (var format = new StringFormat()) {
					using (var textBrush = new SolidBrush(SystemColors.ControlText)) {
						format.Alignment = format.LineAlignment = StringAlignment.Center;
						format.Trimming = StringTrimming.EllipsisCharacter;
						Rectangle rect = e.ClipRectangle;
						rect.X += 30;
						rect.Width -= 30;
						rect.Height /= 3;
						int textSpace = rect.Y;
						Size fsize = ClientSize;
						// Moves the text band down to about the vertical middle of the client
						// area, right of the image.
						rect.Y = textSpace + (fsize.Height / 2 - 8);
						e.Graphics.DrawString(text, Font, textBrush, rect, format);
					}
					e.Graphics.DrawImage(image, new Point(8, ClientSize.Height / 2 - 16));
				}
			} catch (Exception) {
			}
		}
		protected override void Dispose(bool disposing)
		{
			// Stops the animation callbacks before the form is torn down.
			if (disposing) ImageAnimator.StopAnimate(image, timer_Tick);
			base.Dispose(disposing);
		}
		private void timer_Tick(object sender, EventArgs e)
		{
			try {
				// ImageAnimator raises its callback on its own thread, so the call is re-posted to
				// the UI thread.
				if (InvokeRequired) {
					BeginInvoke(new EventHandler(timer_Tick), sender, e);
					return;
				}
				ImageAnimator.UpdateFrames();
				this.Invalidate();
			} catch (Exception) {
			}
		}
	}
}
