using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TalreLio.GhostDoc.Gui;

namespace DocumentationMaintenance
{
    partial class ProxyOptionsPage
    {
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.c_lblTrueAsText = new System.Windows.Forms.Label();
            this.c_grpMacros = new System.Windows.Forms.GroupBox();
            this.c_grpUpdate = new System.Windows.Forms.GroupBox();
            this._macrosUpdatePanel = new System.Windows.Forms.Panel();
            this._dividerPanel = new System.Windows.Forms.Panel();
            this.c_cmbNullAsText = new System.Windows.Forms.ComboBox();
            this.c_lblNullAsText = new System.Windows.Forms.Label();
            this.c_cmbFalseAsText = new System.Windows.Forms.ComboBox();
            this.c_lblFalseAsText = new System.Windows.Forms.Label();
            this.c_cmbTrueAsText = new System.Windows.Forms.ComboBox();
            this.c_grpCustomText = new System.Windows.Forms.GroupBox();
            this.c_btnEditCustomText = new System.Windows.Forms.Button();
            this.c_txtCustomText = new PlainTextBox();
            this.c_errOptions = new System.Windows.Forms.ErrorProvider(this.components);
            this.c_grpShortcut = new System.Windows.Forms.GroupBox();
            this.c_btnAssign = new System.Windows.Forms.Button();
            this.c_cmbHotkey = new System.Windows.Forms.ComboBox();
            this.c_lblHotkey = new System.Windows.Forms.Label();
            this.c_grpConfigurationPath = new System.Windows.Forms.GroupBox();
            this.c_grpMisc = new System.Windows.Forms.GroupBox();
            this.c_chkKeepSingleLine = new System.Windows.Forms.CheckBox();
            this.c_lblChars = new System.Windows.Forms.Label();
            this.c_numMaxLineChars = new System.Windows.Forms.NumericUpDown();
            this.c_fbdBrowseFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.c_txtConfigurationFolderPath = new System.Windows.Forms.TextBox();
            this.c_btnBrowse = new System.Windows.Forms.Button();
            this.c_hlpOptions = new System.Windows.Forms.HelpProvider();
            this.c_chkCheckUpdatesOnStartup = new System.Windows.Forms.CheckBox();
            this.c_lblCheckUpdates = new System.Windows.Forms.Label();
            this.c_cmbCheckUpdates = new System.Windows.Forms.ComboBox();
            this.c_btnUpdateNow = new System.Windows.Forms.Button();
            this.c_grpProxy = new System.Windows.Forms.GroupBox();
            this.c_rdoDetectProxy = new System.Windows.Forms.RadioButton();
            this.c_rdoCustomProxy = new System.Windows.Forms.RadioButton();
            this.c_grpProxyMethods = new System.Windows.Forms.GroupBox();
            this.c_txtPassword = new System.Windows.Forms.TextBox();
            this.c_lblPassword = new System.Windows.Forms.Label();
            this.c_txtUsername = new System.Windows.Forms.TextBox();
            this.c_lblUsername = new System.Windows.Forms.Label();
            this.c_chkProxy = new System.Windows.Forms.CheckBox();
            this.c_txtPort = new System.Windows.Forms.TextBox();
            this.c_lblPort = new System.Windows.Forms.Label();
            this.c_txtHostAddress = new System.Windows.Forms.TextBox();
            this.c_lblHost = new System.Windows.Forms.Label();
            this.c_lblInfo = new System.Windows.Forms.Label();
            this.c_btnTest = new System.Windows.Forms.Button();
            this.c_grpProxyMethods.SuspendLayout();
            this.WorkspacePanel.SuspendLayout();
            this.c_grpMacros.SuspendLayout();
            this.c_grpUpdate.SuspendLayout();
            this.c_grpCustomText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c_errOptions)).BeginInit();
            this.c_grpShortcut.SuspendLayout();
            this.c_grpConfigurationPath.SuspendLayout();
            this.c_grpMisc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c_numMaxLineChars)).BeginInit();
            this.SuspendLayout();
            // 
            // WorkspacePanel
            // 
            this.WorkspacePanel.Controls.Add(this.c_grpProxy);
            this.WorkspacePanel.Controls.Add(this.c_grpMisc);
            this.WorkspacePanel.Controls.Add(this.c_grpConfigurationPath);
            this.WorkspacePanel.Controls.Add(this.c_grpCustomText);
            this.WorkspacePanel.Controls.Add(this._macrosUpdatePanel);
            this.WorkspacePanel.Controls.Add(this.c_grpShortcut);
            this.WorkspacePanel.Padding = new System.Windows.Forms.Padding(8, 2, 6, 0);
            this.WorkspacePanel.Size = new System.Drawing.Size(300, 383);
            // 
            // c_lblTrueAsText
            // 
            this.c_lblTrueAsText.Location = new System.Drawing.Point(8, 24);
            this.c_lblTrueAsText.Name = "c_lblTrueAsText";
            this.c_lblTrueAsText.Size = new System.Drawing.Size(64, 20);
            this.c_lblTrueAsText.TabIndex = 6;
            this.c_lblTrueAsText.Text = "$(True)  =";
            this.c_lblTrueAsText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // c_grpMacros
            // 
            this.c_grpMacros.Controls.Add(this.c_cmbNullAsText);
            this.c_grpMacros.Controls.Add(this.c_lblNullAsText);
            this.c_grpMacros.Controls.Add(this.c_cmbFalseAsText);
            this.c_grpMacros.Controls.Add(this.c_lblFalseAsText);
            this.c_grpMacros.Controls.Add(this.c_cmbTrueAsText);
            this.c_grpMacros.Controls.Add(this.c_lblTrueAsText);
            this.c_grpMacros.Dock = System.Windows.Forms.DockStyle.Left;
            this.c_grpMacros.Location = new System.Drawing.Point(8, 78);
            this.c_grpMacros.Name = "c_grpMacros";
            this.c_grpMacros.Size = new System.Drawing.Size(252, 128);
            this.c_grpMacros.TabIndex = 5;
            this.c_grpMacros.TabStop = false;
            this.c_grpMacros.Text = "Macros";
            // 
            // c_grpUpdate
            // 
            this.c_grpUpdate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_grpUpdate.Location = new System.Drawing.Point(260, 78);
            this.c_grpUpdate.Name = "c_grpUpdate";
            this.c_grpUpdate.Size = new System.Drawing.Size(250, 128);
            this.c_grpUpdate.TabIndex = 6;
            this.c_grpUpdate.TabStop = false;
            this.c_grpUpdate.Text = "Auto Update";
            this.c_grpUpdate.Controls.Add(this.c_chkCheckUpdatesOnStartup);
            this.c_grpUpdate.Controls.Add(this.c_lblCheckUpdates);
            this.c_grpUpdate.Controls.Add(this.c_cmbCheckUpdates);
            this.c_grpUpdate.Controls.Add(this.c_btnUpdateNow);
            // 
            // c_chkCheckUpdatesOnStartup
            // 
            this.c_chkCheckUpdatesOnStartup.AutoSize = true;
            this.c_chkCheckUpdatesOnStartup.Location = new System.Drawing.Point(8, 28);
            this.c_chkCheckUpdatesOnStartup.Name = "CheckNewVersionCheckBox";
            this.c_chkCheckUpdatesOnStartup.Size = new System.Drawing.Size(300, 22);
            this.c_chkCheckUpdatesOnStartup.TabIndex = 6;
            this.c_chkCheckUpdatesOnStartup.Text = "&Check for new version of " + TalreLio.Core.Constants.ApplicationShortName;
            this.c_chkCheckUpdatesOnStartup.CheckedChanged += new System.EventHandler(this.c_btnUpdateNow_Click);
            // 
            // c_lblCheckUpdates
            // 
            this.c_lblCheckUpdates.AutoSize = true;
            this.c_lblCheckUpdates.Location = new System.Drawing.Point(8, 56);
            this.c_lblCheckUpdates.Name = "CheckUpdatesLabel";
            this.c_lblCheckUpdates.Size = new System.Drawing.Size(128, 22);
            this.c_lblCheckUpdates.TabIndex = 7;
            this.c_lblCheckUpdates.Text = "Frequency:";
            // 
            // c_cmbCheckUpdates
            // 
            this.c_cmbCheckUpdates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.c_cmbCheckUpdates.Items.AddRange(new object[] {
            "Every Week",
            "Every Month",
            "Manual"});
            this.c_cmbCheckUpdates.Location = new System.Drawing.Point(110, 52);
            this.c_cmbCheckUpdates.Name = "CheckUpdatesComboBox";
            this.c_cmbCheckUpdates.Size = new System.Drawing.Size(100, 21);
            this.c_cmbCheckUpdates.TabIndex = 8;
            this.c_cmbCheckUpdates.SelectedIndexChanged += new System.EventHandler(this.c_btnUpdateNow_Click);
            // 
            // c_btnUpdateNow
            // 
            this.c_btnUpdateNow.Location = new System.Drawing.Point(8, 88);
            this.c_btnUpdateNow.Name = "UpdateNowButton";
            this.c_btnUpdateNow.Size = new System.Drawing.Size(94, 25);
            this.c_btnUpdateNow.TabIndex = 9;
            this.c_btnUpdateNow.Text = "Check &Now";
            this.c_btnUpdateNow.Click += new System.EventHandler(this.c_btnCheckUpdates_Click);
            // 
            // _dividerPanel
            // 
            this._dividerPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this._dividerPanel.Location = new System.Drawing.Point(260, 78);
            this._dividerPanel.Name = "_dividerPanel";
            this._dividerPanel.Size = new System.Drawing.Size(7, 128);
            this._dividerPanel.Visible = false;
            // 
            // _macrosUpdatePanel
            // 
            this._macrosUpdatePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._macrosUpdatePanel.Location = new System.Drawing.Point(260, 78);
            this._macrosUpdatePanel.Name = "_macrosUpdatePanel";
            this._macrosUpdatePanel.Size = new System.Drawing.Size(250, 128);
            this._macrosUpdatePanel.TabIndex = 5;
            this._macrosUpdatePanel.Visible = false;
            this._macrosUpdatePanel.Controls.Add(this.c_grpUpdate);
            this._macrosUpdatePanel.Controls.Add(this._dividerPanel);
            this._macrosUpdatePanel.Controls.Add(this.c_grpMacros);
            // 
            // c_cmbNullAsText
            // 
            this.c_cmbNullAsText.Items.AddRange(new object[] {
            "<c>null</c>",
            "<see langword=\"null\" />",
            "\"null\"",
            "null"});
            this.c_cmbNullAsText.Location = new System.Drawing.Point(72, 89);
            this.c_cmbNullAsText.Name = "c_cmbNullAsText";
            this.c_cmbNullAsText.Size = new System.Drawing.Size(152, 21);
            this.c_cmbNullAsText.TabIndex = 10;
            this.c_cmbNullAsText.TextChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // c_lblNullAsText
            // 
            this.c_lblNullAsText.Location = new System.Drawing.Point(8, 88);
            this.c_lblNullAsText.Name = "c_lblNullAsText";
            this.c_lblNullAsText.Size = new System.Drawing.Size(64, 20);
            this.c_lblNullAsText.TabIndex = 9;
            this.c_lblNullAsText.Text = "$(Null)  =";
            this.c_lblNullAsText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // c_cmbFalseAsText
            // 
            this.c_cmbFalseAsText.Items.AddRange(new object[] {
            "<c>false</c>",
            "<see langword=\"false\" />",
            "\"false\"",
            "false"});
            this.c_cmbFalseAsText.Location = new System.Drawing.Point(72, 57);
            this.c_cmbFalseAsText.Name = "c_cmbFalseAsText";
            this.c_cmbFalseAsText.Size = new System.Drawing.Size(152, 21);
            this.c_cmbFalseAsText.TabIndex = 8;
            this.c_cmbFalseAsText.TextChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // c_lblFalseAsText
            // 
            this.c_lblFalseAsText.Location = new System.Drawing.Point(8, 56);
            this.c_lblFalseAsText.Name = "c_lblFalseAsText";
            this.c_lblFalseAsText.Size = new System.Drawing.Size(64, 20);
            this.c_lblFalseAsText.TabIndex = 7;
            this.c_lblFalseAsText.Text = "$(False)  =";
            this.c_lblFalseAsText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // c_cmbTrueAsText
            // 
            this.c_cmbTrueAsText.Items.AddRange(new object[] {
            "<c>true</c>",
            "<see langword=\"true\" />",
            "\"true\"",
            "true"});
            this.c_cmbTrueAsText.Location = new System.Drawing.Point(72, 25);
            this.c_cmbTrueAsText.Name = "c_cmbTrueAsText";
            this.c_cmbTrueAsText.Size = new System.Drawing.Size(152, 21);
            this.c_cmbTrueAsText.TabIndex = 6;
            this.c_cmbTrueAsText.TextChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // c_grpCustomText
            // 
            this.c_grpCustomText.Controls.Add(this.c_btnEditCustomText);
            this.c_grpCustomText.Controls.Add(this.c_txtCustomText);
            this.c_grpCustomText.Dock = System.Windows.Forms.DockStyle.Top;
            this.c_grpCustomText.Location = new System.Drawing.Point(8, 206);
            this.c_grpCustomText.Name = "c_grpCustomText";
            this.c_grpCustomText.Size = new System.Drawing.Size(286, 98);
            this.c_grpCustomText.TabIndex = 11;
            this.c_grpCustomText.TabStop = false;
            this.c_grpCustomText.Text = "Custom text";
            // 
            // c_btnEditCustomText
            // 
            this.c_btnEditCustomText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.c_btnEditCustomText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.c_btnEditCustomText.Location = new System.Drawing.Point(252, 66);
            this.c_btnEditCustomText.Name = "c_btnEditCustomText";
            this.c_btnEditCustomText.Size = new System.Drawing.Size(26, 20);
            this.c_btnEditCustomText.TabIndex = 13;
            this.c_btnEditCustomText.Text = "...";
            this.c_btnEditCustomText.UseVisualStyleBackColor = true;
            this.c_btnEditCustomText.Click += new System.EventHandler(this.c_btnEditCustomText_Click);
            // 
            // c_txtCustomText
            // 
            this.c_txtCustomText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.c_txtCustomText.Location = new System.Drawing.Point(8, 20);
            this.c_txtCustomText.Name = "c_txtCustomText";
            this.c_txtCustomText.Size = new System.Drawing.Size(240, 66);
            this.c_txtCustomText.TabIndex = 12;
            this.c_txtCustomText.Text = "";
            this.c_txtCustomText.WordWrap = false;
            this.c_txtCustomText.TextChanged += new System.EventHandler(this.c_txtCustomText_TextChanged);
            // 
            // c_errOptions
            // 
            this.c_errOptions.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.c_errOptions.ContainerControl = this;
            // 
            // c_grpShortcut
            // 
            this.c_grpShortcut.Controls.Add(this.c_btnAssign);
            this.c_grpShortcut.Controls.Add(this.c_cmbHotkey);
            this.c_grpShortcut.Controls.Add(this.c_lblHotkey);
            this.c_grpShortcut.Dock = System.Windows.Forms.DockStyle.Top;
            this.c_grpShortcut.Location = new System.Drawing.Point(8, 18);
            this.c_grpShortcut.Name = "c_grpShortcut";
            this.c_grpShortcut.Size = new System.Drawing.Size(286, 64);
            this.c_grpShortcut.TabIndex = 1;
            this.c_grpShortcut.TabStop = false;
            this.c_grpShortcut.Text = "Shortcut";
            // 
            // c_btnAssign
            // 
            this.c_btnAssign.Location = new System.Drawing.Point(198, 24);
            this.c_btnAssign.Name = "AssignButton";
            this.c_btnAssign.Size = new System.Drawing.Size(75, 23);
            this.c_btnAssign.TabIndex = 4;
            this.c_btnAssign.Text = "&Assign";
            this.c_btnAssign.UseVisualStyleBackColor = true;
            this.c_btnAssign.Click += new System.EventHandler(this.c_btnAssign_Click);
            // 
            // c_cmbHotkey
            // 
            this.c_cmbHotkey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.c_cmbHotkey.FormattingEnabled = true;
            this.c_cmbHotkey.Items.AddRange(new object[] {
            "Ctrl+Shift+D",
            "Ctrl+Shift+K",
            "Ctrl+Shift+F1",
            "Ctrl+Shift+F2",
            "Ctrl+Shift+F4",
            "Ctrl+Shift+F7",
            "Ctrl+Shift+F8",
            "Ctrl+Shift+0",
            "Ctrl+Shift+3",
            "Ctrl+Shift+4",
            "Ctrl+Shift+5",
            "Ctrl+Shift+6"});
            this.c_cmbHotkey.Location = new System.Drawing.Point(72, 25);
            this.c_cmbHotkey.Name = "HotkeyComboBox";
            this.c_cmbHotkey.Size = new System.Drawing.Size(121, 21);
            this.c_cmbHotkey.TabIndex = 3;
            // 
            // c_lblHotkey
            // 
            this.c_lblHotkey.AutoSize = true;
            this.c_lblHotkey.Location = new System.Drawing.Point(9, 28);
            this.c_lblHotkey.Name = "HotkeyLabel";
            this.c_lblHotkey.Size = new System.Drawing.Size(45, 13);
            this.c_lblHotkey.TabIndex = 2;
            this.c_lblHotkey.Text = "Hotkey:";
            // 
            // c_txtConfigurationFolderPath
            // 
            this.c_txtConfigurationFolderPath.Location = new System.Drawing.Point(8, 25);
            this.c_txtConfigurationFolderPath.Name = "ConfigurationFolderTextBox";
            this.c_txtConfigurationFolderPath.Size = new System.Drawing.Size(336, 22);
            this.c_txtConfigurationFolderPath.TabIndex = 16;
            this.c_txtConfigurationFolderPath.ReadOnly = true;
            this.c_txtConfigurationFolderPath.Text = "";
            this.c_txtConfigurationFolderPath.TextChanged += new System.EventHandler(this.c_txtConfigurationFolderPath_TextChanged);
            // 
            // c_btnBrowse
            // 
            this.c_btnBrowse.Location = new System.Drawing.Point(349, 24);
            this.c_btnBrowse.Name = "BrowseButton";
            this.c_btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.c_btnBrowse.TabIndex = 17;
            this.c_btnBrowse.UseVisualStyleBackColor = true;
            this.c_btnBrowse.Text = "&Browse...";
            this.c_btnBrowse.Click += new System.EventHandler(this.c_btnBrowse_Click);
            // 
            // c_grpConfigurationPath
            // 
            this.c_grpConfigurationPath.Controls.Add(this.c_txtConfigurationFolderPath);
            this.c_grpConfigurationPath.Controls.Add(this.c_btnBrowse);
            this.c_grpConfigurationPath.Dock = System.Windows.Forms.DockStyle.Top;
            this.c_grpConfigurationPath.Location = new System.Drawing.Point(8, 304);
            this.c_grpConfigurationPath.Name = "c_grpConfigurationPath";
            this.c_grpConfigurationPath.Size = new System.Drawing.Size(286, 64);
            this.c_grpConfigurationPath.TabIndex = 15;
            this.c_grpConfigurationPath.TabStop = false;
            this.c_grpConfigurationPath.Text = "Configuration folder path";
            this.c_grpConfigurationPath.Location = new System.Drawing.Point(8, 206);
            // 
            // c_grpMisc
            // 
            this.c_grpMisc.Controls.Add(this.c_chkKeepSingleLine);
            this.c_grpMisc.Controls.Add(this.c_lblChars);
            this.c_grpMisc.Controls.Add(this.c_numMaxLineChars);
            this.c_grpMisc.Dock = System.Windows.Forms.DockStyle.Top;
            this.c_grpMisc.Location = new System.Drawing.Point(8, 368);
            this.c_grpMisc.Name = "c_grpMisc";
            this.c_grpMisc.Size = new System.Drawing.Size(286, 56);
            this.c_grpMisc.TabIndex = 18;
            this.c_grpMisc.TabStop = false;
            this.c_grpMisc.Text = "Other";
            // 
            // c_chkKeepSingleLine
            // 
            this.c_chkKeepSingleLine.AutoSize = true;
            this.c_chkKeepSingleLine.Location = new System.Drawing.Point(8, 24);
            this.c_chkKeepSingleLine.Name = "KeepSingleLineCheckBox";
            this.c_chkKeepSingleLine.Size = new System.Drawing.Size(159, 17);
            this.c_chkKeepSingleLine.TabIndex = 19;
            this.c_chkKeepSingleLine.Text = "Keep single line when under";
            this.c_chkKeepSingleLine.UseVisualStyleBackColor = true;
            this.c_chkKeepSingleLine.CheckedChanged += new System.EventHandler(this.c_chkKeepSingleLine_CheckedChanged);
            // 
            // c_lblChars
            // 
            this.c_lblChars.AutoSize = true;
            this.c_lblChars.Location = new System.Drawing.Point(220, 25);
            this.c_lblChars.Name = "CharactersLabel";
            this.c_lblChars.Size = new System.Drawing.Size(58, 13);
            this.c_lblChars.TabIndex = 21;
            this.c_lblChars.Text = "characters";
            // 
            // c_numMaxLineChars
            // 
            this.c_numMaxLineChars.Enabled = false;
            this.c_numMaxLineChars.Location = new System.Drawing.Point(170, 21);
            this.c_numMaxLineChars.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.c_numMaxLineChars.Name = "MaxLineCharsNumericUpDown";
            this.c_numMaxLineChars.Size = new System.Drawing.Size(39, 21);
            this.c_numMaxLineChars.TabIndex = 20;
            this.c_numMaxLineChars.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            this.c_numMaxLineChars.ValueChanged += new System.EventHandler(this.c_numMaxLineChars_ValueChanged);
            // 
            // c_rdoDetectProxy
            // 
            this.c_rdoDetectProxy.Location = new System.Drawing.Point(9, 18);
            this.c_rdoDetectProxy.Name = "DetectProxyAutomaticallyRadioButton";
            this.c_rdoDetectProxy.Size = new System.Drawing.Size(370, 22);
            this.c_rdoDetectProxy.TabIndex = 23;
            this.c_rdoDetectProxy.Text = "Detect proxy &automatically";
            this.c_rdoDetectProxy.CheckedChanged += new System.EventHandler(this.EnableDisableCustomProxy);
            // 
            // c_rdoCustomProxy
            // 
            this.c_rdoCustomProxy.Location = new System.Drawing.Point(9, 40);
            this.c_rdoCustomProxy.Name = "DetectProxyManuallyRadioButton";
            this.c_rdoCustomProxy.Size = new System.Drawing.Size(370, 22);
            this.c_rdoCustomProxy.TabIndex = 24;
            this.c_rdoCustomProxy.Text = "Use the &following proxy:";
            this.c_rdoCustomProxy.CheckedChanged += new System.EventHandler(this.EnableDisableCustomProxy);
            // 
            // c_lblHost
            // 
            this.c_lblHost.AutoSize = true;
            this.c_lblHost.Location = new System.Drawing.Point(9, 68);
            this.c_lblHost.Name = "HostLabel";
            this.c_lblHost.Size = new System.Drawing.Size(31, 22);
            this.c_lblHost.TabIndex = 25;
            this.c_lblHost.Text = "&Host:";
            // 
            // c_txtHostAddress
            // 
            this.c_txtHostAddress.Location = new System.Drawing.Point(57, 64);
            this.c_txtHostAddress.Name = "HostTextBox";
            this.c_txtHostAddress.Size = new System.Drawing.Size(194, 22);
            this.c_txtHostAddress.TabIndex = 26;
            this.c_txtHostAddress.Text = "";
            this.c_txtHostAddress.TextChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // c_lblPort
            // 
            this.c_lblPort.AutoSize = true;
            this.c_lblPort.Location = new System.Drawing.Point(261, 68);
            this.c_lblPort.Name = "PortLabel";
            this.c_lblPort.Size = new System.Drawing.Size(28, 22);
            this.c_lblPort.TabIndex = 27;
            this.c_lblPort.Text = "P&ort:";
            // 
            // c_txtPort
            // 
            this.c_txtPort.Location = new System.Drawing.Point(306, 64);
            this.c_txtPort.Name = "PortTextBox";
            this.c_txtPort.Size = new System.Drawing.Size(56, 22);
            this.c_txtPort.TabIndex = 28;
            this.c_txtPort.Text = "";
            this.c_txtPort.TextChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // c_chkProxy
            // 
            this.c_chkProxy.Location = new System.Drawing.Point(9, 90);
            this.c_chkProxy.Name = "ProxyCheckBox";
            this.c_chkProxy.Size = new System.Drawing.Size(340, 22);
            this.c_chkProxy.TabIndex = 29;
            this.c_chkProxy.Text = "&Proxy requires Authentication";
            this.c_chkProxy.CheckedChanged += new System.EventHandler(this.Authentication_CheckedChanged);
            // 
            // c_lblUsername
            // 
            this.c_lblUsername.AutoSize = true;
            this.c_lblUsername.Location = new System.Drawing.Point(9, 118);
            this.c_lblUsername.Name = "UserNameLabel";
            this.c_lblUsername.Size = new System.Drawing.Size(58, 21);
            this.c_lblUsername.TabIndex = 30;
            this.c_lblUsername.Text = "Username:";
            // 
            // c_txtUsername
            // 
            this.c_txtUsername.Location = new System.Drawing.Point(75, 114);
            this.c_txtUsername.Name = "UserNameTextBox";
            this.c_txtUsername.Size = new System.Drawing.Size(150, 22);
            this.c_txtUsername.TabIndex = 31;
            this.c_txtUsername.Text = "";
            this.c_txtUsername.TextChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // c_lblPassword
            // 
            this.c_lblPassword.AutoSize = true;
            this.c_lblPassword.Location = new System.Drawing.Point(230, 118);
            this.c_lblPassword.Name = "PasswordLabel";
            this.c_lblPassword.Size = new System.Drawing.Size(55, 21);
            this.c_lblPassword.TabIndex = 32;
            this.c_lblPassword.Text = "Password:";
            // 
            // c_txtPassword
            // 
            this.c_txtPassword.Location = new System.Drawing.Point(290, 114);
            this.c_txtPassword.Name = "PasswordTextBox";
            this.c_txtPassword.Size = new System.Drawing.Size(150, 22);
            this.c_txtPassword.TabIndex = 33;
            this.c_txtPassword.PasswordChar = '*';
            this.c_txtPassword.Text = "";
            this.c_txtPassword.TextChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // c_btnTest
            // 
            this.c_btnTest.Location = new System.Drawing.Point(9, 147);
            this.c_btnTest.Name = "TestButton";
            this.c_btnTest.Size = new System.Drawing.Size(94, 25);
            this.c_btnTest.TabIndex = 34;
            this.c_btnTest.Text = "&Test...";
            this.c_btnTest.Click += new System.EventHandler(this.TestButton_Click);
            // 
            // c_lblInfo
            // 
            this.c_lblInfo.Location = new System.Drawing.Point(120, 146);
            this.c_lblInfo.Name = "InfoLabel";
            this.c_lblInfo.Size = new System.Drawing.Size(330, 35);
            this.c_lblInfo.TabIndex = 35;
            this.c_lblInfo.Text = "Internet connection (and proxy settings) are used when checking for updates. No o" +
                                  "ther information is transmitted over the internet.";
            // 
            // c_grpProxyMethods
            // 
            this.c_grpProxyMethods.Location = new System.Drawing.Point(18, 72);
            this.c_grpProxyMethods.Name = "ProxyGroupBox";
            this.c_grpProxyMethods.Size = new System.Drawing.Size(362, 140);
            this.c_grpProxyMethods.TabIndex = 6;
            this.c_grpProxyMethods.TabStop = false;
            // 
            // c_grpProxy
            // 
            this.c_grpProxy.Dock = System.Windows.Forms.DockStyle.Top;
            this.c_grpProxy.Location = new System.Drawing.Point(8, 274);
            this.c_grpProxy.Name = "c_grpProxy";
            this.c_grpProxy.Size = new System.Drawing.Size(286, 182);
            this.c_grpProxy.TabIndex = 22;
            this.c_grpProxy.TabStop = true;
            this.c_grpProxy.Text = "Proxy settings";
            this.c_grpProxy.Controls.Add(this.c_rdoCustomProxy);
            this.c_grpProxy.Controls.Add(this.c_rdoDetectProxy);
            this.c_grpProxy.Controls.Add(this.c_lblHost);
            this.c_grpProxy.Controls.Add(this.c_txtHostAddress);
            this.c_grpProxy.Controls.Add(this.c_lblPort);
            this.c_grpProxy.Controls.Add(this.c_txtPort);
            this.c_grpProxy.Controls.Add(this.c_chkProxy);
            this.c_grpProxy.Controls.Add(this.c_lblUsername);
            this.c_grpProxy.Controls.Add(this.c_txtUsername);
            this.c_grpProxy.Controls.Add(this.c_lblPassword);
            this.c_grpProxy.Controls.Add(this.c_txtPassword);
            this.c_grpProxy.Controls.Add(this.c_btnTest);
            this.c_grpProxy.Controls.Add(this.c_lblInfo);
            // 
            // ProxyOptionsPage
            // 
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "OptionsPage";
            this.RtfFileName = UiResources.OptionsHelpPro;
            this.Size = new System.Drawing.Size(550, 397);
            this.Load += new System.EventHandler(this.ProxyOptionsPage_Load);
            this.WorkspacePanel.ResumeLayout(false);
            this.c_grpMacros.ResumeLayout(false);
            this.c_grpUpdate.ResumeLayout(false);
            this.c_grpCustomText.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c_errOptions)).EndInit();
            this.c_grpShortcut.ResumeLayout(false);
            this.c_grpShortcut.PerformLayout();
            this.c_grpMisc.ResumeLayout(false);
            this.c_grpMisc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c_numMaxLineChars)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
