/*
 * Backs an options page for documentation-text settings: the text used for the $(True), $(False)
 * and $(Null) macros, a custom text template, a single-line length threshold, a configuration
 * folder, update-check settings and a hotkey for a command. LoadSettings copies values from the
 * Options object and a property service into the controls, and ApplySettings writes them back.
 * While LoadSettings runs, the _loading flag stops the change handlers from raising
 * OnSettingsChanged. The host must set Options and Dte first: LoadSettings fills no control while
 * Options is null, and hotkey assignment and the folder change both go through Dte.
 */
namespace DocComments {
    
    
    /// <summary>
    /// An options page for modifying GhostDoc options.
    /// </summary>
    internal class OptionsPage : OptionsPageBase {
        
        /// <summary>
        /// Host environment object, used to rebind the command's hotkey and, through QueryService,
        /// to reach the shell; when null, Assign only shows the binding-not-created message.
        /// </summary>
        private EnvDTE._DTE _dte;
        /// <summary>
        /// True only while LoadSettings pushes stored values into controls, so every change handler
        /// can tell programmatic updates from user edits.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Source and target of the option fields; when null, LoadSettings fills no control and
        /// ApplySettings writes only the update-check properties.
        /// </summary>
        private TalreLio.GhostDoc.Options _options;
        private System.Windows.Forms.Label c_lblTrueAsText;
        private System.Windows.Forms.GroupBox c_grpMacros;
        private System.Windows.Forms.GroupBox c_grpUpdate;
        private System.Windows.Forms.Panel c_dividerPanel;
        private System.Windows.Forms.Panel c_macrosUpdatePanel;
        private System.Windows.Forms.ComboBox c_cmbTrueAsText;
        private System.Windows.Forms.ComboBox c_cmbFalseAsText;
        private System.Windows.Forms.Label c_lblFalseAsText;
        private System.Windows.Forms.Label c_lblNullAsText;
        private System.Windows.Forms.ComboBox c_cmbNullAsText;
        private System.Windows.Forms.GroupBox c_grpCustomText;
        private TalreLio.GhostDoc.Gui.PlainTextBox c_txtCustomText;
        private System.Windows.Forms.Button c_btnEditCustomText;
        private System.Windows.Forms.ErrorProvider c_errorProvider;
        private System.Windows.Forms.GroupBox c_grpShortcut;
        private System.Windows.Forms.GroupBox c_grpConfigurationPath;
        private System.Windows.Forms.GroupBox c_grpMisc;
        private System.Windows.Forms.HelpProvider c_helpProvider;
        private System.Windows.Forms.NumericUpDown c_numKeepSingleLineMaximum;
        private System.Windows.Forms.Label c_lblCharacters;
        private System.Windows.Forms.CheckBox c_chkKeepSingleLine;
        private System.Windows.Forms.Button c_btnAssign;
        private System.Windows.Forms.ComboBox c_cmbHotkey;
        private System.Windows.Forms.Label c_lblHotkey;
        private System.Windows.Forms.TextBox c_txtConfigurationFolderPath;
        private System.Windows.Forms.Button c_btnBrowse;
        private System.Windows.Forms.FolderBrowserDialog c_folderBrowserDialog;
        private System.Windows.Forms.CheckBox c_chkCheckVersion;
        private System.Windows.Forms.Label c_lblFrequency;
        private System.Windows.Forms.ComboBox c_cmbCheckFrequency;
        private System.Windows.Forms.Button c_btnUpdateNow;
        /// <summary>
        /// Owns the error provider and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        // Validates the custom text template.
        private TalreLio.GhostDoc.TemplateStringSettingValidator _customTextValidator = new TalreLio.GhostDoc.TemplateStringSettingValidator();

        /// <summary>
        /// The constructor.
        /// </summary>
        public OptionsPage() {
            // Must run before the following lines, which touch controls it creates.
            this.InitializeComponent();
            // CodeBase is a URI string, so it is parsed and LocalPath gives a file system path;
            // the help file is looked up in the assembly's own folder.
            System.Uri a = new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            string b = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(a.LocalPath), "GhostDoc.chm");
            // Preselecting the first hotkey keeps SelectedItem non-null when AssignHotkey reads
            // it.
            this.c_cmbHotkey.SelectedIndex = 0;
            this.c_helpProvider.HelpNamespace = b;
            this.c_helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            // The error icon is resized to a square whose side ControlScale.DPI computes from 16.
            this.c_errorProvider.Icon = TalreLio.Core.Utils.ControlScale.ResizeIcon(this.c_errorProvider.Icon, new System.Drawing.Size(TalreLio.Core.Utils.ControlScale.DPI(16), TalreLio.Core.Utils.ControlScale.DPI(16)));
        }
        /// <summary>
        /// Caption for the key-binding message boxes.
        /// </summary>
        private static readonly string ProductName = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
        
