using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;

namespace DocumentationMaintenance
{
  /// <summary>
  /// Asks the user whether a rule configuration should be imported or created.
  /// </summary>
  internal class ImportConfigurationDialog : RtfPrimaryDialogTemplate
  {
    #region Fields

    #region Static

    /// <summary>
    /// The default message box title.
    /// </summary>
    static string defaultTitle;

    #endregion

    /// <summary>
    /// The imported rule configuration.
    /// </summary>
    private RuleConfigurationFile importedConfiguration;

    /// <summary>
    /// A value indicating whether the import configuration dialog has finished successfully.
    /// </summary>
    private bool isConfigurationImported;

    private System.Windows.Forms.Button btnImport;
    private System.Windows.Forms.Button btnImportCreated;
    private System.Windows.Forms.Button btnSkip;
    private System.Windows.Forms.Label lblButtonDivider;
    private System.Windows.Forms.LinkLabel lnkWhatIsARule;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// The time the dialog was created or loaded.
    /// </summary>
    private DateTime initTimestamp = DateTime.Now;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the ImportConfigurationDialog class.
    /// </summary>
    public ImportConfigurationDialog(bool canSkip)
    {
      // The static title is reassigned on every construction, and all instances share it.
      defaultTitle = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;

      InitializeComponent();
      // Matching the panel colour turns the divider into plain spacing between Import and Create.
      lblButtonDivider.BackColor = ButtonPanel.BackColor;
      btnSkip.Enabled = canSkip;
      ConnectToHelp("GhostDoc.chm", @"Html\Reference\HowToAndFaq\howToImportExportConfigurations.htm", true);
    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.btnImport = new System.Windows.Forms.Button();
      this.btnImportCreated = new System.Windows.Forms.Button();
      this.btnSkip = new System.Windows.Forms.Button();
      this.lblButtonDivider = new System.Windows.Forms.Label();
      this.lnkWhatIsARule = new System.Windows.Forms.LinkLabel();
      this.ButtonPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // ButtonPanel
      // 
      this.ButtonPanel.Controls.Add(this.lnkWhatIsARule);
      this.ButtonPanel.Controls.Add(this.btnImportCreated);
      this.ButtonPanel.Controls.Add(this.btnSkip);
      this.ButtonPanel.Controls.Add(this.lblButtonDivider);
      this.ButtonPanel.Controls.Add(this.btnImport);
      this.ButtonPanel.DockPadding.Bottom = 6;
      this.ButtonPanel.DockPadding.Left = 6;
      this.ButtonPanel.DockPadding.Right = 6;
      this.ButtonPanel.DockPadding.Top = 6;
      this.ButtonPanel.Location = new System.Drawing.Point(0, 337);
      this.ButtonPanel.Name = "ButtonPanel";
      this.ButtonPanel.Size = new System.Drawing.Size(524, 35);
      // 
      // WorkspacePanel
      // 
      this.WorkspacePanel.DockPadding.Bottom = 12;
      this.WorkspacePanel.DockPadding.Left = 30;
      this.WorkspacePanel.DockPadding.Right = 30;
      this.WorkspacePanel.DockPadding.Top = 20;
      this.WorkspacePanel.Name = "WorkspacePanel";
      this.WorkspacePanel.Size = new System.Drawing.Size(524, 298);
      // 
      // btnImport
      // 
      this.btnImport.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnImport.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnImport.Location = new System.Drawing.Point(443, 6);
      this.btnImport.Name = "c_btnImport";
      this.btnImport.TabIndex = 1;
      this.btnImport.Text = "&Import";
      this.btnImport.UseVisualStyleBackColor = true;
      this.btnImport.Click += new System.EventHandler(this.OnBtnImportClick);
      // 
      // btnImportCreated
      // 
      this.btnImportCreated.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnImportCreated.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnImportCreated.Location = new System.Drawing.Point(362, 6);
      this.btnImportCreated.Name = "c_btnCreate";
      this.btnImportCreated.TabIndex = 0;
      this.btnImportCreated.Text = "&Create";
      this.btnImportCreated.UseVisualStyleBackColor = true;
      this.btnImportCreated.Click += new System.EventHandler(this.OnBtnImportCreatedClick);
      // 
      // btnSkip
      // 
      this.btnSkip.DialogResult = System.Windows.Forms.DialogResult.Abort;
      this.btnSkip.Dock = System.Windows.Forms.DockStyle.Left;
      this.btnSkip.Location = new System.Drawing.Point(20, 6);
      this.btnSkip.Name = "c_btnCancel";
      this.btnSkip.TabIndex = 0;
      this.btnSkip.Text = "Cancel";
      this.btnSkip.UseVisualStyleBackColor = true;
      this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
      // 
      // lblButtonDivider
      // 
      this.lblButtonDivider.BackColor = System.Drawing.Color.FromArgb(255, 224, 192);
      this.lblButtonDivider.Dock = System.Windows.Forms.DockStyle.Right;
      this.lblButtonDivider.Location = new System.Drawing.Point(437, 6);
      this.lblButtonDivider.Name = "c_lblButtonDivider";
      this.lblButtonDivider.Size = new System.Drawing.Size(6, 23);
      this.lblButtonDivider.TabIndex = 7;
      // 
      // lnkWhatIsARule
      // 
      this.lnkWhatIsARule.Dock = System.Windows.Forms.DockStyle.Left;
      this.lnkWhatIsARule.Location = new System.Drawing.Point(6, 6);
      this.lnkWhatIsARule.Name = "c_lnkWhatIsARule";
      this.lnkWhatIsARule.TabIndex = 8;
      this.lnkWhatIsARule.AutoSize = true;
      this.lnkWhatIsARule.Text = "What is a rule?";
      this.lnkWhatIsARule.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.lnkWhatIsARule.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLnkWhatIsARuleLinkClicked);
      // 
      // ImportConfigurationDialog
      // 
      this.AcceptButton = this.btnImportCreated;
      this.CancelButton = this.btnSkip;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(524, 372);
      this.ControlBox = false;
      this.HeaderText = "Completing Setup...";
      this.Name = "InitializeConfigurationDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.RtfResourceName = UiResources.InitializeConfigurationDialog;
      this.ButtonPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private void btnSkip_Click(object sender, EventArgs e)
    {
      // Marking the skip as imported stops OnClosing from writing the default rules, so skipping
      // leaves the configuration file untouched.
      isConfigurationImported = true;

      Close();
    }

