/*
 * Provides an options panel where the user turns a correction-limit warning on or off and chooses
 * the limit. The constructor builds the controls and then loads their values from the registered
 * property service. Refresh writes both values back to that service as strings. Two handlers keep
 * the row readable: one repositions the controls when the panel's bounds change, and the other
 * switches the trailing label between singular and plural.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Support
{
	/// <summary>
	/// Represents the 'Code Editor/General' panel in the options window.
	/// </summary>
	internal sealed class CorrectionLimitPanel : UserControl, ITitled
	{
		#region Constants

		/// <summary>
		/// Also returned by Title, so it serves as the panel's displayed title.
		/// </summary>
		private const string PanelSettingsPath = "Correction";
		/// <summary>
		/// Used when the property service holds no stored CorrectionLimit.
		/// </summary>
		private const int DefaultCorrectionLimit = 50;

		#endregion Constants

		#region Fields

		private CheckBox _showCorrectionLimitWarningCheckBox;
		private NumericUpDown _correctionLimitNumericUpDown;
		private Label _itemsLabel;

		/// <summary>
		/// The components of this control.
		/// </summary>
		private Container components;

		/// <summary>
		/// Gets or sets a value of the <see cref="TalreLio.CodeObjectModel.Reflection.IPropertyService"/> 
		/// that represents the <see cref="TalreLio.CodeObjectModel.Reflection.IPropertyService"/> service 
		/// registered at the <see cref="TalreLio.Core.Services.ServiceManager"/>.
		/// </summary>
		private IPropertyService _propertyService =
			(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
		#endregion Fields

		#region Init

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="Support.CorrectionLimitPanel"/> class.
		/// </summary>
		public CorrectionLimitPanel()
		{
			// The controls must exist before InitializeProperties assigns their values.
			InitializeComponent();
			InitializeProperties();
		}

		#endregion Init

		#region Interface

		#region Properties

		/// <summary>
		/// Gets the title.
		/// </summary>
		public string Title
		{
			get
			{
				return PanelSettingsPath;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Applies the settings made in this panel.
		/// </summary>
		public new void Refresh()
		{
			// Both settings are stored as text: the checkbox yields "True" or "False", and a limit
			// of 50 is stored as "50".
			_propertyService.SetProperty(
				"ShowCorrectionLimitWarning", _showCorrectionLimitWarningCheckBox.Checked.ToString());
			_propertyService.SetProperty(
				"CorrectionLimit", _correctionLimitNumericUpDown.Value.ToString());
		}
		#endregion Methods

		#endregion Interface

		#region Code Behind

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._showCorrectionLimitWarningCheckBox = new CheckBox();
			this._correctionLimitNumericUpDown = new NumericUpDown();
			this._itemsLabel = new Label();
			((ISupportInitialize)this._correctionLimitNumericUpDown).BeginInit();
			this.SuspendLayout();

			//
			//	_showCorrectionLimitWarningCheckBox
			//
			this._showCorrectionLimitWarningCheckBox.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this._showCorrectionLimitWarningCheckBox.Location = new Point(18, 16);
			this._showCorrectionLimitWarningCheckBox.Name = "ShowCorrectionLimitWarningCheckBox";
			this._showCorrectionLimitWarningCheckBox.Size = new Size(260, 22);
			this._showCorrectionLimitWarningCheckBox.TabIndex = 5;
			this._showCorrectionLimitWarningCheckBox.Text = "Show warning when &correcting more than";

			//
			//	_correctionLimitNumericUpDown
			//
			this._correctionLimitNumericUpDown.Location = new Point(288, 15);
			this._correctionLimitNumericUpDown.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
			this._correctionLimitNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this._correctionLimitNumericUpDown.Name = "CorrectionLimitNumericUpDown";
			this._correctionLimitNumericUpDown.Size = new Size(48, 21);
			this._correctionLimitNumericUpDown.TabIndex = 7;
			this._correctionLimitNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this._correctionLimitNumericUpDown.ValueChanged += new EventHandler(CorrectionLimitNumericUpDown_ValueChanged);

			//
			//	_itemsLabel
			//
			this._itemsLabel.AutoSize = true;
			this._itemsLabel.Location = new Point(344, 17);
			this._itemsLabel.Name = "ItemsLabel";
			this._itemsLabel.Size = new Size(31, 22);
			this._itemsLabel.TabIndex = 8;
			this._itemsLabel.Text = "violations";

			this.Controls.AddRange(new Control[] {
                                                 this._itemsLabel, this._correctionLimitNumericUpDown, this._showCorrectionLimitWarningCheckBox});

			this.Dock = DockStyle.Fill;
			this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.Name = "GeneralPanel";
			this.Size = new Size(424, 280);
			this.Layout += new LayoutEventHandler(LayoutHandler);

			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6F, 13F);

			((ISupportInitialize)this._correctionLimitNumericUpDown).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Reacts only when this panel's own Bounds change. It sizes the checkbox to its measured
		/// text width plus 15, then places the numeric box directly after it and the label 5 pixels
		/// beyond. For example, with a measured width of 230 and the designer's X of 18 and box
		/// width of 48, the box lands at X 263 and the label at 316.
		/// </summary>
		private void LayoutHandler(object sender, LayoutEventArgs e)
		{
			if(e.AffectedControl != null)
			{
				if(e.AffectedProperty != null)
				{
					if(e.AffectedProperty.Equals("Bounds"))
					{
						if(e.AffectedControl == this)
						{
							// Set the size this way to display properly with 120 DPI
							Graphics g = this.CreateGraphics();
							try
							{
								SizeF size = g.MeasureString(
									_showCorrectionLimitWarningCheckBox.Text, _showCorrectionLimitWarningCheckBox.Font);
								int width = size.ToSize().Width + 15;
								_showCorrectionLimitWarningCheckBox.Size = 
									new Size(width, _showCorrectionLimitWarningCheckBox.PreferredSize.Height);

								_correctionLimitNumericUpDown.Location = new Point(
									_showCorrectionLimitWarningCheckBox.Location.X +
									_showCorrectionLimitWarningCheckBox.Size.Width,
									_correctionLimitNumericUpDown.Location.Y);

								_itemsLabel.Location = new Point(
									_correctionLimitNumericUpDown.Location.X +
									_correctionLimitNumericUpDown.Size.Width + 5,
									_itemsLabel.Location.Y);
							}
							finally
							{
								// The Graphics object from CreateGraphics must be released, and
								// finally does so even if measuring throws.
								g.Dispose();
							}
						}
					}
				}
			}
		}

		private void CorrectionLimitNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			// Only a value of exactly 1 uses the singular label.
			if (_correctionLimitNumericUpDown.Value == 1)
			{
				_itemsLabel.Text = "violation";
			}
			else
			{
				_itemsLabel.Text = "violations";
			}
		}

		/// <summary>
		/// Initializes the properties of this panel.
		/// </summary>
		private void InitializeProperties()
		{
			_showCorrectionLimitWarningCheckBox.Checked = _propertyService.GetProperty("ShowCorrectionLimitWarning", true);
			// The stored limit must fall within the designer's range of 1 to 100000, because
			// NumericUpDown throws for values outside Minimum and Maximum.
			_correctionLimitNumericUpDown.Value = Convert.ToInt32(_propertyService.GetProperty(
				"CorrectionLimit", DefaultCorrectionLimit));
			// Called directly because ValueChanged does not fire when the loaded value equals the
			// current one, such as a stored 1. Without this call, the label would keep the
			// designer's "violations".
			CorrectionLimitNumericUpDown_ValueChanged(null, EventArgs.Empty);
		}

		#endregion Code Behind
	}
}
