using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Images = TalreLio.GhostDoc.Gui.Properties.Resources;
using TalreLio.Core.Win32;

namespace TalreLio.GhostDoc.Gui.Dialogs
{
	/// <summary>
	/// Provides a wait dialog form with a circulating wheel animation.
	/// </summary>
	public sealed class WaitDialogForm : Form
	{
		private string m_szCaption;
		private Bitmap m_bitmapWait;

		/// <summary>
		/// Initializes a new instance of the <see cref="WaitDialogForm"/> class.
		/// </summary>
		public WaitDialogForm() : this(string.Empty) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="WaitDialogForm"/> class.
		/// </summary>
		/// <param name="caption">The caption text.</param>
		public WaitDialogForm(string caption) : this(caption, string.Empty) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="WaitDialogForm"/> class.
		/// </summary>
		/// <param name="caption">The caption text.</param>
		/// <param name="size">The size of the animation.</param>
		public WaitDialogForm(string caption, Size size) : this(caption, string.Empty, size, null) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="WaitDialogForm"/> class.
		/// </summary>
		/// <param name="caption">The caption text.</param>
		/// <param name="title">Title of the wait dialog.</param>
		public WaitDialogForm(string caption, string title) : this(caption, title, new Size(44, 44), null) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="WaitDialogForm"/> class.
		/// </summary>
		/// <param name="caption">The caption text.</param>
		/// <param name="title">Title of the wait dialog.</param>
		/// <param name="size">The size of the animation.</param>
		public WaitDialogForm(string caption, string title, Size size) : this(caption, title, size, null) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="WaitDialogForm"/> class.
		/// </summary>
		/// <param name="caption">The caption text.</param>
		/// <param name="title">Title of the wait dialog.</param>
		/// <param name="size">The size of the animation.</param>
		/// <param name="parent">The dialog's parent window.</param>
		public WaitDialogForm(string caption, string title, Size size, Form parent)
		{
			// Any pixel drawn pure white renders see-through.
			this.TransparencyKey = System.Drawing.Color.White;
			this.BackColor = SystemColors.Control;

			// Double buffering with all painting in WM_PAINT, plus the empty OnPaintBackground
			// override, means the background is painted once, from the Paint handler.
			this.SetStyle(ControlStyles.ResizeRedraw |
			  ControlStyles.AllPaintingInWmPaint |
			  ControlStyles.OptimizedDoubleBuffer, true);

			m_bitmapWait = Images.BigRotation;
			// Each new animation frame calls OnFrameChanged, which repaints the form.
			ImageAnimator.Animate(m_bitmapWait, new EventHandler(OnFrameChanged));
			Application.DoEvents();

			this.SuspendLayout();

			this.FormBorderStyle = FormBorderStyle.None;
			this.ControlBox = false;
			if (parent == null)
			{
				this.StartPosition = FormStartPosition.CenterScreen;
			}
			else
			{
				this.StartPosition = FormStartPosition.Manual;
				// Centers on the parent using the form's width at this point, before ClientSize
				// and Caption change it. Example: parent Left 100, Width 800, dialog Width 300
				// gives Left 350.
				this.Left = parent.Left + ((parent.Width - this.Width) / 2);
				this.Top = parent.Top + ((parent.Height - this.Height) / 2);
			}

			this.AutoSize = false;
			this.AutoSizeMode = AutoSizeMode.GrowOnly;
			this.MinimumSize = new Size(1, 1);

			this.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);

			this.ShowInTaskbar = false;
			this.Paint += new PaintEventHandler(this.WaitDialogForm_Paint);
			// Sets the height and initial width; a non-empty caption then replaces the width.
			this.ClientSize = size;
			this.Caption = caption;
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Gets/Sets the caption text of the dialog.
		/// </summary>
		public string Caption
		{
			get
			{
				return m_szCaption;
			}
			set
			{
				m_szCaption = value;

				// A null or empty caption keeps the current size.
				if (!string.IsNullOrEmpty(value))
				{
					using (Graphics g = this.CreateGraphics())
					{
						// Get the size of the string 
						SizeF sz = g.MeasureString(m_szCaption, this.Font);

						// Set the dialog width to accommodate the string 
						this.ClientSize = new Size((int)sz.Width + 44, this.ClientSize.Height);
						Application.DoEvents();
					}
				}
			}
		}

