/*
 * Loads the Instant Review settings from the property service into a checkbox, a profile list and
 * a sync checkbox, and writes them back when Refresh is called. The constructor takes the profile
 * names from its caller, fills the controls, and then, for a non-configuration panel, forces the
 * Instant Review checkbox off and locks it. The profile combo box is enabled only while the
 * Instant Review checkbox is checked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace Support {
	internal sealed class InstantReviewPanel : System.Windows.Forms.UserControl, ITitled {
		const string panelName = "Instant Review";

		#region Instance Variables

		private System.Windows.Forms.GroupBox InstantReviewGroupBox;
		private System.Windows.Forms.CheckBox InstantReviewCheckBox;
		private System.Windows.Forms.Label ProfileLabel;
		private System.Windows.Forms.ComboBox ProfileComboBox;
		private System.Windows.Forms.CheckBox KeepIROnDemandProfilesSyncCheckBox;
		private System.Windows.Forms.Label KeepIROnDemandProfilesSyncLabel;

		private string[] _profileNames;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Resolved as a field initializer, so it is set before the constructor body calls
		/// ReadControlValues.
		/// </summary>
		IPropertyService _propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

		#endregion

		#region Constructors and Destructors

		public InstantReviewPanel(string[] profileNames, bool isConfigurationPanel) {
			// Only an exact match at index 0 is removed. For example, four names with that entry
			// first become the remaining three, in the same order. A null array stays null.
			if (profileNames != null && 
					profileNames.Length > 0 && 
					profileNames[0] == "[Built-in] Microsoft Guidelines") {
				string[] temp = new string[profileNames.Length - 1];
				Array.Copy(profileNames, 1, temp, 0, profileNames.Length - 1);
				_profileNames = temp;
			} else {
				_profileNames = profileNames;
			}

			// Must run before ReadControlValues, which fills the controls created here.
			InitializeComponent();
			ReadControlValues();

			if (! isConfigurationPanel) {
				//set the controls enabled property
				ProfileComboBox.Enabled = false;
				// Unchecking raises CheckedChanged, which also disables the combo box.
				InstantReviewCheckBox.Checked = false;
				InstantReviewCheckBox.Enabled = false;
			}
		}

		#endregion

		#region ITitled Implementation

		public string Title {
			get {
				return panelName;
			}
		}

		#endregion
		
		#region Standard member and overrides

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

		#endregion

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.InstantReviewGroupBox = new System.Windows.Forms.GroupBox();
			this.InstantReviewCheckBox = new System.Windows.Forms.CheckBox();
			this.ProfileLabel = new System.Windows.Forms.Label();
			this.ProfileComboBox = new System.Windows.Forms.ComboBox();
			this.KeepIROnDemandProfilesSyncCheckBox = new System.Windows.Forms.CheckBox();
			this.KeepIROnDemandProfilesSyncLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// InstantReviewGroupBox
			// 
			this.InstantReviewGroupBox.Location = new System.Drawing.Point(18, 12);
			this.InstantReviewGroupBox.Name = "InstantReviewGroupBox";
			this.InstantReviewGroupBox.Size = new System.Drawing.Size(360, 82);
			this.InstantReviewGroupBox.TabIndex = 1;
			this.InstantReviewGroupBox.Text = "&Instant Review:";
			// 
			// InstantReviewCheckBox
			// 
			this.InstantReviewCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.InstantReviewCheckBox.Location = new System.Drawing.Point(18, 20);
			this.InstantReviewCheckBox.Name = "InstantReviewCheckBox";
			this.InstantReviewCheckBox.Size = new System.Drawing.Size(300, 22);
			this.InstantReviewCheckBox.TabIndex = 2;
			this.InstantReviewCheckBox.Text = "&Enabled";
			this.InstantReviewCheckBox.CheckedChanged += new System.EventHandler(this.InstantReviewCheckBox_CheckedChanged);
			// 
			// ProfileLabel
			// 
			this.ProfileLabel.AutoSize = true;
			this.ProfileLabel.Location = new System.Drawing.Point(18, 50);
			this.ProfileLabel.Name = "ProfileLabel";
			this.ProfileLabel.Size = new System.Drawing.Size(128, 22);
			this.ProfileLabel.TabIndex = 3;
			this.ProfileLabel.Text = "Profile:";
			// 
			// ProfileComboBox
			// 
			this.ProfileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ProfileComboBox.Location = new System.Drawing.Point(100, 46);
			this.ProfileComboBox.Name = "ProfileComboBox";
			this.ProfileComboBox.Size = new System.Drawing.Size(240, 21);
			this.ProfileComboBox.TabIndex = 4;
			// 
			// KeepIROnDemandProfilesSyncCheckBox
			// 
			this.KeepIROnDemandProfilesSyncCheckBox.AutoSize = true;
			this.KeepIROnDemandProfilesSyncCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.KeepIROnDemandProfilesSyncCheckBox.Location = new System.Drawing.Point(19, 102);
			this.KeepIROnDemandProfilesSyncCheckBox.Name = "KeepIROnDemandProfilesSyncCheckBox";
			this.KeepIROnDemandProfilesSyncCheckBox.Size = new System.Drawing.Size(300, 22);
			this.KeepIROnDemandProfilesSyncCheckBox.TabIndex = 5;
			this.KeepIROnDemandProfilesSyncCheckBox.Text = "&Keep Instant Review and OnDemand profiles in sync";
			// 
			// KeepIROnDemandProfilesSyncLabel
			// 
			this.KeepIROnDemandProfilesSyncLabel.AutoSize = true;
			this.KeepIROnDemandProfilesSyncLabel.Location = new System.Drawing.Point(34, 120);
			this.KeepIROnDemandProfilesSyncLabel.Name = "KeepIROnDemandProfilesSyncLabel";
			this.KeepIROnDemandProfilesSyncLabel.Size = new System.Drawing.Size(128, 22);
			this.KeepIROnDemandProfilesSyncLabel.TabIndex = 6;
			this.KeepIROnDemandProfilesSyncLabel.Text = "([User] profiles only, [Built-in] profiles ignored)";
			// 
			// InstantReviewPanel
			// 
			this.Controls.Add(this.InstantReviewGroupBox);
			this.InstantReviewGroupBox.Controls.Add(this.InstantReviewCheckBox);
			this.InstantReviewGroupBox.Controls.Add(this.ProfileLabel);
			this.InstantReviewGroupBox.Controls.Add(this.ProfileComboBox);
			this.Controls.Add(this.KeepIROnDemandProfilesSyncCheckBox);
			this.Controls.Add(this.KeepIROnDemandProfilesSyncLabel);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "InstantReviewPanel";
			this.Resize += new System.EventHandler(this.InstantReviewPanel_Resize);
			this.Size = new System.Drawing.Size(424, 280);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		private void InstantReviewPanel_Resize(object sender, System.EventArgs e) {
			// Keeps an 18 px right margin, matching the group box's left offset of 18.
			InstantReviewGroupBox.Width = Width - InstantReviewGroupBox.Left - 18;
			// Places the label directly below the auto-sized checkbox, whatever height the
			// checkbox gets.
			KeepIROnDemandProfilesSyncLabel.Top = KeepIROnDemandProfilesSyncCheckBox.Top + KeepIROnDemandProfilesSyncCheckBox.Height;
		}

		private void InstantReviewCheckBox_CheckedChanged(object sender, System.EventArgs e) {
			ProfileComboBox.Enabled = InstantReviewCheckBox.Checked;
		}

		#endregion

		/// <summary>
		/// Booleans are stored as "True" or "False". The profile is stored as the combo's text.
		/// </summary>
		public void Refresh() {
			_propertyService.SetProperty("InstantReview", InstantReviewCheckBox.Checked.ToString());
			_propertyService.SetProperty("InstantReviewProfile", ProfileComboBox.Text);
			_propertyService.SetProperty("KeepIROnDemandProfilesSync", KeepIROnDemandProfilesSyncCheckBox.Checked.ToString());
		}

		private void ReadControlValues() {
			InstantReviewCheckBox.Checked = _propertyService.GetProperty("InstantReview", true);
			if (_profileNames != null) {
				ProfileComboBox.Items.AddRange(_profileNames);
				// FindStringExact returns -1 when the saved name is not in the list, so the
				// fallback below selects the first entry.
				ProfileComboBox.SelectedIndex = ProfileComboBox.FindStringExact(_propertyService.GetProperty("InstantReviewProfile", "[Built-in] TalreLio Instant Review Profile"));
				if (ProfileComboBox.SelectedIndex < 0) {
					ProfileComboBox.SelectedIndex = 0;
				}
			}
			KeepIROnDemandProfilesSyncCheckBox.Checked = _propertyService.GetProperty("KeepIROnDemandProfilesSync", true);

			// Setting Checked to the value it already has raises no event, so the combo's enabled
			// state is synced here directly.
			InstantReviewCheckBox_CheckedChanged(this, EventArgs.Empty);
		}
	}
}
