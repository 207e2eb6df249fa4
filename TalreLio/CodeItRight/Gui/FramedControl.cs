/*
 * Paints a solid gray border along the client rectangle, invalidating on each resize so the border
 * is redrawn at the new edges rather than leaving stale lines; BorderWidth reports the system
 * border width read at construction.
 */
using System.Drawing;
using System;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui {
	public class FramedControl : Control {
		private Color borderColor;
		private int borderSize;

		public FramedControl() {
			borderColor = Color.Gray;
			borderSize  = SystemInformation.BorderSize.Width;
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		}

		public int BorderWidth {
			get {
				return borderSize;
			}
		}

		protected override void OnResize(EventArgs e) {
			Invalidate();
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e) {
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, borderColor, ButtonBorderStyle.Solid);
			base.OnPaint(e);
		}
	}
}
