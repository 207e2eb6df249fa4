/*
 * Shows a modal dialog that compares two rule configurations and lets the user choose, with
 * checkboxes, which differences to import or upgrade. The caller sets CurrentRules (the
 * configuration imported from), DefaultRules (the one imported into) and Purpose, then calls
 * ShowDialog. ShowDialog runs the ConfigurationComparer first and, if nothing relevant differs,
 * only shows a message and returns DialogResult.None. Otherwise OnLoad builds the tree from that
 * comparison, tagging each node with an ImportItem. Clicking Import walks the tree, keeps items
 * according to their checked state and action, and passes them to ConfigurationImporter. The
 * comparison result, the purpose-derived _auto_missing_check flag and the _auto_checkall_nodes
 * flag are shared by all these steps, so the comparison must run before the tree is built.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Gui.Controls;
using TalreLio.GhostDoc.Import;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    internal class ImportDialog : Form
    {
        #region constants

        /// <summary>
        /// ShowDialog shows this text when nothing is found in import mode (Purpose Off); the next
        /// constant is shown instead in upgrade mode (Purpose On).
        /// </summary>
        private const string _noImportItemsFound = "Nothing significant found to import.";
        private const string _upgradedConfigHasNoConflicts = "Automatic upgrade successful,\nno conflicts found.";

        #endregion

        #region fields

        private IContainer components = null;
        /// <summary>
        /// Off means a plain import and On means an upgrade; the value chooses the labels, the
        /// messages and, through the Purpose setter, _auto_missing_check.
        /// </summary>
        private ToggleState _importConfigMode;
        /// <summary>
        /// The configuration the importer writes into; it is exposed through the DefaultRules
        /// property and is the second argument to both Compare and Import.
        /// </summary>
        private RuleConfiguration _currentConfig = null;
        /// <summary>
        /// The configuration whose differences are offered; it is exposed through CurrentRules, is
        /// the one saved by the backup link, and its Options supply the values shown under the
        /// Options node.
        /// </summary>
        private RuleConfiguration _configToImport = null;
        /// <summary>
        /// True only between OnLoad and OnClosed, so the Purpose setter touches the title and
        /// button text only while the form is live.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// While true, changesTreeView_AfterCheck does not copy a node's check state to its
        /// children; tree building keeps it true so that checking nodes one by one does not
        /// cascade.
        /// </summary>
        private bool _auto_checkall_nodes = false;

        /// <summary>
        /// Set by OnImportPurposeChange to one of two UiResources values; nothing else in this
        /// class reads it.
        /// </summary>
        private string _RTFFileName;

        private UltraButton _okButton;
        private UltraButton _cancelButton;

        private TreeView _changesTreeView;
        private ImageList _changesTreeImageList;
        private Panel _innerTreeBorderPanel;
        private TreeHelper _treeHelper;

        private Panel _buttonPanel;
        private Panel _imageAndTreeViewPanel;
        private Label _buttonPanelDivider;
        private LinkLabel _plzBackupLinkLabel;
        private LinkLabel _backupTemplateLibLinkLabel;

        /// <summary>
        /// The tree colors: green marks items only in the configuration to import, red marks
        /// modified items, blue marks items only in the current configuration, and black marks the
        /// rule-order option.
        /// </summary>
        private readonly Color _COLOR_BLACK = Color.FromArgb(0, 0, 0);
        private readonly Color _COLOR_GREEN = Color.FromArgb(0, 144, 0);
        private readonly Color _COLOR_RED = Color.FromArgb(144, 0, 0);
        private readonly Color _COLOR_BLUE = Color.FromArgb(0, 0, 144);

        /// <summary>
        /// Filled by ShowDialog before the form loads and read by every method that builds the
        /// tree; the tree shows stale or empty results if the dialog is loaded without that call.
        /// </summary>
        private ConfigurationComparer _compareResult = new ConfigurationComparer();

        /// <summary>
        /// Handed to the importer as PreserveExistingRuleOrder: true keeps the rule order of the
        /// configuration imported into; the rule-order node of the tree sets it.
        /// </summary>
        private bool _include_missing_online_templates = true;
        /// <summary>
        /// True in import mode and false in upgrade mode. When true, only items present in the
        /// configuration to import are shown and items only in the current configuration are
        /// hidden, so they can never be marked for removal.
        /// </summary>
        private bool _auto_missing_check = true;

        #endregion

        #region constructor

        public ImportDialog()
        {
            this.InitializeComponent();
            // Overrides the 792x475 size set by InitializeComponent, so the dialog opens narrower
            // than the designer layout.
            this.Size = new Size(600, 475);
            this.LoadImages();
        }
        #endregion

        #region properties

        /// <summary>
        /// Despite its name, this property gets and sets the configuration being imported from, not
        /// the one being imported into.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public RuleConfiguration CurrentRules
        {
            get { return _configToImport; }
            set { _configToImport = value; }
        }

        /// <summary>
        /// Despite its name, this property gets and sets the configuration the import writes into.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        public RuleConfiguration DefaultRules
        {
            get { return _currentConfig; }
            set { _currentConfig = value; }
        }

        /// <summary>
        /// Filename (including extension) of the embedded RTF file.
        /// </summary>
        [DefaultValue(null)]
        [Description("Filename (including extension) of the embedded RTF file.")]
        public string EmbeddedFileName
        {
            get { return _RTFFileName; }
            set { _RTFFileName = value; }
        }

        [DefaultValue(ToggleState.Off)]
        [Browsable(false)]
        public ToggleState Purpose
        {
            get
            {
                return _importConfigMode;
            }
            set
            {
                _importConfigMode = value;
                // The check-mode flag is tied to the purpose here, so Purpose must be set before
                // ShowDialog, which compares with this flag, and before the tree is built.
                _auto_missing_check = _importConfigMode == ToggleState.Off;

                // Before load the labels are set by OnLoad's own call, so only changes made while
                // the form is open are applied here; a purpose change does not rebuild the tree.
                if (_initialized)
                {
                    this.OnImportPurposeChange();
                }
            }
        }
        #endregion

        #region method InitializeComponent
        /// <summary>Required method for Designer support - do not modify
        ///this method with the code editor.</summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImportDialog));
            this._okButton = new Infragistics.Win.Misc.UltraButton();
            this._cancelButton = new Infragistics.Win.Misc.UltraButton();
            this._changesTreeView = new System.Windows.Forms.TreeView();
            this._changesTreeImageList = new System.Windows.Forms.ImageList(this.components);
            this._innerTreeBorderPanel = new Panel();
            this._treeHelper = new TreeHelper();
            this._buttonPanel = new Panel();
            this._imageAndTreeViewPanel = new Panel();
            this._buttonPanelDivider = new Label();
            this._plzBackupLinkLabel = new LinkLabel();
            this._backupTemplateLibLinkLabel = new LinkLabel();

            this._buttonPanel.SuspendLayout();
            this._imageAndTreeViewPanel.SuspendLayout();
            this._innerTreeBorderPanel.SuspendLayout();
            this.SuspendLayout();

            //
            // _buttonPanel
            //
            this._buttonPanel.Controls.Add(this._okButton);
            this._buttonPanel.Controls.Add(this._cancelButton);
            this._buttonPanel.Controls.Add(this._plzBackupLinkLabel);
            this._buttonPanel.Controls.Add(this._backupTemplateLibLinkLabel);
            this._buttonPanel.Location = new Point(0, 433);
            this._buttonPanel.Name = "ButtonPanel";
            this._buttonPanel.Size = new Size(792, 44);
            this._buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._buttonPanel.TabIndex = 1;
            //
            // _imageAndTreeViewPanel
            //
            this._imageAndTreeViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._imageAndTreeViewPanel.Controls.Add(this._innerTreeBorderPanel);
            this._imageAndTreeViewPanel.Controls.Add(this._treeHelper);
            this._imageAndTreeViewPanel.Name = "WorkspacePanel";
            this._imageAndTreeViewPanel.Size = new Size(792, 394);
            //
            // _buttonPanelDivider
            //
            this._buttonPanelDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._buttonPanelDivider.Location = new Point(0, 236);
            this._buttonPanelDivider.Name = "ButtonPanelDividerLabel";
            this._buttonPanelDivider.Size = new Size(464, 2);
            this._buttonPanelDivider.TabIndex = 3;

            this._plzBackupLinkLabel.AutoSize = true;
            this._plzBackupLinkLabel.Location = ControlScale.DPIPoint(new Point(6, 12));
            this._plzBackupLinkLabel.Margin = ControlScale.DPIPadding(new Padding(0));
            this._plzBackupLinkLabel.Name = "CreateBackupLinkLabel";
            this._plzBackupLinkLabel.Size = ControlScale.DPISize(new Size(150, 23));
            this._plzBackupLinkLabel.TabIndex = 2;
            this._plzBackupLinkLabel.TabStop = true;
            this._plzBackupLinkLabel.Text = "Backup Configuration...";
            this._plzBackupLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._plzBackupLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CreateBackupLinkLabel_LinkClicked);

            this._backupTemplateLibLinkLabel.AutoSize = true;
            this._backupTemplateLibLinkLabel.Location = ControlScale.DPIPoint(new Point(175, 12));
            this._backupTemplateLibLinkLabel.Margin = ControlScale.DPIPadding(new Padding(0));
            this._backupTemplateLibLinkLabel.Name = "BackupTemplateLibraryLinkLabel";
            this._backupTemplateLibLinkLabel.Size = ControlScale.DPISize(new Size(624, 23));
            this._backupTemplateLibLinkLabel.TabIndex = 3;
            this._backupTemplateLibLinkLabel.TabStop = true;
            this._backupTemplateLibLinkLabel.Text = "Backup Template Library...";
            this._backupTemplateLibLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._backupTemplateLibLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.BackupTemplateLibraryLinkLabel_LinkClicked);

            // _okButton
            //
            this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._okButton.Location = ControlScale.DPIPoint(new Point(630, 6));
            this._okButton.Name = "ImportButton";
            this._okButton.TabIndex = 0;
            this._okButton.Text = "Import";
            this._okButton.Size = ControlScale.DPISize(new Size(74, 25));
            this._okButton.Click += new System.EventHandler(this._okButton_Click);

            // _cancelButton
            //
            this._cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = ControlScale.DPIPoint(new Point(711, 6));
            this._cancelButton.Name = "CanclButton";
            this._cancelButton.Size = ControlScale.DPISize(new Size(74, 25));
            this._cancelButton.TabIndex = 1;
            this._cancelButton.Text = "Cancel";

            // _changesTreeView
            //
            this._changesTreeView.CheckBoxes = true;
            this._changesTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._changesTreeView.Location = ControlScale.DPIPoint(new Point(4, 4));
            this._changesTreeView.Name = "DifferencesTreeView";
            TreeNode tn1 = new TreeNode("SOAP");
            tn1.Name = "";
            tn1.Text = "SOAP";
            TreeNode tn2 = new TreeNode("DUMMY");
            tn2.Name = "";
            tn2.Text = "DUMMY";
            TreeNode tn3 = new TreeNode("XIY");
            tn3.Name = "";
            tn3.Text = "XIY";
            TreeNode tn4 = new TreeNode("Acronyms", new TreeNode[]{
                tn1,
                tn2,
                tn3});
            tn4.Name = "";
            tn4.Text = "Acronyms";
            TreeNode tn5 = new TreeNode("size");
            tn5.Name = "";
            tn5.Text = "size";
            TreeNode tn6 = new TreeNode("name");
            tn6.Name = "";
            tn6.Text = "name";
            TreeNode tn7 = new TreeNode("Trigger words", new TreeNode[]{
                tn5,
                tn6});
            tn7.Name = "";
            tn7.Text = "Trigger words";
            TreeNode tn8 = new TreeNode("initial");
            tn8.Name = "";
            tn8.Text = "initial";
            TreeNode tn9 = new TreeNode("maximum");
            tn9.Name = "";
            tn9.Text = "maximum";
            TreeNode tn10 = new TreeNode("Adjectives", new TreeNode[]{
                tn8,
                tn9});
            tn10.Name = "";
            tn10.Text = "Adjectives";
            TreeNode tn11 = new TreeNode("\"Of the\" reordering", new TreeNode[]{
                tn7,
                tn10});
            tn11.Name = "";
            tn11.Text = "\"Of the\" reordering";
            TreeNode tn12 = new TreeNode("As");
            tn12.Name = "";
            tn12.Text = "As";
            TreeNode tn13 = new TreeNode("To");
            tn13.Name = "";
            tn13.Text = "To";
            TreeNode tn14 = new TreeNode("Your");
            tn14.Name = "";
            tn14.Text = "Your";
            TreeNode tn15 = new TreeNode("\"No the\" words", new TreeNode[]{
                tn12,
                tn13,
                tn14});
            tn15.Name = "";
            tn15.Text = "\"No the\" words";
            this._changesTreeView.Nodes.AddRange(new TreeNode[] {
            tn4,
            tn11,
            tn15});
            this._changesTreeView.ShowNodeToolTips = false;
            this._changesTreeView.Size = ControlScale.DPISize(new Size(506, 342));
            this._changesTreeView.TabIndex = 0;
            this._changesTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.changesTreeView_AfterCheck);

            // _changesTreeImageList
            //
            this._changesTreeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeIconsImageList.ImageStream")));
            this._changesTreeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._changesTreeImageList.Images.SetKeyName(0, "");
            this._changesTreeImageList.Images.SetKeyName(1, "");
            this._changesTreeImageList.Images.SetKeyName(2, "animated-font_12.gif");

            //
            // _innerTreeBorderPanel
            //
            this._innerTreeBorderPanel.Controls.Add(this._changesTreeView);
            this._innerTreeBorderPanel.Location = ControlScale.DPIPoint(new Point(6, 7));
            this._innerTreeBorderPanel.Name = "TreeBorderPanel";
            this._innerTreeBorderPanel.Size = ControlScale.DPISize(new Size(518, 354));
            this._innerTreeBorderPanel.TabIndex = 2;
            //
            // _treeHelper
            //
            this._treeHelper.Location = ControlScale.DPIPoint(new Point(262, 366));
            this._treeHelper.Name = "c_ctlTreeHelper";
            this._treeHelper.Size = ControlScale.DPISize(new Size(518, 24));
            this._treeHelper.TabIndex = 3;
            this._treeHelper.CheckAll += new System.EventHandler(this.treeHelper1_CheckAll);
            this._treeHelper.CollapseAll += new System.EventHandler(this.treeHelper1_CollapseAll);
            this._treeHelper.ExpandAll += new System.EventHandler(this.treeHelper1_ExpandAll);
            this._treeHelper.UncheckAll += new System.EventHandler(this.treeHelper1_UncheckAll);
            //
            // ImportDialog
            //
            this.AcceptButton = this._cancelButton;
            this.Size = new System.Drawing.Size(792, 475);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Font = ControlScale.DPIFont(new System.Drawing.Font("Tahoma", 8.25F));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(550, 500);
            this.Name = "ExportConfigurationDialog";
            this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Import";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Controls.Add(this._imageAndTreeViewPanel);
            this.Controls.Add(this._buttonPanelDivider);
            this.Controls.Add(this._buttonPanel);
            this.Resize += new System.EventHandler(this.ImportConfigurationForm_Layout);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this._buttonPanel.ResumeLayout(false);
            this._imageAndTreeViewPanel.ResumeLayout(false);
            this._innerTreeBorderPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region overrides
        protected override void Dispose(bool disposing)
        {
            // Disposing components also disposes the tree image list, which was created with that
            // container.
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
            // The flag stays false during base.OnLoad so that Purpose changes made by Load
            // handlers do not update the UI early; the explicit call below applies the final
            // purpose once.
            _initialized = false;
            base.OnLoad(e);
            _initialized = true;
            this.OnImportPurposeChange();
            // Builds the tree from _compareResult, which ShowDialog filled before the form was
            // shown.
            this.AddImportNodes();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // After closing, later Purpose assignments change only the fields, not the disposed or
            // hidden controls.
            _initialized = false;
        }
        #endregion

        #region method ImportConfigurationForm_Layout
        /// <summary>
        /// reaction on resizing, taking care of complete control alignment
        /// </summary>
        private void ImportConfigurationForm_Layout(object sender, System.EventArgs e)
        {
            // The tree border panel fills the work panel except for a margin and the height of the
            // tree helper strip, which is then placed just below it at the same width.
            this._innerTreeBorderPanel.Size = new Size(this._imageAndTreeViewPanel.Width - ControlScale.DPI(15),
                this._imageAndTreeViewPanel.Height - this._treeHelper.Height - ControlScale.DPI(20));

            this._treeHelper.Location = new Point(ControlScale.DPI(8),
                this._innerTreeBorderPanel.Top + this._innerTreeBorderPanel.Height + ControlScale.DPI(5));
            this._treeHelper.Size = new Size(this._imageAndTreeViewPanel.Width - ControlScale.DPI(15), this._treeHelper.Height);

            this._buttonPanelDivider.Location = new Point(ControlScale.DPI(6), this._imageAndTreeViewPanel.Height);
            this._buttonPanelDivider.Size = new Size(this._buttonPanel.Width - ControlScale.DPI(15), this._buttonPanelDivider.Height);

            // Right-aligns the buttons with Cancel rightmost. For example, with a 792-wide button
            // panel, 74-wide buttons and a DPI scale of 1, Cancel lands at x = 792-74-10 = 708 and
            // Import at x = 792-74-10-74-8 = 626.
            this._okButton.Location = new Point(this._buttonPanel.Width - this._okButton.Width - ControlScale.DPI(10) - this._cancelButton.Width - ControlScale.DPI(8), ControlScale.DPI(10));
            this._cancelButton.Location = new Point(this._buttonPanel.Width - this._cancelButton.Width - ControlScale.DPI(10), ControlScale.DPI(10));
        }
        #endregion

        #region method treeView1_AfterCheck
        private void changesTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Set while nodes are being added, so building the tree does not overwrite the check
            // states chosen for each node.
            if (this._auto_checkall_nodes)
            {
                return;
            }

            // Only direct children are set here, but each change raises AfterCheck again, so the
            // state cascades down the whole subtree; parents are never updated from their
            // children.
            foreach (TreeNode tn in e.Node.Nodes)
            {
                tn.Checked = e.Node.Checked;
            }
        }
        #endregion

        #region method okButton_Click
        private void _okButton_Click(object sender, EventArgs e)
        {
            // The import runs before DialogResult is set, so by the time ShowDialog returns OK the
            // importer has already been called with the selected items.
            this.CreateImportInfo();
            this.DialogResult = DialogResult.OK;
        }
        #endregion

        #region method RuleConfigurationManipulationForm_LinkLabelLinkClicked
        private void BackupTemplateLibraryLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens a modal rule selection form on the configuration being imported from; its
            // result is not used.
            using (SelectRuleForm form = new SelectRuleForm(_configToImport))
            {
                DialogResult formDialogResult = form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Create a backup of the configuration.
        /// </summary>
        private void CreateBackupLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (SaveFileDialog sfiledlg = new SaveFileDialog())
            {
                sfiledlg.Title = "Create Backup";
                sfiledlg.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
                sfiledlg.AddExtension = true;
                sfiledlg.CheckPathExists = true;
                sfiledlg.OverwritePrompt = true;
                sfiledlg.DefaultExt = ".gdc";
                sfiledlg.RestoreDirectory = true;
                sfiledlg.CheckFileExists = false;

                // Any result other than OK, such as Cancel, leaves without saving anything.
                if (sfiledlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    // Saves the configuration being imported from, not the one it is imported
                    // into.
                    _configToImport.Save(sfiledlg.FileName);
                }
                catch (Exception ex)
                {
                    // A failed save is reported only in a message box; the dialog stays open and
                    // no backup exists.
                    DialogResult mboxResult = MessageBox.Show(this, "An error occurred writing a backup of the configuration:" + Environment.NewLine + ex.Message, "Create Backup", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region method treeHelper1_CheckAll
        private void treeHelper1_CheckAll(object sender, EventArgs e)
        {
            // Only root nodes are set directly; after load _auto_checkall_nodes is false, so
            // AfterCheck cascades the state to every descendant. With everything checked, all Add
            // and Update items are imported and no Remove item is collected.
            foreach (TreeNode node in _changesTreeView.Nodes)
            {
                node.Checked = true;
            }
        }
        #endregion

        #region method treeHelper1_CollapseAll
        private void treeHelper1_CollapseAll(object sender, EventArgs e)
        {
            _changesTreeView.CollapseAll();
            // Collapsing can leave the view scrolled past the remaining roots, so the last root
            // node is scrolled into view; an empty tree skips this.
            if (_changesTreeView.Nodes.Count > 0)
            {
                TreeNode node = _changesTreeView.Nodes[_changesTreeView.Nodes.Count - 1];

                node.EnsureVisible();
            }
        }
        #endregion

        #region method treeHelper1_ExpandAll
        private void treeHelper1_ExpandAll(object sender, EventArgs e)
        {
            _changesTreeView.ExpandAll();
        }
        #endregion

        #region method treeHelper1_UncheckAll
        private void treeHelper1_UncheckAll(object sender, EventArgs e)
        {
            // With everything unchecked, no Add or Update item is collected, but every blue Remove
            // item is, so the import would delete all items shown as only in the current
            // configuration.
            foreach (TreeNode node in _changesTreeView.Nodes)
            {
                node.Checked = false;
            }
        }
        #endregion

        #region method ShowDialog
        /// <summary>
        /// Show dialog.
        /// </summary>
        /// <returns>The dialog result.</returns>
        public DialogResult ShowDialog()
        {
            // Passing null makes the overload below call the owner-less base.ShowDialog and
            // MessageBox.Show, so both overloads run the comparison.
            return this.ShowDialog(null);
        }

        /// <summary>
        /// Show dialog.
        /// </summary>
        /// <param name="owner">Dialog owner.</param>
        /// <returns>The dialog result.</returns>
        public DialogResult ShowDialog(IWin32Window owner)
        {
            using (WaitCursor cursor = WaitCursor.Now)
            {
                // Must run before the form loads, because OnLoad builds the tree from this result.
                _compareResult.Compare(_configToImport, _currentConfig);
            }
            // Import mode asks only whether the source has new or modified items; upgrade mode
            // asks whether any difference exists. For example, if the current configuration has
            // extra acronyms but the source has nothing new, import mode reports nothing to import
            // while upgrade mode still opens the dialog.
            if ((_auto_missing_check && !_compareResult.NewOrModifiedFoundInSource)
                || (!_auto_missing_check && (!_compareResult.DifferencesFound)))
            {
                //there is nothing to import
                string message = string.Empty;

                switch (_importConfigMode)
                {
                    case ToggleState.Off:
                        message = _noImportItemsFound;
                        break;
                    case ToggleState.On:
                        message = _upgradedConfigHasNoConflicts;
                        break;
                    default:
                        message = "Unknown state of import dialog, please notify support.";
                        break;
                }

                if (owner == null)
                {
                    DialogResult messageResult = MessageBox.Show(message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    DialogResult messageResult = MessageBox.Show(owner, message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // None tells the caller that the form was never shown, so OnLoad did not run and
                // no import took place.
                return DialogResult.None;
            }

            if (owner == null)
            {
                return base.ShowDialog();
            }
            else
            {
                return base.ShowDialog(owner);
            }
        }
        #endregion

        #region method OnImportPurposeChange
        private void OnImportPurposeChange()
        {
            // Only On and Off change the file name, button text and title; any other ToggleState
            // value leaves them unchanged.
            switch (this.Purpose)
            {
                case ToggleState.Off:
                    {
                        this.EmbeddedFileName = UiResources.ImportConfigurationDialog;
                        this._okButton.Text = "Import";
                        this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Import";
                    }
                    break;
                case ToggleState.On:
                    {
                        this.EmbeddedFileName = UiResources.ImportConfigurationDialogForUpdate;
                        this._okButton.Text = "Upgrade";
                        this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Upgrade";
                    }
                    break;
            }
        }
        #endregion

        #region method AddTreeNode
        /// <summary>
        /// This method adds nodes with text only.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The tree node.</returns>
        private TreeNode AddTreeNode(string text)
        {
            //create node and add to control
            TreeNode node = _changesTreeView.Nodes.Add(text);

            //add extra data
            node.Tag = new ImportItem(text, ImportItemType.None, ImportItemAction.None);

            //update UI
            node.Checked = true;

            // This root node carries an ImportItem of type None, so CreateImportInformation skips
            // it; it only groups children and lets their checks cascade.
            return node;
        }

        /// <summary>
        /// Adds a node in the given color below the root.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="text"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        private TreeNode AddRedTreeNode(TreeNode root, string text, Color color)
        {
            //create node
            TreeNode node = new TreeNode(text);
            // Used for header nodes, which also get a None-type item and are skipped when
            // collecting, despite the name: the color is whatever the caller passes.
            node.ForeColor = color;

            //add to control
            root.Nodes.Add(node);

            //add extra data
            node.Tag = new ImportItem(text, ImportItemType.None, ImportItemAction.None);

            //update UI
            node.Checked = true;

            // The node starts checked, so its children start checked as well unless a caller
            // changes them afterwards.
            return node;
        }

        /// <summary>
        /// Adds a black node below the root.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="text"></param>
        /// <param name="importItemType"></param>
        /// <param name="checked"></param>
        /// <returns></returns>
        private TreeNode AddBlackTreeNode(TreeNode root, string text, ImportItemType importItemType, bool @checked)
        {
            //create node
            TreeNode node = new TreeNode(text);
            // Only used for the rule-order choice; its ImportItem has action None, so it never
            // enters the import list and is read only through its type in CreateImportInformation.
            node.ForeColor = _COLOR_BLACK;

            //add to control
            root.Nodes.Add(node);

            //update
            node.Checked = @checked;

            //add extra data
            node.Tag = new ImportItem(text, importItemType, ImportItemAction.None);

            // Unlike the other helpers, the initial check state is chosen by the caller.
            return node;
        }

        /// <summary>
        /// Adds an import item node below the root.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="text"></param>
        /// <param name="importItemType"></param>
        /// <param name="importAction"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        private TreeNode AddTreeNode(TreeNode root, string text, ImportItemType importItemType, ImportItemAction importAction, Color color)
        {
            //create node
            TreeNode node = new TreeNode(text);
            // Each leaf node starts checked. For Add this means the item will be imported, and for
            // Remove it means the item will be kept.
            node.ForeColor = color;

            //add to control
            root.Nodes.Add(node);

            //update UI
            node.Checked = true;

            //add extra data
            node.Tag = new ImportItem(text, importItemType, importAction);

            // The Tag keeps the type and action that CreateImportInformation uses to decide
            // whether a checked or unchecked node goes into the list.
            return node;
        }

        /// <summary>
        /// add node with items, that differ
        /// </summary>
        /// <param name="root"></param>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="importItemType"></param>
        /// <returns></returns>
        private TreeNode AddTreeNode(TreeNode root, string first, string second, ImportItemType importItemType)
        {
            //create node
            TreeNode node = new TreeNode(first + ": " + second);
            // The text shows the label and value together; for example, a label L and value V give
            // "L: V", while the Tag stores only V with action Update.
            node.ForeColor = _COLOR_RED;

            //add to control
            root.Nodes.Add(node);

            //update
            node.Checked = true;

            //add extra data
            node.Tag = new ImportItem(second, importItemType, ImportItemAction.Update);

            return node;
        }

        /// <summary>
        /// a master node, for acronyms abbreviations etc., add branches and leaves
        /// </summary>
        /// <param name="name"></param>
        /// <param name="itemsOnlyInExternal"></param>
        /// <param name="itemsOnlyInCurrent"></param>
        /// <param name="importItemType"></param>
        private void AddDefaultImportNode(string name, ArrayList itemsOnlyInExternal, ArrayList itemsOnlyInCurrent, ImportItemType importItemType)
        {
            // For example, in import mode with external items [A, B] and current items [C], only a
            // green branch with A and B is built; in upgrade mode a blue branch with C is added.
            // With no relevant items, no root node is created at all.
            if (_auto_missing_check)
            {
                if (itemsOnlyInExternal.Count == 0)
                {
                    return;
                }
            }
            else//upon auto import all items that are not in current node are relevant
            {
                if (itemsOnlyInExternal.Count + itemsOnlyInCurrent.Count == 0)
                {
                    return;
                }
            }

            //create master node
            TreeNode master = this.AddTreeNode(name);

            // Both are reused by the green and blue branches below.
            string message;
            TreeNode node;

            //append new acronyms to tree
            if (itemsOnlyInExternal.Count > 0)
            {
                // ToggleState values other than On and Off throw here, which aborts the building
                // of the tree.
                switch (_importConfigMode)
                {
                    case ToggleState.Off:
                        message = "Only in configuration to import:";
                        break;
                    case ToggleState.On:
                        message = "Only in configuration to upgrade:";
                        break;
                    default:
                        throw new NotSupportedException(string.Format("Import purpose {0} not supported", this._importConfigMode));
                }
                master.Checked = true;

                // The green header groups Add items; each child's text comes from the item's
                // ToString.
                node = this.AddRedTreeNode(master, message, _COLOR_GREEN);
                foreach (Object o in itemsOnlyInExternal)
                {
                    TreeNode child = this.AddTreeNode(node, o.ToString(), importItemType, ImportItemAction.Add, _COLOR_GREEN);
                }
            }
            // Items only in the current configuration appear only in upgrade mode, as Remove
            // items; they start checked, which keeps them, and only unchecking marks them for
            // removal.
            if ((itemsOnlyInCurrent.Count > 0) && !_auto_missing_check)
            {
                switch (_importConfigMode)
                {
                    case ToggleState.Off:
                        message = "Only in current configuration:";
                        break;
                    case ToggleState.On:
                        message = "Only in new default configuration:";
                        break;
                    default:
                        throw new NotSupportedException(string.Format("Import purpose {0} not supported", this._importConfigMode));
                }
                master.Checked = true;

                node = this.AddRedTreeNode(master, message, _COLOR_BLUE);

                node.Checked = true;

                foreach (Object o in itemsOnlyInCurrent)
                {
                    // Each child is blue and carries action Remove, so CreateImportInformation
                    // collects it only when it is unchecked.
                    TreeNode child = this.AddTreeNode(node, o.ToString(), importItemType, ImportItemAction.Remove, _COLOR_BLUE);
                }
            }
        }

        /// <summary>
        /// add one rule node below parent, but only if the rule node is NOT already existing.
        /// otherwise the node below parent will be returned and rule will not be added (again)
        /// </summary>
        /// <param name="root"></param>
        /// <param name="rule"></param>
        /// <param name="color"></param>
        /// <returns>the node the caller currently adds immediately,
        /// is not necessarily the one that is returned!</returns>
        private TreeNode AddRuleParentNode(TreeNode root, Rule rule, Color color)
        {
            // Rules are grouped by category name. For example, two rules of the same category C
            // both land under a single "C rules" node.
            string m = rule.Category.ToString() + " rules";

            //look in nodes below root
            TreeNode node = null;
            // Only the direct children of root are searched, comparing exact text, so the category
            // node is reused only within the same header.
            foreach (TreeNode tn in root.Nodes)
            {
                if (tn.Text.Equals(m))
                {
                    node = tn;
                    break;
                }
            }

            // The first rule of a category creates the group node in the same color as the rule.
            if (node == null)
            {
                //nothing found
                node = AddRedTreeNode(root, m, color);
            }
            //in any case
            return node;
        }

        /// <summary>
        /// Adds the rule's name as a leaf under its category group; the Tag holds the Rule itself
        /// rather than its name.
        /// </summary>
        private TreeNode AddRuleNode(TreeNode root, Rule rule, ImportItemType importItemType, ImportItemAction importItemAction, Color color)
        {
            //create node
            TreeNode node = this.AddRuleParentNode(root, rule, color).Nodes.Add(rule.Name);
            node.ForeColor = color;

            //add extra data
            node.Tag = new ImportItem(rule, importItemType, importItemAction);
            // Rule leaves start checked; the newer-rules branch may uncheck them afterwards by
            // cascading from its header.
            node.Checked = true;

            return node;
        }

        /// <summary>
        /// Adds the node with the rule differences.
        /// </summary>
        /// <param name="name"></param>
        private void AddRulesImportNode(string name)
        {
            // Import mode ignores rules only in the target; either mode still builds the node when
            // only the rule order differs.
            if (_auto_missing_check)
            {
                if ((_compareResult.RulesOnlyInSource.Count + _compareResult.NewerSourceRules.Count + _compareResult.OldButModifiedSourceRules.Count == 0) && !_compareResult.DifferentOrderFound)
                {
                    return;
                }
            }
            else//upon auto import all items that are not in current node are relevant
            {
                if ((_compareResult.RulesOnlyInSource.Count + _compareResult.RulesOnlyInTarget.Count + _compareResult.NewerSourceRules.Count + _compareResult.OldButModifiedSourceRules.Count == 0) && !_compareResult.DifferentOrderFound)
                {
                    return;
                }
            }

            //create master node
            TreeNode master = this.AddTreeNode(name);
            master.Checked = true;
            string message = null;
            TreeNode node;

            // The rule-order option appears only when the order differs, as a black node that
            // starts checked.
            if (_compareResult.DifferentOrderFound)
            {
                switch (_importConfigMode)
                {
                    case ToggleState.Off:
                        message = "Update rule order (recommended)";
                        break;
                    case ToggleState.On:
                        message = "Upgrade rule order (recommended)";
                        break;
                    default:
                        throw new NotSupportedException(string.Format("Import purpose {0} not supported", this._importConfigMode));
                }
                node = this.AddBlackTreeNode(master, message, ImportItemType.PriorityOption, true);
            }
            else
            {
                // With no order difference, the importer is told to preserve the existing order.
                // When this method returns early the order cannot differ either, and the field
                // keeps its previous value, initially true.
                _include_missing_online_templates = true;
            }

            //append new rules to tree
            if (_compareResult.RulesOnlyInSource.Count > 0)
            {
                // Here other ToggleState values do not throw; message keeps its previous value.
                switch (_importConfigMode)
                {
                    case ToggleState.Off:
                        message = "Only in configuration to import (checked items will be added):";
                        break;
                    case ToggleState.On:
                        message = "Only in configuration to upgrade (checked items will be kept):";
                        break;
                    default:
                        break;
                }

                // Each rule only in the source is added as a green Add leaf under its category
                // group.
                node = this.AddRedTreeNode(master, message, _COLOR_GREEN);
                if (_compareResult.RulesOnlyInSource.Count > 0)
                {
                    foreach (Rule rule in _compareResult.RulesOnlyInSource)
                    {
                        this.AddRuleNode(node, rule, ImportItemType.RuleOnlyInSource, ImportItemAction.Add, _COLOR_GREEN);
                    }
                }
            }
            if (_compareResult.NewerSourceRules.Count > 0)
            {
                // In upgrade mode the modified rules start unchecked, so unless the user checks
                // them they are left out of the list.
                bool @checked = true;
                switch (_importConfigMode)
                {
                    case ToggleState.Off:
                        message = "Newer in configuration to import (checked items will be imported):";
                        break;
                    case ToggleState.On:
                        message = "Modified in configuration to upgrade (unchecked items will be replaced by new default):";
                        @checked = false;
                        break;
                    default:
                        break;
                }
                node = this.AddRedTreeNode(master, message, _COLOR_RED);

                foreach (Rule rule in _compareResult.NewerSourceRules)
                {
                    this.AddRuleNode(node, rule, ImportItemType.ModifiedSourceRule, ImportItemAction.Add, _COLOR_RED);
                }

                //an unchecked parent passes its state on to the rules below it
                _auto_checkall_nodes = @checked;
                node.Checked = @checked;

                // Restores the suppression that AddImportNodes set, so the building of later nodes
                // does not cascade.
                _auto_checkall_nodes = true;
            }
            // These rules also use ModifiedSourceRule with action Add, so they are imported only
            // if they stay checked; they start checked in both modes.
            if (_compareResult.OldButModifiedSourceRules.Count > 0)
            {
                switch (_importConfigMode)
                {
                    case ToggleState.Off:
                        message = "Older, but customized in configuration to import (checked items:";
                        break;
                    case ToggleState.On:
                        message = "Older, but customized in configuration to upgrade:";
                        break;
                    default:
                        break;
                }
                node = this.AddRedTreeNode(master, message, _COLOR_RED);

                foreach (Rule rule in _compareResult.OldButModifiedSourceRules)
                {
                    this.AddRuleNode(node, rule, ImportItemType.ModifiedSourceRule, ImportItemAction.Add, _COLOR_RED);
                }
            }
            // Rules only in the target are offered only in upgrade mode, as blue Remove leaves
            // that are removed only if unchecked.
            if ((_compareResult.RulesOnlyInTarget.Count > 0) && !_auto_missing_check)
            {
                switch (_importConfigMode)
                {
                    case ToggleState.Off:
                        message = "Only in current configuration:";
                        break;
                    case ToggleState.On:
                        message = "Only in new default configuration:";
                        break;
                    default:
                        throw new NotSupportedException(string.Format("Import purpose {0} not supported", this._importConfigMode));
                }
                node = this.AddRedTreeNode(master, message, _COLOR_BLUE);
                if (_compareResult.RulesOnlyInTarget.Count > 0)
                {
                    foreach (Rule rule in _compareResult.RulesOnlyInTarget)
                    {
                        this.AddRuleNode(node, rule, ImportItemType.RuleOnlyInTarget, ImportItemAction.Remove, _COLOR_BLUE);
                    }
                }
            }
        }

        /// <summary>
        /// add the differences to the nodes
        /// </summary>
        private void AddOptionsNode()
        {
            // Returns before creating any node when no option differs, so the tree has no empty
            // Options root.
            if (!_compareResult.OptionsDifferentInSource) { return; }

            TreeNode options = this.AddTreeNode("Options");

            string message = string.Empty;
            switch (_importConfigMode)
            {
                case ToggleState.Off:
                    message = "Different in configuration to import:";
                    break;
                case ToggleState.On:
                    message = "Different in configuration to upgrade:";
                    break;
                default:
                    break;
            }

            //root node
            TreeNode node = AddRedTreeNode(options, message, _COLOR_RED);

            // Each option that differs adds one red Update leaf, which shows the value from the
            // configuration to import and is imported only if it stays checked.
            if (_compareResult.NullAsTextDifferentInSource)
            {
                this.AddTreeNode(node, "Null represented as",
                    _configToImport.Options.NullAsText, ImportItemType.OptionNullAsText);
            }
            if (_compareResult.FalseAsTextDifferentInSource)
            {
                this.AddTreeNode(node, "False represented as",
                    _configToImport.Options.FalseAsText, ImportItemType.OptionFalseAsText);
            }
            if (_compareResult.TrueAsTextDifferentInSource)
            {
                this.AddTreeNode(node, "True represented as",
                    _configToImport.Options.TrueAsText, ImportItemType.OptionTrueAsText);
            }
            if (_compareResult.InitialCommentCustomTextDifferentInSource)
            {
                this.AddTreeNode(node, "Custom text",
                    _configToImport.Options.InitialCommentCustomText, ImportItemType.OptionInitialCommentCustomText);
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from _compareResult in a fixed order: the word lists, then the
        /// rules, then the options. Empty sections add nothing, so the tree can end up with no root
        /// nodes.
        /// </summary>
        private void AddImportNodes()
        {
            // Stops AfterCheck from cascading while each node gets its own initial check state;
            // the flag is cleared at the end so that user clicks cascade again.
            _auto_checkall_nodes = true;

            this._changesTreeView.BeginUpdate();

            // Removes every existing node, including the placeholder nodes created in
            // InitializeComponent.
            _changesTreeView.Nodes.Clear();

            AddDefaultImportNode("Acronyms", _compareResult.AcronymsOnlyInSource, _compareResult.AcronymsOnlyInTarget, ImportItemType.Acronym);
            AddDefaultImportNode("Abbreviations", _compareResult.AbbreviationsOnlyInSource, _compareResult.AbbreviationsOnlyInTarget, ImportItemType.Abbreviation);
            AddDefaultImportNode("SummaryOverrides", _compareResult.SummaryOverridesOnlyInSource, _compareResult.SummaryOverridesOnlyInTarget, ImportItemType.SummaryOverrides);
            AddDefaultImportNode("\"Of the\" trigger words", _compareResult.OfTheTriggersOnlyInSource, _compareResult.OfTheTriggersOnlyInTarget, ImportItemType.OfTheTrigger);
            AddDefaultImportNode("\"Of the\" prefix words", _compareResult.OfTheAdjectivesOnlyInSource, _compareResult.OfTheAdjectivesOnlyInTarget, ImportItemType.OfTheAdjective);
            AddDefaultImportNode("\"No the\" words", _compareResult.NoTheWordsOnlyInSource, _compareResult.NoTheWordsOnlyInTarget, ImportItemType.NoTheWord);
            AddDefaultImportNode("Non-breaking words", _compareResult.NonBreakingWordsOnlyInSource, _compareResult.NonBreakingWordsOnlyInTarget, ImportItemType.NonBreakingWord);
            AddRulesImportNode("Rules");

            AddOptionsNode();

            // Expands before EndUpdate so the tree is repainted once, fully expanded.
            this._changesTreeView.ExpandAll();

            this._changesTreeView.EndUpdate();

            //scroll the view to the top
            if (this._changesTreeView.Nodes.Count > 0)
            {
                this._changesTreeView.Nodes[0].EnsureVisible();
            }

            // Must stay last: from here on, checking a node by hand or through the tree helper
            // cascades to its children.
            _auto_checkall_nodes = false;
        }

        /// <summary>
        ///  Recursively collects the import items selected in the tree.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="list"></param>
        private void CreateImportInformation(TreeNode node, ImportItemList list)
        {
            //find out whether node is an import item
            ImportItem item = node.Tag as ImportItem;
            // Nodes without an ImportItem Tag are not collected, but their children are still
            // visited below.
            if (item != null)
            {
                switch (item.Type)
                {
                    // Grouping and header nodes are skipped whatever their check state.
                    case ImportItemType.None:
                    {
                        //ignore
                    }
                    break;

                    //options node handling
                    case ImportItemType.OptionFalseAsText:
                    case ImportItemType.OptionTrueAsText:
                    case ImportItemType.OptionNullAsText:
                    case ImportItemType.OptionInitialCommentCustomText:
                    {
                        // An option difference is imported only while its leaf is checked.
                        if (node.Checked)
                        {
                            list.Add(item);
                        }
                    }
                    break;
                    // The rule-order choice is not added to the list; it only sets the flag passed
                    // to the importer. For example, in import mode a checked node sets the flag to
                    // false, while in upgrade mode a checked node sets it to true.
                    case ImportItemType.PriorityOption:
                    {
                        switch (_importConfigMode)
                        {
                            case ToggleState.Off:
                                this._include_missing_online_templates = !node.Checked;
                                break;
                            case ToggleState.On:
                                this._include_missing_online_templates = node.Checked;
                                break;
                            default:
                                throw new NotSupportedException(string.Format("Import purpose {0} not supported", this._importConfigMode));
                        }
                    }
                    break;
                    default:
                    {
                        // Items with any other action, such as None, are never added.
                        switch (item.Action)
                        {
                            case ImportItemAction.Add:
                            case ImportItemAction.Update:
                                if (node.Checked)
                                {
                                    list.Add(item);
                                }
                                break;
                            case ImportItemAction.Remove:
                                //unchecked items are removed
                                if (!node.Checked)
                                {
                                    list.Add(item);
                                }
                                break;
                        }
                    }
                    break;
                }
            }

            // Every child is visited whatever its parent's state, so a checked leaf under an
            // unchecked header is still collected.
            foreach (TreeNode child in node.Nodes)
            {
                CreateImportInformation(child, list);
            }
        }
        /// <summary>
        /// Collects the selected items from every root and runs the import. Both configurations
        /// must already be set, and it should run only after AddImportNodes, because the rule-order
        /// flag is taken from the tree.
        /// </summary>
        private void CreateImportInfo()
        {
            ImportItemList list = new ImportItemList();

            //iterate thru tree and collect all checked items
            foreach (TreeNode node in _changesTreeView.Nodes)
            {
                CreateImportInformation(node, list);
            }

            ConfigurationImporter importer = new ConfigurationImporter();
            // Must be assigned after the tree walk above, which may change this flag through the
            // PriorityOption node.
            importer.PreserveExistingRuleOrder = this._include_missing_online_templates;

            //the real import from external configuration to current one, is here:
            importer.Import(_configToImport, _currentConfig, list);

        }
        #endregion

        #region images
        /// <summary>
        /// Sets only the row height and indent of the tree, scaled with ControlScale; no images are
        /// loaded here.
        /// </summary>
        private void LoadImages()
        {
            this._changesTreeView.ItemHeight = ControlScale.DPI(19);
            this._changesTreeView.Indent = ControlScale.DPI(16);
        }
        #endregion
    }//class
}//namespace
