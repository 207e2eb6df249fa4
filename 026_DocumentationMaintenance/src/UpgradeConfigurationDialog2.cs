/*
 * Runs the setup step that produces a rule configuration file in one of three ways: importing
 * rules from a file the user picks, upgrading the rules in SourceConfiguration, or writing plain
 * defaults. The import and upgrade paths load and check the source with ValidateConfiguration,
 * reset TargetConfiguration to defaults, pass both to an ImportDialog, then save through
 * SaveNewConfig. The exitOnSuccess flag is shared state that OnClosing reads: the form refuses to
 * close until a save succeeds or is ignored, or Cancel is clicked. TargetConfiguration must be set
 * before any button is used, and SourceConfiguration as well before Upgrade.
 */
#region Uses

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;

#endregion

namespace DocumentationMaintenance
{
    internal class UpgradeConfigurationDialog2 : RtfPrimaryDialogTemplate
    {
        /// <summary>
        /// Product name used as the caption of every message box shown here.
        /// </summary>
        private static readonly string versionIndependentName = GhostDoc.VersionIndependentName;

        private RuleConfigurationFile oldConfiguration;
        private RuleConfigurationFile newConfiguration;
        /// <summary>
        /// Read by OnClosing; only Cancel, a successful save or an ignored save failure set it
        /// true, and each SaveNewConfig call first resets it to false.
        /// </summary>
        private bool exitOnSuccess;

        private Button c_btnImport;
        private Button c_btnUpgrade;
        private Button c_btnCancel;
        private Label c_lblButtonDivider2;
        private Button c_btnCreate;
        private Label c_lblButtonDivider1;
        private LinkLabel c_lnkWhatIsARule;
        private IContainer components;

        /// <summary>
        /// Start of the click guard: clicks less than 0.2 seconds after this time are dropped. A
        /// click 0.15 s after load does nothing, while one at 0.25 s proceeds.
        /// </summary>
        private DateTime lastShowAllowed = DateTime.Now;

        public UpgradeConfigurationDialog2(bool warnOnOverwrite)
        {
            InitializeComponent();

            // Painting the dividers with the panel color overrides the designer color, so they act
            // as blank 6-pixel gaps between buttons.
            c_lblButtonDivider1.BackColor = ButtonPanel.BackColor;
            c_lblButtonDivider2.BackColor = ButtonPanel.BackColor;
            // Cancel is visible only when warnOnOverwrite is true; without it, one of the three
            // actions must complete before the dialog can close.
            c_btnCancel.Visible = warnOnOverwrite;

            ConnectToHelp("GhostDoc.chm", "Html\\Reference\\HowToAndFaq\\howToImportExportConfigurations.htm", true);
        }

        [DefaultValue(null)]
        public RuleConfigurationFile SourceConfiguration
        {
            get { return oldConfiguration; }
            set { oldConfiguration = value; }
        }

        [DefaultValue(null)]
        public RuleConfigurationFile TargetConfiguration
        {
            get { return newConfiguration; }
            set { newConfiguration = value; }
        }

