namespace DocumentationMaintenance
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	///   The drop-down of a ColorPickerButton: a palette of swatches; a click on one raises
	///   ColorChanged with its color and closes the drop-down, as does leaving it.
	/// </summary>
	internal class ColorDropDown : Form
	{
		/// <summary>
		///   The look of the drop-down's background and swatches.
		/// </summary>
		internal enum AppearanceStyle
		{
			Office2007
		}

		/// <summary>
		///   Handles ColorChanged.
		/// </summary>
		internal delegate void ColorPickerEventHandler(object sender, ColorChangedEventArgs e);

		/// <summary>
		///   The swatches, four rows of four.
		/// </summary>
		private static readonly Color[] Palette =
		{
			Color.Black, Color.Maroon, Color.Green, Color.Olive,
			Color.Navy, Color.Purple, Color.Teal, Color.Gray,
			Color.Silver, Color.Red, Color.Lime, Color.Yellow,
			Color.Blue, Color.Fuchsia, Color.Aqua, Color.White
		};

		public ColorDropDown(Point location, FormBorderStyle borderStyle, AppearanceStyle backgroundStyle, AppearanceStyle buttonStyle)
		{
			const int swatchSize = 18;
			StartPosition = FormStartPosition.Manual;
			Location = location;
			FormBorderStyle = borderStyle;
			ShowInTaskbar = false;
			TopMost = true;
			ClientSize = new Size(4 * swatchSize + 2, 4 * swatchSize + 2);
			for (int index = 0; index < Palette.Length; index++)
			{
				Label swatch = new Label();
				swatch.BackColor = Palette[index];
				swatch.BorderStyle = BorderStyle.FixedSingle;
				swatch.SetBounds(1 + (index % 4) * swatchSize, 1 + (index / 4) * swatchSize, swatchSize, swatchSize);
				swatch.Click += new EventHandler(OnSwatchClick);
				Controls.Add(swatch);
			}

			Deactivate += new EventHandler(OnDeactivate);
		}

		public event ColorPickerEventHandler ColorChanged;

		private void OnSwatchClick(object sender, EventArgs e)
		{
			Hide();
			if (ColorChanged != null)
			{
				ColorChanged(this, new ColorChangedEventArgs(((Control)sender).BackColor));
			}
		}

		private void OnDeactivate(object sender, EventArgs e)
		{
			Hide();
		}
	}
}
