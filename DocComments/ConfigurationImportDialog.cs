using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Import;

namespace DocComments
{
  /// <summary>
  /// Dialog that lists the differences between the current configuration (CurrentConfiguration) and
  /// a compared one (DefaultConfiguration) as a checkable tree. It applies only the checked
  /// changes, and only when Import is clicked.
  /// </summary>
  internal class ConfigurationImportDialog : Form
  {
    #region Field definitions
    private const string ImportConfigurationNotSignificant = "Nothing significant found to import.";

    private const string UpdateConfigurationAutomaticSuccess = "Automatic upgrade successful,\nno conflicts found.";

    private ChoiceKind purpose;

    private RuleConfiguration config;

    private RuleConfiguration targetConfig;

    private bool loaded;

    /// <summary>
    /// Guard flag for DifferencesTreeView_AfterCheck. While it is true, checking a node does not
    /// cascade to its children. FillTreeView raises it for the whole fill.
    /// </summary>
    private bool unexpandNode;

    private string rtfFileName;

    private Infragistics.Win.Misc.UltraButton ImportButton;
    private Infragistics.Win.Misc.UltraButton CanclButton;
    private TreeView DifferencesTreeView;
    private ImageList TreeIconsImageList;
    private Panel TreeBorderPanel;
    private TalreLio.GhostDoc.Gui.Controls.TreeHelper c_ctlTreeHelper;
    private IContainer components;
    private Panel ButtonPanel;
    private Panel WorkspacePanel;
    private Label ButtonPanelDividerLabel;
    private LinkLabel CreateBackupLinkLabel;

    private readonly System.Drawing.Color colorDefault = System.Drawing.Color.FromArgb(0, 0, 0);
    /// <summary>
    /// Green marks items found only in the compared (imported or upgraded) configuration.
    /// </summary>
    private readonly System.Drawing.Color colorNew = System.Drawing.Color.FromArgb(0, 144, 0);
    /// <summary>
    /// Red marks items that exist on both sides but differ.
    /// </summary>
    private readonly System.Drawing.Color colorChanged = System.Drawing.Color.FromArgb(144, 0, 0);
    /// <summary>
    /// Blue marks items found only on the other side. They are listed only when importOld is false.
    /// </summary>
    private readonly System.Drawing.Color colorOld = System.Drawing.Color.FromArgb(0, 0, 144);

    private ConfigurationComparer comparer = new ConfigurationComparer();
    /// <summary>
    /// Handed to the importer (PreserveExistingRuleOrder is its opposite). The "rule order" node can change it while the
    /// checked items are collected. AddRuleDifferenceNodes resets it to true when the rule order is
    /// unchanged.
    /// </summary>
    private bool importNewer = true;
    /// <summary>
    /// True only for ChoiceKind.First. It hides every "only in current / new default" section and
    /// changes which comparer flag lets ShowDialog skip the dialog.
    /// </summary>
    private bool importOld = true;

    #endregion

    #region Constructors and destructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationImportDialog"/> class.
    /// </summary>
    public ConfigurationImportDialog()
    {
      this.InitializeComponent();

      // Overrides the 792-wide designer size. ImportDialogLoad later lays out the controls from
      // the resulting panel sizes.
      this.ClientSize = new System.Drawing.Size(600, 475);

      this.DifferencesTreeView.ItemHeight = ControlScale.DPI(19);
      this.DifferencesTreeView.Indent = ControlScale.DPI(16);
    }
    #endregion

    #region Public properties
    /// <summary>
    /// Gets or sets the current configuration.
    /// </summary>
    /// <value>Determines the current configuration.</value>
    [DefaultValue(null)]
    [Browsable(false)]
    public RuleConfiguration CurrentConfiguration
    {
      get { return this.targetConfig; }
      set { this.targetConfig = value; }
    }

    /// <summary>
    /// Gets or sets the configuration to compare with.
    /// </summary>
    /// <value>Determines the configuration to compare with.</value>
    [DefaultValue(null)]
    [Browsable(false)]
    public RuleConfiguration DefaultConfiguration
    {
      get { return this.config; }
      set { this.config = value; }
    }

    /// <summary>
    /// Gets or sets the name of the RTF file to use for the view mode.
    /// </summary>
    /// <value>The name of the RTF file to use for the view mode.</value>
    [Description("Filename (including extension) of the embedded RTF file.")]
    [DefaultValue(null)]
    public string RtfFileName
    {
      get { return this.rtfFileName; }
      set { this.rtfFileName = value; }
    }