        private void InitializeComponent()
        {
            c_btnImport = new Button();
            c_btnUpgrade = new Button();
            c_btnCancel = new Button();
            c_lblButtonDivider2 = new Label();
            c_btnCreate = new Button();
            c_lblButtonDivider1 = new Label();
            c_lnkWhatIsARule = new LinkLabel();
            ButtonPanel.SuspendLayout();
            SuspendLayout();
            //
            // ButtonPanel
            //
            ButtonPanel.Controls.Add(c_lnkWhatIsARule);
            ButtonPanel.Controls.Add(c_btnUpgrade);
            ButtonPanel.Controls.Add(c_lblButtonDivider1);
            ButtonPanel.Controls.Add(c_btnCreate);
            ButtonPanel.Controls.Add(c_lblButtonDivider2);
            ButtonPanel.Controls.Add(c_btnImport);
            ButtonPanel.Controls.Add(c_btnCancel);
            ButtonPanel.DockPadding.Bottom = 6;
            ButtonPanel.DockPadding.Left = 6;
            ButtonPanel.DockPadding.Right = 6;
            ButtonPanel.DockPadding.Top = 6;
            ButtonPanel.Location = new Point(0, 337);
            ButtonPanel.Name = "ButtonPanel";
            ButtonPanel.Size = new Size(524, 35);
            //
            // WorkspacePanel
            //
            WorkspacePanel.DockPadding.Bottom = 12;
            WorkspacePanel.DockPadding.Left = 30;
            WorkspacePanel.DockPadding.Right = 30;
            WorkspacePanel.DockPadding.Top = 20;
            WorkspacePanel.Name = "WorkspacePanel";
            WorkspacePanel.Size = new Size(524, 298);
            //
            // c_btnCancel
            //
            c_btnCancel.DialogResult = DialogResult.Abort;
            c_btnCancel.Dock = DockStyle.Left;
            c_btnCancel.Location = new Point(6, 6);
            c_btnCancel.Name = "c_btnCancel";
            c_btnCancel.TabIndex = 2;
            c_btnCancel.Text = "Cancel";
            c_btnCancel.UseVisualStyleBackColor = true;
            c_btnCancel.Click += new EventHandler(OnCancelClick);
            //
            // c_btnImport
            //
            c_btnImport.DialogResult = DialogResult.None;
            c_btnImport.Dock = DockStyle.Right;
            c_btnImport.Location = new Point(443, 6);
            c_btnImport.Name = "c_btnImport";
            c_btnImport.TabIndex = 2;
            c_btnImport.Text = "&Import";
            c_btnImport.UseVisualStyleBackColor = true;
            c_btnImport.Click += new EventHandler(OnImportFileClick);
            //
            // c_btnUpgrade
            //
            c_btnUpgrade.DialogResult = DialogResult.None;
            c_btnUpgrade.Dock = DockStyle.Right;
            c_btnUpgrade.Location = new Point(281, 6);
            c_btnUpgrade.Name = "c_btnUpgrade";
            c_btnUpgrade.TabIndex = 0;
            c_btnUpgrade.Text = "&Upgrade";
            c_btnUpgrade.UseVisualStyleBackColor = true;
            c_btnUpgrade.Click += new EventHandler(OnUpgradeClick);
            //
            // c_lblButtonDivider2
            //
            c_lblButtonDivider2.BackColor = Color.FromArgb(255, 224, 192);
            c_lblButtonDivider2.Dock = DockStyle.Right;
            c_lblButtonDivider2.Location = new Point(437, 6);
            c_lblButtonDivider2.Name = "c_lblButtonDivider2";
            c_lblButtonDivider2.Size = new Size(6, 23);
            c_lblButtonDivider2.TabIndex = 7;
            //
            // c_btnCreate
            //
            c_btnCreate.DialogResult = DialogResult.OK;
            c_btnCreate.Dock = DockStyle.Right;
            c_btnCreate.Location = new Point(362, 6);
            c_btnCreate.Name = "c_btnCreate";
            c_btnCreate.TabIndex = 1;
            c_btnCreate.Text = "&Create";
            c_btnCreate.UseVisualStyleBackColor = true;
            c_btnCreate.Click += new EventHandler(OnCreateClick);
            //
            // c_lblButtonDivider1
            //
            c_lblButtonDivider1.BackColor = Color.FromArgb(255, 224, 192);
            c_lblButtonDivider1.Dock = DockStyle.Right;
            c_lblButtonDivider1.Location = new Point(356, 6);
            c_lblButtonDivider1.Name = "c_lblButtonDivider1";
            c_lblButtonDivider1.Size = new Size(6, 23);
            c_lblButtonDivider1.TabIndex = 9;
            //
            // c_lnkWhatIsARule
            //
            c_lnkWhatIsARule.Dock = DockStyle.Left;
            c_lnkWhatIsARule.Location = new Point(6, 6);
            c_lnkWhatIsARule.Name = "c_lnkWhatIsARule";
            c_lnkWhatIsARule.TabIndex = 10;
            c_lnkWhatIsARule.TabStop = true;
            c_lnkWhatIsARule.Text = "What is a rule?";
            c_lnkWhatIsARule.TextAlign = ContentAlignment.MiddleLeft;
            c_lnkWhatIsARule.LinkClicked += new LinkLabelLinkClickedEventHandler(OnWhatIsARuleLinkClicked);
            //
            // UpgradeConfigurationDialog
            //
            AcceptButton = c_btnUpgrade;
            CancelButton = c_btnCancel;
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(524, 372);
            ControlBox = false;
            StartPosition = FormStartPosition.CenterParent;
            HeaderText = "Completing Setup...";
            Name = "UpgradeConfigurationDialog";
            RtfResourceName = UiResources.UpgradeConfigurationDialog;
            ButtonPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// The flag must be set before Close, or OnClosing would cancel the close.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e)
        {
            exitOnSuccess = true;
            Close();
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

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            lastShowAllowed = DateTime.Now;

            // Puts the help button and then the link after Import in the tab order, so they come
            // after every action button.
            SetHelpButtonTabIndex(c_btnImport.TabIndex + 1);
            c_lnkWhatIsARule.TabIndex = c_btnImport.TabIndex + 2;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (e.Cancel)
            {
                return;
            }

            // With ControlBox false, this blocks every close, including ones from a button's
            // DialogResult, until exitOnSuccess is true.
            if (!exitOnSuccess)
            {
                e.Cancel = true;
            }
        }

        private void OnImportFileClick(object sender, EventArgs e)
        {
            TimeSpan timeElapsed = DateTime.Now - lastShowAllowed;

            // A click arriving right after the dialog loads is ignored rather than starting an
            // action.
            if (timeElapsed.TotalSeconds < 0.2)
            {
                return;
            }

            // On failure or cancel the dialog stays open so the user can choose again.
            if (TryImportFile())
            {
                Close();
            }
        }

        private void OnUpgradeClick(object sender, EventArgs e)
        {
            TimeSpan timeElapsed = DateTime.Now - lastShowAllowed;

            if (timeElapsed.TotalSeconds < 0.2)
            {
                return;
            }

            if (TryUpgradeFile())
            {
                Close();
            }
        }

        /// <summary>
        /// Because this button has DialogResult OK, the form still tries to close after a guarded
        /// or failed click, and OnClosing cancels that unless exitOnSuccess is already true.
        /// </summary>
        private void OnCreateClick(object sender, EventArgs e)
        {
            TimeSpan timeElapsed = DateTime.Now - lastShowAllowed;

            if (timeElapsed.TotalSeconds < 0.2)
            {
                return;
            }

            if (TryCreate())
            {
                Close();
            }
        }

        private void OnWhatIsARuleLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the rules page as secondary help, beside the main help topic set in the
            // constructor.
            ShowSecondaryHelp("Html\\Reference\\Rules\\rules.htm");
        }

