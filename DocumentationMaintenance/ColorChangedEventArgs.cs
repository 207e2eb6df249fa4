namespace DocumentationMaintenance
{
	using System;
	using System.Drawing;
	using System.Text;

	/// <summary>
	///   Provides data for the ColorPickerButton.ColorChanged event.
	/// </summary>
	internal class ColorChangedEventArgs : EventArgs
	{
		/// <summary>
		///   Contains the selected color.
		/// </summary>
		private Color selectedColor;

		/// <summary>
		///   Contains the hex code for the current color.
		/// </summary>
		private string hexColorCode;

		/// <summary>
		///   Initializes a new instance of the ColorChangedEventArgs class.
		/// </summary>
		/// <param name="selectedColor">
		///   The select color.
		/// </param>
		public ColorChangedEventArgs(Color selectedColor)
		{
			// The hex code is built once here from R, G and B only; alpha is ignored.
			this.selectedColor = selectedColor;

			StringBuilder hexValuesBuilder = new StringBuilder();

			hexValuesBuilder.AppendFormat("#");
			// X2 pads each component to two uppercase digits, so R=255, G=10, B=200 gives
			// "#FF0AC8".
			hexValuesBuilder.AppendFormat(this.selectedColor.R.ToString("X2"));
			hexValuesBuilder.AppendFormat(this.selectedColor.G.ToString("X2"));
			hexValuesBuilder.AppendFormat(this.selectedColor.B.ToString("X2"));

			this.hexColorCode = hexValuesBuilder.ToString();
		}

		/// <summary>
		///   Returns the selected color.
		/// </summary>
		/// <returns>
		///   A System.Drawing.Color that specifies the selected color.
		/// </returns>
		public Color Color
		{
			get
			{
				return this.selectedColor;
			}
		}

		/// <summary>
		///   Returns the hex code for the current color.
		/// </summary>
		/// <returns>
		///   A System.String that specifies the hex code for the current
		///   color.
		/// </returns>
		public string HexCode
		{
			get
			{
				return this.hexColorCode;
			}
		}

		/// <summary>
		///   Returns the R factor of the current color.
		/// </summary>
		/// <returns>
		///   A System.Int32 that specifies the R factor of the current color.
		/// </returns>
		public int Red
		{
			get
			{
				// Each component is in the range 0 to 255.
				return this.selectedColor.R;
			}
		}

		/// <summary>
		///   Returns the G factor of the current color.
		/// </summary>
		/// <returns>
		///   A System.Int32 that specifies the G factor of the current color.
		/// </returns>
		public int Green
		{
			get
			{
				return this.selectedColor.G;
			}
		}

		/// <summary>
		///   Returns the B factor of the current color.
		/// </summary>
		/// <returns>
		///   A System.Int32 that specifies the B factor of the current color.
		/// </returns>
		public int Blue
		{
			get
			{
				return this.selectedColor.B;
			}
		}
	}
}
