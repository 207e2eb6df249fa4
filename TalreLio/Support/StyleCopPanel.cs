/*
 * Provides the StyleCop options page: it picks the StyleCop folder, shows the severity and
 * on-demand/Instant Review switches, and opens the StyleCop and GhostDoc settings editors. The
 * constructor builds the controls, fills the severity list from the SDK core assembly by
 * reflection, then loads the folder and lets UpdateStyleCopState enable the page. The folder text
 * box is the shared state that the validation helpers read, and each helper falls back to the
 * plugin service's StyleCop path when that folder is empty or gone. Choices are written to the
 * property service only when Refresh is called with a valid folder.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using TalreLio.Core.ExceptionHandling;
using Microsoft.VisualBasic;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using Infragistics.Win.Misc;

#endregion

namespace Support
{
	/// <summary>
	/// Options page control; ITitled supplies the constant category title shown for it.
	/// </summary>
	internal sealed class StyleCopPanel : UserControl, ITitled
	{
		private const string stylecopCategoryName = "StyleCop";

		private FolderBrowserDialog folderBrowserDialog;
		private GroupBox styleCopFolderGroupBox;
		private FlatTextBox StyleCopFolderTextBox;
		private UltraButton browseButton;
		private CheckBox RunStyleCopCheckBox;
		private Label treatStyleCopViolationsToolStripLabel;
		private UltraComboEditor styleCopSeverityComboBox;
		private UltraButton runStyleCopSettingsButton;
		private CheckBox checkBoxInstantReview;
		private Label warningLabel;
		private UltraButton runGhostDocSettingsButton;
		protected ImageList severityImages;
		private Container components;

	    /// <summary>
	    /// Resolved by the field initializer, so it is already set when the constructor body calls
	    /// PopulateSeverityLevel and SetStyleCopFolder, which both read stored properties.
	    /// </summary>
	    private IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

		public StyleCopPanel()
		{
			// Controls must exist first: the severity list fills the combo with images from
			// severityImages, and the folder step calls UpdateStyleCopState, which toggles every
			// control.
			this.InitializeComponent();

			this.PopulateSeverityLevel();
			// The severity list is filled before this call, so the severity combo already holds
			// its items when this call enables or disables it.
			this.SetStyleCopFolder();
		}

		public string Title
		{
			get { return stylecopCategoryName; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(StyleCopPanel));
			this.components = new Container();
			this.folderBrowserDialog = new FolderBrowserDialog();
			this.styleCopFolderGroupBox = new GroupBox();
			this.StyleCopFolderTextBox = new FlatTextBox();
			this.browseButton = new UltraButton();
			this.RunStyleCopCheckBox = new CheckBox();
			this.treatStyleCopViolationsToolStripLabel = new Label();
			this.styleCopSeverityComboBox = new UltraComboEditor();
			this.runStyleCopSettingsButton = new UltraButton();
			this.checkBoxInstantReview = new CheckBox();
			this.warningLabel = new Label();
			this.runGhostDocSettingsButton = new UltraButton();
			this.SuspendLayout();
			// 
			// styleCopFolderGroupBox
			// 
			this.styleCopFolderGroupBox.Location = new Point(18, 16);
			this.styleCopFolderGroupBox.Name = "StyleCopFolderGroupBox";
			this.styleCopFolderGroupBox.Size = new Size(360, 55);
			this.styleCopFolderGroupBox.Text = " StyleCop &folder path";
			this.styleCopFolderGroupBox.TabIndex = 1;
			// 
			// StyleCopFolderTextBox
			// 
			this.StyleCopFolderTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.StyleCopFolderTextBox.Enabled = true;
			this.StyleCopFolderTextBox.Location = new Point(14, 23);
			this.StyleCopFolderTextBox.Name = "StyleCopFolderTextBox";
			this.StyleCopFolderTextBox.Size = new Size(260, 22);
			this.StyleCopFolderTextBox.TabIndex = 2;
			this.StyleCopFolderTextBox.TextBox.Text = "";
			this.StyleCopFolderTextBox.TextBox.ReadOnly = true;
			this.StyleCopFolderTextBox.BackColor = SystemColors.Window;
			this.StyleCopFolderTextBox.TextBox.BackColor = SystemColors.Window;
			// 
			// browseButton
			// 
			this.browseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.browseButton.Location = new Point(279, 22);
			this.browseButton.BackColor = SystemColors.Control;
			this.browseButton.Name = "BrowseButton";
			this.browseButton.Size = new Size(74, 23);
			this.browseButton.TabIndex = 3;
			this.browseButton.Text = "&Browse...";
			this.browseButton.Click += new EventHandler(this.BrowseButtonClick);
			// 
			// RunStyleCopCheckBox
			// 
			this.RunStyleCopCheckBox.AutoSize = true;
			this.RunStyleCopCheckBox.Location = new Point(18, 79);
			this.RunStyleCopCheckBox.Name = "RunStyleCopCheckBox";
			this.RunStyleCopCheckBox.Size = new Size(200, 22);
			this.RunStyleCopCheckBox.TabIndex = 6;
			this.RunStyleCopCheckBox.Text = "Show &StyleCop violations with OnDemand analysis";
			// 
			// checkBoxInstantReview
			// 
			this.checkBoxInstantReview.AutoSize = true;
			this.checkBoxInstantReview.Location = new Point(18, 105);
			this.checkBoxInstantReview.Name = "InstantReviewIncludeStyleCopRulesCheckBox";
			this.checkBoxInstantReview.Size = new Size(250, 22);
			this.checkBoxInstantReview.TabIndex = 7;
			this.checkBoxInstantReview.Text = "Show StyleCop violations with Instant &Review";
			// 
			// treatStyleCopViolationsToolStripLabel
			// 
			this.treatStyleCopViolationsToolStripLabel.AutoSize = true;
			this.treatStyleCopViolationsToolStripLabel.Location = new Point(18, 137);
			this.treatStyleCopViolationsToolStripLabel.Name = "TreatStyleCopViolationsLabel";
			this.treatStyleCopViolationsToolStripLabel.Size = new Size(120, 22);
			this.treatStyleCopViolationsToolStripLabel.TabIndex = 8;
			this.treatStyleCopViolationsToolStripLabel.Text = "&Treat StyleCop violations as";
			// 
			// styleCopSeverityComboBox
			// 
			this.styleCopSeverityComboBox.DropDownStyle = DropDownStyle.DropDown;
			this.styleCopSeverityComboBox.AutoSize = true;
			this.styleCopSeverityComboBox.Location = new Point(170, 133);
			this.styleCopSeverityComboBox.Name = "StyleCopSeverityComboBox";
			this.styleCopSeverityComboBox.Size = new Size(135, 21);
			this.styleCopSeverityComboBox.TabIndex = 9;
			this.styleCopSeverityComboBox.Font = new Font("Microsoft Sans Serif", 8.25f);
			this.styleCopSeverityComboBox.ValueChanged += new EventHandler(this.styleCopSeverityComboBoxValueChanged);
			this.styleCopSeverityComboBox.DisplayStyle = EmbeddableElementDisplayStyle.Default;
			// 
			// runStyleCopSettingsButton
			// 
			this.runStyleCopSettingsButton.BackColor = SystemColors.Control;
			this.runStyleCopSettingsButton.Location = new Point(18, 165);
			this.runStyleCopSettingsButton.Name = "RunStyleCopSettingsButton";
			this.runStyleCopSettingsButton.Size = new Size(150, 25);
			this.runStyleCopSettingsButton.TabIndex = 10;
			this.runStyleCopSettingsButton.Text = "&Open StyleCop Settings...";
			this.runStyleCopSettingsButton.Click += new EventHandler(this.runStyleCopSettingsButton_Click);
			// 
			// severityImages
			// 
			this.severityImages = new ImageList(this.components);
			this.severityImages.ImageSize = new Size(16, 16);
			this.severityImages.ImageStream = (ImageListStreamer)resources.GetObject("_severityImageList.ImageStream");
			this.severityImages.TransparentColor = Color.Transparent;
			// 
			// warningLabel
			// 
			this.warningLabel.AutoSize = false;
			this.warningLabel.Location = new Point(18, 198);
			this.warningLabel.Name = "WarningLabel";
			this.warningLabel.Size = new Size(360, 68);
			this.warningLabel.TabIndex = 11;
			this.warningLabel.Text = "StyleCop integration will slow down for Instant Review and OnDemand analysis. If you experience performance degradation, please consider turning StyleCop integration options off.";
			// 
			// runGhostDocSettingsButton
			// 
			this.runGhostDocSettingsButton.BackColor = SystemColors.Control;
			this.runGhostDocSettingsButton.Location = new Point(18, 274);
			this.runGhostDocSettingsButton.Name = "RunGhostDocSettingsButton";
			this.runGhostDocSettingsButton.Size = new Size(150, 25);
			this.runGhostDocSettingsButton.TabIndex = 12;
			this.runGhostDocSettingsButton.Text = "&Open GhostDoc Settings...";
			this.runGhostDocSettingsButton.Click += new EventHandler(this.runGhostDocSettingsButton_Click);
			// 
			// StyleCopPanel
			// 
			this.Controls.Add(this.styleCopFolderGroupBox);
			this.styleCopFolderGroupBox.Controls.Add(this.StyleCopFolderTextBox);
			this.styleCopFolderGroupBox.Controls.Add(this.browseButton);
			this.Controls.Add(this.runStyleCopSettingsButton);
			this.Controls.Add(this.styleCopSeverityComboBox);
			this.Controls.Add(this.treatStyleCopViolationsToolStripLabel);
			this.Controls.Add(this.RunStyleCopCheckBox);
			this.Controls.Add(this.checkBoxInstantReview);
			this.Controls.Add(this.warningLabel);
			this.Controls.Add(this.runGhostDocSettingsButton);
			this.Dock = DockStyle.Fill;
			this.Font = new Font("Tahoma", 8.25f);
			this.Name = "StyleCopPanel";
			this.Size = new Size(424, 280);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.ResumeLayout(false);
		}

		#region UI events
	
		/// <summary>
		/// Opens the folder dialog at the current folder if it still exists, otherwise at the
		/// user's application data folder. Only an existing chosen folder replaces the text and
		/// re-evaluates the control state. Nothing is saved here; that waits for Refresh.
		/// </summary>
		private void BrowseButtonClick(object sender, EventArgs e)
		{
			if (this.StyleCopFolderTextBox.TextBox.Text.Length > 0
				&& System.IO.Directory.Exists(this.StyleCopFolderTextBox.TextBox.Text)) {
				this.folderBrowserDialog.SelectedPath = this.StyleCopFolderTextBox.TextBox.Text;
			} else {
				this.folderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			}
			
			if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK) {
				// If the dialog is cancelled or the folder is gone, the previous text and control
				// state stay as they were.
				if (System.IO.Directory.Exists(this.folderBrowserDialog.SelectedPath) == true) {
					this.StyleCopFolderTextBox.TextBox.Text = this.folderBrowserDialog.SelectedPath;
					this.UpdateStyleCopState();
				}
			}
		}

		private void styleCopSeverityComboBoxValueChanged(object sender, EventArgs e)
		{
		}
	
		/// <summary>
		/// Edits the GhostDoc T4 template: the StyleCop plugin's embedded template is the default,
		/// and a stored StyleCopGhostDocSettings value overrides it.
		/// </summary>
		private void runGhostDocSettingsButton_Click(object sender, EventArgs e)
		{
			// GetResourceString returns an empty string on any failure, so the default then
			// becomes empty.
			string settingsFileName = this.GetResourceString("StyleCopGhostDocSettings.tt");
			string content = this.propertyService.GetProperty("StyleCopGhostDocSettings", settingsFileName);

			IT4TransformationService transformService = ServiceManager.Services.GetService(typeof(IT4TransformationService)) as IT4TransformationService;

			// When no T4 service is registered yet, the SDK assembly next to the executing
			// assembly is loaded and its static Create is called. The result is registered so
			// later clicks reuse it.
			if(transformService == null)
			{
    			AssemblyName pluginName = AssemblyName.GetAssemblyName(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TalreLio.CodeItRight.Sdk.dll"));
				
                Assembly pluginAssembly = Assembly.Load(pluginName);
                Type t4Service = pluginAssembly.GetType("TalreLio.CodeItRight.Sdk.T4.T4TransformationService");

				transformService = ReflectionUtility.RunStaticMethod("Create", t4Service) as IT4TransformationService;
				ServiceManager.Services.AddService(transformService as IService);
			}
			
			object t4Session = ReflectionUtility.RunStaticMethod("Init", transformService.GetType());
			
			T4DropDownEditorForm f = new T4DropDownEditorForm(content, settingsFileName);

			try {
				DialogResult result = f.ShowDialog(this.FindForm());
				string newSettings = f.GetContent();
				
				// A null or empty result leaves the stored template unchanged; any other content
				// is saved.
				if (newSettings != null) {
					if (newSettings.Length > 0) {
						this.propertyService.SetProperty("StyleCopGhostDocSettings", newSettings);
					}
				}
			} finally {
				f.Dispose();
			}
		}
		
		/// <summary>
		/// The StyleCop folder comes from the text box, or from the plugin's StyleCop path when the
		/// box is empty or names a missing folder.
		/// </summary>
		private void runStyleCopSettingsButton_Click(object sender, EventArgs e)
		{
			string filePath = this.StyleCopFolderTextBox.TextBox.Text;
			if (String.IsNullOrEmpty(filePath) || !Directory.Exists(filePath)) {
				// first try to use the path that is specified in the arguments to the plugin.
				IPluginService plugins = (IPluginService)ServiceManager.Services.GetService(typeof(IPluginService));
				if (plugins != null) {
					if (plugins.HasPlugins) {
						if (Directory.Exists(plugins.StyleCopPath)) {
							filePath = plugins.StyleCopPath;
						}
					}
				}
			}
			
			using (OpenFileDialog fileDialog = new OpenFileDialog()) {
				
				// The last directory a settings file was picked from wins; the StyleCop folder is
				// only the default when nothing is stored.
				fileDialog.InitialDirectory = this.propertyService.GetProperty("StyleCopSettingsPath", filePath);
				fileDialog.Filter = "StyleCop Setting Files (.StyleCop, .SourceAnalysis) | *.StyleCop; *.SourceAnalysis";
				fileDialog.RestoreDirectory = true;
				fileDialog.FilterIndex = 1;
				// A name that does not exist can be entered. Its directory is still remembered,
				// but the editor is started only when the file exists.
				fileDialog.CheckFileExists = false;
				fileDialog.CheckPathExists = true;
				fileDialog.DereferenceLinks = true;
				fileDialog.ValidateNames = true;
				
				// open the standard StyleCop Settings Editor. There seems to be no documented option of opening the
				// editor, so... we simplify suppose that when the user opens a .StyleCop or .SourceAnalysis file then
				// the StyleCop editor will be opened with this file
				if (fileDialog.ShowDialog() == DialogResult.OK) {
					string initialDir = fileDialog.FileName;
					this.propertyService.SetProperty("StyleCopSettingsPath", Path.GetDirectoryName(initialDir));
					
					if (!String.IsNullOrEmpty(filePath)) {
						if (Directory.Exists(filePath)) {
							// The editor is launched only when the resolved folder contains
							// StyleCopSettingsEditor.exe.
							if (File.Exists(Path.Combine(filePath, "StyleCopSettingsEditor.exe"))) {
								if (File.Exists(initialDir)) {
									try {
										ProcessStartInfo psi = new ProcessStartInfo();
										psi.UseShellExecute = true;
										psi.FileName = Path.Combine(filePath, "StyleCopSettingsEditor.exe");
										// The file path is quoted so a path with spaces reaches
										// the editor as one argument.
										psi.Arguments = "\"" + initialDir + "\"";
										psi.WindowStyle = ProcessWindowStyle.Normal;
										
										Process p = Process.Start(psi);
									} catch (Exception ex) {
										// A launch failure is logged through the handled-exception
										// service and not shown to the user.
										IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
										handledExceptionService.LogExceptionHandler(ex);
									}
								}
							}
						}
					}
				}
			}
		}

		#endregion
		
		#region Actor Methods
		
		/// <summary>
		/// Hides Control.Refresh with new, so only calls made through a StyleCopPanel reference run
		/// this save. All four properties are written together, and only when the folder text is
		/// non-empty and validation succeeds.
		/// </summary>
		public new void Refresh()
		{
			if (this.StyleCopFolderTextBox.TextBox.Text.Length > 0) {

				if (this.ValidateStyleCopDirectory()) {
	                this.propertyService.SetProperty("StyleCopPath", this.StyleCopFolderTextBox.TextBox.Text);

					this.propertyService.SetProperty("RunStyleCopPlugin", this.RunStyleCopCheckBox.Checked.ToString());
	                // Convert.ToString on the boxed enum gives its name, such as "Warning", which
	                // is the form PopulateSeverityLevel compares against when restoring.
	                this.propertyService.SetProperty("StyleCopSeverity", Convert.ToString(this.styleCopSeverityComboBox.Value));
	                this.propertyService.SetProperty("InstantReviewIncludeStyleCopRules", this.checkBoxInstantReview.Checked.ToString());
				}
				
			}
		}
	
		/// <summary>
		/// This method set's the StyleCop path. It first tries to use the configuration value.
		/// If the saved value is empty or not valid, then it uses the value from the 
		/// plugin configuration.
		/// </summary>
		private void SetStyleCopFolder()
		{
			IPluginService pluginService = (IPluginService)ServiceManager.Services.GetService(typeof(IPluginService));

			// The plugin's path is the default, so an unset or missing stored folder falls back to
			// it. Without a plugin service there is no default path.
			string pluginStyleCopLocation = pluginService != null ? pluginService.StyleCopPath : String.Empty;
			string projectStyleCopELocation = this.propertyService.GetProperty("StyleCopPath", pluginStyleCopLocation);
			
			// A stored folder that has since been deleted also falls back to the plugin path, even
			// when that path is itself empty.
			if (String.IsNullOrEmpty(projectStyleCopELocation) || !Directory.Exists(projectStyleCopELocation)) {
				projectStyleCopELocation = pluginStyleCopLocation;
			}

			this.StyleCopFolderTextBox.TextBox.Text = projectStyleCopELocation;
			
            this.UpdateStyleCopState();
		}
		
		/// <summary>
		/// This method updates the control state based on the configuration status.
		/// If the StyleCop configuration is invalid, then all the StyleCop controls will be 
		/// disabled
		/// </summary>
        private void UpdateStyleCopState()
		{
			// Everything except the folder group box is disabled and the on-demand box is
			// unchecked first. Only the fully valid path below turns the controls back on, so any
			// early failure leaves the page inert apart from folder selection.
			this.styleCopFolderGroupBox.Enabled = true;

			// Unchecking here means that an invalid folder shows the on-demand option as off,
			// whatever value is stored.
			this.RunStyleCopCheckBox.Enabled = false;
			this.RunStyleCopCheckBox.Checked = false;

			this.treatStyleCopViolationsToolStripLabel.Enabled = false;
			this.styleCopSeverityComboBox.Enabled = false;

			this.runStyleCopSettingsButton.Enabled = false;

			this.checkBoxInstantReview.Enabled = false;

			this.warningLabel.Enabled = false;

			this.runGhostDocSettingsButton.Enabled = false;

			IPluginService pluginService = (IPluginService)ServiceManager.Services.GetService(typeof(IPluginService));
			
			// Controls come back only when all four gates pass: a plugin service exists, it has
			// plugins, the folder text is non-empty, and the folder holds the StyleCop assemblies.
			if (pluginService != null) {
				if (pluginService.HasPlugins) {
					if (!String.IsNullOrEmpty(this.StyleCopFolderTextBox.TextBox.Text)) {
						if (this.ValidateStyleCopDirectory()) {
							this.styleCopFolderGroupBox.Enabled = true;

							this.RunStyleCopCheckBox.Enabled = true;
							// Both check boxes are restored from stored properties, defaulting to
							// unchecked.
							this.RunStyleCopCheckBox.Checked = this.propertyService.GetProperty("RunStyleCopPlugin", false);

							this.treatStyleCopViolationsToolStripLabel.Enabled = true;
							this.styleCopSeverityComboBox.Enabled = true;
							
							// The settings button also needs the editor executable and
							// Settings.StyleCop, so it can stay disabled while the rest of the
							// page is enabled.
							this.runStyleCopSettingsButton.Enabled = this.CheckStyleCopSettingsButtonValidity();
							this.checkBoxInstantReview.Enabled = true;
							this.checkBoxInstantReview.Checked = this.propertyService.GetProperty("InstantReviewIncludeStyleCopRules", false);

							this.warningLabel.Enabled = true;

							this.runGhostDocSettingsButton.Enabled = true;

							return;
						}
					}
				}
			}
		}

        /// <summary>
        /// Uses the same folder fallback as ValidateStyleCopDirectory. It returns true only if that
        /// folder contains both StyleCopSettingsEditor.exe and Settings.StyleCop.
        /// </summary>
        private bool CheckStyleCopSettingsButtonValidity()
		{
			string path = this.StyleCopFolderTextBox.TextBox.Text;
			
			if (String.IsNullOrEmpty(path) || !Directory.Exists(path)) {
			
				// if the configurations/arguments style path does not find the directory where StyleCop should be located,
				// then try to check for the plugin based configuration/argument
				IPluginService pluginService = (IPluginService)ServiceManager.Services.GetService(typeof(IPluginService));
				if (pluginService != null) {
					if (pluginService.HasPlugins) {
						if (Directory.Exists(pluginService.StyleCopPath)) {
							path = pluginService.StyleCopPath;
						}
					}
				}
			}

			if (!String.IsNullOrEmpty(path)	&& Directory.Exists(path)) {
				if (File.Exists(Path.Combine(path, "StyleCopSettingsEditor.exe")) == true) {
					if (File.Exists(Path.Combine(path, "Settings.StyleCop")) == true) {
						return true;
					}
				}
			}

			return false;
		}
		
        /// <summary>
        /// Returns true when the text-box folder contains StyleCop.dll, StyleCop.CSharp.dll and
        /// StyleCop.CSharp.Rules.dll. If that folder is empty or missing, the plugin's StyleCop
        /// path is checked instead, and only when the plugin service reports plugins.
        /// </summary>
        private bool ValidateStyleCopDirectory()
		{
			string path = this.StyleCopFolderTextBox.TextBox.Text;
			
			if (String.IsNullOrEmpty(path) || !Directory.Exists(path)) {
			
				// if the configurations/arguments style path does not find the directory where StyleCop should be located,
				// then try to check for the plugin based configuration/argument
				IPluginService pluginService = (IPluginService)ServiceManager.Services.GetService(typeof(IPluginService));
				if (pluginService != null) {
					if (pluginService.HasPlugins) {
						if (Directory.Exists(pluginService.StyleCopPath)) {
							path = pluginService.StyleCopPath;
						}
					}
				}
			}
			
			if (!String.IsNullOrEmpty(path) && Directory.Exists(path)) {
				if (File.Exists(Path.Combine(path, "StyleCop.dll")) == true) {
					if (File.Exists(Path.Combine(path, "StyleCop.CSharp.dll")) == true) {
						if (File.Exists(Path.Combine(path, "StyleCop.CSharp.Rules.dll")) == true) {
							return true;
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Fills the severity combo from the SDK's SeverityLevel enum, which is loaded by
		/// reflection from the install folder. Enum.GetValues returns values sorted by numeric
		/// value, so the reverse loop lists the highest value first.
		/// </summary>
		private void PopulateSeverityLevel()
		{
			AssemblyName severityLevelAssemblyName = AssemblyName.GetAssemblyName(Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"));
			
			Assembly severityLevelAssembly = Assembly.Load(severityLevelAssemblyName);
			Type severityEnum = severityLevelAssembly.GetType("TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel");
			Type elementAttributeEnum = severityLevelAssembly.GetType("TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute");
			
			Array severityValues = Enum.GetValues(severityEnum);
			int numValues = severityValues.Length;
			for (int i = numValues - 1; i >= 0; i--) {
				object enumVal = severityValues.GetValue(Convert.ToInt32(i));
				// "None" never becomes a selectable item. A value without an element attribute is
				// also skipped.
				if (Convert.ToString(enumVal) != "None") {
					object attributes = ReflectionUtility.RunStaticMethod("GetElementAttributeByName", 
					                                        elementAttributeEnum,
					                                        new object[] { severityEnum, Convert.ToString(enumVal)});
					if (attributes != null) {
						string value = (string)ReflectionUtility.GetProperty("Text", attributes);
			            
			            ValueListItem item = new ValueListItem();
			            
			            item.DataValue = enumVal;
			            // The leading space separates the text from the item's image.
			            item.DisplayText = " " + value;
			            item.Appearance.ImageHAlign = HAlign.Left;
			            item.Appearance.ImageVAlign = VAlign.Middle;
			            item.Appearance.TextHAlign = HAlign.Left;
			            item.Appearance.TextVAlign = VAlign.Middle;
			            // The image index is the enum's numeric value, so a value of 3 shows image
			            // 3; the image list needs an entry for every value's number.
			            item.Appearance.Image = this.severityImages.Images[(int)enumVal];
			            
			            this.styleCopSeverityComboBox.Items.Add(item);
					}
				}
			}
			
			// Restores the stored name, defaulting to "Warning". If no enum name matches, the loop
			// ends without selecting anything and the combo stays empty.
			string savedItem = this.propertyService.GetProperty("StyleCopSeverity", "Warning");
			
			for (int i = numValues - 1; i >= 0; i--) {
				object enumVal = severityValues.GetValue(Convert.ToInt32(i));
				
				if (Convert.ToString(enumVal) == savedItem) {
					this.styleCopSeverityComboBox.Value = enumVal;
					break;
				}
			}
		}
		
		/// <summary>
		/// Reads a text resource embedded in the StyleCop plugin assembly, found in the Plugins
		/// subfolder of the install path. Each step is logged.
		/// </summary>
		private string GetResourceString(string resName)
		{
            try {
                DirectoryInfo di = new DirectoryInfo(FileUtilityService.InstalledAppPath);
                UnhandledExceptionManager.LogHandler("GetResourceString: di:" + di.ToString());
                
                string path = Path.Combine(Path.Combine(di.ToString(), "Plugins"), "TalreLio.CodeItRight.Plugins.StyleCop.dll");
                UnhandledExceptionManager.LogHandler("GetResourceString: path:" + path);
                AssemblyName assemblyName = AssemblyName.GetAssemblyName(path);
				
				Assembly guiAssembly = Assembly.Load(assemblyName);
				
				UnhandledExceptionManager.LogHandler("GetResourceString: guiAssembly != null:" + Convert.ToString(guiAssembly != null));
				
				Stream resStream = guiAssembly.GetManifestResourceStream("TalreLio.CodeItRight.Plugins.StyleCop.Resources." + resName);
				
				// Disposing the reader closes the resource stream as well.
				if (resStream != null) {
					using (StreamReader sr = new StreamReader(resStream)) {
						return sr.ReadToEnd();
					}
				}
				UnhandledExceptionManager.LogHandler("GetResourceString: stream == null");
			} catch (Exception) {

			}

			// Reached when the resource is missing or any step throws, because the catch swallows
			// every exception; callers get an empty string.
			return String.Empty;
		}
		
		#endregion
	}
}