		/// <summary>
		/// Shows the wait dialog with a custom location.
		/// </summary>
		/// <param name="parentWindow">The parent window.</param>
		/// <param name="left">The left location of the dialog.</param>
		/// <param name="top">The top location of the dialog.</param>
		/// <param name="right">The right (actually, the width) location of the dialog.</param>
		/// <param name="bottom">The bottom (actually, the height) location of the dialog.</param>
		public void ShowWindow(IWin32Window parentWindow, int left, int top, int right, int bottom)
		{
			this.StartPosition = FormStartPosition.Manual;
			// The arguments act as coordinates: left 100 and right 500 give Left 300. Top is moved
			// up by the dialog's height so its bottom edge sits on the vertical midpoint, e.g. top
			// 100, bottom 300, Height 50 gives Top 150.
			this.Left = left + (right - left) / 2;
			this.Top = (top + (bottom - top) / 2) - this.Height;

			this.Show(parentWindow);
			Application.DoEvents();
		}

		private void WaitDialogForm_Paint(object sender, PaintEventArgs e)
		{
			// Called directly because the override suppresses the automatic background paint.
			base.OnPaintBackground(e);

			try
			{
				using (StringFormat format = new StringFormat())
				{
					int dpi = GuiHelper.GetDPI();

					// The integer product is divided before the cast, so the fraction is dropped
					// before rounding: a 30 px bitmap at 120 dpi gives 37, not 38.
					int width = (int)Math.Round((float)(m_bitmapWait.Width * dpi / 96), 0, MidpointRounding.AwayFromZero);
					int height = (int)Math.Round((float)(m_bitmapWait.Height * dpi / 96), 0, MidpointRounding.AwayFromZero);

					if (!string.IsNullOrEmpty(m_szCaption))
					{
						// draw caption text
						using (SolidBrush brushText = new SolidBrush(SystemColors.WindowText))
						{
							format.Alignment = StringAlignment.Near;
							format.LineAlignment = StringAlignment.Center;
							format.Trimming = StringTrimming.EllipsisCharacter;

							SizeF szText = e.Graphics.MeasureString(m_szCaption, this.Font);
							Rectangle rectText = this.ClientRectangle;
							// The text starts 38 logical pixels right of the client area's left
							// edge, e.g. 57 px at 144 dpi.
							rectText.X += (int)Math.Round((float)(38 * dpi / 96), 0, MidpointRounding.AwayFromZero);
							rectText.Width = (int)szText.Width + (int)Math.Round((float)(5 * dpi / 96), 0, MidpointRounding.AwayFromZero);
							rectText.Height = (int)szText.Height;
							rectText.Y += (this.ClientSize.Height / 2) - ((int)szText.Height / 2);

							if ((rectText.X + rectText.Width) > this.ClientSize.Width)
							{
								// Widens the form to fit the text plus a 7 logical pixel margin;
								// ResizeRedraw then repaints at the new size.
								this.Width = rectText.X + rectText.Width + (int)Math.Round((float)(7 * dpi / 96), 0, MidpointRounding.AwayFromZero);
							}

							e.Graphics.DrawString(m_szCaption, this.Font, brushText, rectText, format);
						}
					}

					// The image's left margin is half its scaled width, and it is centered
					// vertically.
					e.Graphics.DrawImage(m_bitmapWait,
						width / 2,
						(this.ClientRectangle.Height / 2) - (height / 2),
						width,
						height);

					// the following command restores the border
					ControlPaint.DrawBorder(e.Graphics,
						this.ClientRectangle,
						Color.FromArgb(221, 221, 221),
						ButtonBorderStyle.Solid);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Suppresses the default background painting.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Stops the animation and releases the resources used by the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && m_bitmapWait != null)
			{
				ImageAnimator.StopAnimate(m_bitmapWait, new EventHandler(OnFrameChanged));
			}
			base.Dispose(disposing);
		}

		private void OnFrameChanged(object o, EventArgs e)
		{
			try
			{
				// Advances the frames of every image registered with ImageAnimator, then repaints
				// the whole form.
				ImageAnimator.UpdateFrames(); // Redraws the image. 
				this.Invalidate(); // Invalidates the area covered by the image. 
			}
			catch (Exception)
			{
			}
		}
	}
}
