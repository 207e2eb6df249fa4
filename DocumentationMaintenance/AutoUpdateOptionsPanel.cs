/*
 * Shows and stores the settings for checking for new versions. The constructor builds the
 * controls, then LoadSettings reads the on/off flag and the frequency from the property service.
 * Refresh writes the current choices back to that service as strings. The "Check Now" button is
 * enabled only while the check box is ticked, and clicking it runs a host command through the
 * ambience add-in service.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

#endregion

namespace DocumentationMaintenance {
	/// <summary>
	///     Options panel for the automatic update check.
	/// </summary>
	internal class AutoUpdateOptionsPanel : UserControl, IDescribable {
		/// <summary>
		/// </summary>
		private const string LABEL = "Auto Update";

		/// <summary>
		///     Required designer variable
		/// </summary>
		private readonly Container components;

		private GroupBox GroupBox;

		private CheckBox CheckNewVersion;

		private Label CheckUpdatesLabel;

		private ComboBox CheckUpdatesComboBox;

		private UltraButton UpdateNowButton;

		#region Constructors

		/// <summary>
		/// </summary>
		public AutoUpdateOptionsPanel() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must follow InitializeComponent, because it fills in the controls created there.
			LoadSettings();
		}

		#endregion

		public string Description2() {
			return LABEL;
		}

		#region Methods

		/// <summary>
		///     Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		///     Required method for Designer support - do not modify
		///     the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			GroupBox = new GroupBox();
			CheckNewVersion = new CheckBox();
			CheckUpdatesLabel = new Label();
			CheckUpdatesComboBox = new ComboBox();
			UpdateNowButton = new UltraButton();
			SuspendLayout();
			Dock = DockStyle.Fill;
			Font = new Font("Tahoma", 8.25F);
			Load += GeneralPanelLoad;
			Name = "GeneralPanel";
			Size = new Size(424, 280);
			AutoScaleMode = AutoScaleMode.Font;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScroll = false;
			GroupBox.Controls.AddRange(new Control[] {
				CheckNewVersion,
				CheckUpdatesLabel,
				CheckUpdatesComboBox });
			GroupBox.Location = new Point(18, 12);
			GroupBox.Name = "CheckForGroupBox";
			GroupBox.Size = new Size(360, 76);
			GroupBox.TabIndex = 1;
			GroupBox.Text = "&Check for:";
			CheckNewVersion.Font = new Font("Tahoma", 8.25F);
			CheckNewVersion.Location = new Point(18, 18);
			CheckNewVersion.Name = "CheckNewVersionCheckBox";
			CheckNewVersion.Size = new Size(300, 22);
			CheckNewVersion.TabIndex = 1;
			CheckNewVersion.Text = "&Check for new version of " + Constants.ApplicationShortName;
			CheckNewVersion.CheckedChanged += CheckNewVersionCheckedChanged;
			CheckUpdatesLabel.Enabled = true;
			CheckUpdatesLabel.Location = new Point(18, 46);
			CheckUpdatesLabel.Name = "CheckUpdatesLabel";
			CheckUpdatesLabel.Size = new Size(128, 22);
			CheckUpdatesLabel.TabIndex = 1;
			CheckUpdatesLabel.Text = "Frequency:";
			CheckUpdatesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			CheckUpdatesComboBox.Items.AddRange(new object[] {
				"Every Week",
				"Every Month",
				"Manual" });
			CheckUpdatesComboBox.Location = new Point(140, 42);
			CheckUpdatesComboBox.Name = "CheckUpdatesComboBox";
			CheckUpdatesComboBox.Size = new Size(120, 21);
			CheckUpdatesComboBox.TabIndex = 2;
			UpdateNowButton.Location = new Point(18, 100);
			UpdateNowButton.Appearance = new Infragistics.Win.Appearance();
			UpdateNowButton.Name = "UpdateNowButton";
			UpdateNowButton.Size = new Size(94, 25);
			UpdateNowButton.TabIndex = 3;
			UpdateNowButton.Text = "Check &Now";
			UpdateNowButton.Click += UpdateNowButtonClick;
			Controls.Add(GroupBox);
			Controls.Add(UpdateNowButton);
		}

		private void CheckNewVersionCheckedChanged(object sender, EventArgs e) {
			UpdateNowButton.Enabled = CheckNewVersion.Checked;
		}

		private void GeneralPanelLoad(object sender, EventArgs e) {
			// Stretches the group box to the panel's right edge once the Fill dock has sized the
			// panel.
			GroupBox.Width = Width - GroupBox.Left;
		}

		private void UpdateNowButtonClick(object sender, EventArgs e) {
			var ambienceService =
				(IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

			if (ambienceService != null) {
				// Nothing happens when no ambience service is registered.
				ambienceService.ApplicationObject.ExecuteCommand("Tools.TalreLio.GhostDoc.CheckForUpdates", "");
			}
		}

		#endregion

		#region Implementation of IDescribable

		public void Refresh() {
			var properties = (IPropertyService)TalreLio.Core.Services.ServiceManager.Services
				.GetService(typeof(IPropertyService));

			bool tempObj = CheckNewVersion.Checked;
			// The flag is stored as text, "True" or "False".
			properties.SetProperty("CheckNewVersion", tempObj.ToString());
			properties.SetProperty("CheckUpdateFrequency",
				CheckUpdatesComboBox.SelectedItem.ToString());
		}

		#endregion

		#region Settings

		private void LoadSettings() {
			var properties = (IPropertyService)TalreLio.Core.Services.ServiceManager.Services
				.GetService(typeof(IPropertyService));

			CheckUpdatesComboBox.SelectedIndex = 0;
			// A stored value that is not one of the three items makes IndexOf return -1, which
			// leaves the list with no selection.
			CheckUpdatesComboBox.SelectedIndex =
				CheckUpdatesComboBox.Items.IndexOf(properties.GetProperty("CheckUpdateFrequency", "Every Week"));

			CheckNewVersion.Checked = properties.GetProperty("CheckNewVersion", true);

			// CheckedChanged fires only when the value changes. With a stored false the box stays
			// unticked and no event fires, so this call sets the button's state either way.
			CheckNewVersionCheckedChanged(this, EventArgs.Empty);
		}

		#endregion
	}
}