        /// <summary>
        /// Set by the host; QueryService casts this object to the OLE IServiceProvider, so it must
        /// implement that interface for a folder change to apply.
        /// </summary>
        public EnvDTE._DTE Dte {
            get {
                return this._dte;
            }
            set {
                this._dte = value;
            }
        }

        #region Controls
        
        /// <summary>
        /// Required method for designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.c_lblTrueAsText = new System.Windows.Forms.Label();
            this.c_grpMacros = new System.Windows.Forms.GroupBox();
            this.c_grpUpdate = new System.Windows.Forms.GroupBox();
            this.c_macrosUpdatePanel = new System.Windows.Forms.Panel();
            this.c_dividerPanel = new System.Windows.Forms.Panel();
            this.c_cmbNullAsText = new System.Windows.Forms.ComboBox();
            this.c_lblNullAsText = new System.Windows.Forms.Label();
            this.c_cmbFalseAsText = new System.Windows.Forms.ComboBox();
            this.c_lblFalseAsText = new System.Windows.Forms.Label();
            this.c_cmbTrueAsText = new System.Windows.Forms.ComboBox();
            this.c_grpCustomText = new System.Windows.Forms.GroupBox();
            this.c_btnEditCustomText = new System.Windows.Forms.Button();
            this.c_txtCustomText = new TalreLio.GhostDoc.Gui.PlainTextBox();
            this.c_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.c_grpShortcut = new System.Windows.Forms.GroupBox();
            this.c_btnAssign = new System.Windows.Forms.Button();
            this.c_cmbHotkey = new System.Windows.Forms.ComboBox();
            this.c_lblHotkey = new System.Windows.Forms.Label();
            this.c_grpConfigurationPath = new System.Windows.Forms.GroupBox();
            this.c_grpMisc = new System.Windows.Forms.GroupBox();
            this.c_chkKeepSingleLine = new System.Windows.Forms.CheckBox();
            this.c_lblCharacters = new System.Windows.Forms.Label();
            this.c_numKeepSingleLineMaximum = new System.Windows.Forms.NumericUpDown();
            this.c_folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.c_txtConfigurationFolderPath = new System.Windows.Forms.TextBox();
            this.c_btnBrowse = new System.Windows.Forms.Button();
            this.c_helpProvider = new System.Windows.Forms.HelpProvider();
            this.c_chkCheckVersion = new System.Windows.Forms.CheckBox();
            this.c_lblFrequency = new System.Windows.Forms.Label();
            this.c_cmbCheckFrequency = new System.Windows.Forms.ComboBox();
            this.c_btnUpdateNow = new System.Windows.Forms.Button();
            this.ContentPanel.SuspendLayout();
            this.c_grpMacros.SuspendLayout();
            this.c_grpUpdate.SuspendLayout();
            this.c_grpCustomText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c_errorProvider)).BeginInit();
            this.c_grpShortcut.SuspendLayout();
            this.c_grpConfigurationPath.SuspendLayout();
            this.c_grpMisc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c_numKeepSingleLineMaximum)).BeginInit();
            this.SuspendLayout();
            // 
            // ContentPanel
            // 
            this.ContentPanel.Controls.Add(this.c_grpMisc);
            this.ContentPanel.Controls.Add(this.c_grpConfigurationPath);
            this.ContentPanel.Controls.Add(this.c_grpCustomText);
            this.ContentPanel.Controls.Add(this.c_macrosUpdatePanel);
            this.ContentPanel.Controls.Add(this.c_grpShortcut);
            this.ContentPanel.Padding = new System.Windows.Forms.Padding(8, 18, 6, 0);
            this.ContentPanel.Size = new System.Drawing.Size(300, 383);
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
            this.c_grpUpdate.Controls.Add(this.c_chkCheckVersion);
            this.c_grpUpdate.Controls.Add(this.c_lblFrequency);
            this.c_grpUpdate.Controls.Add(this.c_cmbCheckFrequency);
            this.c_grpUpdate.Controls.Add(this.c_btnUpdateNow);
            // 
            // c_dividerPanel
            // 
            this.c_dividerPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.c_dividerPanel.Location = new System.Drawing.Point(260, 78);
            this.c_dividerPanel.Name = "_dividerPanel";
            this.c_dividerPanel.Size = new System.Drawing.Size(7, 128);
            this.c_dividerPanel.TabStop = false;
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
            this.c_cmbNullAsText.TextChanged += new System.EventHandler(this.OnMacroTextChanged);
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
            this.c_cmbFalseAsText.TextChanged += new System.EventHandler(this.OnMacroTextChanged);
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
            this.c_cmbTrueAsText.TextChanged += new System.EventHandler(this.OnMacroTextChanged);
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
            this.c_btnEditCustomText.Click += new System.EventHandler(this.OnEditCustomTextClick);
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
            this.c_txtCustomText.TextChanged += new System.EventHandler(this.OnCustomTextChanged);
            // 
            // c_errorProvider
            // 
            this.c_errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.c_errorProvider.ContainerControl = this;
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
            this.c_btnAssign.Click += new System.EventHandler(this.OnAssignClick);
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
            this.c_txtConfigurationFolderPath.TabStop = true;
            this.c_txtConfigurationFolderPath.Text = "";
            this.c_txtConfigurationFolderPath.TextChanged += new System.EventHandler(this.OnConfigurationFolderPathChanged);
            // 
            // c_btnBrowse
            // 
            this.c_btnBrowse.Location = new System.Drawing.Point(349, 24);
            this.c_btnBrowse.Name = "BrowseButton";
            this.c_btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.c_btnBrowse.TabIndex = 17;
            this.c_btnBrowse.UseVisualStyleBackColor = true;
            this.c_btnBrowse.Text = "&Browse...";
            this.c_btnBrowse.Click += new System.EventHandler(this.OnBrowseClick);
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
            // 
            // c_grpMisc
            // 
            this.c_grpMisc.Controls.Add(this.c_chkKeepSingleLine);
            this.c_grpMisc.Controls.Add(this.c_lblCharacters);
            this.c_grpMisc.Controls.Add(this.c_numKeepSingleLineMaximum);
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
            this.c_chkKeepSingleLine.CheckedChanged += new System.EventHandler(this.OnKeepSingleLineChanged);
            // 
            // c_lblCharacters
            // 
            this.c_lblCharacters.AutoSize = true;
            this.c_lblCharacters.Location = new System.Drawing.Point(220, 25);
            this.c_lblCharacters.Name = "CharactersLabel";
            this.c_lblCharacters.Size = new System.Drawing.Size(58, 13);
            this.c_lblCharacters.TabIndex = 21;
            this.c_lblCharacters.Text = "characters";
            // 
            // c_numKeepSingleLineMaximum
            // 
            this.c_numKeepSingleLineMaximum.Enabled = false;
            this.c_numKeepSingleLineMaximum.Location = new System.Drawing.Point(170, 21);
            this.c_numKeepSingleLineMaximum.Maximum = new decimal(new int[] {
                        1000,
                        0,
                        0,
                        0});
            this.c_numKeepSingleLineMaximum.Name = "MaxLineCharsNumericUpDown";
            this.c_numKeepSingleLineMaximum.Size = new System.Drawing.Size(39, 21);
            this.c_numKeepSingleLineMaximum.TabIndex = 20;
            this.c_numKeepSingleLineMaximum.Value = new decimal(new int[] {
                        80,
                        0,
                        0,
                        0});
            this.c_numKeepSingleLineMaximum.ValueChanged += new System.EventHandler(this.OnKeepSingleLineMaximumChanged);
            // 
            // c_chkCheckVersion
            // 
            this.c_chkCheckVersion.AutoSize = true;
            this.c_chkCheckVersion.Location = new System.Drawing.Point(8, 28);
            this.c_chkCheckVersion.Name = "CheckNewVersionCheckBox";
            this.c_chkCheckVersion.Size = new System.Drawing.Size(300, 22);
            this.c_chkCheckVersion.TabIndex = 6;
            this.c_chkCheckVersion.Text = "&Check for new version of " + TalreLio.Core.Constants.ApplicationShortName;
            this.c_chkCheckVersion.CheckedChanged += new System.EventHandler(this.OnCheckVersionChanged);
            // 
            // c_lblFrequency
            // 
            this.c_lblFrequency.AutoSize = true;
            this.c_lblFrequency.Location = new System.Drawing.Point(8, 56);
            this.c_lblFrequency.Name = "CheckUpdatesLabel";
            this.c_lblFrequency.Size = new System.Drawing.Size(128, 22);
            this.c_lblFrequency.TabIndex = 7;
            this.c_lblFrequency.Text = "Frequency:";
            // 
            // c_cmbCheckFrequency
            // 
            this.c_cmbCheckFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.c_cmbCheckFrequency.Items.AddRange(new object[] {
                        "Every Week",
                        "Every Month",
                        "Manual"});
            this.c_cmbCheckFrequency.Location = new System.Drawing.Point(110, 52);
            this.c_cmbCheckFrequency.Name = "CheckUpdatesComboBox";
            this.c_cmbCheckFrequency.Size = new System.Drawing.Size(100, 21);
            this.c_cmbCheckFrequency.TabIndex = 8;
            this.c_cmbCheckFrequency.SelectedIndexChanged += new System.EventHandler(this.OnCheckVersionChanged);
            // 
            // c_btnUpdateNow
            // 
            this.c_btnUpdateNow.Location = new System.Drawing.Point(8, 88);
            this.c_btnUpdateNow.Name = "UpdateNowButton";
            this.c_btnUpdateNow.Size = new System.Drawing.Size(94, 25);
            this.c_btnUpdateNow.TabIndex = 9;
            this.c_btnUpdateNow.Text = "Check &Now";
            this.c_btnUpdateNow.Click += new System.EventHandler(this.OnUpdateNowClick);
            // 
            // c_macrosUpdatePanel
            // 
            this.c_macrosUpdatePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.c_macrosUpdatePanel.Location = new System.Drawing.Point(260, 78);
            this.c_macrosUpdatePanel.Name = "_macrosUpdatePanel";
            this.c_macrosUpdatePanel.Size = new System.Drawing.Size(250, 128);
            this.c_macrosUpdatePanel.TabIndex = 5;
            this.c_macrosUpdatePanel.TabStop = false;
            this.c_macrosUpdatePanel.Controls.Add(this.c_grpUpdate);
            this.c_macrosUpdatePanel.Controls.Add(this.c_dividerPanel);
            this.c_macrosUpdatePanel.Controls.Add(this.c_grpMacros);
            // 
            // OptionsPage
            // 
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "OptionsPage";
            this.HelpTopic = Resources2.OptionsHelp;
            this.Size = new System.Drawing.Size(550, 397);
            this.Load += new System.EventHandler(this.OnPageLoad);
            this.ContentPanel.ResumeLayout(false);
            this.c_grpMacros.ResumeLayout(false);
            this.c_grpUpdate.ResumeLayout(false);
            this.c_grpCustomText.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c_errorProvider)).EndInit();
            this.c_grpShortcut.ResumeLayout(false);
            this.c_grpShortcut.PerformLayout();
            this.c_grpMisc.ResumeLayout(false);
            this.c_grpMisc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c_numKeepSingleLineMaximum)).EndInit();
            this.ResumeLayout(false);
        }
        
        /// <summary>
        /// The container is disposed only on the disposing path; base.Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if ((this.components != null)) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Clears any error icon first so a message from an earlier edit doesn't outlive the
        /// reload; the update-check values are read only when Options is set, with defaults "Every
        /// Week" and true.
        /// </summary>
        protected override void LoadSettings() {
            base.LoadSettings();
            this.c_errorProvider.SetError(this.c_txtCustomText, string.Empty);
            if ((this._options != null)) {
                this._loading = true;
                this.c_cmbTrueAsText.Text = this._options.TrueAsText;
                this.c_cmbFalseAsText.Text = this._options.FalseAsText;
                this.c_cmbNullAsText.Text = this._options.NullAsText;
                this.c_txtCustomText.Text = this._options.CustomText;
                this.c_chkKeepSingleLine.Checked = this._options.KeepSingleLine;
                // NumericUpDown.Value is decimal and must lie between 0 and 1000, or the setter
                // throws ArgumentOutOfRangeException.
                this.c_numKeepSingleLineMaximum.Value = System.Convert.ToDecimal(this._options.KeepSingleLineMaximumLength);
                this.c_txtConfigurationFolderPath.Text = this._options.ConfigurationFilePath;
                TalreLio.CodeObjectModel.Reflection.IPropertyService service = ((TalreLio.CodeObjectModel.Reflection.IPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService))));
                // FindStringExact returns -1 for a stored value not in the list, which clears the
                // selection; ApplySettings then writes no frequency.
                this.c_cmbCheckFrequency.SelectedIndex = this.c_cmbCheckFrequency.FindStringExact(service.GetProperty("CheckUpdateFrequency", "Every Week"));
                // Setting Checked still fires OnCheckVersionChanged, so Check Now is enabled or
                // disabled here; only the change notification is held back.
                this.c_chkCheckVersion.Checked = service.GetProperty("CheckNewVersion", true);
                this._loading = false;
            }
        }
        
        /// <summary>
        /// The folder work runs only when the typed path differs from the stored one, compared
        /// without case, so "C:\Cfg" and "c:\cfg" count as equal and nothing is copied. A failure
        /// shows a message and throws ValidationError before any option field is written, so the
        /// stored values stay as they were.
        /// </summary>
        protected override void ApplySettings() {
            base.ApplySettings();
            string folderPath;
            Microsoft.VisualStudio.Shell.Interop.IVsPackage package;
            Microsoft.VisualStudio.Shell.Interop.IVsShell shell;
            System.Guid packageGuid;
            TalreLio.GhostDoc.VsPackage vsPackage;
            TalreLio.CodeObjectModel.Reflection.IPackageService packageService = default(TalreLio.CodeObjectModel.Reflection.IPackageService);
            if ((this._options != null)) {
                if ((string.Compare(this._options.ConfigurationFilePath, this.c_txtConfigurationFolderPath.Text, System.StringComparison.CurrentCultureIgnoreCase) != 0)) {
                    if (!System.IO.Directory.Exists(this.c_txtConfigurationFolderPath.Text)) {
                        System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(this, "The specified directory for configuration file does not exist.", "GhostDoc Options", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        // Stops the apply here; the macros, custom text and line settings are not
                        // saved on this path.
                        throw new TalreLio.GhostDoc.ValidationError();
                    }
                    folderPath = this.c_txtConfigurationFolderPath.Text;
                    if (!System.IO.Directory.Exists(folderPath)) {
                        System.IO.Directory.CreateDirectory(folderPath);
                    }
                    try {
                        // The overwrite flag replaces any Configuration.gdc already in the chosen
                        // folder.
                        System.IO.File.Copy(System.IO.Path.Combine(TalreLio.Core.Constants.UserPresetPath, "Configuration.gdc"), System.IO.Path.Combine(folderPath, "Configuration.gdc"), true);
                    }
                    catch (System.Exception ex) {
                        System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(this, ("Exception occurred while copying configuration file: \n" + ex.ToString()), "GhostDoc Options", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        throw new TalreLio.GhostDoc.ValidationError();
                    }
                    // The new path is stored only after the copy succeeded.
                    this._options.ConfigurationFilePath = this.c_txtConfigurationFolderPath.Text;
                    package = null;
                    // The shell is reached through the DTE object and is then asked to load the
                    // package with the given identifier.
                    shell = ((Microsoft.VisualStudio.Shell.Interop.IVsShell)(this.QueryService(this._dte, typeof(Microsoft.VisualStudio.Shell.Interop.IVsShell))));
                    packageGuid = new System.Guid("f646ea44-feb2-4168-802a-80c9b64bb8bb");
                    int er = shell.LoadPackage(ref packageGuid, out package);
                    // The as-cast gives null when the loaded package is not a VsPackage, and the
                    // configuration reload is then skipped.
                    vsPackage = (package as TalreLio.GhostDoc.VsPackage);
                    if ((vsPackage != null)) {
                        packageService = ((TalreLio.CodeObjectModel.Reflection.IPackageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService))));
                        if ((packageService != null)) {
                            // RuleConfigurationFile is set on the package held by the package
                            // service before LoadConfiguration is called on the package returned
                            // by LoadPackage, so the load sees the new file path.
                            if ((packageService.ServiceProvider != null)) {
                                ((TalreLio.GhostDoc.VsPackage)(packageService.ServiceProvider)).RuleConfigurationFile = System.IO.Path.Combine(folderPath, "Configuration.gdc");
                                vsPackage.LoadConfiguration();
                            }
                        }
                    }
                }
                // These fields are written whether or not the folder changed.
                this._options.TrueAsText = this.c_cmbTrueAsText.Text;
                this._options.FalseAsText = this.c_cmbFalseAsText.Text;
                this._options.NullAsText = this.c_cmbNullAsText.Text;
                this._options.CustomText = this.c_txtCustomText.Text;
                this._options.KeepSingleLine = this.c_chkKeepSingleLine.Checked;
                // The control's range of 0 to 1000 keeps the value inside int.
                this._options.KeepSingleLineMaximumLength = System.Convert.ToInt32(this.c_numKeepSingleLineMaximum.Value);
            }
            // Written even when Options is null; the flag is stored as the string from
            // bool.ToString, "True" or "False".
            TalreLio.CodeObjectModel.Reflection.IPropertyService service = ((TalreLio.CodeObjectModel.Reflection.IPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService))));
            service.SetProperty("CheckNewVersion", this.c_chkCheckVersion.Checked.ToString());
            // SelectedItem is null when the stored frequency matched no entry at load time.
            if ((this.c_cmbCheckFrequency.SelectedItem != null)) {
                service.SetProperty("CheckUpdateFrequency", this.c_cmbCheckFrequency.SelectedItem.ToString());
            }
        }
        
        /// <summary>
        /// Validates the custom text template.
        /// </summary>
        protected override ValidationResult Validate() {
            // Uses the same validator as the live check in OnCustomTextChanged, so the error icon
            // and this result agree for the same text.
            TalreLio.GhostDoc.SettingValidationResult result = this._customTextValidator.Validate(this.c_txtCustomText.Text);
            if (!result.IsValid) {
                return new ValidationResult(false, result.Message);
            }
            return ValidationResult.Success;
        }
        
        /// <summary>
        /// Shared by the checkbox and the frequency combo; Check Now follows the checkbox state at
        /// every call, even while loading.
        /// </summary>
        private void OnCheckVersionChanged(object sender, System.EventArgs e) {
            this.c_btnUpdateNow.Enabled = this.c_chkCheckVersion.Checked;
            if ((this._loading == false)) {
                this.OnSettingsChanged(e);
            }
        }
        
        /// <summary>
        /// Runs the update-check command by name through the add-in service's application object;
        /// does nothing if that service is not registered.
        /// </summary>
        private void OnUpdateNowClick(object sender, System.EventArgs e) {
            TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService service = ((TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService))));
            if ((service != null)) {
                service.ApplicationObject.ExecuteCommand("Tools.TalreLio.GhostDoc.CheckForUpdates", string.Empty);
            }
        }
        
        /// <summary>
        /// Shared by all three macro combos; they keep the default editable style, so typed text
        /// raises this as well as list picks.
        /// </summary>
        private void OnMacroTextChanged(object sender, System.EventArgs e) {
            if ((this._loading == false)) {
                this.OnSettingsChanged(e);
            }
        }
        
        /// <summary>
        /// The editor gets EnvironmentArgs as its rule argument type; only OK writes back, and that
        /// write fires OnCustomTextChanged and revalidates.
        /// </summary>
        private void OnEditCustomTextClick(object sender, System.EventArgs e) {
            TalreLio.GhostDoc.Gui.TemplateStringEditorDialog dialog = new TalreLio.GhostDoc.Gui.TemplateStringEditorDialog();
            dialog.TemplateText = this.c_txtCustomText.Text;
            dialog.RuleArgsType = typeof(TalreLio.GhostDoc.EnvironmentArgs);
            if ((dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)) {
                this.c_txtCustomText.Text = dialog.TemplateText;
            }
        }
        
        private void OnConfigurationFolderPathChanged(object sender, System.EventArgs e) {
            if ((this._loading == false)) {
                this.OnSettingsChanged(e);
            }
        }
        
        /// <summary>
        /// The notification is suppressed while loading, but validation always runs: the error is
        /// cleared, then set again with the validator's message if the text fails.
        /// </summary>
        private void OnCustomTextChanged(object sender, System.EventArgs e) {
            if ((this._loading == false)) {
                this.OnSettingsChanged(e);
            }
            this.c_errorProvider.SetError(this.c_txtCustomText, string.Empty);
            TalreLio.GhostDoc.SettingValidationResult result = this._customTextValidator.Validate(this.c_txtCustomText.Text);
            if (!result.IsValid) {
                this.c_errorProvider.SetError(this.c_txtCustomText, result.Message);
            }
        }
        
        /// <summary>
        /// The length box is usable only while the checkbox is checked, matching the designer's
        /// disabled default for an unchecked box.
        /// </summary>
        private void OnKeepSingleLineChanged(object sender, System.EventArgs e) {
            this.c_numKeepSingleLineMaximum.Enabled = this.c_chkKeepSingleLine.Checked;
            if ((this._loading == false)) {
                this.OnSettingsChanged(e);
            }
        }
        
        private void OnKeepSingleLineMaximumChanged(object sender, System.EventArgs e) {
            if ((this._loading == false)) {
                this.OnSettingsChanged(e);
            }
        }
        
        /// <summary>
        /// The checkbox sizes itself to its text, so the length box is placed 5 pixels past its
        /// right edge and the label 5 pixels past the box; with the checkbox at X 8 and 159 wide,
        /// the box lands at 172 and, being 39 wide, the label at 216.
        /// </summary>
        private void OnPageLoad(object sender, System.EventArgs e) {
            this.c_numKeepSingleLineMaximum.Location = new System.Drawing.Point(((this.c_chkKeepSingleLine.Location.X + this.c_chkKeepSingleLine.Size.Width) 
                            + 5), this.c_numKeepSingleLineMaximum.Location.Y);
            this.c_lblCharacters.Location = new System.Drawing.Point(((this.c_numKeepSingleLineMaximum.Location.X + this.c_numKeepSingleLineMaximum.Size.Width) 
                            + 5), this.c_lblCharacters.Location.Y);
        }
        
        /// <summary>
        /// The dialog starts at the typed path when it is non-empty and exists, otherwise at the
        /// stored path; only an existing folder is put back into the text box, which raises the
        /// change notification.
        /// </summary>
        private void OnBrowseClick(object sender, System.EventArgs e) {
            if (((this.c_txtConfigurationFolderPath.Text.Length > 0) 
                        && System.IO.Directory.Exists(this.c_txtConfigurationFolderPath.Text))) {
                this.c_folderBrowserDialog.SelectedPath = this.c_txtConfigurationFolderPath.Text;
            }
            else {
                this.c_folderBrowserDialog.SelectedPath = this._options.ConfigurationFilePath;
            }
            this.c_folderBrowserDialog.Description = "Please select configuration folder path:";
            if ((this.c_folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)) {
                if (System.IO.Directory.Exists(this.c_folderBrowserDialog.SelectedPath)) {
                    this.c_txtConfigurationFolderPath.Text = this.c_folderBrowserDialog.SelectedPath;
                }
            }
        }
        
        /// <summary>
        /// Without a DTE object the binding cannot be made, so the user gets the guidance message
        /// and the controls are disabled.
        /// </summary>
        private void OnAssignClick(object sender, System.EventArgs e) {
            if ((this._dte != null)) {
                bool flag = this.AssignHotkey();
            }
            else {
                this.ShowBindingNotCreated();
            }
        }
        
        public TalreLio.GhostDoc.Options Options {
            get {
                return this._options;
            }
            set {
                this._options = value;
            }
        }
        
        /// <summary>
        /// Disables the hotkey combo and Assign so no further attempt can be made from this page
        /// instance.
        /// </summary>
        private void ShowBindingNotCreated() {
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(this, (("The key binding could not be created automatically." + System.Environment.NewLine) 
                            + (System.Environment.NewLine + "The following page will guide you on how to continue.")), ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            this.c_cmbHotkey.Enabled = false;
            this.c_btnAssign.Enabled = false;
        }
        
        /// <summary>
        /// Shows the full exception text and, like ShowBindingNotCreated, disables the hotkey
        /// controls.
        /// </summary>
        private void ShowBindingError(System.Exception ex) {
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(this, (("Unexpected error while creating the key binding:" + System.Environment.NewLine) 
                            + ex.ToString()), ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            this.c_cmbHotkey.Enabled = false;
            this.c_btnAssign.Enabled = false;
        }
        
        /// <summary>
        /// The keyboard scope name is localized, so it is taken from an existing binding: the first
        /// binding of Edit.DeleteBackwards, cut before "::". For "Text Editor::Bkspce" the scope is
        /// "Text Editor", and the command gets "Text Editor::Ctrl+Shift+D". When the command or
        /// scope is not found, no binding is set, yet the method still returns true and disables
        /// the controls.
        /// </summary>
        private bool AssignHotkey() {
            EnvDTE.Command Item = null;
            string scopeName;
            EnvDTE.Command objCommand;
            object[] objBindings;
            string Bindings;
            try {
                Item = this._dte.Commands.Item("Tools.TalreLio.GhostDoc.DocumentThis", -1);
                scopeName = null;
                System.Collections.IEnumerator ienum = this._dte.Commands.GetEnumerator();
                try {
                    while (ienum.MoveNext()) {
                        objCommand = ((EnvDTE.Command)(ienum.Current));
                        if ((objCommand.Name == "Edit.DeleteBackwards")) {
                            objBindings = ((object[])(objCommand.Bindings));
                            // An empty binding list raises ApplicationException, which the
                            // matching catch below logs and reports as a binding error.
                            if ((objBindings.Length == 0)) {
                                throw new System.ApplicationException(("Couldn\'t determine the localized name for the \"Text Editor\" keyboard scope." 
                                                + (System.Environment.NewLine + "Please report this message by sending an email to support@vendor.example")));
                            }
                            Bindings = ((string)(objBindings[0]));
                            // Without "::", IndexOf gives -1 and Substring throws
                            // ArgumentOutOfRangeException, which the ArgumentException handler
                            // catches.
                            scopeName = Bindings.Substring(0, Bindings.IndexOf("::"));
                            break;
                        }
                    }
                }
                finally {
                    // Disposes the enumerator by hand, as a foreach loop would.
                    System.IDisposable disposable = (ienum as System.IDisposable);
                    if ((disposable != null)) {
                        disposable.Dispose();
                    }
                }
                if ((Item != null)) {
                    if (!string.IsNullOrEmpty(scopeName)) {
                        Item.Bindings = string.Concat(new object[] {
                                    scopeName,
                                    "::",
                                    this.c_cmbHotkey.SelectedItem.ToString()});
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ex) {
                // COM failures are reported as "binding not created"; every other exception type
                // is shown with its text through ShowBindingError.
                string msg = "COM exception thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}";
                TalreLio.GhostDoc.BetaLogger.Log(msg, new object[] {
                            ex.ToString(),
                            System.Environment.NewLine,
                            ex.StackTrace});
                this.ShowBindingNotCreated();
                return false;
            }
            catch (System.ArgumentException ex) {
                string msg = "ArgumentException thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}";
                TalreLio.GhostDoc.BetaLogger.Log(msg, new object[] {
                            ex.ToString(),
                            System.Environment.NewLine,
                            ex.StackTrace});
                this.ShowBindingError(ex);
                return false;
            }
            catch (System.ApplicationException ex) {
                string msg = "ApplicationException thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}";
                TalreLio.GhostDoc.BetaLogger.Log(msg, new object[] {
                            ex.ToString(),
                            System.Environment.NewLine,
                            ex.StackTrace});
                this.ShowBindingError(ex);
                return false;
            }
            catch (System.Exception ex) {
                string msg = "\"{0}\" exception thrown in AssignHotkeyDialog: {1}{2}Stack trace: {3}";
                TalreLio.GhostDoc.BetaLogger.Log(msg, new object[] {
                            ex.GetType().ToString(),
                            ex.ToString(),
                            System.Environment.NewLine,
                            ex.StackTrace});
                this.ShowBindingError(ex);
                return false;
            }
            // Reached after the try succeeds; disabling the controls marks the assignment as done.
            this.c_cmbHotkey.Enabled = false;
            this.c_btnAssign.Enabled = false;
            return true;
        }
        
        /// <summary>
        /// Queries the specified service provider for the service of the specified type.
        /// </summary>
        private object QueryService(object a, System.Type b) {
            // The interop type's GUID serves as both the service identifier and the interface
            // identifier.
            return this.QueryService(a, b.GUID);
        }
        
        /// <summary>
        /// Queries the specified service provider for the service with the specified identifier.
        /// </summary>
        private object QueryService(object a, System.Guid b) {
            // The provider object is cast to the OLE IServiceProvider, so a non-implementing
            // object throws InvalidCastException. Marshal.ThrowExceptionForHR throws only for
            // failure codes, so a nonzero success code or a null pointer both lead to a null
            // result.
            object result = null;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider = ((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)(a));
            System.Guid interfaceID = b;
            System.Guid service = interfaceID;
            System.IntPtr service2 = default(System.IntPtr);
            int hr = provider.QueryService(ref service, ref interfaceID, out service2);
            if ((hr != 0)) {
                System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
            }
            else {
                if (!service2.Equals(System.IntPtr.Zero)) {
                    // Wraps the returned COM pointer in a managed object for the caller to cast.
                    result = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(service2);
                    int val = System.Runtime.InteropServices.Marshal.AddRef(service2);
                }
            }
            return result;
        }
        #endregion
    }
}