    /// <summary>
    /// Gets or sets the purpose this dialog is shown for.
    /// </summary>
    [DefaultValue(ChoiceKind.First)]
    [Browsable(false)]
    public ChoiceKind Purpose
    {
      get { return this.purpose; }

      set
      {
        this.purpose = value;
        // importOld must follow purpose before the next comparison or tree fill, because both read
        // it rather than purpose.
        this.importOld = this.purpose == ChoiceKind.First;

        // Before the first load only the value is stored, and OnLoad applies the captions. Once
        // loaded, the title and button text are refreshed at once. The tree is not rebuilt.
        if (this.loaded)
        {
          this.InitializeForConfigurationAccess();
        }
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Initializes the component.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();

      ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigurationImportDialog));
      this.ImportButton = new Infragistics.Win.Misc.UltraButton();
      this.CanclButton = new Infragistics.Win.Misc.UltraButton();
      this.DifferencesTreeView = new TreeView();
      this.TreeIconsImageList = new ImageList(this.components);
      this.TreeBorderPanel = new Panel();
      this.c_ctlTreeHelper = new TalreLio.GhostDoc.Gui.Controls.TreeHelper();
      this.ButtonPanel = new Panel();
      this.WorkspacePanel = new Panel();
      this.ButtonPanelDividerLabel = new Label();
      this.CreateBackupLinkLabel = new LinkLabel();
      this.ButtonPanel.SuspendLayout();
      this.WorkspacePanel.SuspendLayout();
      this.TreeBorderPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // ButtonPanel
      // 
      this.ButtonPanel.Controls.Add(this.ImportButton);
      this.ButtonPanel.Controls.Add(this.CanclButton);
      this.ButtonPanel.Controls.Add(this.CreateBackupLinkLabel);
      this.ButtonPanel.Location = new Point(0, 433);
      this.ButtonPanel.Name = "ButtonPanel";
      this.ButtonPanel.Size = new Size(792, 44);
      this.ButtonPanel.Dock = DockStyle.Bottom;
      this.ButtonPanel.TabIndex = 1;
      // 
      // WorkspacePanel
      // 
      this.WorkspacePanel.Dock = DockStyle.Fill;
      this.WorkspacePanel.Controls.Add(this.TreeBorderPanel);
      this.WorkspacePanel.Controls.Add(this.c_ctlTreeHelper);
      this.WorkspacePanel.Name = "WorkspacePanel";
      this.WorkspacePanel.Size = new Size(792, 394);
      // 
      // ButtonPanelDividerLabel
      // 
      this.ButtonPanelDividerLabel.BorderStyle = BorderStyle.Fixed3D;
      this.ButtonPanelDividerLabel.Location = new Point(0, 236);
      this.ButtonPanelDividerLabel.Name = "ButtonPanelDividerLabel";
      this.ButtonPanelDividerLabel.Size = new Size(464, 2);
      this.ButtonPanelDividerLabel.TabIndex = 3;
      // 
      // CreateBackupLinkLabel
      // 
      this.CreateBackupLinkLabel.AutoSize = true;
      this.CreateBackupLinkLabel.Location = new Point(6, 12);
      this.CreateBackupLinkLabel.Margin = new Padding(0);
      this.CreateBackupLinkLabel.Name = "CreateBackupLinkLabel";
      this.CreateBackupLinkLabel.Size = new Size(150, 23);
      this.CreateBackupLinkLabel.TabIndex = 2;
      this.CreateBackupLinkLabel.TabStop = true;
      this.CreateBackupLinkLabel.Text = "Backup Configuration...";
      this.CreateBackupLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.CreateBackupLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.CreateBackupLinkLabel_LinkClicked);
      // 
      // ImportButton
      // 
      this.ImportButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.ImportButton.Location = new Point(630, 6);
      this.ImportButton.Name = "ImportButton";
      this.ImportButton.TabIndex = 0;
      this.ImportButton.Text = "Import";
      this.ImportButton.Size = new Size(74, 25);
      this.ImportButton.Click += new EventHandler(this.ImportButtonClick);
      // 
      // CanclButton
      // 
      this.CanclButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.CanclButton.DialogResult = DialogResult.Cancel;
      this.CanclButton.Location = new Point(711, 6);
      this.CanclButton.Name = "CanclButton";
      this.CanclButton.TabIndex = 1;
      this.CanclButton.Size = new Size(74, 25);
      this.CanclButton.Text = "Cancel";
      // 
      // DifferencesTreeView
      // 
      System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("SOAP");
      System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("DUMMY");
      System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("XIY");
      System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Acronyms", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
      System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("size");
      System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("name");
      System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Trigger words", new System.Windows.Forms.TreeNode[] {
            treeNode5,
            treeNode6});
      System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("initial");
      System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("maximum");
      System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Adjectives", new System.Windows.Forms.TreeNode[] {
            treeNode8,
            treeNode9});
      System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("\"Of the\" reordering", new System.Windows.Forms.TreeNode[] {
            treeNode7,
            treeNode10});
      System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("As");
      System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("To");
      System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Your");
      System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("\"No the\" words", new System.Windows.Forms.TreeNode[] {
            treeNode12,
            treeNode13,
            treeNode14});
      this.DifferencesTreeView.CheckBoxes = true;
      this.DifferencesTreeView.Dock = DockStyle.Fill;
      this.DifferencesTreeView.Location = new Point(4, 4);
      this.DifferencesTreeView.Name = "DifferencesTreeView";
      treeNode1.Name = "";
      treeNode1.Text = "SOAP";
      treeNode2.Name = "";
      treeNode2.Text = "DUMMY";
      treeNode3.Name = "";
      treeNode3.Text = "XIY";
      treeNode4.Name = "";
      treeNode4.Text = "Acronyms";
      treeNode5.Name = "";
      treeNode5.Text = "size";
      treeNode6.Name = "";
      treeNode6.Text = "name";
      treeNode7.Name = "";
      treeNode7.Text = "Trigger words";
      treeNode8.Name = "";
      treeNode8.Text = "initial";
      treeNode9.Name = "";
      treeNode9.Text = "maximum";
      treeNode10.Name = "";
      treeNode10.Text = "Adjectives";
      treeNode11.Name = "";
      treeNode11.Text = "\"Of the\" reordering";
      treeNode12.Name = "";
      treeNode12.Text = "As";
      treeNode13.Name = "";
      treeNode13.Text = "To";
      treeNode14.Name = "";
      treeNode14.Text = "Your";
      treeNode15.Name = "";
      treeNode15.Text = "\"No the\" words";
      this.DifferencesTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode4,
            treeNode11,
            treeNode15});
      this.DifferencesTreeView.ShowRootLines = false;
      this.DifferencesTreeView.Size = new Size(506, 342);
      this.DifferencesTreeView.TabIndex = 0;
      this.DifferencesTreeView.AfterCheck += new TreeViewEventHandler(this.DifferencesTreeView_AfterCheck);
      // 
      // TreeIconsImageList
      // 
      this.TreeIconsImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("TreeIconsImageList.ImageStream")));
      this.TreeIconsImageList.TransparentColor = System.Drawing.Color.Transparent;
      this.TreeIconsImageList.Images.SetKeyName(0, "");
      this.TreeIconsImageList.Images.SetKeyName(1, "");
      this.TreeIconsImageList.Images.SetKeyName(2, "");
      // 
      // TreeBorderPanel
      // 
      this.TreeBorderPanel.Controls.Add(this.DifferencesTreeView);
      this.TreeBorderPanel.Location = new Point(6, 7);
      this.TreeBorderPanel.Name = "TreeBorderPanel";
      this.TreeBorderPanel.Size = new Size(518, 354);
      this.TreeBorderPanel.TabIndex = 2;
      // 
      // c_ctlTreeHelper
      // 
      this.c_ctlTreeHelper.Location = new Point(262, 366);
      this.c_ctlTreeHelper.Name = "c_ctlTreeHelper";
      this.c_ctlTreeHelper.Size = new Size(518, 16);
      this.c_ctlTreeHelper.TabIndex = 3;
      this.c_ctlTreeHelper.CheckAll += new EventHandler(this.CtlTreeHelper1CheckAll);
      this.c_ctlTreeHelper.CollapseAll += new EventHandler(this.CtlTreeHelper1CollapseAll);
      this.c_ctlTreeHelper.ExpandAll += new EventHandler(this.CtlTreeHelper1ExpandAll);
      this.c_ctlTreeHelper.UncheckAll += new EventHandler(this.CtlTreeHelper1UncheckAll);
      // 
      // ConfigurationImportDialog
      // 
      this.CancelButton = this.CanclButton;
      this.ClientSize = new System.Drawing.Size(792, 475);
      this.FormBorderStyle = FormBorderStyle.Sizable;
      this.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new Size(550, 500);
      this.Name = "ExportConfigurationDialog";
      this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Import"; // Will be overwritten by purpose
      this.StartPosition = FormStartPosition.CenterParent;
      this.Controls.Add(this.WorkspacePanel);
      this.Controls.Add(this.ButtonPanelDividerLabel);
      this.Controls.Add(this.ButtonPanel);
      this.Load += new EventHandler(this.ImportDialogLoad);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ButtonPanel.ResumeLayout(false);
      this.WorkspacePanel.ResumeLayout(false);
      this.TreeBorderPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Releases the resources that are used by the component.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Raises the Load event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
      // Load handlers (ImportDialogLoad) run inside base.OnLoad while loaded is still false.
      // Purpose changes made there are therefore applied only by the
      // InitializeForConfigurationAccess call below.
      this.loaded = false;

      base.OnLoad(e);
      this.loaded = true;

      this.InitializeForConfigurationAccess();
      // The tree is built from the comparison that ShowDialog ran just before the form was shown.
      this.FillTreeView();
    }

    /// <summary>
    /// Raises the Closed event.
    /// </summary>
    /// <param name="e">A EventArgs that contains the event data.</param>
    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // After closing, a Purpose change no longer touches the captions until the form is loaded
      // again.
      this.loaded = false;
    }
    #endregion

    #region Event handling
    /// <summary>
    /// Handles the Load event of the dialog and arranges the controls.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">EventArgs that contains the event data.</param>
    private void ImportDialogLoad(Object sender, System.EventArgs e)
    {
      // Every offset is passed through ControlScale.DPI so the gaps follow the display scaling.
      // The tree helper strip sits below the tree, and the tree takes the remaining height.
      this.TreeBorderPanel.Size = new Size(
        this.WorkspacePanel.Width - ControlScale.DPI(15),
        this.WorkspacePanel.Height - this.c_ctlTreeHelper.Height - ControlScale.DPI(20));
      this.c_ctlTreeHelper.Location = new Point(ControlScale.DPI(8), this.TreeBorderPanel.Top + this.TreeBorderPanel.Height + ControlScale.DPI(5));
      this.c_ctlTreeHelper.Size = new Size(this.WorkspacePanel.Width - ControlScale.DPI(15), this.c_ctlTreeHelper.Height);
      this.ButtonPanelDividerLabel.Location = new Point(ControlScale.DPI(6), this.WorkspacePanel.Height);
      this.ButtonPanelDividerLabel.Size = new Size(this.ButtonPanel.Width - ControlScale.DPI(15), this.ButtonPanelDividerLabel.Height);
      // Import sits left of Cancel with an 8-unit gap. For example, with a 792-wide panel, 74-wide
      // buttons and unscaled offsets, Cancel lands at x = 792 - 74 - 10 = 708 and Import at 708 -
      // 8 - 74 = 626.
      this.ImportButton.Location = new Point(this.ButtonPanel.Width - this.ImportButton.Width - ControlScale.DPI(10) - this.CanclButton.Width - ControlScale.DPI(8), ControlScale.DPI(10));
      this.CanclButton.Location = new Point(this.ButtonPanel.Width - this.CanclButton.Width - ControlScale.DPI(10), ControlScale.DPI(10));
    }

    /// <summary>
    /// Handles the TreeView's changed check state.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">EventArgs that contains the event data.</param>
    private void DifferencesTreeView_AfterCheck(Object sender, TreeViewEventArgs e)
    {
      // Ignore while the tree is being filled
      if (this.unexpandNode)
      {
        // Without this return, setting a checked state during the fill would overwrite the states
        // the Create* helpers chose for the children.
        return;
      }

      // If check box state of a node changed, check direct children but none deeper (that get a cascading call of this method)
      foreach (TreeNode child in e.Node.Nodes)
      {
        // Each assignment raises AfterCheck again for that child, so a whole subtree follows the
        // clicked node one level at a time.
        child.Checked = e.Node.Checked;
      }
    }

    /// <summary>
    /// Handles the Click event of the ImportButton.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">EventArgs that contains the event data.</param>
    private void ImportButtonClick(object sender, EventArgs e)
    {
      // The checked changes are applied before DialogResult is set. If the import throws, the
      // dialog stays open and does not report OK.
      this.ButtonsToEntryList();
      this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Handles the Click event of the BackupLinkLabel.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">EventArgs that contains the event data.</param>
    private void CreateBackupLinkLabel_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
    {
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      try
      {
        saveFileDialog.Title = "Create Backup";
        saveFileDialog.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
        saveFileDialog.CheckPathExists = false;
        saveFileDialog.RestoreDirectory = true;
        saveFileDialog.SupportMultiDottedExtensions = true;
        saveFileDialog.DefaultExt = ".gdc";
        saveFileDialog.AddExtension = true;
        saveFileDialog.OverwritePrompt = true;

        if (saveFileDialog.ShowDialog() != DialogResult.OK)
        {
          return;
        }

        try
        {
          // The backup always holds the current configuration, not the one being imported. A write
          // failure is only reported, and the dialog stays open.
          this.targetConfig.Save(saveFileDialog.FileName);
        }
        catch (Exception ex)
        {
          MessageBox.Show(this, "An error occurred writing a backup of the configuration:" + Environment.NewLine + ex.Message, "Create Backup", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      finally
      {
        if (saveFileDialog != null)
        {
          saveFileDialog.Dispose();
        }
      }
    }

    /// <summary>
    /// Handles the CheckAll event of the tree helper control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/>
    /// instance containing the event data.
    /// </param>
    private void CtlTreeHelper1CheckAll(object sender, EventArgs e)
    {
      foreach (TreeNode node in this.DifferencesTreeView.Nodes)
      {
        // Only the top-level nodes are set here. The cascade in DifferencesTreeView_AfterCheck
        // carries the state to every descendant.
        node.Checked = true;
      }
    }

    /// <summary>
    /// Handles the CollapseAll event of the tree helper control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/>
    /// instance containing the event data.
    /// </param>
    private void CtlTreeHelper1CollapseAll(object sender, EventArgs e)
    {
      this.DifferencesTreeView.CollapseAll();

      if (this.DifferencesTreeView.Nodes.Count > 0)
      {
        // After collapsing, this scrolls so the last top-level node is in view.
        this.DifferencesTreeView.Nodes[this.DifferencesTreeView.Nodes.Count - 1].EnsureVisible();
      }
    }

    /// <summary>
    /// Handles the ExpandAll event of the tree helper control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/>
    /// instance containing the event data.
    /// </param>
    private void CtlTreeHelper1ExpandAll(object sender, EventArgs e)
    {
      this.DifferencesTreeView.ExpandAll();
    }

    /// <summary>
    /// Handles the UncheckAll event of the tree helper control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/>
    /// instance containing the event data.
    /// </param>
    private void CtlTreeHelper1UncheckAll(object sender, EventArgs e)
    {
      foreach (TreeNode node in this.DifferencesTreeView.Nodes)
      {
        // As with CheckAll, the cascade in AfterCheck unchecks all descendants.
        node.Checked = false;
      }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Shows the dialog without a parent.
    /// </summary>
    /// <returns>The <see cref="DialogResult"/> for this dialog session.</returns>
    public new DialogResult ShowDialog()
    {
      // These methods hide Form.ShowDialog rather than override it. A call made through a
      // Form-typed reference skips the comparison and the "nothing to import" message.
      return this.ShowDialog(null);
    }

    /// <summary>
    /// Compares the configurations and shows the dialog if there is anything to choose.
    /// </summary>
    /// <param name="owner">The owner.</param>
    /// <returns>
    /// The <see cref="DialogResult"/> for this dialog session.
    /// </returns>
    public new DialogResult ShowDialog(IWin32Window owner)
    {
      using (TalreLio.GhostDoc.Gui.WaitCursor.Now)
      {
        // The comparison runs on every call. FillTreeView, run from OnLoad, reads its results, so
        // it must finish before base.ShowDialog.
        this.comparer.Compare(this.targetConfig, this.config);
      }

      // For ChoiceKind.First, which lists only what the compared configuration adds or changes, no newer or modified
      // items decide. Otherwise no difference at all decides. When this test holds, the form is never shown, and a
      // message explains the outcome instead.
      if ((this.importOld && !this.comparer.NewOrModifiedFoundInSource) || (!this.importOld && !this.comparer.DifferencesFound))
      {
        string message = string.Empty;
        switch (this.purpose)
        {
          case ChoiceKind.First:
            message = ImportConfigurationNotSignificant;
            break;

          case ChoiceKind.Second:
            message = UpdateConfigurationAutomaticSuccess;
            break;

          default:
            message = "Unknown state of import dialog, please notify support.";
            break;
        }

        if (owner == null)
        {
          MessageBox.Show(message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else
        {
          MessageBox.Show(owner, message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // Dialog not needed
        return DialogResult.None;
      }

      if (owner == null)
      {
        return base.ShowDialog();
      }
      
      return base.ShowDialog(owner);
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Initializes the dialog for configuration access.
    /// </summary>
    private void InitializeForConfigurationAccess()
    {
      switch (this.purpose)
      {
        case ChoiceKind.First:
          this.RtfFileName = Resources2.ImportConfigurationDialog;
          this.ImportButton.Text = "Import";
          this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Import";
        break;

        case ChoiceKind.Second:
          this.RtfFileName = Resources2.ImportConfigurationDialogForUpdate;
          this.ImportButton.Text = "Upgrade";
          this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Upgrade";
        break;
      }
    }

    /// <summary>
    /// Creates a checked top level node.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <returns>
    /// The <see cref="TreeNode"/> created.
    /// </returns>
    private TreeNode CreateHeadlineNode(string title)
    {
      TreeNode headlineNode = this.DifferencesTreeView.Nodes.Add(title);
      // Type None makes ItemToEntryList skip this node itself and only walk its children.
      headlineNode.Tag = new ImportItem(title, ImportItemType.None, ImportItemAction.None);
      headlineNode.Checked = true;
      return headlineNode;
    }

    /// <summary>
    /// Creates a checked sub headline node.
    /// </summary>
    /// <param name="parent">
    /// The parent node.
    /// </param>
    /// <param name="title">
    /// The title.
    /// </param>
    /// <param name="color">
    /// The color.
    /// </param>
    /// <returns>
    /// The <see cref="TreeNode"/> created.
    /// </returns>
    private TreeNode CreateSubheadlineNode(TreeNode parent, string title, System.Drawing.Color color)
    {
      TreeNode headlineNode = parent.Nodes.Add(title);
      headlineNode.ForeColor = color;
      headlineNode.Tag = new ImportItem(title, ImportItemType.None, ImportItemAction.None);
      headlineNode.Checked = true;
      return headlineNode;
    }

    /// <summary>
    /// Creates an item node without an action.
    /// </summary>
    /// <param name="parent">
    /// The parent node.
    /// </param>
    /// <param name="title">
    /// The title.
    /// </param>
    /// <param name="type">
    /// The type.
    /// </param>
    /// <param name="element">
    /// Whether the node is checked.
    /// </param>
    /// <returns>
    /// The <see cref="TreeNode"/> created.
    /// </returns>
    private TreeNode CreateItemNode(TreeNode parent, string title, ImportItemType type, bool element)
    {
      TreeNode itemNode = parent.Nodes.Add(title);
      itemNode.ForeColor = this.colorDefault;
      // The checked state is given by the caller. This overload is used for the rule-order choice,
      // whose meaning is read from Checked in ItemToEntryList.
      itemNode.Checked = element;
      itemNode.Tag = new ImportItem(title, type, ImportItemAction.None);

      return itemNode;
    }

    /// <summary>
    /// Creates a checked item node.
    /// </summary>
    /// <param name="parent">
    /// The parent.
    /// </param>
    /// <param name="title">
    /// The title.
    /// </param>
    /// <param name="type">
    /// The type.
    /// </param>
    /// <param name="action">
    /// The direction.
    /// </param>
    /// <param name="color">
    /// The color.
    /// </param>
    /// <returns>
    /// The <see cref="TreeNode"/> created.
    /// </returns>
    private TreeNode CreateItemNode(TreeNode parent, string title, ImportItemType type, ImportItemAction action, System.Drawing.Color color)
    {
      TreeNode itemNode = parent.Nodes.Add(title);
      itemNode.ForeColor = color;
      itemNode.Tag = new ImportItem(title, type, action);
      itemNode.Checked = true;

      return itemNode;
    }

    /// <summary>
    /// Creates a checked node showing a changed value.
    /// </summary>
    /// <param name="parent">
    /// The parent.
    /// </param>
    /// <param name="oldValue">
    /// The caption.
    /// </param>
    /// <param name="newValue">
    /// The value.
    /// </param>
    /// <param name="type">
    /// The type.
    /// </param>
    /// <returns>
    /// The <see cref="TreeNode"/> created.
    /// </returns>
    private TreeNode CreateValueNode(TreeNode parent, string oldValue, string newValue, ImportItemType type)
    {
      // The text joins caption and value, for example "Custom text" and "abc" give "Custom text:
      // abc". The tag carries only the value, with a Replace action.
      TreeNode valueNode = parent.Nodes.Add(oldValue + ": " + newValue);
      valueNode.ForeColor = this.colorChanged;
      valueNode.Tag = new ImportItem(newValue, type, ImportItemAction.Update);
      valueNode.Checked = true;

      return valueNode;
    }

    /// <summary>
    /// Adds difference nodes for a collection.
    /// </summary>
    /// <param name="nodeName">Name of the node.</param>
    /// <param name="newCollection">The new collection.</param>
    /// <param name="oldCollection">The old collection.</param>
    /// <param name="importItemType">Type of the import value.</param>
    private void AddDifferenceNodesForCollection(string nodeName, ArrayList newCollection, ArrayList oldCollection, ImportItemType importItemType)
    {
      // In import mode only items in newCollection produce a section. Otherwise a section is
      // created when either list is non-empty.
      if (this.importOld)
      {
        if (newCollection.Count == 0)
        {
          return;
        }
      }
      else if ((newCollection.Count + oldCollection.Count) == 0)
      {
        return;
      }

      TreeNode rootNode = this.CreateHeadlineNode(nodeName);

      string collectionName = null;
      if (newCollection.Count > 0)
      {
        switch (this.purpose)
        {
          case ChoiceKind.First:
            collectionName = "Only in configuration to import:";
            break;

          case ChoiceKind.Second:
            collectionName = "Only in configuration to upgrade:";
            break;

          default:
            throw new InvalidOperationException(string.Format("Import purpose {0} not supported", this.purpose));
        }

        rootNode.Checked = true;
        TreeNode actionNode = this.CreateSubheadlineNode(rootNode, collectionName, this.colorNew);
        foreach (object curItem in newCollection)
        {
          // Add items go into the import list only while they are checked.
          this.CreateItemNode(actionNode, curItem.ToString(), importItemType, ImportItemAction.Add, colorNew);
        }
      }

      if ((oldCollection.Count > 0) && !this.importOld)
      {
        switch (this.purpose)
        {
          case ChoiceKind.First:
            collectionName = "Only in current configuration:";
            break;

          case ChoiceKind.Second:
            collectionName = "Only in new default configuration:";
            break;

          default:
            throw new InvalidOperationException(string.Format("Import purpose {0} not supported", this.purpose));
        }

        rootNode.Checked = true;
        TreeNode actionNode = this.CreateSubheadlineNode(rootNode, collectionName, this.colorOld);
        actionNode.Checked = true;

        foreach (object curItem in oldCollection)
        {
          // Remove items work the other way round. ItemToEntryList collects them only when they
          // are unchecked, so leaving them checked keeps them.
          this.CreateItemNode(actionNode, curItem.ToString(), importItemType, ImportItemAction.Remove, colorOld);
        }
      }
    }

    /// <summary>
    /// Creates a header node for rules or returns an existing header node.
    /// </summary>
    /// <param name="parent">The parent node.</param>
    /// <param name="rule">The rule to create the header for.</param>
    /// <param name="color">The text color of the node.</param>
    /// <returns>
    /// The header node.
    /// </returns>
    private TreeNode CreateRuleHeader(TreeNode parent, Rule rule, System.Drawing.Color color)
    {
      string headerTitle = rule.Category.ToString() + " rules";

      TreeNode headerNode = null;
      // Rules are grouped by scope under one header per scope, for example "Method rules". The
      // header is looked up by its text, so two scopes that print the same name share one header.
      foreach (TreeNode curNode in parent.Nodes)
      {
        if (curNode.Text == headerTitle)
        {
          headerNode = curNode;
          break;
        }
      }

      if (headerNode == null)
      {
        // The header takes the colour of the first rule that creates it.
        headerNode = this.CreateSubheadlineNode(parent, headerTitle, color);
      }

      return headerNode;
    }

    /// <summary>
    /// Creates a checked node for a rule below its header node.
    /// </summary>
    /// <param name="parent">The parent node.</param>
    /// <param name="rule">The rule to create the node for.</param>
    /// <param name="importItemType">Type of the import item.</param>
    /// <param name="importItemAction">Direction of the import item.</param>
    /// <param name="color">The text color of the node.</param>
    /// <returns>
    /// The node for this rule.
    /// </returns>
    private TreeNode CreateRuleNode(TreeNode parent, Rule rule, ImportItemType importItemType, ImportItemAction importItemAction, System.Drawing.Color color)
    {
      TreeNode headerNode = this.CreateRuleHeader(parent, rule, color);
      TreeNode node = headerNode.Nodes.Add(rule.Name);
      node.ForeColor = color;
      node.Tag = new ImportItem(rule, importItemType, importItemAction);
      node.Checked = true;

      return node;
    }

    /// <summary>
    /// Creates nodes for rule differences if there are any.
    /// </summary>
    /// <param name="treePath">
    /// The title of the top level node.
    /// </param>
    private void AddRuleDifferenceNodes(string treePath)
    {
      // Add nodes only if there is at least one difference
      if (this.importOld)
      {
        // In import mode, rules found only on the current side (RulesAddOnlyByScope) do not count
        // as a difference. A changed rule order alone still makes the section appear.
        if (this.comparer.RulesOnlyInSource.Count + this.comparer.NewerSourceRules.Count + this.comparer.OldButModifiedSourceRules.Count == 0)
        {
          if (!this.comparer.DifferentOrderFound)
          {
            return;
          }
        }
      }
      else if (this.comparer.RulesOnlyInSource.Count + this.comparer.RulesOnlyInTarget.Count + this.comparer.NewerSourceRules.Count + this.comparer.OldButModifiedSourceRules.Count == 0)
      {
        if (!this.comparer.DifferentOrderFound)
        {
          return;
        }
      }

      TreeNode rootRuleNode = this.CreateHeadlineNode(treePath);
      rootRuleNode.Checked = true;

      string nodeName = null;
      if (this.comparer.DifferentOrderFound)
      {
        switch (this.purpose) 
        {
          case ChoiceKind.First:
            nodeName = "Update rule order (recommended)";
            break;

          case ChoiceKind.Second:
            nodeName = "Upgrade rule order (recommended)";
            break;

          default:
            throw new InvalidOperationException(string.Format("Import purpose {0} not supported", this.purpose));
        }

        // Checked by default. For ChoiceKind.First a checked node later sets importNewer to false.
        // For ChoiceKind.Second it sets importNewer to true.
        TreeNode rootNode = this.CreateItemNode(rootRuleNode, nodeName, ImportItemType.PriorityOption, true);
      }
      else
      {
        this.importNewer = true;
      }

      if (this.comparer.RulesOnlyInSource.Count > 0)
      {
        switch (this.purpose) 
        {
          case ChoiceKind.First:
            nodeName = "Only in configuration to import (checked items will be added):";
            break;

          case ChoiceKind.Second:
            nodeName = "Only in configuration to upgrade (checked items will be kept):";
            break;
        }

        TreeNode actionNode = this.CreateSubheadlineNode(rootRuleNode, nodeName, this.colorNew);
        foreach (Rule curRule in this.comparer.RulesOnlyInSource)
        {
          TreeNode node = this.CreateRuleNode(actionNode, curRule, ImportItemType.RuleOnlyInSource, ImportItemAction.Add, this.colorNew);
        }
      }

      if (this.comparer.NewerSourceRules.Count > 0)
      {
        bool checkedNew = true;

        switch (this.purpose)
        {
          case ChoiceKind.First:
            nodeName = "Newer in configuration to import (checked items will be imported):";
          break;

          case ChoiceKind.Second:
            nodeName = "Modified in configuration to upgrade (unchecked items will be replaced by new default):";
            checkedNew = false;
          break;
        }

        TreeNode actionNode = this.CreateSubheadlineNode(rootRuleNode, nodeName, this.colorChanged);
        foreach (Rule curRule in this.comparer.NewerSourceRules)
        {
          // Newer rules are tagged ReplaceRule with Add. They are imported only while checked.
          TreeNode node = this.CreateRuleNode(actionNode, curRule, ImportItemType.ModifiedSourceRule, ImportItemAction.Add, this.colorChanged);
        }
        // For ChoiceKind.Second, checkedNew is false, so the guard is lowered and unchecking the
        // section cascades to every rule below it. For ChoiceKind.First the rules are already
        // checked, so the guard stays up. It is then restored for the rest of the fill.
        this.unexpandNode = checkedNew;
        actionNode.Checked = checkedNew;
        this.unexpandNode = true;
      }

      if (this.comparer.OldButModifiedSourceRules.Count > 0)
      {
        switch (this.purpose) 
        {
          case ChoiceKind.First:
            nodeName = "Older, but customized in configuration to import (checked items:";
            break;

          case ChoiceKind.Second:
            nodeName = "Older, but customized in configuration to upgrade:";
            break;
        }

        TreeNode actionNode = this.CreateSubheadlineNode(rootRuleNode, nodeName, this.colorChanged);
        foreach (Rule curRule in this.comparer.OldButModifiedSourceRules)
        {
          TreeNode node = this.CreateRuleNode(actionNode, curRule, ImportItemType.ModifiedSourceRule, ImportItemAction.Add, this.colorChanged);
        }
      }

      if ((this.comparer.RulesOnlyInTarget.Count > 0) && (!this.importOld))
      {
        switch (this.purpose) 
        {
          case ChoiceKind.First:
            nodeName = "Only in current configuration:";
            break;

          case ChoiceKind.Second:
            nodeName = "Only in new default configuration:";
            break;

          default:
            throw new InvalidOperationException(string.Format("Import purpose {0} not supported", this.purpose));
        }

        TreeNode actionNode = this.CreateSubheadlineNode(rootRuleNode, nodeName, this.colorOld);
        foreach (Rule curRule in this.comparer.RulesOnlyInTarget)
        {
          // These rules are tagged AddRule with Remove. Unchecking one puts it into the import
          // list.
          TreeNode node = this.CreateRuleNode(actionNode, curRule, ImportItemType.RuleOnlyInTarget, ImportItemAction.Remove, this.colorOld);
        }
      }
    }

    /// <summary>
    /// Creates nodes for option differences if there are any.
    /// </summary>
    private void AddIndentationNodes()
    {
      // The whole "Options" section appears only when the comparer reports an indentation
      // difference. Each value node is then added only for its own changed flag.
      if (!this.comparer.OptionsDifferentInSource)
      {
        return;
      }

      TreeNode optionsRoot = this.CreateHeadlineNode("Options");

      string caption = string.Empty;
      switch (this.purpose)
      {
        case ChoiceKind.First:
          caption = "Different in configuration to import:";
          break;

        case ChoiceKind.Second:
          caption = "Different in configuration to upgrade:";
          break;
      }

      TreeNode differencesNode = this.CreateSubheadlineNode(optionsRoot, caption, this.colorChanged);

      if (this.comparer.NullAsTextDifferentInSource)
      {
        // The value shown and stored is taken from the current configuration (targetConfig), not
        // from the compared one.
        this.CreateValueNode(differencesNode, "Null represented as", this.targetConfig.Options.NullAsText, ImportItemType.OptionNullAsText);
      }

      if (this.comparer.FalseAsTextDifferentInSource)
      {
        this.CreateValueNode(differencesNode, "False represented as", this.targetConfig.Options.FalseAsText, ImportItemType.OptionFalseAsText);
      }

      if (this.comparer.TrueAsTextDifferentInSource)
      {
        this.CreateValueNode(differencesNode, "True represented as", this.targetConfig.Options.TrueAsText, ImportItemType.OptionTrueAsText);
      }

      if (this.comparer.InitialCommentCustomTextDifferentInSource)
      {
        this.CreateValueNode(differencesNode, "Custom text", this.targetConfig.Options.InitialCommentCustomText, ImportItemType.OptionInitialCommentCustomText);
      }
    }

    /// <summary>
    /// Fills the tree with all differences found.
    /// </summary>
    private void FillTreeView()
    {
      // Stays raised until the last section is built, so the checked states set by the Create*
      // helpers are not cascaded over.
      this.unexpandNode = true;

      this.DifferencesTreeView.BeginUpdate();
      // Removes the sample nodes placed by InitializeComponent. The tree then holds only the
      // differences, in the order of the calls below.
      this.DifferencesTreeView.Nodes.Clear();

      this.AddDifferenceNodesForCollection(
        "Acronyms", 
        this.comparer.AcronymsOnlyInSource, 
        this.comparer.AcronymsOnlyInTarget,
        ImportItemType.Acronym);

      this.AddDifferenceNodesForCollection(
        "Abbreviations", 
        this.comparer.AbbreviationsOnlyInSource, 
        this.comparer.AbbreviationsOnlyInTarget,
        ImportItemType.Abbreviation);

      this.AddDifferenceNodesForCollection(
        "SummaryOverrides",
        this.comparer.SummaryOverridesOnlyInSource,
        this.comparer.SummaryOverridesOnlyInTarget,
        ImportItemType.SummaryOverrides);

      this.AddDifferenceNodesForCollection(
        "\"Of the\" trigger words", 
        this.comparer.OfTheTriggersOnlyInSource, 
        this.comparer.OfTheTriggersOnlyInTarget,
        ImportItemType.OfTheTrigger);

      this.AddDifferenceNodesForCollection(
        "\"Of the\" prefix words", 
        this.comparer.OfTheAdjectivesOnlyInSource, 
        this.comparer.OfTheAdjectivesOnlyInTarget,
        ImportItemType.OfTheAdjective);

      this.AddDifferenceNodesForCollection(
        "\"No the\" words", 
        this.comparer.NoTheWordsOnlyInSource,
        this.comparer.NoTheWordsOnlyInTarget,
        ImportItemType.NoTheWord);

      this.AddDifferenceNodesForCollection(
        "Non-breaking words",
        this.comparer.NonBreakingWordsOnlyInSource,
        this.comparer.NonBreakingWordsOnlyInTarget,
        ImportItemType.NonBreakingWord);

      this.AddRuleDifferenceNodes("Rules");

      this.AddIndentationNodes();

      // Expanding inside BeginUpdate/EndUpdate avoids repainting for every node. The first root is
      // then brought into view so the list starts at the top.
      this.DifferencesTreeView.ExpandAll();
      this.DifferencesTreeView.EndUpdate();
      if (this.DifferencesTreeView.Nodes.Count > 0)
      {
        this.DifferencesTreeView.Nodes[0].EnsureVisible();
      }

      this.unexpandNode = false;
    }

    /// <summary>
    /// Parses the tree item to enable, change or disable
    /// the corresponding item from replacement list.
    /// </summary>
    /// <param name="treeNode">
    /// The node and all of its subnodes to convert.
    /// </param>
    /// <param name="list">
    /// The list.
    /// </param>
    private void ItemToEntryList(TreeNode treeNode, ImportItemList list)
    {
      ImportItem curTag = treeNode.Tag as ImportItem;
      if (curTag != null)
      {
        switch (curTag.Type)
        {
          case ImportItemType.None:
            break;

          case ImportItemType.OptionFalseAsText:
          case ImportItemType.OptionTrueAsText:
          case ImportItemType.OptionNullAsText:
          case ImportItemType.OptionInitialCommentCustomText:
            // Option values are applied only when checked. Their Action is not consulted.
            if (treeNode.Checked)
            {
              list.Add(curTag);
            }

            break;

          case ImportItemType.PriorityOption:
            switch (this.purpose)
            {
              case ChoiceKind.First:
                // The two purposes read the same checkbox in opposite ways. Checked gives
                // importNewer false for ChoiceKind.First and true for ChoiceKind.Second.
                this.importNewer = !treeNode.Checked;
                break;

              case ChoiceKind.Second:
                this.importNewer = treeNode.Checked;
                break;

              default:
                throw new InvalidOperationException(string.Format("Import purpose {0} not supported", this.purpose));
            }

            break;

          default:
            switch (curTag.Action)
            {
              case ImportItemAction.Add:
              case ImportItemAction.Update:
                if (treeNode.Checked)
                {
                  list.Add(curTag);
                }

                break;

              case ImportItemAction.Remove:
                if (!treeNode.Checked)
                {
                  list.Add(curTag);
                }

                break;
            }

            break;
        }
      }

      // The walk is depth-first in tree order, so the list keeps the order in which the
      // differences are displayed.
      foreach (TreeNode child in treeNode.Nodes)
      {
        this.ItemToEntryList(child, list);
      }
    }

    /// <summary>
    /// Collects the checked changes and applies them to the current configuration.
    /// </summary>
    private void ButtonsToEntryList()
    {
      // Create list and check which actions should be done
      ImportItemList list = new ImportItemList();

      foreach (TreeNode curRoot in this.DifferencesTreeView.Nodes)
      {
        // This walk can change importNewer through the rule-order node, so it must finish before
        // the rule order is handed to the importer below.
        this.ItemToEntryList(curRoot, list);
      }

      ConfigurationImporter importer = new ConfigurationImporter();
      importer.PreserveExistingRuleOrder = !this.importNewer;
      // The importer receives the current and compared configurations together with only the
      // collected items. Nothing is applied when the list is empty and importNewer is unchanged.
      importer.Import(this.targetConfig, this.config, list);
    }
    #endregion
  }
}