    #region Methods

    #region Protected

    /// <summary>
    /// Releases the unmanaged resources used by the Control and its child controls and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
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
    /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Restarts the click guard from load time rather than construction time, because the form
      // may be created well before it is shown.
      initTimestamp = DateTime.Now;

      // Explicitly set tab indexes for the help button and the link. This is not done
      // in InitializeComponent to keep the designer from changing it.
      SetHelpButtonTabIndex(btnImport.TabIndex + 1);
      // Puts the help button and then the link right after Import in the tab order, at index 2 and
      // index 3.
      lnkWhatIsARule.TabIndex = btnImport.TabIndex + 2;
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Form.Closing"/> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);

      if (e.Cancel)
      {
        return;
      }

      // Closing without a completed import or skip writes the default rules, so a configuration
      // file always exists afterwards unless the user picks Abort or Ignore in the save-error
      // prompt. A null ConfigurationFile means nothing is written.
      if (importedConfiguration == null || isConfigurationImported)
      {
        return;
      }

      ConfigurationInitializer.CreateDefault(importedConfiguration.Configuration);

      while (true)
      {
        try
        {
          importedConfiguration.Save();
          break;
        }
        catch (Exception ex)
        {
          DialogResult result = MessageBox.Show(
           "The configuration file cannot be saved:" +
           Environment.NewLine + ex.GetBaseException(),
           defaultTitle,
           MessageBoxButtons.AbortRetryIgnore,
           MessageBoxIcon.Error);

          if (result == DialogResult.Abort)
          {
            // Cancelling the close keeps the dialog open with the configuration unsaved. Retry
            // loops and saves again.
            e.Cancel = true;
            break;
          }
          else if (result == DialogResult.Ignore)
          {
            break;
          }
        }
      }
    }

    #endregion

    #region Event Handler

    /// <summary>
    /// Handles the Click event of the btnImport control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnBtnImportClick(object sender, EventArgs e)
    {
      TimeSpan timeSpan = DateTime.Now - initTimestamp;
      // Clicks within 0.2 seconds of creation or load are dropped. For example, a click 150 ms
      // after load does nothing, while one at 250 ms runs the import.
      if (timeSpan.TotalSeconds < 0.2)
      {
        return;
      }

      if (DoImport())
      {
        Close();
      }
    }

    /// <summary>
    /// Handles the Click event of the btnImportCreated control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnBtnImportCreatedClick(object sender, EventArgs e)
    {
      TimeSpan timeSpan = DateTime.Now - initTimestamp;
      if (timeSpan.TotalSeconds < 0.2)
      {
        return;
      }

      if (DoImportCreated())
      {
        Close();
      }
    }

