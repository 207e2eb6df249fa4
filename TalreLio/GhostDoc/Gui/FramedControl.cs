using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// This control draws a border frame around its client area. The control does not process child controls.
	/// </summary>
	public sealed class FramedControl : Control
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FramedControl"/> class.
		/// </summary>
		public FramedControl()
			: base()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

		#region fields

		private Color frameColor = Color.DarkGray;
		/// <summary>
		/// Width of the stock pen, used only to report BorderWidth; painting does not read it.
		/// </summary>
		private int borderWidth = (int)Pens.DarkGray.Width;

		#endregion

		/// <summary>
		/// Gets the border width size.
		/// </summary>
		public int BorderWidth
		{
			get { return borderWidth; }
		}

		/// <summary>
		/// Raises the <see cref="Control.Resize"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
		protected override void OnResize(System.EventArgs e)
		{
			// Repaints the whole control on resize, so no border is left behind at the old edge.
			this.Invalidate();
			base.OnResize(e);
		}

		/// <summary>
		/// Raises the <see cref="Control.Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// The border follows ClientRectangle, so it always sits on the current outer edge;
			// child controls are not laid out here.
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, frameColor, ButtonBorderStyle.Solid);
			base.OnPaint(e);
		}
	}
}
