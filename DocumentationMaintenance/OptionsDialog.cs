/*
 * Runs a modal options dialog: a tree on the left lists one node per option page, and the panel on
 * the right shows the page for the selected node. The constructor builds the page lists, turns on
 * suppression of solution item-change events and restores the saved window size. Each activation
 * rebuilds the tree and picks a starting page from optionType. OK calls Refresh on every page,
 * saves solution properties, clears caches and adornments and may refresh open documents. Closing
 * by any path saves the size and turns the suppression off. Import and Export move the rule
 * configuration to and from files, and an accepted import replaces the held configuration and
 * raises ConfigurationChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.Spelling.Services;

namespace DocumentationMaintenance
{
    internal class OptionsDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel mainPanel;
        private Infragistics.Win.Misc.UltraButton okButton;
        private Infragistics.Win.Misc.UltraButton cancelButton;
        private System.Windows.Forms.TreeView optionsTreeView;
        private System.Windows.Forms.Panel contentPanel;
        private System.Windows.Forms.Panel pagePanel;
        private System.Windows.Forms.Label bottomDividerLabel;
        private System.Windows.Forms.ImageList treeImageList;
        /// <summary>
        /// Import and export buttons are visible to derived and same-assembly code, so callers
        /// outside this class can reach them.
        /// </summary>
        protected internal Infragistics.Win.Misc.UltraButton importButton;
        protected internal Infragistics.Win.Misc.UltraButton exportButton;
        /// <summary>
        /// Global option pages. The tree shows them in this list's order, and OnDialogActivated
        /// selects pages by their position here.
        /// </summary>
        protected internal ArrayList pageControls;
        /// <summary>
        /// Solution-level pages. They appear under the second root node.
        /// </summary>
        protected internal ArrayList solutionPageControls;
        /// <summary>
        /// A regular-style copy of the tree's font, shared by every node that BuildTree creates.
        /// </summary>
        private Font treeFont;
        /// <summary>
        /// Guards OnTreeBeforeExpand against running again while it is already working.
        /// EnsureVisible can expand ancestor nodes and so raise BeforeExpand a second time.
        /// </summary>
        private bool isAutoSelectEnabled;
        private System.ComponentModel.IContainer components;
        protected internal OptionType optionType;

        private RuleConfigurationFile configurationFile;
        /// <summary>
        /// Can be replaced by an accepted import, after which Export hands out the new instance.
        /// </summary>
        private RuleConfiguration configuration;

        /// <summary>
        /// Raised with the new configuration after an import has been accepted.
        /// </summary>
        public event RuleConfigurationAction ConfigurationChanged;

        public OptionsDialog(RuleConfigurationFile configurationFile, RuleConfiguration configuration, OptionType optionType)
        {
            this.pageControls = new ArrayList();
            this.solutionPageControls = new ArrayList();
            this.isAutoSelectEnabled = true;
            this.configurationFile = configurationFile;
            this.configuration = configuration;
            this.optionType = optionType;

            // InitializeComponent must run first, because the lines that follow change the
            // controls it creates and add a second BeforeExpand handler after the designer's one.
            this.InitializeComponent();
            this.Icon = UiResources.Options;
            this.optionsTreeView.ItemHeight = ControlScale.DPI(16);
            this.InitializeImageList();
            this.optionsTreeView.BeforeExpand += this.OnTreeBeforeExpandUpdateImage;
            this.optionsTreeView.BeforeCollapse += this.OnTreeBeforeCollapse;
            this.treeFont = new Font(this.optionsTreeView.Font, FontStyle.Regular);
            this.optionsTreeView.Font = this.treeFont;
            // The order of these pages sets their tree positions: General is child 0 and
            // ProxySettingsPanel is child 14, which OnDialogActivated selects by index. Adding or
            // moving a page before Proxy would change that selection.
            this.pageControls.Add(new GeneralOptionsPanel(this, configuration));
            this.pageControls.Add(new CommentEditorOptionsPanel());
            this.pageControls.Add(new DocumentationMaintenancePanel());
            this.pageControls.Add(new RuleTemplatesPanel(this, configuration));
            this.pageControls.Add(new SpellCheckerOptionsPanel());
            this.pageControls.Add(new SpellingOptionsPanel());
            this.pageControls.Add(new MacrosSettingsControl(this, configuration));
            this.pageControls.Add(new AbbreviationsPage(this, configuration));
            this.pageControls.Add(new AcronymsPanel(this, configuration));
            this.pageControls.Add(new SummaryOverridePanel(this, configuration));
            this.pageControls.Add(new OfTheReorderingPanel(this, configuration));
            this.pageControls.Add(new NoTheWordsControl(this, configuration));
            this.pageControls.Add(new NonBreakingWordsPanel(this, configuration));
            this.pageControls.Add(new GlobalPropertiesPanel());
            this.pageControls.Add(new ProxySettingsPanel());
            this.pageControls.Add(new AutoUpdateOptionsPanel());
            this.solutionPageControls.Add(new GeneralOptionsPanel2());

            // Solution item-change events stay suppressed while the dialog is open, and
            // OnDialogClosed turns suppression off again. That only happens when this service is
            // registered.
            var solutionPropertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            if (solutionPropertyService != null)
                solutionPropertyService.SuppressItemChangeEvent = true;
            this.ShowIcon = true;
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // The saved size falls back to the current size. With no saved height, num equals
            // Size.Height and the first branch below runs.
            int property = service.GetProperty("OptionDialogWidth", this.Size.Width);
            int num = service.GetProperty("OptionDialogHeight", this.Size.Height);
            int num1 = ControlScale.DPI(126);
            // Every branch makes the dialog taller by the DPI-scaled 126 pixels. For example, with
            // the designer size 600x357, maximum 395 and an extra of 126, a saved height of 357 or
            // less gives height 483 and maximum height 521, and the width comes from the saved
            // value.
            if (num <= this.Size.Height)
            {
                this.Size = new Size(property, this.Size.Height + num1);
                this.MaximumSize = new Size(this.MaximumSize.Width, this.MaximumSize.Height + num1);
                return;
            }
            // When the saved height is larger, the gap between the maximum height and the current
            // height is kept as a reserve. The new maximum is the larger of the saved height plus
            // that reserve and the current height plus the extra plus the reserve.
            int heightReserve = this.MaximumSize.Height - this.Size.Height;
            this.Size = new Size(property, num);
            int width1 = this.MaximumSize.Width;
            int height = num + heightReserve;
            int height1 = this.Size.Height + num1 + heightReserve;
            this.MaximumSize = new Size(width1, Math.Max(height, height1));
        }

        /// <summary>
        /// Only the page currently shown is a child of pagePanel, so disposing the form would not
        /// reach the other pages. That is why both lists are disposed here one by one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (UserControl control in this.pageControls)
                {
                    control.Dispose();
                }
                foreach (UserControl control in this.solutionPageControls)
                {
                    control.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the designer layout. The 357 height and 395 maximum set here are the baseline that
        /// the constructor enlarges. Setting CancelButton makes Esc click Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsDialog));
            this.treeImageList = new ImageList(this.components);
            this.mainPanel = new Panel();
            this.optionsTreeView = new TreeView();
            this.okButton = new Infragistics.Win.Misc.UltraButton();
            this.cancelButton = new Infragistics.Win.Misc.UltraButton();
            this.contentPanel = new Panel();
            this.pagePanel = new Panel();
            this.bottomDividerLabel = new Label();
            this.importButton = new Infragistics.Win.Misc.UltraButton();
            this.exportButton = new Infragistics.Win.Misc.UltraButton();
            this.mainPanel.SuspendLayout();
            this.contentPanel.SuspendLayout();
            this.SuspendLayout();
            this.mainPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.mainPanel.Controls.AddRange(new Control[] { this.contentPanel, this.optionsTreeView });
            this.mainPanel.Location = new Point(6, 7);
            this.mainPanel.Size = new Size(575, 308);
            this.mainPanel.TabIndex = 0;
            this.optionsTreeView.Dock = DockStyle.Left;
            this.optionsTreeView.ImageIndex = -1;
            this.optionsTreeView.SelectedImageIndex = -1;
            this.optionsTreeView.Size = new Size(155, 306);
            this.optionsTreeView.TabIndex = 0;
            this.optionsTreeView.BorderStyle = BorderStyle.None;
            this.optionsTreeView.HideSelection = false;
            this.optionsTreeView.Font = new Font("Tahoma", 8.25F);
            this.optionsTreeView.FullRowSelect = false;
            this.optionsTreeView.ShowLines = false;
            this.optionsTreeView.Click += this.OnTreeClick;
            this.optionsTreeView.AfterSelect += this.OnTreeAfterSelect;
            this.optionsTreeView.BeforeSelect += this.OnTreeBeforeSelect;
            this.optionsTreeView.BeforeExpand += this.OnTreeBeforeExpand;
            this.optionsTreeView.ShowPlusMinus = false;
            this.optionsTreeView.ShowRootLines = false;
            this.optionsTreeView.BorderStyle = BorderStyle.Fixed3D;
            this.exportButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.exportButton.Location = new Point(5, 323);
            this.exportButton.Size = new Size(74, 25);
            this.exportButton.TabIndex = 4;
            this.exportButton.Text = "&Export";
            this.exportButton.Click += this.OnExportClick;
            this.importButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.importButton.Location = new Point(87, 323);
            this.importButton.Size = new Size(74, 25);
            this.importButton.TabIndex = 3;
            this.importButton.Text = "&Import";
            this.importButton.Click += this.OnImportClick;
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Location = new Point(425, 323);
            this.okButton.Size = new Size(74, 25);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.Click += this.OnOkClick;
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.Location = new Point(507, 323);
            this.cancelButton.Size = new Size(74, 25);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += this.OnCancelClick;
            this.contentPanel.Controls.AddRange(new Control[] { this.pagePanel, this.bottomDividerLabel });
            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Location = new Point(126, 0);
            this.contentPanel.Size = new Size(450, 301);
            this.contentPanel.TabIndex = 2;
            this.bottomDividerLabel.BorderStyle = BorderStyle.None;
            this.bottomDividerLabel.Dock = DockStyle.Bottom;
            this.bottomDividerLabel.Location = new Point(18, 306);
            this.bottomDividerLabel.Name = "BottomDividerLabel";
            this.bottomDividerLabel.Size = new Size(384, 1);
            this.bottomDividerLabel.TabIndex = 11;
            this.bottomDividerLabel.BackColor = SystemColors.ControlDark;
            this.pagePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pagePanel.BackColor = SystemColors.Control;
            this.pagePanel.Dock = DockStyle.Fill;
            this.pagePanel.Location = new Point(0, 0);
            this.pagePanel.Size = new Size(384, 300);
            this.pagePanel.TabIndex = 4;
            this.treeImageList.ImageSize = new Size(16, 16);
            this.treeImageList.ImageStream = (ImageListStreamer)resources.GetObject("MainImageList.ImageStream");
            this.treeImageList.TransparentColor = Color.Magenta;
            this.Text = "Options";
            this.Font = new Font("Tahoma", 8.25F);
            this.KeyPreview = true;
            this.ShowInTaskbar = false;
            this.CancelButton = this.cancelButton;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Icon = null;
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Size = new Size(600, 357);
            this.MaximumSize = new Size(600, 395);
            this.Activated += this.OnDialogActivated;
            this.FormClosed += this.OnDialogClosed;
            this.Controls.AddRange(new Control[] { this.cancelButton, this.okButton, this.importButton, this.exportButton, this.mainPanel });
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6, 13);
            this.mainPanel.ResumeLayout(false);
            this.contentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs after both OK and Cancel. It saves the final size as strings for the constructor to
        /// read next time, then turns solution item-change events back on.
        /// </summary>
        private void OnDialogClosed(object sender, FormClosedEventArgs e)
        {
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            service.SetProperty("OptionDialogWidth", this.Size.Width.ToString());
            service.SetProperty("OptionDialogHeight", this.Size.Height.ToString());
            var solutionPropertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            if (solutionPropertyService != null)
                solutionPropertyService.SuppressItemChangeEvent = false;
        }

        /// <summary>
        /// Activated fires every time the form regains focus, so the tree is rebuilt and the
        /// starting page chosen again on each activation, not only on the first.
        /// </summary>
        private void OnDialogActivated(object sender, EventArgs e)
        {
            this.BuildTree();
            switch (this.optionType)
            {
                case OptionType.General:
                    {
                        this.optionsTreeView.SelectedNode = this.optionsTreeView.Nodes[0].Nodes[0];
                        return;
                    }
                case OptionType.Proxy:
                    {
                        // Index 14 of the first root is ProxySettingsPanel, given the order in
                        // which the constructor adds the pages.
                        this.optionsTreeView.SelectedNode = this.optionsTreeView.Nodes[0].Nodes[14];
                        return;
                    }
                case OptionType.Solution:
                    {
                        // The first child of the second root is the only solution page.
                        this.optionsTreeView.SelectedNode = this.optionsTreeView.Nodes[1].Nodes[0];
                        return;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            SolutionPropertyService solutionPropertyService;
            try
            {
                // The running-document handler stays suspended while pages commit their settings.
                // The finally block resumes it even if a page throws.
                RunningDocumentTablesEventHandler.Instance.IsSuspended(true);
                foreach (IDescribable page in this.pageControls)
                {
                    page.Refresh();
                }
                // Solution pages are refreshed from last to first. With the current single page
                // this is the same as forward order.
                for (int i = this.solutionPageControls.Count - 1; i >= 0; i--)
                {
                    ((IDescribable)this.solutionPageControls[i]).Refresh();
                }
            }
            finally
            {
                RunningDocumentTablesEventHandler.Instance.IsSuspended(false);
            }
            try
            {
                IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (service != null)
                {
                    // Looks up an existing maintenance tool window without creating one.
                    DocumentationMaintenancePane maintenancePane = ((VsPackage)service.Package).FindToolWindow(typeof(DocumentationMaintenancePane), 0, false) as DocumentationMaintenancePane;
                    if (maintenancePane != null)
                    {
                        // A failing HRESULT from IsVisible throws here, and then RefreshItems is
                        // skipped. The exception is logged by the catch below instead of reaching
                        // the user.
                        int num = Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure((maintenancePane.Frame as Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame).IsVisible());
                        maintenancePane.RefreshItems();
                    }
                }
            }
            catch (Exception exception)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(exception);
            }
            solutionPropertyService = (SolutionPropertyService)ServiceManager.Services.GetService(
                typeof(SolutionPropertyService)
            );
            // Saving and all of the editor cleanup below run only when a solution property service
            // is registered.
            if (solutionPropertyService != null)
            {
                try
                {
                    RunningDocumentTablesEventHandler.Instance.IsSuspended(true);
                    solutionPropertyService.SaveProperties();
                }
                finally
                {
                    RunningDocumentTablesEventHandler.Instance.IsSuspended(false);
                }
                IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // This is true only when spell checking is enabled and spell-check-as-you-type is
                // on. The second setting defaults to on when it is missing.
                bool flag = (!service.GetProperty("EnableSpellChecking", false) ? false : service.GetProperty("SpellCheckAsYouType", true));
                bool flag1 = service.GetProperty("ShowDocumentationHintsInEditor", false);
                // When checking as you type is active, the checker kernel is released. Otherwise
                // the existing spelling marks are cleared.
                if (flag)
                {
                    SpellCheckerService spellCheckerService = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
                    if (spellCheckerService != null)
                    {
                        spellCheckerService.ReleaseKernel();
                    }
                }
                else
                {
                    SpellingAdornmentManager.Instance().ClearAll();
                }
                DocumentationMaintenanceWorkersPool.Instance().ClearCache();
                AdornmentManager.Instance().ClearAll();
                // Open documents are refreshed if either spell-as-you-type or editor documentation
                // hints are enabled. With both off, the adornments cleared above are not rebuilt.
                if ((flag ? true : flag1))
                {
                    RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, true);
                }
            }
            // Setting DialogResult closes the modal dialog with OK.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Asks the user for a configuration file, loads it and lets the user merge it through
        /// ImportDialog. Cancelling the file picker changes nothing.
        /// </summary>
        private void OnImportClick(object sender, EventArgs e)
        {
            string str = string.Empty;
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = "Import";
                openFileDialog.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
                openFileDialog.Multiselect = false;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = false;
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                str = openFileDialog.FileName;
            }
            try
            {
                RuleConfigurationFile ruleConfigurationFile = new RuleConfigurationFile(str);
                // Loading does not check the extension, so a file chosen under "All files" can still be read.
                ruleConfigurationFile.Load();
                // ImportDialog gets the loaded rules as CurrentRules and the dialog's rules as
                // DefaultRules. On OK, its DefaultRules becomes the dialog's configuration.
                using (ImportDialog importDialog = new ImportDialog())
                {
                    importDialog.CurrentRules = ruleConfigurationFile.Configuration;
                    importDialog.DefaultRules = this.configuration;
                    if (importDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        this.configuration = importDialog.DefaultRules;
                        if (this.ConfigurationChanged != null)
                        {
                            this.ConfigurationChanged(this.configuration);
                        }
                    }
                }
            }
            catch (InvalidTagException invalidTagException)
            {
                // Nothing is shown when the tag is null or matches one of the three tag names
                // tested below. Any other tag gives the format-error message.
                if (invalidTagException.Tag != null)
                {
                    if (invalidTagException.Tag != "GhostDoc")
                    {
                        if (invalidTagException.Tag != "GhostDocPro")
                        {
                            if (invalidTagException.Tag != "GhostDocEE")
                            {
                                MessageBox.Show(this, string.Format("Error in file format of \"{0}\":{1}{2}", str, Environment.NewLine, invalidTagException), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            }
                        }
                    }
                }
            }
            catch (FileFormatException fileFormatException)
            {
                MessageBox.Show(this, string.Format("Error in file format of \"{0}\":{1}{2}", str, Environment.NewLine, fileFormatException), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, string.Format("Error reading \"{0}\":{1}{2}", str, Environment.NewLine, exception), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Hands the configuration file and the current configuration to the export dialog. The
        /// export dialog's result is not used here.
        /// </summary>
        private void OnExportClick(object sender, EventArgs e)
        {
            using (ExportConfigurationDialog exportDialog = new ExportConfigurationDialog())
            {
                exportDialog.ConfigurationFile = this.configurationFile;
                exportDialog.Configuration = this.configuration;
                exportDialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// On expanding a parent node, follows first children down to a leaf, scrolls to it, gives
        /// it image 2 and shows its page. Selection does not change, so AfterSelect does not fire.
        /// </summary>
        private void OnTreeBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (!this.isAutoSelectEnabled)
            {
                return;
            }
            this.isAutoSelectEnabled = false;
            this.optionsTreeView.BeginUpdate();
            TreeNode firstLeaf = e.Node.FirstNode;
            while (firstLeaf.Nodes.Count > 0)
            {
                firstLeaf = firstLeaf.FirstNode;
            }
            firstLeaf.EnsureVisible();
            firstLeaf.ImageIndex = 2;
            this.optionsTreeView.EndUpdate();
            this.ShowPage(firstLeaf);
            this.isAutoSelectEnabled = true;
        }

        /// <summary>
        /// Resets every leaf to its unselected image before the new selection is made. It also
        /// toggles the expansion of parent nodes when they are selected. An expanded root is left
        /// as it is.
        /// </summary>
        private void OnTreeBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            this.ResetLeafImages(this.optionsTreeView.Nodes);
            if (e.Node.Nodes.Count > 0)
            {
                if (e.Node.IsExpanded)
                {
                    if (e.Node.Parent != null)
                    {
                        e.Node.Collapse();
                        return;
                    }
                }
                else
                {
                    e.Node.Expand();
                }
            }
        }

        /// <summary>
        /// Selecting a node that is already selected raises no BeforeSelect, so clicking it toggles
        /// its expansion here instead. Expanded root nodes stay open, as in OnTreeBeforeSelect.
        /// </summary>
        private void OnTreeClick(object sender, EventArgs e)
        {
            if (this.optionsTreeView.GetNodeAt(this.optionsTreeView.PointToClient(Cursor.Position)) == this.optionsTreeView.SelectedNode)
            {
                if (this.optionsTreeView.SelectedNode.IsExpanded)
                {
                    if (this.optionsTreeView.SelectedNode.Parent != null)
                    {
                        this.optionsTreeView.SelectedNode.Collapse();
                        return;
                    }
                }
                else
                {
                    this.optionsTreeView.SelectedNode.Expand();
                }
            }
        }

        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            this.ShowPage(this.optionsTreeView.SelectedNode);
        }

        /// <summary>
        /// Parent nodes show image 1 while expanded. OnTreeBeforeCollapse puts back image 0.
        /// </summary>
        private void OnTreeBeforeExpandUpdateImage(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Nodes.Count > 0)
            {
                TreeNode node = e.Node;
                node.ImageIndex = e.Node.SelectedImageIndex = 1;
            }
        }

        private void OnTreeBeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Root nodes cannot be collapsed, so both page groups stay visible.
            if (e.Node.Parent == null)
            {
                e.Cancel = true;
                return;
            }
            if (e.Node.Nodes.Count > 0)
            {
                TreeNode node = e.Node;
                node.ImageIndex = e.Node.SelectedImageIndex = 0;
            }
        }

        /// <summary>
        /// The Cancel button already has DialogResult.Cancel. Calling Close here ends the dialog,
        /// which then runs OnDialogClosed.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e)
        {
            base.Close();
        }

        private void InitializeImageList()
        {
            // Appends a 1x1 bitmap to the designer images, then swaps in a copy resized to 16
            // before giving it to the tree.
            this.treeImageList.Images.Add(new Bitmap(1, 1));
            this.treeImageList = TalreLio.Core.Utils.ControlScale.ResizeImageList(this.treeImageList, 16);
            this.optionsTreeView.ImageList = this.treeImageList;
        }

        /// <summary>
        /// Clears the tree first, so rebuilding on each activation does not duplicate nodes. A root
        /// node is added only when its list has pages, and each child's Tag holds its page so
        /// ShowPage can find it.
        /// </summary>
        private void BuildTree()
        {
            this.optionsTreeView.Nodes.Clear();
            TreeNode treeNode = new TreeNode(TalreLio.Core.Constants.ApplicationShortName, 0, 0)
            {
                NodeFont = this.treeFont
            };
            if (this.pageControls.Count > 0)
            {
                this.optionsTreeView.Nodes.Add(treeNode);
            }
            foreach (IDescribable item in this.pageControls)
            {
                ((Control)item).Dock = System.Windows.Forms.DockStyle.Fill;
                // Leaf nodes start with image 2 in both states. ResetLeafImages later gives
                // unselected leaves image 3.
                TreeNode treeNode1 = new TreeNode(item.Description2(), 2, 2)
                {
                    NodeFont = this.treeFont
                };
                treeNode1.Tag = item;
                treeNode.Nodes.Add(treeNode1);
            }
            treeNode.Expand();
            TreeNode treeNode4 = new TreeNode("Solution Options", 0, 0)
            {
                NodeFont = this.treeFont
            };
            if (this.solutionPageControls.Count > 0)
            {
                this.optionsTreeView.Nodes.Add(treeNode4);
            }
            foreach (IDescribable solutionItem in this.solutionPageControls)
            {
                ((Control)solutionItem).Dock = System.Windows.Forms.DockStyle.Fill;
                TreeNode treeNode5 = new TreeNode(solutionItem.Description2(), 2, 2)
                {
                    NodeFont = this.treeFont
                };
                treeNode5.Tag = solutionItem;
                treeNode4.Nodes.Add(treeNode5);
            }
            treeNode4.Expand();
        }

        /// <summary>
        /// Walks the tree recursively. Only leaves get new images, 3 when unselected and 2 when
        /// selected, and parent nodes keep their expand or collapse images.
        /// </summary>
        private void ResetLeafImages(TreeNodeCollection nodes)
        {
            foreach (TreeNode treeNode in nodes)
            {
                if (treeNode.Nodes.Count > 0)
                {
                    this.ResetLeafImages(treeNode.Nodes);
                }
                else
                {
                    treeNode.ImageIndex = 3;
                    treeNode.SelectedImageIndex = 2;
                }
            }
        }

        /// <summary>
        /// Root nodes have no IDescribable tag, so selecting one leaves the current page in place.
        /// Controls.Clear removes the previous page without disposing it, and the form's Dispose
        /// disposes it later.
        /// </summary>
        private void ShowPage(TreeNode node)
        {
            IDescribable tag = node.Tag as IDescribable;
            if (tag != null)
            {
                this.pagePanel.Controls.Clear();
                this.pagePanel.Controls.Add((Control)tag);
            }
        }
    }
}