    /// <summary>
    /// Handles the LinkClicked event of the lnkWhatIsARule control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
    private void OnLnkWhatIsARuleLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      ShowSecondaryHelp(@"Html\Reference\Rules\rules.htm");
    }

    #endregion

    #region Private

    /// <summary>
    /// Imports a rule configuration file.
    /// </summary>
    /// <param name="configurationToImport">The configuration to load from its default path.</param>
    /// <returns><see langword="true"/> when importing the configuration was successful; otherwise, <see langword="false"/>.</returns>
    private bool ImportRuleConfiguration(RuleConfigurationFile configurationToImport)
    {
      return ImportRuleConfiguration(configurationToImport, null);
    }

    /// <summary>
    /// Imports a rule configuration file.
    /// </summary>
    /// <param name="configurationToImport">The configuration in which the configuration file will be imported.</param>
    /// <param name="configurationPath">The path of the configuration file to import. When <see langword="null"/>, <paramref name="configurationToImport"/> will be loaded from its default path.</param>
    /// <returns><see langword="true"/> when importing the configuration was successful; otherwise, <see langword="false"/>.</returns>
    private bool ImportRuleConfiguration(RuleConfigurationFile configurationToImport, 
                                         string configurationPath)
    {
      // Uses the file's own path in error messages when no explicit path was given.
      string configurationPathForLog = 
        (configurationPath != null ? configurationPath : configurationToImport.FilePath);

      bool result = true;
      try
      {
        if (configurationPath == null)
        {
          configurationToImport.Load();
        }
        else
        {
          configurationToImport.LoadFrom(configurationPath);
        }
      }
      catch (FileFormatException ex)
      {
        MessageBox.Show(
          this, 
          string.Format(
            "Error in file format of \"{0}\":{1}{2}", 
            configurationPathForLog,
            Environment.NewLine,
            ex.GetBaseException()), 
          defaultTitle, 
          MessageBoxButtons.OK, 
          MessageBoxIcon.Error);

        result = false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(
          this,
          string.Format("Error reading \"{0}\":{1}{2}",
            configurationPathForLog,
            Environment.NewLine,
            ex.GetBaseException()),
          defaultTitle,
          MessageBoxButtons.OK,
          MessageBoxIcon.Error);

        result = false;
      }

      return result;
    }

    /// <summary>
    /// Saves the imported configuration.
    /// </summary>
    /// <returns><see langword="true"/> when configuration was saved; otherwise, <see langword="false"/>.</returns>
    private bool DoSave()
    {
      // Cleared first so that an Abort returns false and a later close still falls back to saving
      // defaults in OnClosing.
      isConfigurationImported = false;
      bool hasFileError = true;
      while (hasFileError)
      {
        try
        {
          importedConfiguration.Save();
          hasFileError = false;
          isConfigurationImported = true;
        }
        catch (Exception ex)
        {
          DialogResult result = MessageBox.Show(
           "The configuration file cannot be saved:" +
           Environment.NewLine + ex.GetBaseException(),
           defaultTitle,
           MessageBoxButtons.AbortRetryIgnore,
           MessageBoxIcon.Error);

          if (result == DialogResult.Abort)
          {
            hasFileError = false;
          }
          else if (result == DialogResult.Ignore)
          {
            // Ignore counts as done, so the dialog closes and OnClosing does not try to save
            // again.
            isConfigurationImported = true;
            hasFileError = false;
          }
        }
      }

      return isConfigurationImported;
    }

    /// <summary>
    /// Imports a configuration via <see cref="System.Windows.Forms.OpenFileDialog"/>.
    /// </summary>
    /// <returns><see langword="true"/> when the configuration file chosen by the user was imported successfully; otherwise, <see langword="false"/>.</returns>
    private bool DoImport()
    {
      string configPath = null;
      using (OpenFileDialog dialog = new OpenFileDialog())
      {
        dialog.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
        dialog.Multiselect = false;
        dialog.RestoreDirectory = true;
        dialog.CheckFileExists = true;
        // Path checking is off, but CheckFileExists still requires an existing file.
        dialog.CheckPathExists = false;

        if (dialog.ShowDialog() != DialogResult.OK)
        {
          return false;
        }

        configPath = dialog.FileName;
      }

      RuleConfigurationFile importedConfig = new RuleConfigurationFile(configPath);

      // Load reads from the path the config was created with, because ImportRuleConfiguration
      // passes a null path.
      if (!ImportRuleConfiguration(importedConfig))
      {
        return false;
      }

      // The bound configuration is reset so the preview compares the imported rules against a
      // defaults baseline. It is saved only after the preview is confirmed.
      ConfigurationInitializer.CreateDefault(importedConfiguration.Configuration);

      // Requires ConfigurationFile to be set before the Import or Create buttons are used.
      using (ImportDialog dialog = new ImportDialog())
      {
        dialog.CurrentRules = importedConfig.Configuration;
        dialog.DefaultRules = importedConfiguration.Configuration;
        // On cancel the reset rules stay in memory unsaved, and the dialog stays open.
        if (dialog.ShowDialog(this) == DialogResult.Cancel)
        {
          return false;
        }
      }

      return DoSave();
    }

    /// <summary>
    /// Creates the default configuration and saves it.
    /// </summary>
    /// <returns><see langword="true"/> when the default configuration was saved successfully; otherwise, <see langword="false"/>.</returns>
    private bool DoImportCreated()
    {
      ConfigurationInitializer.CreateDefault(importedConfiguration.Configuration);
      return DoSave();
    }

    #endregion

    #endregion

    [DefaultValue(null)]
    public RuleConfigurationFile ConfigurationFile
    {
      get { return importedConfiguration; }
      set
      {
        importedConfiguration = value;
      }
    }
  }
}