        private bool ValidateConfiguration(RuleConfigurationFile x)
        {
            return ValidateConfiguration(x, null);
        }

        /// <summary>
        /// Loads x in place, from path when given or else from its own FilePath, and returns false
        /// after showing an error box if the load throws.
        /// </summary>
        private bool ValidateConfiguration(RuleConfigurationFile x, string path)
        {
            // When path is null, the file is loaded from the configuration's own FilePath.
            string file = path ?? x.FilePath;

            bool success = true;

            try
            {
                if (path == null)
                {
                    x.Load();
                }
                else
                {
                    x.LoadFrom(path);
                }
            }
            catch (FileFormatException ex)
            {
                // Format errors get their own message, so this catch must stay before the general
                // Exception catch.
                MessageBox.Show(this, String.Format("Error in file format of \"{0}\":{1}{2}",
                                                    file, Environment.NewLine, ex.Message),
                                versionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                success = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, String.Format("Error reading \"{0}\":{1}{2}",
                                                    file, Environment.NewLine, ex.Message),
                                versionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                success = false;
            }

            return success;
        }

        /// <summary>
        /// Saves TargetConfiguration, asking Abort/Retry/Ignore on each failure; the return value
        /// is also left in exitOnSuccess for OnClosing.
        /// </summary>
        private bool SaveNewConfig()
        {
            exitOnSuccess = false;

            bool retry = true;

            while (retry)
            {
                try
                {
                    TargetConfiguration.Save();

                    retry = false;
                    exitOnSuccess = true;
                }
                catch (Exception ex)
                {
                    DialogResult choice = MessageBox.Show("The configuration file cannot be saved:" + Environment.NewLine + ex.Message,
                                                          versionIndependentName, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);

                    // Retry matches no case, so retry stays true and the save is tried again.
                    switch (choice)
                    {
                        case DialogResult.Abort:
                            retry = false;
                            break;

                        case DialogResult.Ignore:
                            // Ignore counts as success and lets the dialog close even though
                            // nothing was written.
                            exitOnSuccess = true;
                            retry = false;
                            break;
                    }
                }
            }

            return exitOnSuccess;
        }

        private bool TryImportFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
            // Existence is not checked here; a missing file surfaces later as a read error from
            // ValidateConfiguration.
            dialog.CheckFileExists = false;
            dialog.CheckPathExists = true;
            dialog.DereferenceLinks = true;
            dialog.Multiselect = false;

            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            // Flushed before the chosen file is loaded.
            GhostDoc.Instance.FlushConfigurationCache();

            Cursor = Cursors.WaitCursor;

            RuleConfigurationFile importConfiguration = new RuleConfigurationFile(dialog.FileName);
            importConfiguration.ReadOnly = false;

            if (!ValidateConfiguration(importConfiguration))
            {
                // The wait cursor must be cleared on every early return.
                Cursor = Cursors.Default;
                return false;
            }

            // The target is reset to defaults before the ImportDialog receives it as DefaultRules
            // alongside the imported rules.
            ConfigurationInitializer.CreateDefault(TargetConfiguration.Configuration);

            using (ImportDialog importDialog = new ImportDialog())
            {
                // Cursor is restored before the modal dialog shows so the user is not left with a
                // wait cursor.
                Cursor = Cursors.Default;

                importDialog.CurrentRules = importConfiguration.Configuration;
                importDialog.DefaultRules = TargetConfiguration.Configuration;

                if (importDialog.ShowDialog(this) == DialogResult.Cancel)
                {
                    // Cancelling here returns before the save, so the defaulted target is not
                    // written.
                    return false;
                }
            }

            // Flushed again after the ImportDialog closes and before the target is saved.
            GhostDoc.Instance.FlushConfigurationCache();

            return SaveNewConfig();
        }

