/*
 * A WinForms panel that loads the general options from the property service when it is built and
 * writes them back when Refresh is called. The constructor creates the controls and then fills
 * them from stored properties. Refresh saves the check boxes and combo boxes and picks a cache
 * directory. If the user folder changed, it copies the files and updates the registry, then
 * reloads the property, statistics and profile services. The Resize and Layout handlers stretch
 * the group boxes and align the combo boxes, and the two Change buttons set the read-only path
 * boxes through folder dialogs.
 */
namespace Support
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.Gui.Dialogs;

    using TalreLio.CodeObjectModel.Reflection;

    using TalreLio.Core;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;

    /// <summary>
    /// Represents CodeIt.Right General options panel.
    /// </summary>
    sealed class GeneralOptionsPanel : System.Windows.Forms.UserControl, ITitled
    {
        #region Constants
        /// <summary>
        /// General ARL property group name.
        /// </summary>
        private const string PropertyGroupName = "General";
        /// <summary>
        /// Default group box label width.
        /// </summary>
        private const int GroupBoxLabelWidth = 50;
        /// <summary>
        /// Maximum violations to report option items.
        /// </summary>
        private static readonly MaxViolationItem[] MaxViolationItems = 
            new MaxViolationItem[] {
                new MaxViolationItem("1000", 1000),
                new MaxViolationItem("2000", 2000),
                new MaxViolationItem("5000", 5000),
                new MaxViolationItem("Unlimited", -1)
            };
        #endregion

        #region Class Overrides
        /// <summary>
        /// Reclaims resources used by GeneralOptionsPanel class.
        /// </summary>
        /// <param name="disposing">
        /// <para>
        /// True if managed and unmanaged objects should be reclaimed;
        /// false if unmanaged objects only should be reclaimed.
        /// </para>
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Only the disposing path touches managed objects, because during finalization the
            // container may already be gone.
            if (disposing)
            {
                // The field starts null and InitializeComponent does not create a container, so
                // this check is what lets Dispose run without failing.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The base control disposes the child controls in its Controls collection and releases
            // the window handle.
            base.Dispose(disposing);
        }

  #endregion

        #region Components
        private System.Windows.Forms.CheckBox ShowViolationDescriptionCheckBox;
        private System.Windows.Forms.CheckBox AllowBatchCorrectionActionCheckBox;
        private System.Windows.Forms.Label MaxViolationsToReportLabel;
        private System.Windows.Forms.ComboBox MaxViolationsToReportComboBox;
        private System.Windows.Forms.Label ShowViolationsAsLabel;
        private System.Windows.Forms.ComboBox ShowViolationsAsComboBox;
        private System.Windows.Forms.FolderBrowserDialog CacheFolderBrowserDialog;
        private System.Windows.Forms.GroupBox CacheFolderGroupBox;
        /// <summary>
        /// Its text box is read-only, so this path changes only through InitializePanel or
        /// BrowseButton_Click.
        /// </summary>
        private TalreLio.CodeItRight.Gui.FlatTextBox CacheFolderTextBox;
        private Infragistics.Win.Misc.UltraButton BrowseButton;
        private System.Windows.Forms.GroupBox UserPathGroupBox;
        private System.Windows.Forms.CheckBox ShowMappedFolderWarningCheckBox;
        private System.Windows.Forms.CheckBox EnableLoggingCheckBox;
        private Infragistics.Win.Misc.UltraButton UserPathBrowseButton;
        private System.Windows.Forms.FolderBrowserDialog UserPathBrowseFolderBrowserDialog;
        /// <summary>
        /// Read-only like the cache box; its text is compared with the registry value in Refresh to
        /// decide whether to move the user folder.
        /// </summary>
        private TalreLio.CodeItRight.Gui.FlatTextBox UserPathTextBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Fields
        /// <summary>
        /// Gets the <see cref="TalreLio.CodeObjectModel.Reflection.IPropertyService">IPropertyService</see> that should be used.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the GeneralOptionsPanel class.
        /// </summary>
        public GeneralOptionsPanel()
        {
            // InitializeComponent must run first, because InitializePanel writes into the controls
            // it creates and they are null before it.
            InitializeComponent();
            InitializePanel();
        }
        #endregion

        #region Private Methods

        #region InitializeComponent
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ShowViolationDescriptionCheckBox = new System.Windows.Forms.CheckBox();
            this.AllowBatchCorrectionActionCheckBox = new System.Windows.Forms.CheckBox();
            this.MaxViolationsToReportLabel = new System.Windows.Forms.Label();
            this.MaxViolationsToReportComboBox = new System.Windows.Forms.ComboBox();
            this.ShowViolationsAsLabel = new System.Windows.Forms.Label();
            this.ShowViolationsAsComboBox = new System.Windows.Forms.ComboBox();
            this.CacheFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.CacheFolderGroupBox = new System.Windows.Forms.GroupBox();
            this.CacheFolderTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.BrowseButton = new Infragistics.Win.Misc.UltraButton();
            this.UserPathGroupBox = new System.Windows.Forms.GroupBox();
            this.ShowMappedFolderWarningCheckBox = new System.Windows.Forms.CheckBox();
            this.EnableLoggingCheckBox = new System.Windows.Forms.CheckBox();
            this.UserPathBrowseButton = new Infragistics.Win.Misc.UltraButton();
            this.UserPathBrowseFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.UserPathTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.UserPathGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // ShowViolationDescriptionCheckBox
            // 
            this.ShowViolationDescriptionCheckBox.Location = new System.Drawing.Point(18, 8);
            this.ShowViolationDescriptionCheckBox.Name = "ShowViolationDescriptionCheckBox";
            this.ShowViolationDescriptionCheckBox.Size = new System.Drawing.Size(296, 22);
            this.ShowViolationDescriptionCheckBox.TabIndex = 1;
            this.ShowViolationDescriptionCheckBox.Text = "Display &description for violations on the Violation Report";
            // 
            // AllowBatchCorrectionActionCheckBox
            // 
            this.AllowBatchCorrectionActionCheckBox.Location = new System.Drawing.Point(18, 34);
            this.AllowBatchCorrectionActionCheckBox.Name = "AllowBatchCorrectionActionCheckBox";
            this.AllowBatchCorrectionActionCheckBox.Size = new System.Drawing.Size(266, 22);
            this.AllowBatchCorrectionActionCheckBox.TabIndex = 8;
            this.AllowBatchCorrectionActionCheckBox.Text = "&Allow batch correction action";
            // 
            // MaxViolationsToReportLabel
            // 
            this.MaxViolationsToReportLabel.AutoSize = true;
            this.MaxViolationsToReportLabel.Location = new System.Drawing.Point(18, 65);
            this.MaxViolationsToReportLabel.Name = "MaxViolationsToReportLabel";
            this.MaxViolationsToReportLabel.Size = new System.Drawing.Size(128, 22);
            this.MaxViolationsToReportLabel.TabIndex = 9;
            this.MaxViolationsToReportLabel.Text = "&Max violations to report: ";
            // 
            // MaxViolationsToReportComboBox
            // 
            this.MaxViolationsToReportComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MaxViolationsToReportComboBox.Items.AddRange(new object[] {
            "1000",
            "2000",
            "5000",
            "Unlimited"});
            this.MaxViolationsToReportComboBox.Location = new System.Drawing.Point(180, 61);
            this.MaxViolationsToReportComboBox.Name = "MaxViolationsToReportComboBox";
            this.MaxViolationsToReportComboBox.Size = new System.Drawing.Size(85, 21);
            this.MaxViolationsToReportComboBox.TabIndex = 10;
            // 
            // ShowViolationsAsLabel
            // 
            this.ShowViolationsAsLabel.AutoSize = true;
            this.ShowViolationsAsLabel.Location = new System.Drawing.Point(18, 92);
            this.ShowViolationsAsLabel.Name = "ShowViolationsAsLabel";
            this.ShowViolationsAsLabel.Size = new System.Drawing.Size(128, 22);
            this.ShowViolationsAsLabel.TabIndex = 11;
            this.ShowViolationsAsLabel.Text = "&Show violations as: ";
            // 
            // ShowViolationsAsComboBox
            // 
            this.ShowViolationsAsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ShowViolationsAsComboBox.Items.AddRange(new object[] {
            "Violations Report",
            "Error List (Hide Violations Report)",
            "Error List and Violations Report"});
            this.ShowViolationsAsComboBox.Location = new System.Drawing.Point(180, 88);
            this.ShowViolationsAsComboBox.Name = "ShowViolationsAsComboBox";
            this.ShowViolationsAsComboBox.Size = new System.Drawing.Size(195, 21);
            this.ShowViolationsAsComboBox.TabIndex = 12;
            // 
            // CacheFolderGroupBox
            // 
            this.CacheFolderGroupBox.Location = new System.Drawing.Point(18, 117);
            this.CacheFolderGroupBox.Name = "CacheFolderGroupBox";
            this.CacheFolderGroupBox.Size = new System.Drawing.Size(360, 55);
            this.CacheFolderGroupBox.TabIndex = 13;
            this.CacheFolderGroupBox.Text = " &Cache folder path";
            // 
            // CacheFolderTextBox
            // 
            this.CacheFolderTextBox.Location = new System.Drawing.Point(14, 23);
            this.CacheFolderTextBox.Name = "CacheFolderTextBox";
            this.CacheFolderTextBox.TextBox.ReadOnly = true;
            this.CacheFolderTextBox.Size = new System.Drawing.Size(260, 22);
            this.CacheFolderTextBox.TabIndex = 14;
            this.CacheFolderTextBox.TextBox.Text = "";
            // 
            // BrowseButton
            // 
            this.BrowseButton.Location = new System.Drawing.Point(279, 22);
            this.BrowseButton.Appearance = new Infragistics.Win.Appearance();
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(74, 23);
            this.BrowseButton.TabIndex = 15;
            this.BrowseButton.Text = "Cha&nge...";
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // UserPathGroupBox
            // 
            this.UserPathGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
            this.UserPathGroupBox.Location = new System.Drawing.Point(18, 180);
            this.UserPathGroupBox.Name = "UserPathGroupBox";
            this.UserPathGroupBox.Size = new System.Drawing.Size(402, 104);
            this.UserPathGroupBox.TabIndex = 16;
            this.UserPathGroupBox.TabStop = false;
            this.UserPathGroupBox.Text = "&User folder path";
            this.UserPathGroupBox.Controls.Add(this.UserPathTextBox);
            this.UserPathGroupBox.Controls.Add(this.UserPathBrowseButton);
            this.UserPathGroupBox.Controls.Add(this.ShowMappedFolderWarningCheckBox);
            this.UserPathGroupBox.Controls.Add(this.EnableLoggingCheckBox);
            // 
            // UserPathTextBox
            // 
            this.UserPathTextBox.Location = new System.Drawing.Point(14, 23);
            this.UserPathTextBox.Name = "UserPathTextBox";
            this.UserPathTextBox.TextBox.ReadOnly = true;
            this.UserPathTextBox.Size = new System.Drawing.Size(260, 22);
            this.UserPathTextBox.TabIndex = 17;
            // 
            // UserPathBrowseButton
            // 
            this.UserPathBrowseButton.Location = new System.Drawing.Point(279, 24);
            this.UserPathBrowseButton.Name = "UserPathBrowseButton";
            this.UserPathBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.UserPathBrowseButton.TabIndex = 18;
            this.UserPathBrowseButton.Text = "C&hange...";
            this.UserPathBrowseButton.Click += new System.EventHandler(this.UserPathBrowseButton_Click);
            // 
            // ShowMappedFolderWarningCheckBox
            // 
            this.ShowMappedFolderWarningCheckBox.AutoSize = true;
            this.ShowMappedFolderWarningCheckBox.Location = new System.Drawing.Point(14, 56);
            this.ShowMappedFolderWarningCheckBox.Name = "ShowMappedFolderWarningCheckBox";
            this.ShowMappedFolderWarningCheckBox.Size = new System.Drawing.Size(120, 22);
            this.ShowMappedFolderWarningCheckBox.TabIndex = 19;
            this.ShowMappedFolderWarningCheckBox.Text = "Show &warning when User folder is mapped to a network drive";
            // 
            // EnableLoggingCheckBox
            // 
            this.EnableLoggingCheckBox.AutoSize = true;
            this.EnableLoggingCheckBox.Location = new System.Drawing.Point(14, 82);
            this.EnableLoggingCheckBox.Name = "EnableLoggingCheckBox";
            this.EnableLoggingCheckBox.Size = new System.Drawing.Size(120, 22);
            this.EnableLoggingCheckBox.TabIndex = 20;
            this.EnableLoggingCheckBox.Text = "Enable Error &Log";
            // 
            // GeneralOptionsPanel
            // 
            this.Controls.Add(this.ShowViolationDescriptionCheckBox);
            this.Controls.Add(this.AllowBatchCorrectionActionCheckBox);
            this.Controls.Add(this.MaxViolationsToReportLabel);
            this.Controls.Add(this.MaxViolationsToReportComboBox);
            this.Controls.Add(this.ShowViolationsAsLabel);
            this.Controls.Add(this.ShowViolationsAsComboBox);
            this.Controls.Add(this.CacheFolderGroupBox);
            this.Controls.Add(this.UserPathGroupBox);
            this.CacheFolderGroupBox.Controls.Add(this.CacheFolderTextBox);
            this.CacheFolderGroupBox.Controls.Add(this.BrowseButton);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "GeneralPanel";
            this.Size = new System.Drawing.Size(424, 280);
            this.Resize += new System.EventHandler(this.OptionsPanel_Resize);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OptionsPanel_Layout);
            this.UserPathGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Resizes controls programatically on OptionsPanel resize.
        /// </summary>
        /// <param name="sender">Control that generates the event.</param>
        /// <param name="e">Parameters that should be associated with the event.</param>
        private void OptionsPanel_Resize(object sender, System.EventArgs e)
        {
            // Both group boxes are stretched to the panel width with a 15-pixel right margin; for
            // example, a width of 424 and a Left of 18 give 424 - 18 - 15 = 391.
            this.UserPathGroupBox.Width = this.Width - this.UserPathGroupBox.Left - 15;
            this.CacheFolderGroupBox.Width = this.Width - this.CacheFolderGroupBox.Left - 15;
        }

        /// <summary>
        /// Handles the Button.Click event of the BrowseButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs">EventArgs</see> instance containing the event data.</param>
        private void BrowseButton_Click(object sender, System.EventArgs e)
        {
            // Reset clears the root folder, selected path and description left from an earlier
            // use, so each opening starts from the same state.
            CacheFolderBrowserDialog.Reset();
            CacheFolderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // The current path seeds the dialog only when it is non-empty and still exists;
            // otherwise the dialog opens at the ApplicationData folder, the same default Refresh
            // uses.
            if (CacheFolderTextBox.TextBox.Text.Length > 0 && System.IO.Directory.Exists(CacheFolderTextBox.TextBox.Text))
            {
                CacheFolderBrowserDialog.SelectedPath = this.CacheFolderTextBox.TextBox.Text;
            }
            else
            {
                CacheFolderBrowserDialog.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            }

            // Cancel leaves the text unchanged, and after OK the chosen path is accepted only if
            // it still exists.
            if (CacheFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (System.IO.Directory.Exists(CacheFolderBrowserDialog.SelectedPath))
                {
                    this.CacheFolderTextBox.TextBox.Text = CacheFolderBrowserDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Handles the Button.Click event of the UserPathBrowseButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs">EventArgs</see> instance containing the event data.</param>
        private void UserPathBrowseButton_Click(object sender, System.EventArgs e)
        {
            UserPathBrowseFolderBrowserDialog.Reset();
            UserPathBrowseFolderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            if (UserPathTextBox.TextBox.Text.Length > 0 && System.IO.Directory.Exists(UserPathTextBox.TextBox.Text))
            {
                UserPathBrowseFolderBrowserDialog.SelectedPath = this.UserPathTextBox.TextBox.Text;
            }
            else
            {
                // With no usable current path, the dialog starts at the application directory
                // constant, which is also what InitializePanel shows.
                UserPathBrowseFolderBrowserDialog.SelectedPath = TalreLio.Core.Constants.ApplicationDirectory;
            }

            // The description is set after Reset, because Reset clears it.
            UserPathBrowseFolderBrowserDialog.Description = "Please select User folder path:";

            if (UserPathBrowseFolderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                if (Directory.Exists(UserPathBrowseFolderBrowserDialog.SelectedPath))
                {
                    // For a mapped or network folder the user is asked to confirm; answering No
                    // returns before the text box changes.
                    if (FileUtilityService.IsDirectoryMappedOrNetwork(UserPathBrowseFolderBrowserDialog.SelectedPath))
                    {
                        TalreLio.CodeObjectModel.Reflection.IMessageService svc = (TalreLio.CodeObjectModel.Reflection.IMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService));

                        if ( !svc.AskQuestion(this.FindForm(), "You have selected folder that is mapped to a network drive. This may affect CodeIt.Right " +
                            "performance and we recommend selecting folder on a local drive.\n\n" +
                            "Would you still like to use this folder?", 
                            TalreLio.Core.Constants.ApplicationShortName, 
                            MessageBoxButtons.YesNo) )
                        {
                            return;
                        }
                    }

                    // Only the text box changes here; the file copy and the registry update wait
                    // until Refresh.
                    UserPathTextBox.TextBox.Text = UserPathBrowseFolderBrowserDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Handles the Layout event of the OptionsPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.LayoutEventArgs">LayoutEventArgs</see> instance containing the event data.</param>
        private void OptionsPanel_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            // The nested checks limit the realignment to layout passes caused by a change to this
            // panel's own Bounds, so layouts started by child controls or other properties are
            // ignored.
            if (e != null)
            {
                if (e.AffectedProperty != null)
                {
                    if (e.AffectedProperty.ToString() == "Bounds")
                    {
                        if (e.AffectedControl == this)
                        {
                            // The graphics object measures the label text in its real font and is
                            // disposed in the finally block, even if the measurement throws.
                            Graphics grfx = this.CreateGraphics();
                            try
                            {
                                SizeF size = grfx.MeasureString(this.MaxViolationsToReportLabel.Text, this.MaxViolationsToReportLabel.Font);

                                // Both combo boxes are placed 15 pixels past the end of the first
                                // label's measured text; for example, a label at X 18 that
                                // measures 130 wide puts them at X 163.
                                this.MaxViolationsToReportComboBox.Location = new System.Drawing.Point(this.MaxViolationsToReportLabel.Location.X + (int)size.Width + 15, this.MaxViolationsToReportComboBox.Location.Y);
                                this.ShowViolationsAsComboBox.Location = new System.Drawing.Point(this.MaxViolationsToReportLabel.Location.X + (int)size.Width + 15, this.ShowViolationsAsComboBox.Location.Y);
                            }
                            finally
                            {
                                grfx.Dispose();
                            }
                        }
                    }
                }
            }
        }
  		#endregion

        #endregion

        #region ITitled Members

        /// <summary>
        /// Applies changes made in the panel.
        /// </summary>
        public new void Refresh()
        {
            // Declared with new, this method hides Control.Refresh, so a call through a
            // Control-typed reference repaints instead of saving. Booleans are stored as "True" or
            // "False".
            propertyService.SetProperty("ShowDescriptionLayout", ShowViolationDescriptionCheckBox.Checked.ToString());
            // SelectedValue is the Value of the chosen MaxViolationItem, so "Unlimited" is stored
            // as "-1" and "2000" as "2000".
            propertyService.SetProperty("MaxViolationsToReport", MaxViolationsToReportComboBox.SelectedValue.ToString());
            // The position in the list is stored, 0 to 2 in designer order, so reordering the
            // designer items changes what the stored values mean.
            propertyService.SetProperty("ShowViolationsAs", ShowViolationsAsComboBox.SelectedIndex.ToString());
            propertyService.SetProperty("AllowBatchCorrectionAction", AllowBatchCorrectionActionCheckBox.Checked.ToString());
            propertyService.SetProperty("ShowMappedFolderWarning", ShowMappedFolderWarningCheckBox.Checked.ToString());
            // Logging is stored as the string "basic" or "none", which InitializePanel reads back
            // without regard to case.
            propertyService.SetProperty("LogDetails", EnableLoggingCheckBox.Checked ? "basic" : "none");

            // An empty path or one that no longer exists is replaced by the ApplicationData folder
            // rather than being saved.
            if (CacheFolderTextBox.TextBox.Text != null
                && CacheFolderTextBox.TextBox.Text.Length > 0
                && Directory.Exists(CacheFolderTextBox.TextBox.Text))
            {
                propertyService.SetProperty("CacheDirectory", CacheFolderTextBox.TextBox.Text);
            }
            else
            {
                propertyService.SetProperty("CacheDirectory", System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
            }

            // The registry value defaults to the application directory. A trailing separator is
            // added so that "C:\App" and "C:\App\" compare as equal below.
            string currentUserPath = RegistryAccess.GetStringRegistryValue(TalreLio.Core.Constants.UserFolderPath, TalreLio.Core.Constants.ApplicationDirectory);
            if (!currentUserPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                currentUserPath += Path.DirectorySeparatorChar;
            }

            string newUserPath = UserPathTextBox.TextBox.Text;
            // The same normalization applies to the chosen path; for example, "D:\User" becomes
            // "D:\User\".
            if (!newUserPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                newUserPath += Path.DirectorySeparatorChar;
            }
            
            // The comparison ignores case, so paths that differ only in letter case cause no copy
            // and no registry change.
            if ( String.Compare(currentUserPath, newUserPath, true) != 0 )
            {
                // copy files from old user folder to new one
                bool success = false;
                try
                {
                    // If the copy throws, the error is shown and then rethrown. This leaves the
                    // registry unchanged and skips the service reloads that follow.
                    success = FileUtilityService.CopyDirectoryFiles( currentUserPath, newUserPath );
                }
                catch ( System.Exception ex )
                {
                    DialogResult result = MessageBox.Show(this, "Error during copying files to new user folder: " + ex.ToString(), 
                        TalreLio.Core.Constants.ApplicationShortName,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    
                    throw;
                }

                // Reached only when the copy returned without throwing. The registry is switched
                // only when the copy reports success.
                if (success)
                {
                    // When the copy returns false, the registry keeps the old path and the user
                    // sees no message.
                    RegistryAccess.SetStringRegistryValue( TalreLio.Core.Constants.UserFolderPath, newUserPath );
                }
            }


            // force unload/reload property service to reload settings
            ((IService)propertyService).UnloadService();
            propertyService.ReloadService();

            // force statistics service to use new user folder
            TalreLio.CodeObjectModel.Reflection.IStatisticsService statSvc = (TalreLio.CodeObjectModel.Reflection.IStatisticsService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IStatisticsService));
            // The statistics and profile services are looked up and reloaded only if they are
            // registered.
            if (statSvc != null)
            {
                statSvc.UnloadService();
                statSvc.ReloadService();
            }

            // force profile storage service to reload
            TalreLio.CodeObjectModel.Reflection.IProfileBaseService profileBaseService = (TalreLio.CodeObjectModel.Reflection.IProfileBaseService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProfileBaseService));
            // The profile service is only reloaded, while the statistics service is unloaded
            // before it is reloaded.
            if (profileBaseService != null)
            {
                profileBaseService.ReloadService();
            }
        }

        /// <summary>
        /// Inits the panel.
        /// </summary>
        private void InitializePanel()
        {
            this.ShowViolationDescriptionCheckBox.Checked = this.propertyService.GetProperty("ShowDescriptionLayout", true);
            this.AllowBatchCorrectionActionCheckBox.Checked = this.propertyService.GetProperty("AllowBatchCorrectionAction", false);
            // The data source replaces the items the designer added. Items are MaxViolationItem
            // objects, selected by their Value; "Title" and "Value" must match members of that type.
            this.MaxViolationsToReportComboBox.DataSource = MaxViolationItems;
            this.MaxViolationsToReportComboBox.DisplayMember = "Title";
            this.MaxViolationsToReportComboBox.ValueMember = "Value";
            try
            {
                // The stored value selects the item whose Value matches, defaulting to -1, which
                // is Unlimited. Exceptions from the lookup are swallowed, and the null check below
                // handles the result.
                this.MaxViolationsToReportComboBox.SelectedValue = this.propertyService.GetProperty("MaxViolationsToReport", -1);
            }
            catch (System.Exception)
            {
            }
            // A stored value that matches no item, such as 3000, leaves nothing selected, so the
            // selection falls back to the 1000 item.
            if (MaxViolationsToReportComboBox.SelectedItem == null)
            {
                this.MaxViolationsToReportComboBox.SelectedValue = 1000;
            }
            // The stored index must match the item order that Refresh saves. A value below -1 or
            // above 2 would make SelectedIndex throw.
            this.ShowViolationsAsComboBox.SelectedIndex = this.propertyService.GetProperty("ShowViolationsAs", 0);
            this.CacheFolderTextBox.TextBox.Text = this.propertyService.GetProperty("CacheDirectory", System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
            // The user path is shown from the application directory constant, not read from the
            // registry, and Refresh compares this text with the registry value.
            this.UserPathTextBox.TextBox.Text = TalreLio.Core.Constants.ApplicationDirectory;
            this.ShowMappedFolderWarningCheckBox.Checked = this.propertyService.GetProperty("ShowMappedFolderWarning", true);
            // The box is checked only when LogDetails equals "basic", ignoring case; any other
            // value, such as "full", leaves it unchecked, and saving then writes "none".
            this.EnableLoggingCheckBox.Checked = String.Compare(propertyService.GetProperty("LogDetails", "none"), "basic", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Gets the name of the property group.
        /// </summary>
        /// <returns>Name of the property group.</returns>
        public string Title
        {
            get
            {
                // The title is the fixed group name "General".
                return PropertyGroupName;
            }
        }

        #endregion
    }
}
