namespace TalreLio.GhostDoc.Gui.Wizards
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// Progress bar with vertical orientation.
	/// </summary>
	public sealed class VerticalProgressBar : UserControl
	{
		private int _minimum;
		private int _value;
		private int[] _valueOffsets;
		private int _maximum = 100;
		private Color _progressBarColor = SystemColors.Highlight;

		public VerticalProgressBar()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.BackColor = Color.FromArgb(0, Color.Transparent);
		}

		/// <summary>
		/// Gets or sets the minimum.
		/// </summary>
		/// <value>The minimum.</value>
		public int Minimum
		{
			get { return this._minimum; }
			set
			{
				// Raising the minimum past the maximum moves the maximum too, so the minimum never
				// exceeds the maximum.
				if (value > this._maximum)
				{
					this._maximum = value;
				}
				this._minimum = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the maximum.
		/// </summary>
		/// <value>The maximum.</value>
		public int Maximum
		{
			get { return this._maximum; }
			set
			{
				if (value < this._minimum)
				{
					this._minimum = value;
				}
				this._maximum = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public int Value
		{
			get { return this._value; }
			set
			{
				// Clamp to the current range; Refresh repaints at once instead of waiting for the
				// next paint.
				if (value < this._minimum)
				{
					this._value = this._minimum;
				}
				else if (value > this._maximum)
				{
					this._value = this._maximum;
				}
				else
				{
					this._value = value;
				}

				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets the color of the progress bar.
		/// </summary>
		/// <value>The color of the progress bar.</value>
		public Color ProgressBarColor
		{
			get { return this._progressBarColor; }
			set
			{
				this._progressBarColor = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The Progress rectangle defines area inside the entire client rectangle.
		/// </summary>
		public Rectangle ProgressRectangle
		{
			get { return new Rectangle(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width, this.ClientRectangle.Height); }
		}

		public void SetValueOffsets(int[] valueOffsets)
		{
			this._valueOffsets = valueOffsets;
		}

		/// <summary>
		/// Causes the progress bar to reinitialize
		/// the progress bar.
		/// </summary>
		/// <param name="e">An EventArgs with the event data.</param>
		protected override void OnResize(EventArgs e)
		{
			this.Invalidate();
		}

		/// <summary>
		/// Paints the specified event data.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
            Color startColor = Color.FromArgb(52, 99, 152);
            Color endColor = Color.FromArgb(218, 238, 238);

            const int triangleMargin = 2 * 3;

			Rectangle rect = this.ProgressRectangle;

			if (this._valueOffsets != null && this._valueOffsets.Length > 0)
			{
				// Value indexes the offsets directly, so it must stay within the array given to
				// SetValueOffsets.
				int offset = this._valueOffsets[Math.Max(0, Math.Min(this._value, this._valueOffsets.Length - 1))];
				// End the bar half the triangle margin above the step's centre so the arrow
				// straddles it: offset 40 gives height 37 and a tip at 43.
				rect.Height = offset - triangleMargin / 2;
				if (this._value >= 0)
				{
					using (var brush = new LinearGradientBrush(rect, startColor, endColor, LinearGradientMode.Vertical))
					{
						e.Graphics.PageUnit = GraphicsUnit.Pixel;
						// Dash pattern lengths scale with pen width: a 12-pixel bar gives a
						// 24-pixel pen, 3.6-pixel dashes and 2.4-pixel gaps.
						var dashedLine = new Pen(brush) { Width = rect.Width * 2 };

                        const float dashLength = 0.15f;
                        const float spaceLength = 0.1f;
                        float[] pattern = { dashLength, spaceLength };

                        dashedLine.DashPattern = pattern;
                        dashedLine.DashStyle = DashStyle.Custom;
                        dashedLine.DashCap = DashCap.Flat;

                        e.Graphics.DrawLine(dashedLine, rect.Left, rect.Top, rect.Left, rect.Height);
					}
				}

				using (var b = new SolidBrush(startColor))
				{
					var p1 = new Point(rect.Left, rect.Height);
					var p2 = new Point(rect.Right, rect.Height);
					// ClientRectangle starts at zero, so half of Right is the horizontal centre.
					var p3 = new Point(rect.Right / 2, rect.Height + triangleMargin);
					var poly = new Point[] { p1, p2, p3 };

					e.Graphics.FillPolygon(b, poly);
				}
			}
		}
	}
}
