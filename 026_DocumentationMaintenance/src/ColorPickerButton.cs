namespace DocumentationMaintenance
{
	using System;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	///   Represents a split dropdown menu as shown in Visual Studio's toolbars.
	/// </summary>
	[ToolStripItemDesignerAvailability
		(ToolStripItemDesignerAvailability.All)]
	internal class ColorPickerButton : ToolStripSplitButton
	{
		/// <summary>
		///   Contains the height of the component.
		/// </summary>
		private int imageHeight = TalreLio.Core.Utils.ControlScale
			.DPI(16);

		/// <summary>
		///   Contains the widht of the component.
		/// </summary>
		private int imageWidth = TalreLio.Core.Utils.ControlScale
			.DPI(16);

		/// <summary>
		///   Contains the color the button is filled with.
		/// </summary>
		private Color buttonColor = Color.White;

		/// <summary>
		///   Contains the image that is displayed to represent the current
		///   configuration.
		/// </summary>
		private Image buttonImage;

		/// <summary>
		///   Contains the color drop-down that is displayed when the dropdown
		///   is displayed.
		/// </summary>
		private ColorDropDown colorsControl;

		/// <summary>
		///   Represents the method the runtime calls when the current color of
		///   this ToolStripSplitButton component has been changed.
		/// </summary>
		public delegate void ColorChangedHandler(object sender,
												 ColorChangedEventArgs e);

		/// <summary>
		///   Occurs when the current color of this ToolStripSplitButton
		///   component has been changed.
		/// </summary>
		public event ColorChangedHandler ColorChanged;

		/// <summary>
		///   Gets or sets the width of the color image.
		/// </summary>
		public int ImageWidth
		{
			get
			{
				return this.imageWidth;
			}

			set
			{
				this.imageWidth = value;
			}
		}

		/// <summary>
		///   Gets or sets the height of the color image.
		/// </summary>
		public int ImageHeight
		{
			get
			{
				return this.imageHeight;
			}

			set
			{
				this.imageHeight = value;
			}
		}

		/// <summary>
		///   Gets or sets an image to display the current color image.
		/// </summary>
		/// <returns>
		///   A Image representing an image to display the curent color image.
		///   The default is null.
		/// </returns>
		public override Image Image
		{
			get
			{
				// The swatch is drawn lazily on first access if no color has been set yet.
				if (this.buttonImage == null)
				{
					this.CreateButtonImage();
				}

				return this.buttonImage;
			}
		}

		/// <summary>
		///   Gets where item content is placed when AutoSize is false.
		/// </summary>
		/// <returns>
		///   A ToolStripItemDisplayStyle indicating the current display style.
		/// </returns>
		public override ToolStripItemDisplayStyle DisplayStyle
		{
			get
			{
				return ToolStripItemDisplayStyle.Image;
			}
		}

		/// <summary>
		///   Gets the style to use as the default display style.
		/// </summary>
		/// <returns>
		///   One of the ToolStripItemDisplayStyle values. These values specify
		///   whether the item displays its text and image.
		/// </returns>
		protected override ToolStripItemDisplayStyle DefaultDisplayStyle
		{
			get
			{
				return ToolStripItemDisplayStyle.Image;
			}
		}

		/// <summary>
		///   Initializes a new instance of the ColorPickerButton class.
		/// </summary>
		public ColorPickerButton()
		{
			// ImageScaling None keeps the swatch at its own DPI-scaled pixel size instead of
			// stretching it to the strip's image size.
			this.ShowDropDownArrow = true;
			this.ImageScaling = ToolStripItemImageScaling.None;

			// The item is not on a strip yet, so this location is provisional; OnDropDownOpening
			// recomputes it in screen coordinates on every opening.
			var location = this.ContentRectangle.Location;

			var x = location.X;
			var y = location.Y + this.ContentRectangle.Height;

			this.colorsControl = new ColorDropDown(new Point(x, y),
				FormBorderStyle.None, ColorDropDown.AppearanceStyle
					.Office2007, ColorDropDown.AppearanceStyle
					.Office2007);
			this.colorsControl.ColorChanged +=
				new ColorDropDown.ColorPickerEventHandler(
					this.OnColorChanged);

			// The drop-down is placed and shown by hand each time, at the item's current position.
			this.DropDownOpening += this.OnDropDownOpening;
		}

		/// <summary>
		///   Raises the System.Windows.Forms.ToolStripItem.Click() event.
		/// </summary>
		/// <param name="e">
		///   An System.EventArgs that contains the event data. 
		/// </param>
		protected override void OnButtonClick(EventArgs e)
		{
			// Re-assigning the same color redraws the swatch and raises ColorChanged again, so
			// clicking the button part reapplies the current color without opening the drop-down.
			this.SelectedColor = this.SelectedColor;
			base.OnButtonClick(e);
		}

		/// <summary>
		///   Called when the color of the drop-down is changed.
		/// </summary>
		/// <param name="sender">
		///   The control that invokes the event.
		/// </param>
		/// <param name="e">
		///   A ColorChangedEventArgs that contains the event data.
		/// </param>
		private void OnColorChanged(object sender, ColorChangedEventArgs e)
		{
			this.SelectedColor = e.Color;
		}

		/// <summary>
		///   Called when the drop down opens.
		/// </summary>
		/// <param name="sender">
		///   The control that invokes the event.
		/// </param>
		/// <param name="e">
		///   A EventArgs that contains the event data.
		/// </param>
		private void OnDropDownOpening(object sender, EventArgs e)
		{
			var parent = this.GetCurrentParent();

			Point colorsControlLocation;
			var location = this.ContentRectangle.Location;
			location.Offset(this.Bounds.X, this.Bounds.Y);
			var x = location.X;
			var y = location.Y + this.ContentRectangle.Height;

			// The point is relative to the owning strip and is converted to screen coordinates
			// before positioning the drop-down window.
			colorsControlLocation = parent
				.PointToScreen(new Point(x, y));

			this.colorsControl.Location = colorsControlLocation;
			this.colorsControl.Show();
		}

		/// <summary>
		///   Sets the color to use for the color indicator.
		/// </summary>
		/// <value>
		///   A System.Drawing.Color that specifies the color to use.
		/// </value>
		/// <returns>
		///   A System.Drawing.Color that specifies the color currently used.
		/// </returns>
		public Color SelectedColor
		{
			get
			{
				return this.buttonColor;
			}

			set
			{
				this.buttonColor = value;

				// Parent lookups are guarded because the color can be set before the item is added
				// to a strip.
				if (this.GetCurrentParent() != null)
				{
					this.GetCurrentParent()
						.Invalidate();
				}

				this.CreateButtonImage();

				if (this.GetCurrentParent() != null)
				{
					// The strip is laid out again so it picks up the redrawn image.
					this.GetCurrentParent().AutoSize = false;
					this.GetCurrentParent()
						.PerformLayout();
				}

				// Raised on every assignment, even when the new color equals the old one.
				if (this.ColorChanged != null)
				{
					ColorChangedEventArgs e = new ColorChangedEventArgs(this.buttonColor);

					this.ColorChanged(this, e);
				}
			}
		}

		/// <summary>
		///   Creates the image to diaplay as indicator for the current color.
		/// </summary>
		private void CreateButtonImage()
		{
			// The bitmap is allocated only once, so its size is fixed by ImageWidth and
			// ImageHeight at the first draw; later draws repaint it in place.
			if (this.buttonImage == null)
			{
				this.buttonImage = new Bitmap(this.imageWidth,
					this.imageHeight);
			}

			Graphics graphics = Graphics.FromImage(this.buttonImage);

			try
			{
				using (SolidBrush brush = new SolidBrush(
						   TalreLio.Gui.Core.ColorHelper.GetBorderColor()))
				{
					// The whole image is filled with the border color first, then the inner area
					// with the selected color, leaving a one-pixel frame; for 16x16 the color
					// fills 14x14 at (1,1).
					graphics.FillRectangle(brush, 0, 0, this.imageWidth, this.imageHeight);
					brush.Color = this.SelectedColor;
					graphics.FillRectangle(brush, 1, 1, this.imageWidth - 2, this.imageHeight - 2);
				}
			}
			finally
			{
				if (graphics != null)
				{
					graphics.Dispose();
				}
			}
		}
	}
}
