/*
 * A settings tab for automatic updates that builds one of two layouts depending on
 * Property.IsAdmin(). When it returns false, the tab has a shared-folder picker; when true, it has
 * a team sync checkbox. The constructor creates the controls and then fills them from stored
 * properties. Refresh writes the values back, and the Check Now button runs a host command
 * straight away.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Infragistics.Win.Misc;

using TalreLio.CodeItRight.Gui;
using static TalreLio.Core.Constants;
using TalreLio.Core.Utils;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Support
{
    /// <summary>Auto update settings panel class.</summary>
    internal sealed class UpdateSettingsPanel : UserControl, ITitled
    {
        /// Constants
        private const string TabCaption = "Auto Update";
        private const int FolderBrowseTextBoxWidth = 50;

        /// Controls
        private System.Windows.Forms.GroupBox _gbCheckFor;

        private CheckBox _checkNewVersionCheckBox;
        private CheckBox _rulesCheckBox;
        private Label _frequencyLabel;
        private ComboBox _updateCombo;
        private UltraButton _checkNowButton;
        /// <summary>
        /// The dialog, _gbShared, _folderTxt and _browseBtn exist only when Property.IsAdmin() is
        /// false, and _gbTCM and _tcmSyncCheckBox only when it is true; the other set stays null,
        /// so each use sits behind the same check.
        /// </summary>
        private FolderBrowserDialog _folderBrowserDlg;
        private System.Windows.Forms.GroupBox _gbShared;
        private FlatTextBox _folderTxt;
        private UltraButton _browseBtn;
        private System.Windows.Forms.GroupBox _gbTCM;
        private CheckBox _tcmSyncCheckBox;
        private bool _isTeamFolder;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Field initializers run before the constructor body, so the service is already set when
        /// LoadExistingValues reads from it.
        /// </summary>
        private readonly TalreLio.CodeObjectModel.Reflection.IPropertyService _propService =
           (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

        /// <summary>
        /// Initializes a new instance of the panel.
        /// </summary>
        public UpdateSettingsPanel(bool isTeamDropFolder)
        {
            _isTeamFolder = isTeamDropFolder;

            // Must come first: LoadExistingValues sets checkboxes and selects combo items that
            // InitializeComponent creates and fills.
            InitializeComponent();
            LoadExistingValues();
        }

        /// <summary>
        /// Gets the caption of tab.
        /// </summary>
        public string Title
        {
            get { return TabCaption; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _gbCheckFor      = new System.Windows.Forms.GroupBox();
            _rulesCheckBox = new CheckBox();
            _checkNewVersionCheckBox   = new CheckBox();
            _frequencyLabel          = new Label();
            _updateCombo        = new ComboBox();
            _checkNowButton      = new UltraButton();

            if (!Property.IsAdmin())
            {
                _folderBrowserDlg = new FolderBrowserDialog();
                _gbShared          = new System.Windows.Forms.GroupBox();
                _folderTxt       = new FlatTextBox();
                _browseBtn      = new UltraButton();
            }
            else
            {
                _gbTCM = new System.Windows.Forms.GroupBox();
                _tcmSyncCheckBox = new CheckBox();
            }
            SuspendLayout();

            //
            // _gbShared
            // 
            if (!Property.IsAdmin())
            {
                _gbShared.Location = new System.Drawing.Point(18, 165);
                _gbShared.Name     = "PublishGroupBox";
                _gbShared.Size     = new System.Drawing.Size(360, 55);
                _gbShared.TabIndex = 5;
                _gbShared.Text     = " &Shared Folder:";

                //
                // _folderTxt
                //
                _folderTxt.Enabled   = true;
                _folderTxt.Location  = new System.Drawing.Point(14, 23);
                _folderTxt.Name      = "DirectoryTextBox";
                _folderTxt.Size      = new System.Drawing.Size(260, 22);
                _folderTxt.TabIndex  = 1;
                _folderTxt.TextBox.Text = "";

                //
                // BrowseButton
                //
                _browseBtn.Location = new System.Drawing.Point(18, 22);
                _browseBtn.ImageSize = new System.Drawing.Size(16, 16);
                _browseBtn.Name     = "BrowseButton";
                _browseBtn.Size     = new System.Drawing.Size(74, 23);
                _browseBtn.TabIndex = 2;
                _browseBtn.Text     = "&Browse...";
                _browseBtn.Click   += new EventHandler(BrowseButtonClick);
            }

            //
            // _gbCheckFor
            //
            _gbCheckFor.Location = new System.Drawing.Point(18, 12);
            _gbCheckFor.Name     = "CheckForGroupBox";
            _gbCheckFor.Size     = new System.Drawing.Size(360, 108);
            _gbCheckFor.TabIndex = 1;
            _gbCheckFor.Text     = "&Check for:";

            //
            // _checkNewVersionCheckBox
            //
            _checkNewVersionCheckBox.Font     = new System.Drawing.Font("Tahoma", 8.25F);
            _checkNewVersionCheckBox.Location = new System.Drawing.Point(18, 18);
            _checkNewVersionCheckBox.Name     = "CheckNewCirVersionCheckBox";
            _checkNewVersionCheckBox.Size     = new System.Drawing.Size(300, 22);
            _checkNewVersionCheckBox.TabIndex = 1;
            _checkNewVersionCheckBox.Text     = "&New version of CodeIt.Right";
            _checkNewVersionCheckBox.CheckedChanged += new EventHandler(UpdateCheckNowButtonState);

            //
            // _rulesCheckBox
            //
            _rulesCheckBox.Font     = new System.Drawing.Font("Tahoma", 8.25F);
            _rulesCheckBox.Location = new System.Drawing.Point(18, 48);
            _rulesCheckBox.Name     = "AutoUpdateRulesCheckBox";
            _rulesCheckBox.Size     = new System.Drawing.Size(300, 22);
            _rulesCheckBox.TabIndex = 2;
            _rulesCheckBox.Text     = "&Rule Library updates";
            _rulesCheckBox.CheckedChanged += new EventHandler(UpdateCheckNowButtonState);

            //
            // _frequencyLabel
            //
            _frequencyLabel.AutoEllipsis = true;
            _frequencyLabel.Location = new System.Drawing.Point(18, 80);
            _frequencyLabel.Name     = "CheckUpdatesLabel";
            _frequencyLabel.Size     = new System.Drawing.Size(128, 22);
            _frequencyLabel.TabIndex = 1;
            _frequencyLabel.Text     = "Frequency:";

            //
            // _updateCombo
            //
            _updateCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            if (!Property.IsAdmin())
            {
                _updateCombo.Items.AddRange(new object[]
                {
                    "Every Hour",
                    "Every Day"
                });
            }
            _updateCombo.Items.AddRange(new object[]
            {
                "Every Week",
                "Every Month",
                "Manual"
            });
            _updateCombo.Location = new System.Drawing.Point(140, 76);
            _updateCombo.Name     = "CheckUpdatesComboBox";
            _updateCombo.Size     = new System.Drawing.Size(100, 21);
            _updateCombo.TabIndex = 3;
            
            //
            // _checkNowButton
            //
            _checkNowButton.Location = new System.Drawing.Point(18, 130);
            _checkNowButton.ImageSize = new System.Drawing.Size(16, 16);
            _checkNowButton.Name     = "UpdateNowButton";
            _checkNowButton.Size     = new System.Drawing.Size(94, 25);
            _checkNowButton.TabIndex = 3;
            _checkNowButton.Text     = "Check &Now";
            _checkNowButton.Click   += new EventHandler(OnNowButtonClick);
            if (Property.IsAdmin())
            {
                //
                // _gbTCM
                // 
                _gbTCM.Location = new System.Drawing.Point(18, 165);
                _gbTCM.Name = "TCMGroupBox";
                _gbTCM.Size = new System.Drawing.Size(360, 48);
                _gbTCM.TabIndex = 5;
                _gbTCM.Text = " &Team Configuration Module:";

                //
                // _tcmSyncCheckBox
                //
                _tcmSyncCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
                _tcmSyncCheckBox.Location = new System.Drawing.Point(18, 18);
                _tcmSyncCheckBox.Name = "TCMSyncUpdatesCheckBox";
                _tcmSyncCheckBox.Size = new System.Drawing.Size(300, 22);
                _tcmSyncCheckBox.TabIndex = 2;
                _tcmSyncCheckBox.Text = "&Sync Updates from Shared Folder";
            }

            if (!Property.IsAdmin())
            {
                _gbShared.Controls.Add(_folderTxt);
                _gbShared.Controls.Add(_browseBtn);
                Controls.Add(_gbShared);
            }
            else
            {
                _gbTCM.Controls.Add(_tcmSyncCheckBox);
                Controls.Add(_gbTCM);
            }

            Controls.Add(_gbCheckFor);

            _gbCheckFor.Controls.Add(_checkNewVersionCheckBox);
            _gbCheckFor.Controls.Add(_frequencyLabel);
            _gbCheckFor.Controls.Add(_updateCombo);
            _gbCheckFor.Controls.Add(_rulesCheckBox);

            Controls.Add(_checkNowButton);

            //
            // UpdateSettingsPanel
            //
            Dock             = DockStyle.Fill;
            Font             = new System.Drawing.Font("Tahoma", 8.25F);
            Resize          += delegate
                                   {
                                       _gbCheckFor.Size = new System.Drawing.Size(Width - 18 - _gbCheckFor.Left, _gbCheckFor.Height);

                                       if (!Property.IsAdmin())
                                       {
                                           _gbShared.Size = new System.Drawing.Size(Width - 18 - _gbShared.Left, _gbShared.Height);
                                           _browseBtn.Location = new System.Drawing.Point(_folderTxt.Location.X + _folderTxt.Size.Width + 5, _browseBtn.Location.Y);
                                       }
                                       else
                                       {
                                           _gbTCM.Size = new System.Drawing.Size(Width - 18 - _gbCheckFor.Left, _gbTCM.Height);
                                       }
                                   };
            Name             = "GeneralPanel";
            Size             = new System.Drawing.Size(424, 280);
            AutoScaleMode    = AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScroll       = false;
        }

        #region Control Events

        private void UpdateCheckNowButtonState(object sender,
                                               EventArgs e)
        {
            // Both checkboxes feed this handler, so Check Now is enabled while at least one kind
            // of update is selected.
            _checkNowButton.Enabled = _checkNewVersionCheckBox.Checked || _rulesCheckBox.Checked;
        }

        /// <summary>Lets the user pick the shared folder.</summary>
        private void BrowseButtonClick(object sender,
                                                EventArgs e)
        {
            // Validate Text
            if (_folderTxt.TextBox.Text.Length > 0 &&
                Directory.Exists(_folderTxt.TextBox.Text))
                _folderBrowserDlg.SelectedPath = _folderTxt.TextBox.Text;
            else
                _folderBrowserDlg.SelectedPath = FileUtility.GetRootDrive(Environment.CurrentDirectory);

            // An existing path in the text box seeds the dialog; otherwise it starts at the root
            // drive of the current directory.
            if (_folderBrowserDlg.ShowDialog() == DialogResult.OK)
            {
                // A chosen path replaces the text only if it still exists as a directory.
                if (Directory.Exists(_folderBrowserDlg.SelectedPath))
                    _folderTxt.TextBox.Text = _folderBrowserDlg.SelectedPath;
            }
        }

        private void OnNowButtonClick(object sender,
                                      EventArgs e)
        {
            var ambienceAddInService =
                (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
            // This passes no argument and does not save the panel's current values first.
            ambienceAddInService.ApplicationObject.ExecuteCommand("CodeIt.Right.UpdateRules", "");
        }

        #endregion Control Events

        /// <summary>
        /// This hides Control.Refresh with new, so a call through a Control reference runs the base
        /// method and saves nothing.
        /// </summary>
        public new void Refresh()
        {
            // Save Check For
            _propService.SetProperty("TurnOffAutoUpdate", (!_rulesCheckBox.Checked).ToString());
            // TurnOffAutoUpdate is the inverse of the rules checkbox: checked stores "False".
            _propService.SetProperty("CheckNewCirVersion", _checkNewVersionCheckBox.Checked.ToString());

            // SelectedItem is null when loading found no matching frequency string, and then the
            // stored frequency is left unchanged.
            if (_updateCombo.SelectedItem != null)
            {
                _propService.SetProperty("CheckUpdateFrequency", _updateCombo.SelectedItem.ToString());
            }
            if (!Property.IsAdmin())
            {
                // For a non-admin, the shared folder goes to the registry rather than to the
                // property service.
                RegistryAccess.SetStringRegistryValue("SharedFolder", _folderTxt.TextBox.Text);
            }
            else
            {
                _propService.SetProperty("SyncUpdatesFromSharedFolder", _tcmSyncCheckBox.Checked.ToString());
            }
        }
        
        /// <summary>Loads the existing values.</summary>
        private void LoadExistingValues()
        {
            // The default points at the same entry as the fallback strings below: non-admins get
            // five items, so index 1 is "Every Day", and admins get three, so index 0 is "Every
            // Week".
            _updateCombo.SelectedIndex = !Property.IsAdmin() ? 1 : 0;
            _rulesCheckBox.Checked = !_propService.GetProperty("TurnOffAutoUpdate", false);
            if (!Property.IsAdmin())
            {
                // FindStringExact returns -1 for a stored value this list lacks, such as "Every
                // Hour" under the admin list, which clears the selection.
                _updateCombo.SelectedIndex = _updateCombo.FindStringExact(
                    _propService.GetProperty("CheckUpdateFrequency", "Every Day"));
            }
            else
            {
                _updateCombo.SelectedIndex = _updateCombo.FindStringExact(
                    _propService.GetProperty("CheckUpdateFrequency", "Every Week"));
            }
            _checkNewVersionCheckBox.Checked = _propService.GetProperty("CheckNewCirVersion", true);

            if (!Property.IsAdmin())
            {
                _folderTxt.TextBox.Text = Folder.SharedFolder;
            }
            else
            {
                _tcmSyncCheckBox.Checked = _propService.GetProperty("SyncUpdatesFromSharedFolder", false);
            }

            // Setting Checked raises CheckedChanged only when the value changes, so this call sets
            // the button state for the loaded values.
            UpdateCheckNowButtonState(this, EventArgs.Empty);
        }
    }
}
