/*
 * Lets the user choose how the target rule configuration gets filled: upgrade it from an existing
 * source configuration, import rules from a chosen file, or write plain defaults. The caller must
 * set TargetConfiguration, which every path writes to; setting SourceConfiguration to a non-null
 * value is what enables the Upgrade button. Each button path fills the target through
 * ConfigurationInitializer.CreateDefault. Upgrade and import then show an ImportDialog, and the
 * path ends in SaveConfiguration, which records success in configurationHandled. OnClosing reads
 * that flag: when the dialog closes unhandled and there is no source, it still saves defaults.
 * Button clicks within 0.2 seconds of the form loading are ignored.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;
using Infragistics.Win.Misc;


namespace DocumentationMaintenance
{
    /// <summary>
    /// This dialog asks the user if the configuration file should really be updated
    /// </summary>
    internal class UpgradeConfigurationDialog : Form
    {
        #region GetSetFields
        
        /// <summary>
        /// Gets or sets the current configuration file.
        /// </summary>
        /// <value>
        /// The new current configuration file.
        /// </value>
        [DefaultValue(null)]
        public RuleConfigurationFile SourceConfiguration
        {
            get
            {
                return sourceConfiguration;
            }
            set
            {
                sourceConfiguration = value;
                // Only a non-null value changes the UI; assigning null leaves the button state and
                // text as they were. The resource text is cut before its first '(', so it must
                // contain one, or Substring(0, -1) throws.
                if (sourceConfiguration != null)
                {
                    //enable the "Upgrade" button
                    upgradeButton.Enabled = true;
                    //update the information label
                    customTextRichTextBox.Rtf = UiResources.UpgradeConfigurationDialog.Substring(0, UiResources.UpgradeConfigurationDialog.IndexOf('('));
                }
            }
        }

        /// <summary>
        /// Gets or sets the new configuration file.
        /// </summary>
        /// <value>
        /// The new new configuration file.
        /// </value>
        [DefaultValue(null)]
        public RuleConfigurationFile TargetConfiguration
        {
            get
            {
                return targetConfiguration;
            }
            // No check here; the three button paths dereference this value directly, so it must be
            // set before the dialog is shown.
            set
            {
                targetConfiguration = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Positions and sizes set here are provisional; UpgradeConfigurationDialog_Load and
        /// ApplyDpiScaling replace most of them. Upgrade and Import use DialogResult.None, so the
        /// dialog closes only through their handlers' explicit Close calls. Enter goes to
        /// upgradeButton as AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.customTextRichTextBox = new ReadOnlyRichTextBox();
            this.importButton = new Infragistics.Win.Misc.UltraButton();
            this.upgradeButton = new Infragistics.Win.Misc.UltraButton();
            this.cancelButton = new Infragistics.Win.Misc.UltraButton();
            this.createButton = new Infragistics.Win.Misc.UltraButton();
            this.whatIsARuleLinkLabel = new System.Windows.Forms.LinkLabel();
            this.buttonPanel = new Panel();
            this.workspacePanel = new Panel();
            this.buttonPanelDividerLabel = new Label();
            this.buttonPanel.SuspendLayout();
            this.workspacePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.whatIsARuleLinkLabel);
            this.buttonPanel.Controls.Add(this.upgradeButton);
            this.buttonPanel.Controls.Add(this.createButton);
            this.buttonPanel.Controls.Add(this.importButton);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Location = new System.Drawing.Point(0, 433);
            this.buttonPanel.Name = "ButtonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(792, 44);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.TabIndex = 1;
            // 
            // workspacePanel
            // 
            this.workspacePanel.Controls.Add(this.customTextRichTextBox);
            this.workspacePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workspacePanel.Name = "WorkspacePanel";
            this.workspacePanel.Size = new System.Drawing.Size(792, 194);
            // 
            // customTextRichTextBox
            // 
            this.customTextRichTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.customTextRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.customTextRichTextBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.customTextRichTextBox.Location = new System.Drawing.Point(12, 12);
            this.customTextRichTextBox.Name = "CustomTextRichTextBox";
            this.customTextRichTextBox.Size = new System.Drawing.Size(440, 175);
            this.customTextRichTextBox.TabIndex = 0;
            this.customTextRichTextBox.Text = "";
            // 
            // buttonPanelDividerLabel
            // 
            this.buttonPanelDividerLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.buttonPanelDividerLabel.Location = new System.Drawing.Point(0, 236);
            this.buttonPanelDividerLabel.Name = "ButtonPanelDividerLabel";
            this.buttonPanelDividerLabel.Size = new System.Drawing.Size(464, 2);
            this.buttonPanelDividerLabel.TabIndex = 3;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.cancelButton.Location = new System.Drawing.Point(6, 6);
            this.cancelButton.Name = "CanclButton";
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // importButton
            // 
            this.importButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.importButton.Location = new System.Drawing.Point(443, 6);
            this.importButton.Name = "ImportButton";
            this.importButton.TabIndex = 2;
            this.importButton.Text = "&Import";
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // upgradeButton
            // 
            this.upgradeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.upgradeButton.Location = new System.Drawing.Point(281, 6);
            this.upgradeButton.Name = "UpgradeButton";
            this.upgradeButton.TabIndex = 0;
            this.upgradeButton.Text = "&Upgrade";
            this.upgradeButton.Click += new System.EventHandler(this.upgradeButton_Click);
            // 
            // createButton
            // 
            this.createButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.createButton.Location = new System.Drawing.Point(362, 6);
            this.createButton.Name = "CreateButton";
            this.createButton.TabIndex = 1;
            this.createButton.Text = "&Create";
            this.createButton.Click += new System.EventHandler(this.createButton_Click);
            // 
            // whatIsARuleLinkLabel
            // 
            this.whatIsARuleLinkLabel.Location = new System.Drawing.Point(6, 6);
            this.whatIsARuleLinkLabel.Name = "WhatIsARuleLinkLabel";
            this.whatIsARuleLinkLabel.TabIndex = 10;
            this.whatIsARuleLinkLabel.TabStop = true;
            this.whatIsARuleLinkLabel.Text = "What is a rule?";
            this.whatIsARuleLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.whatIsARuleLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.whatIsARuleLinkLabel_LinkClicked);
            //
            // UpgradeConfigurationDialog
            //
            this.AcceptButton = upgradeButton;
            this.CancelButton = cancelButton;
            this.ClientSize = new System.Drawing.Size(524, 372);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "UpgradeConfigurationDialog";
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.Text = GhostDoc.VersionIndependentName + " - Configuration";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.workspacePanel);
            this.Controls.Add(this.buttonPanelDividerLabel);
            this.Controls.Add(this.buttonPanel);
            this.Load += new System.EventHandler(this.UpgradeConfigurationDialog_Load);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.buttonPanel.ResumeLayout(false);
            this.workspacePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        /// <summary>
        /// Setting the flag before Close makes OnClosing skip writing a default configuration.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // the cancel button is clicked, then don't create/update the user configuration file
            configurationHandled = true;
            Close();
        }


        /// <summary>
        /// Calculates the dpi relative sizes and positions.
        /// </summary>
        public void ApplyDpiScaling()
        {
            // Overrides the 524x372 client size from InitializeComponent; callers invoke this
            // explicitly, since nothing in this class calls it.
            MinimumSize = new Size(ControlScale.DPI(565), ControlScale.DPI(375));
            ClientSize = new Size(ControlScale.DPI(550), ControlScale.DPI(350));
        }


        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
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
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Resetting loadTime here makes the 0.2 second click guard count from when the form is
            // shown rather than from construction. The link label's tab index moves from 10 to
            // importButton.TabIndex + 2, that is 2 + 2 = 4.
            base.OnLoad(e);
            loadTime = DateTime.Now;
            whatIsARuleLinkLabel.TabIndex = (importButton.TabIndex + 2);
        }


        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Closing"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Base handlers run first so any cancellation they make is honoured before anything is
            // written.
            base.OnClosing(e);
            if (e.Cancel) return;
            // the configuration files have not changed
            if ((targetConfiguration == null) || configurationHandled) return;

            // nothing to upgrade: create the default configuration and save it
            if (sourceConfiguration == null)
            {
                // Closing with no source and no explicit choice still leaves a default
                // configuration on disk. With a source present and no choice made, nothing is
                // saved here.
                ConfigurationInitializer.CreateDefault(targetConfiguration.Configuration);

                bool retry = true;
                while (retry)
                {
                    try
                    {
                        targetConfiguration.Save();
                        retry = false;
                    }
                    catch (Exception exception)
                    {
                        // error saving, choose what to do now
                        DialogResult result = MessageBox.Show("The configuration file cannot be saved:" + Environment.NewLine + exception.Message, GhostDoc.VersionIndependentName, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);
                        // Unlike in SaveConfiguration, Abort here cancels the close, so the dialog
                        // stays open. Ignore lets it close without a saved file, and Retry loops
                        // to save again.
                        if (result == DialogResult.Abort) { e.Cancel = true; retry = false; }
                        if (result == DialogResult.Ignore) retry = false;
                    }
                }
            }
        }


        /// <summary>
        /// Runs after docking, so buttonPanel.Width and workspacePanel.Height reflect the real form
        /// size. The text box fills the workspace with a 20-unit margin top-left and 15 right and
        /// bottom.
        /// </summary>
        private void UpgradeConfigurationDialog_Load(object sender, EventArgs e)
        {
            // move the custom text control on the left
            this.customTextRichTextBox.Location = new Point(ControlScale.DPI(20), ControlScale.DPI(20));
            this.customTextRichTextBox.Size = new Size(this.buttonPanel.Width - ControlScale.DPI(15) - this.customTextRichTextBox.Left, this.workspacePanel.Height - this.customTextRichTextBox.Top - ControlScale.DPI(15));

            // move the divider line
            this.buttonPanelDividerLabel.Location = new Point(ControlScale.DPI(6), this.workspacePanel.Height);
            this.buttonPanelDividerLabel.Size = new Size(this.buttonPanel.Width - ControlScale.DPI(15), this.buttonPanelDividerLabel.Height);

            // if the cancel button is shown then place the link label after it
            if (this.cancelButton.Left > 0)
            {
                this.cancelButton.Location = new Point(ControlScale.DPI(10), ControlScale.DPI(10));
                this.whatIsARuleLinkLabel.Location = new Point(this.cancelButton.Left + this.cancelButton.Width + ControlScale.DPI(10), ControlScale.DPI(10));
            }
            else
            {
                this.whatIsARuleLinkLabel.Location = new Point(ControlScale.DPI(10), ControlScale.DPI(10));
            }

            // move the buttons on the right
            this.upgradeButton.Location = new Point(this.buttonPanel.Width - this.importButton.Width - ControlScale.DPI(20) - this.createButton.Width - this.upgradeButton.Width - ControlScale.DPI(8), ControlScale.DPI(10));
            this.createButton.Location = new Point(this.buttonPanel.Width - this.importButton.Width - ControlScale.DPI(10) - this.createButton.Width - ControlScale.DPI(8), ControlScale.DPI(10));
            this.importButton.Location = new Point(this.buttonPanel.Width - this.importButton.Width - ControlScale.DPI(10), ControlScale.DPI(10));
        }


        /// <summary>
        /// The early return guards against a click arriving right after the form appears. The
        /// dialog closes only when the import succeeded; otherwise it stays open for another
        /// choice.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            // calculate the time elapsed since the winow has loaded
            double elapsed = DateTime.Now.Subtract(loadTime).TotalSeconds;
            // if it's less than 0.2 seconds then ignore the click
            if (elapsed < 0.2) return;
            if (ImportConfiguration())
            {
                Close();
            }
        }


        /// <summary>
        /// Same 0.2 second guard as the import handler; closes only when the upgrade was saved or
        /// the save error was ignored.
        /// </summary>
        private void upgradeButton_Click(object sender, EventArgs e)
        {
            // calculate the time elapsed since the winow has loaded
            double elapsed = DateTime.Now.Subtract(loadTime).TotalSeconds;
            // if it's less than 0.2 seconds then ignore the click
            if (elapsed < 0.2) return;
            if (UpgradeConfiguration())
            {
                Close();
            }
        }


        /// <summary>
        /// Same guard; closes only when saving the defaults succeeded or the error was ignored.
        /// </summary>
        private void createButton_Click(object sender, EventArgs e)
        {
            // calculate the time elapsed since the winow has loaded
            double elapsed = DateTime.Now.Subtract(loadTime).TotalSeconds;
            // if it's less than 0.2 seconds then ignore the click
            if (elapsed < 0.2) return;
            if (CreateConfiguration())
            {
                Close();
            }
        }


        private void whatIsARuleLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The help file is looked up beside the executing assembly, and its CodeBase URI
                // is converted to a local path. hh.exe opens the topic through the "file::topic"
                // syntax, with backslashes turned into forward slashes. Any failure is only
                // logged; the user sees no message.
                string helpFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), "GhostDoc.chm");
                ProcessStartInfo startInfo = new ProcessStartInfo("hh.exe", helpFile + "::" + "Html\\Reference\\Rules\\rules.htm".Replace('\\', '/'));
                startInfo.UseShellExecute = true; Process.Start(startInfo);
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
        }


        private bool LoadConfiguration(RuleConfigurationFile configuration)
        {
            // A null file name makes the overload call configuration.Load on the object's own
            // path.
            return LoadConfiguration(configuration, null);
        }


        private bool LoadConfiguration(RuleConfigurationFile configuration, string fileName)
        {
            string displayName = fileName != null ? fileName : configuration.FilePath;
            bool loaded = true;
            try
            {
                // The FileFormatException catch must stay before the general one, which would
                // otherwise take it. Either way the error is shown against displayName and false
                // is returned, so no load exception escapes.
                if (fileName == null) configuration.Load(); else configuration.LoadFrom(fileName);
            }
            catch (FileFormatException formatException)
            {
                MessageBox.Show(this, string.Format("Error in file format of \"{0}\":{1}{2}", displayName, Environment.NewLine, formatException.Message), GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                loaded = false;
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, string.Format("Error reading \"{0}\":{1}{2}", displayName, Environment.NewLine, exception.Message), GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                loaded = false;
            }
            return loaded;
        }


        private bool SaveConfiguration()
        {
            // Clearing the flag first means an Abort leaves it false, so a later unhandled close
            // with no source still triggers the default save in OnClosing.
            configurationHandled = false;

            bool retry = true;
            while (retry)
            {
                try
                {
                    targetConfiguration.Save();
                    retry = false;
                    configurationHandled = true;
                }
                catch (Exception exception)
                {
					// error saving, choose what to do now
                    switch (MessageBox.Show("The configuration file cannot be saved:" + Environment.NewLine + exception.Message, GhostDoc.VersionIndependentName, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error))
                    {
                        case DialogResult.Abort: retry = false; break;
                        // Ignore counts as handled: the method returns true and the dialog closes
                        // without a written file. Retry matches no case and simply loops.
                        case DialogResult.Ignore: configurationHandled = true; retry = false; break;
                    }
                }
            }
            return configurationHandled;
        }


        private bool ImportConfiguration()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
            openFileDialog.Multiselect = false;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.ShowReadOnly = false;

            // Returns false when the file dialog is cancelled, leaving this dialog open.
            if (openFileDialog.ShowDialog() != DialogResult.OK) return false;

            // Processes pending messages so the area under the closed file dialog repaints before
            // the wait cursor appears.
            Application.DoEvents();
            Cursor = Cursors.WaitCursor;

			// check the new configuration file
            RuleConfigurationFile importedConfiguration = new RuleConfigurationFile(openFileDialog.FileName);
            // The imported file is only read, never written; its rules reach disk only through the
            // target configuration saved at the end.
            if (!LoadConfiguration(importedConfiguration)) return false;

            // The target is reset to defaults so ImportDialog compares the imported rules against
            // a fresh default set.
            ConfigurationInitializer.CreateDefault(targetConfiguration.Configuration);

            // open a compare dialog
            ImportDialog importDialog = new ImportDialog();
            try
            {
                Cursor = Cursors.Default;
                importDialog.CurrentRules = importedConfiguration.Configuration;
                importDialog.DefaultRules = targetConfiguration.Configuration;
                if (importDialog.ShowDialog(this) == DialogResult.Cancel) return false;
            }
            finally
            {
                importDialog.Dispose();
            }

            Application.DoEvents();
            // Only reached when ImportDialog returned something other than Cancel.
            return SaveConfiguration();
        }


        private bool UpgradeConfiguration()
        {
            Cursor = Cursors.WaitCursor;

            // Relies on sourceConfiguration being non-null, which holds because the Upgrade button
            // is enabled only by the SourceConfiguration setter.
            if (!LoadConfiguration(sourceConfiguration)) return false;

            ConfigurationInitializer.CreateDefault(targetConfiguration.Configuration);

            // open a compare dialog
            ImportDialog importDialog = new ImportDialog();
            try
            {
                // Purpose is set only on this path; ImportConfiguration leaves it at the
                // ImportDialog default.
                importDialog.Purpose = ToggleState.On;
                importDialog.CurrentRules = sourceConfiguration.Configuration;
                importDialog.DefaultRules = targetConfiguration.Configuration;
                Cursor = Cursors.Default;
                if (importDialog.ShowDialog(this) == DialogResult.Cancel) return false;
            }
            finally
            {
                importDialog.Dispose();
            }

            Application.DoEvents();
            return SaveConfiguration();
        }


        private bool CreateConfiguration()
        {
            // No comparison step; the target is overwritten with defaults and saved directly.
            ConfigurationInitializer.CreateDefault(targetConfiguration.Configuration);
            return SaveConfiguration();
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Null means there is nothing to upgrade; in that case OnClosing saves defaults if no
        /// button path has handled the configuration.
        /// </summary>
        private RuleConfigurationFile sourceConfiguration = null;
        private RuleConfigurationFile targetConfiguration = null;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// True once the target was saved, its save error was ignored, or Cancel was pressed;
        /// OnClosing skips all work when it is set.
        /// </summary>
        private bool configurationHandled = false;
        private ReadOnlyRichTextBox customTextRichTextBox;
        private UltraButton importButton;
        private UltraButton upgradeButton;
        private UltraButton cancelButton;
        private UltraButton createButton;
        private LinkLabel whatIsARuleLinkLabel;
        private Panel buttonPanel;
        private Panel workspacePanel;
        private Label buttonPanelDividerLabel;
        /// <summary>
        /// Starts at construction time and is reset in OnLoad; the three button handlers measure
        /// the 0.2 second guard against it.
        /// </summary>
        private DateTime loadTime = DateTime.Now;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeConfigurationDialog"/> class.
        /// </summary>
        public UpgradeConfigurationDialog(bool initializing)
        {
            this.InitializeComponent();

            // resources
            this.Icon = VsPackage.IconResource400;
            // Initial text comes from the initialize resource and is replaced by the upgrade text
            // once a source configuration is assigned. As in the setter, the resource must contain
            // '('.
            this.customTextRichTextBox.Rtf = UiResources.InitializeConfigurationDialog.Substring(0, UiResources.InitializeConfigurationDialog.IndexOf('('));
            // Stays disabled until SourceConfiguration is set to a non-null value.
            this.upgradeButton.Enabled = false;

            // if not initializing then hide the cancel button
            if (!initializing)
            {
                // Moving the button off-screen, not only hiding it, is what the Load handler's
                // Left > 0 test detects to put the link label at the left edge.
                this.cancelButton.Location = new Point(-100, -100);
                this.cancelButton.Visible = false;
            }
        }
        #endregion Constructors
    }
}
