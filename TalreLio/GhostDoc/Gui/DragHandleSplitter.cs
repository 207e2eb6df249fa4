/*
 * Splitter that keeps a fixed 6-pixel thickness across its docking edge and paints a small raised
 * grip at its centre. OnResize pins the thickness and invalidates. OnPaint sizes the grip for the
 * dock direction and draws it twice through DrawGrip, as an inner and an outer rectangle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// This control handles resize splitter events and draws a drag handle.
	/// </summary>
	public sealed class DragHandleSplitter : Splitter
	{
		#region fields

		/// <summary>
		/// Thickness of the splitter, applied to Width or Height by OnResize.
		/// </summary>
		private const int width = 6;
		/// <summary>
		/// Grip sides are 5 across the bar and 16 along it, swapped for left or right docking.
		/// </summary>
		private const int smallerSmallDimension = 5;
		private const int largerSmallDimension = 16;

		#endregion

		public DragHandleSplitter()
			: base()
		{
			this.Dock = DockStyle.Top;
		}

		/// <summary>
		/// The left and top edges get the highlight and the right and bottom the shadow. Nested
		/// finally blocks dispose both pens even if drawing throws.
		/// </summary>
		private void DrawGrip(Graphics g, int left, int top, int right, int bottom, Color highlightColor, Color shadowColor)
		{
			Pen shadowPen = new Pen(shadowColor);

            try
            {
                Pen highlightPen = new Pen(highlightColor);

                try
                {
                    g.DrawLine(highlightPen, left, top, left, bottom);
                    g.DrawLine(shadowPen, left, bottom, right, bottom);
                    g.DrawLine(shadowPen, right, top, right, bottom);
                    g.DrawLine(highlightPen, left, top, right, top);
                }
                finally
                {
                    if (highlightPen != null)
                        highlightPen.Dispose();
                }
            }
            finally
            {
                shadowPen.Dispose();
            }
		}

		/// <summary>
		/// Raises the <see cref="Control.Resize"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
		protected override void OnResize(System.EventArgs e)
		{
			// Fill and None docking fall through, leaving the size untouched.
			switch (this.Dock)
			{
				case DockStyle.Left :
				case DockStyle.Right :
					this.Width = width;
					break;
				case DockStyle.Top :
				case DockStyle.Bottom :
					this.Height = width;
					break;
			}

			base.OnResize(e);
			this.Invalidate();
		}

		/// <summary>
		/// Raises the <see cref="Control.Paint"/> event.
		/// </summary>
		/// <param name="pevent">A <see cref="PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pevent)
		{
			base.OnPaint(pevent);

			int smallDimension = largerSmallDimension;
			int largeDimension = smallerSmallDimension;

			if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
			{
				smallDimension = smallerSmallDimension;
				largeDimension = largerSmallDimension;
			}

			// Example with Top docking, Width 200 and Height 6: left 92, right 107, top 1, bottom
			// 5, a 16 by 5 grip centred in the bar.
			int left = this.Width / 2 - smallDimension / 2;
			int right = left + smallDimension - 1;
			int top = this.Height / 2 - largeDimension / 2;
			int bottom = top + largeDimension - 1;

			DrawGrip(pevent.Graphics, left + 1, top + 1, right - 1, bottom - 1, Color.White, Color.DarkGray);
			DrawGrip(pevent.Graphics, left, top, right, bottom, SkinColors.WhiteColor, SkinColors.DarkGrayColor);
		}
	}
}
