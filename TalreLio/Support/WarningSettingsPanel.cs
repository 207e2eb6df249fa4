/*
 * A settings page with five warning toggles and a correction threshold. It loads their values from
 * the property service when it is built and writes them back as strings when Refresh is called.
 * The constructor creates the controls, then SetupPanel fills them, making every toggle default to
 * true and the limit default to 50. When the panel itself is resized, the layout handler widens
 * the threshold checkbox to fit its text and moves the number box and label to its right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace Support
{
	internal sealed class WarningSettingsPanel : System.Windows.Forms.UserControl, ITitled
	{
    private const string panelName = "Warnings";

    /// <summary>
    /// Used when no "CorrectionLimit" property is stored. It lies inside the 1 to 100000 range that
    /// InitializeComponent gives the number box.
    /// </summary>
    private const int defaultCorrectionLimit = 50;
    private CheckBox ShowExcludeViolationCheckBox;
    private CheckBox ShowExcludeProjectCheckBox;
    private CheckBox ShowExcludeModuleCheckBox;
    private CheckBox ShowExcludeRuleCheckBox;
    private CheckBox ShowCorrectionLimitWarningCheckBox;
    private NumericUpDown CorrectionLimitNumericUpDown;
    private Label ItemsLabel;

    /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

    
		/// <summary>
		/// The constructor of this control.
		/// </summary>
		public WarningSettingsPanel() {
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
      // Must follow InitializeComponent, because it assigns to the controls created there.
      SetupPanel();
		}

    public string Title
    {
      get
      {
        return panelName;
      }
    }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.ShowExcludeViolationCheckBox = new System.Windows.Forms.CheckBox();
      this.ShowExcludeRuleCheckBox = new System.Windows.Forms.CheckBox();
      this.ShowExcludeProjectCheckBox = new System.Windows.Forms.CheckBox();
      this.ShowExcludeModuleCheckBox = new System.Windows.Forms.CheckBox();
      this.ShowCorrectionLimitWarningCheckBox = new System.Windows.Forms.CheckBox();
      this.CorrectionLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.ItemsLabel = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.CorrectionLimitNumericUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // ShowExcludeViolationCheckBox
      // 
      this.ShowExcludeViolationCheckBox.Location = new System.Drawing.Point(18, 8);
      this.ShowExcludeViolationCheckBox.Name = "ShowExcludeViolationCheckBox";
      this.ShowExcludeViolationCheckBox.Size = new System.Drawing.Size(268, 22);
      this.ShowExcludeViolationCheckBox.TabIndex = 2;
      this.ShowExcludeViolationCheckBox.Text = "Show warning on E&xclude Violation";
      // 
      // ShowExcludeRuleCheckBox
      // 
      this.ShowExcludeRuleCheckBox.Location = new System.Drawing.Point(18, 34);
      this.ShowExcludeRuleCheckBox.Name = "ShowExcludeRuleCheckBox";
      this.ShowExcludeRuleCheckBox.Size = new System.Drawing.Size(266, 22);
      this.ShowExcludeRuleCheckBox.TabIndex = 3;
      this.ShowExcludeRuleCheckBox.Text = "Show warning on Exclude R&ule";
      // 
      // ShowExcludeProjectCheckBox
      // 
      this.ShowExcludeProjectCheckBox.Location = new System.Drawing.Point(18, 60);
      this.ShowExcludeProjectCheckBox.Name = "ShowExcludeProjectCheckBox";
      this.ShowExcludeProjectCheckBox.Size = new System.Drawing.Size(266, 22);
      this.ShowExcludeProjectCheckBox.TabIndex = 4;
      this.ShowExcludeProjectCheckBox.Text = "Show warning on Exclude &Project";
      // 
      // ShowExcludeModuleCheckBox
      // 
      this.ShowExcludeModuleCheckBox.Location = new System.Drawing.Point(18, 86);
      this.ShowExcludeModuleCheckBox.Name = "ShowExcludeModuleCheckBox";
      this.ShowExcludeModuleCheckBox.Size = new System.Drawing.Size(266, 22);
      this.ShowExcludeModuleCheckBox.TabIndex = 5;
      this.ShowExcludeModuleCheckBox.Text = "Show warning on Exclude F&ile";
      // 
      // ShowCorrectionLimitWarningCheckBox
      // 
      this.ShowCorrectionLimitWarningCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.ShowCorrectionLimitWarningCheckBox.Location = new System.Drawing.Point(18, 112);
      this.ShowCorrectionLimitWarningCheckBox.Name = "ShowCorrectionLimitWarningCheckBox";
      this.ShowCorrectionLimitWarningCheckBox.Size = new System.Drawing.Size(260, 22);
      this.ShowCorrectionLimitWarningCheckBox.TabIndex = 6;
      this.ShowCorrectionLimitWarningCheckBox.Text = "Show warning when &correcting more than";
      // 
      // CorrectionLimitNumericUpDown
      // 
      this.CorrectionLimitNumericUpDown.Location = new System.Drawing.Point(288, 111);
      this.CorrectionLimitNumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
      this.CorrectionLimitNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.CorrectionLimitNumericUpDown.Name = "CorrectionLimitNumericUpDown";
      this.CorrectionLimitNumericUpDown.Size = new System.Drawing.Size(48, 21);
      this.CorrectionLimitNumericUpDown.TabIndex = 7;
      this.CorrectionLimitNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.CorrectionLimitNumericUpDown.ValueChanged += new System.EventHandler(this.CorrectionLimitNumericUpDown_ValueChanged);
      // 
      // ItemsLabel
      // 
      this.ItemsLabel.AutoSize = true;
      this.ItemsLabel.Location = new System.Drawing.Point(344, 115);
      this.ItemsLabel.Name = "ItemsLabel";
      this.ItemsLabel.Size = new System.Drawing.Size(52, 22);
      this.ItemsLabel.TabIndex = 8;
      this.ItemsLabel.Text = "violations";
      // 
      // WarningSettingsPanel
      // 
      this.Controls.Add(this.ShowExcludeRuleCheckBox);
      this.Controls.Add(this.ShowExcludeProjectCheckBox);
      this.Controls.Add(this.ShowExcludeModuleCheckBox);
      this.Controls.Add(this.ShowExcludeViolationCheckBox);
      this.Controls.Add(this.ItemsLabel);
      this.Controls.Add(this.CorrectionLimitNumericUpDown);
      this.Controls.Add(this.ShowCorrectionLimitWarningCheckBox);
      this.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.Name = "GeneralPanel";
      this.Size = new System.Drawing.Size(424, 280);
      this.Layout += new System.Windows.Forms.LayoutEventHandler(this.WarningSettingsPanel_Layout);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      ((System.ComponentModel.ISupportInitialize)(this.CorrectionLimitNumericUpDown)).EndInit();
      this.ResumeLayout(false);

		}
		#endregion

    private void WarningSettingsPanel_Layout(object sender, LayoutEventArgs e) {
      // Only a Bounds change of the panel itself is handled. Layouts raised by child controls or
      // by other properties leave the row as it is.
      if (e.AffectedProperty != null && e.AffectedComponent != null && e.AffectedProperty == "Bounds"){
        if (e.AffectedComponent == this) {
          using (Graphics g = CreateGraphics())
          {
            SizeF size = g.MeasureString(ShowCorrectionLimitWarningCheckBox.Text, ShowCorrectionLimitWarningCheckBox.Font);
            Size checkBoxWidth = System.Drawing.Size.Ceiling(size);
            // The measured text width is rounded up and padded. For example, 230.4 becomes 231
            // after Ceiling and 246 after adding 15.
            checkBoxWidth.Width += 15;
            ShowCorrectionLimitWarningCheckBox.Size = new Size(checkBoxWidth.Width, ShowCorrectionLimitWarningCheckBox.Size.Height);

            // The number box starts at the checkbox's right edge. With X 18 and width 246 that is
            // 264, so the label goes at 264 + 48 + 5 = 317.
            CorrectionLimitNumericUpDown.Location = new Point(ShowCorrectionLimitWarningCheckBox.Location.X + ShowCorrectionLimitWarningCheckBox.Size.Width, CorrectionLimitNumericUpDown.Location.Y);
            ItemsLabel.Location = new Point(
              CorrectionLimitNumericUpDown.Location.X + CorrectionLimitNumericUpDown.Size.Width + 5,
              ItemsLabel.Location.Y);
          }
        }
      }
    }

    private void CorrectionLimitNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
      // Only exactly 1 is singular. Zero cannot occur, since Minimum is 1.
      if( CorrectionLimitNumericUpDown.Value == 1) {
        ItemsLabel.Text = "violation";
      } else {
        ItemsLabel.Text = "violations";
      }
    }

    #region ITitled Members

    /// <summary>
    /// Apply the changes done to panel <c>WarningSettingsPanel</c>
    /// </summary>
    public new void Refresh()
    {
      // Each value is stored as a string, "True" or "False" from the checkboxes and decimal text
      // for the limit. This method hides Control.Refresh, so a call through a Control reference
      // does not reach it.
      IPropertyService propertyService = (IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

      propertyService.SetProperty("ShowExcludeViolationWarning", ShowExcludeViolationCheckBox.Checked.ToString());
      propertyService.SetProperty("ShowExcludeRuleWarning", ShowExcludeRuleCheckBox.Checked.ToString());
      propertyService.SetProperty("ShowExcludeProjectWarning", ShowExcludeProjectCheckBox.Checked.ToString());
      propertyService.SetProperty("ShowExcludeModuleWarning", ShowExcludeModuleCheckBox.Checked.ToString());
      propertyService.SetProperty("ShowCorrectionLimitWarning", ShowCorrectionLimitWarningCheckBox.Checked.ToString());
      propertyService.SetProperty("CorrectionLimit", CorrectionLimitNumericUpDown.Value.ToString());
    }

    #endregion

    private void SetupPanel() {
      IPropertyService propertyService = (IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

      ShowExcludeViolationCheckBox.Checked = propertyService.GetProperty("ShowExcludeViolationWarning", true);
      ShowExcludeRuleCheckBox.Checked = propertyService.GetProperty("ShowExcludeRuleWarning", true);
      ShowExcludeProjectCheckBox.Checked = propertyService.GetProperty("ShowExcludeProjectWarning", true);
      ShowExcludeModuleCheckBox.Checked = propertyService.GetProperty("ShowExcludeModuleWarning", true);
      ShowCorrectionLimitWarningCheckBox.Checked = propertyService.GetProperty("ShowCorrectionLimitWarning", true);
      // A stored value outside 1 to 100000 makes the Value setter throw
      // ArgumentOutOfRangeException.
      CorrectionLimitNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty("CorrectionLimit", defaultCorrectionLimit));

      // ValueChanged fires only when Value actually changes. The control starts at 1, so a stored
      // limit of 1 raises no event, and this call makes sure the label wording matches.
      this.CorrectionLimitNumericUpDown_ValueChanged(null, EventArgs.Empty);
    }
  }
}