        /// <summary>
        /// Same flow as TryImportFile, but the source is SourceConfiguration loaded from its own
        /// path, and the ImportDialog is shown with Purpose set On.
        /// </summary>
        private bool TryUpgradeFile()
        {
            Cursor = Cursors.WaitCursor;

            // ReadOnly is cleared before the configuration is loaded.
            SourceConfiguration.ReadOnly = false;

            if (!ValidateConfiguration(SourceConfiguration))
            {
                Cursor = Cursors.Default;
                return false;
            }

            ConfigurationInitializer.CreateDefault(TargetConfiguration.Configuration);

            using (ImportDialog dialog = new ImportDialog())
            {
                dialog.Purpose = ToggleState.On;
                dialog.CurrentRules = SourceConfiguration.Configuration;
                dialog.DefaultRules = TargetConfiguration.Configuration;

                Cursor = Cursors.Default;

                if (dialog.ShowDialog(this) == DialogResult.Cancel)
                {
                    return false;
                }
            }
            GhostDoc.Instance.FlushConfigurationCache();

            return SaveNewConfig();
        }

        /// <summary>
        /// No source is read; the target is filled with defaults and saved directly.
        /// </summary>
        private bool TryCreate()
        {
            ConfigurationInitializer.CreateDefault(TargetConfiguration.Configuration);

            return SaveNewConfig();
        }
    }
}
