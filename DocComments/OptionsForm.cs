/*
 * Shows a sizable options dialog whose left tree lists option pages in two groups, and whose right
 * panel hosts whichever page is shown. The constructor creates every page up front, most of them
 * bound to the rule configuration. Load then builds the tree from those lists, and each leaf's Tag
 * holds its page so ShowOptionPage can swap it into the content panel. The tree's select, click,
 * expand and collapse handlers share the leaf images and the expandEnabled flag to keep the shown
 * page and the node images in step. The dialog size is read from the property service in the
 * constructor and written back when the form closes.
 */
namespace DocComments
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.Misc;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc;
    using TalreLio.GhostDoc.Platform;
    using System.Threading;
    using System.Resources;

    /// <summary>
    /// Owns every page instance for its whole lifetime. Pages move in and out of contentPanel, but
    /// they are disposed only in Dispose.
    /// </summary>
    internal class OptionsForm : Form
    {
        private Panel mainPanel;
        private UltraButton okButton;
        private UltraButton cancelButton;
        private TreeView optionsTreeView;
        private Panel rightPanel;
        private Panel contentPanel;
        private Label bottomDividerLabel;
        private ImageList mainImageList;
        private UltraButton importButton;
        private UltraButton exportButton;
        /// <summary>
        /// Multicast list raised by importButton_Click after an accepted import. It changes only
        /// through the two compare-exchange methods below.
        /// </summary>
        private RuleConfigurationHandler configurationChanged;
        /// <summary>
        /// Pages under the first root, in the order they were added. ShowOptions creates one leaf
        /// per entry, and okButton_Click and Dispose walk the same list.
        /// </summary>
        private ArrayList optionPages;
        /// <summary>
        /// Pages under the "Solution Options" root. None of these receive the rule configuration.
        /// </summary>
        private ArrayList solutionOptionPages;
        private Font treeFont;
        /// <summary>
        /// True except while optionsTreeView_BeforeExpand is running. It starts true so the first
        /// expand is handled.
        /// </summary>
        private bool expandEnabled;
        private IContainer components;
        /// <summary>
        /// Read only in OptionsForm_Load, where General selects the first page and any other value
        /// leaves the selection alone.
        /// </summary>
        private OptionType optionType;
        private RuleConfigurationFile ruleConfigurationFile;
        private RuleConfiguration ruleConfiguration;

        public OptionsForm(RuleConfigurationFile ruleConfigurationFile, RuleConfiguration ruleConfiguration, OptionType optionType)
        {
            IPropertyService local1;
            // The lists and the flag are set before InitializeComponent. That method wires tree
            // events that read them, so they must exist first.
            this.optionPages = new ArrayList();
            this.solutionOptionPages = new ArrayList();
            this.expandEnabled = true;
            this.ruleConfigurationFile = ruleConfigurationFile;
            this.ruleConfiguration = ruleConfiguration;
            this.optionType = optionType;
            this.InitializeComponent();
            this.Icon = Resources2.Options;
            // Runs after InitializeComponent so the scaled height replaces the designer layout.
            this.optionsTreeView.ItemHeight = ControlScale.DPI(0x10);
            this.InitializeImages();
            // The expanding and collapsing handlers set only the parent-node images. They are
            // added after the designer's BeforeExpand handler, so they run after it.
            this.optionsTreeView.BeforeExpand += new TreeViewCancelEventHandler(this.OnNodeExpanding);
            this.optionsTreeView.BeforeCollapse += new TreeViewCancelEventHandler(this.OnNodeCollapsing);
            // One regular-style copy of the tree font, assigned to the tree and later to every
            // node ShowOptions creates.
            this.treeFont = new Font(this.optionsTreeView.Font, FontStyle.Regular);
            this.optionsTreeView.Font = this.treeFont;
            // Each page added to these lists becomes one leaf, in this order. OptionsForm_Load's
            // General case selects whichever page is added first.
            this.optionPages.Add(new GeneralOptionsPanel(this, ruleConfiguration));
            this.optionPages.Add(new RulesPage(this, ruleConfiguration));
            this.optionPages.Add(new OptionsPage3(this, ruleConfiguration));
            this.optionPages.Add(new AbbreviationsOptionsPage(this, ruleConfiguration));
            this.optionPages.Add(new AcronymsOptionsPage(this, ruleConfiguration));
            this.optionPages.Add(new SummaryOverridesOptionsPage(this, ruleConfiguration));
            this.optionPages.Add(new OfTheWordsOptionsPage(this, ruleConfiguration));
            this.optionPages.Add(new NoTheWordsOptionsPage(this, ruleConfiguration));
            this.optionPages.Add(new NonBreakingWordsOptionsPage(this, ruleConfiguration));
            this.optionPages.Add(new UpdatesOptionsPage());
            this.solutionOptionPages.Add(new GeneralSettingsPanel());
            this.solutionOptionPages.Add(new SolutionIgnoreListPanel());
            this.ShowIcon = true;
            // Each stored size falls back to the designer size, which is read here before any
            // adjustment. A first-time user therefore gets the growth branch below.
            local1 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            int num5 = local1.GetProperty("OptionDialogWidth", base.Size.Width);
            int num6 = local1.GetProperty("OptionDialogHeight", base.Size.Height);
            int num7 = ControlScale.DPI(0x7e);
            // Stored size defaults to the current size, so on first use the heights are equal and
            // this branch runs. Here the dialog grows by the scaled extra, and the maximum height
            // grows by the same amount.
            if (num6 <= base.Height)
            {
                this.MaximumSize = new Size(this.MaximumSize.Width, this.MaximumSize.Height + num7);
                base.Size = new Size(num5, this.Height + num7);
            }
            else
            {
                // Keeps the designer gap between height and maximum height. For example, height
                // 357 and maximum 395 give a gap of 38. A stored height of 500 then gives a
                // maximum of max(538, 357 + extra + 38). A stored width above the maximum width is
                // clamped by Windows Forms.
                int num8 = this.MaximumSize.Height - this.Height;
                this.MaximumSize = new Size(this.MaximumSize.Width, Math.Max(num6 + num8, this.Height + num7 + num8));
                base.Size = new Size(num5, num6);
            }
        }

        /// <summary>
        /// Lets other code subscribe to configuration replacement after an import without exposing
        /// the field. Adding the same handler twice makes it run twice.
        /// </summary>
        public void AddConfigurationChanged(RuleConfigurationHandler handler)
        {
            RuleConfigurationHandler current = this.configurationChanged;
            while (true)
            {
                // Lock-free add. If another thread replaced the field between the read and the
                // exchange, the loop retries with the value it found, so no handler is lost.
                RuleConfigurationHandler original = current;
                RuleConfigurationHandler combined = (RuleConfigurationHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<RuleConfigurationHandler>(ref this.configurationChanged, combined, original);
                // The cast to object forces a reference comparison. Delegate == compares
                // invocation lists, not instances.
                if ((object) current == (object) original)
                {
                    return;
                }
            }
        }

        public void RemoveConfigurationChanged(RuleConfigurationHandler handler)
        {
            RuleConfigurationHandler current = this.configurationChanged;
            while (true)
            {
                // Same retry pattern as AddConfigurationChanged, using Delegate.Remove. Removing a
                // handler that was never added leaves the list unchanged.
                RuleConfigurationHandler original = current;
                RuleConfigurationHandler remaining = (RuleConfigurationHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<RuleConfigurationHandler>(ref this.configurationChanged, remaining, original);
                if ((object) current == (object) original)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// After the loops, base.Dispose releases the designer components and the controls still in
        /// the control tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the page currently in contentPanel is in the control tree. The others are
                // not children, so base.Dispose would never reach them.
                foreach (UserControl control in this.optionPages)
                {
                    control.Dispose();
                }
                foreach (UserControl control in this.solutionOptionPages)
                {
                    control.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout and wires every handler except the expand and collapse image
        /// handlers. The constructor then overrides the ShowIcon, Icon, Size and MaximumSize values
        /// set here. Cancel gets DialogResult.Cancel and is the CancelButton, so Esc and the button
        /// both close with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ResourceManager resourceManager1 = new ResourceManager(typeof(OptionsForm));
            this.mainImageList = new ImageList(this.components);
            this.mainPanel = new Panel();
            this.optionsTreeView = new TreeView();
            this.okButton = new UltraButton();
            this.cancelButton = new UltraButton();
            this.rightPanel = new Panel();
            this.contentPanel = new Panel();
            this.bottomDividerLabel = new Label();
            this.importButton = new UltraButton();
            this.exportButton = new UltraButton();
            this.mainPanel.SuspendLayout();
            this.rightPanel.SuspendLayout();
            this.SuspendLayout();
            this.mainPanel.Anchor = AnchorStyles.Bottom | (AnchorStyles.Top | (AnchorStyles.Right | AnchorStyles.Left));
            this.mainPanel.Controls.AddRange(new Control[] { this.rightPanel, this.optionsTreeView });
            this.mainPanel.Location = new Point(6, 7);
            this.mainPanel.Size = new Size(0x23f, 0x134);
            this.mainPanel.TabIndex = 0;
            this.optionsTreeView.Dock = DockStyle.Left;
            this.optionsTreeView.SelectedImageIndex = -1;
            this.optionsTreeView.ImageIndex = -1;
            this.optionsTreeView.Size = new Size(0x9b, 0x132);
            this.optionsTreeView.TabIndex = 0;
            this.optionsTreeView.BorderStyle = BorderStyle.None;
            this.optionsTreeView.HideSelection = false;
            this.optionsTreeView.Font = new Font("Tahoma", 8.25f);
            this.optionsTreeView.HotTracking = false;
            this.optionsTreeView.Indent = 0x12;
            this.optionsTreeView.ShowLines = false;
            this.optionsTreeView.Click += new EventHandler(this.optionsTreeView_Click);
            this.optionsTreeView.AfterSelect += new TreeViewEventHandler(this.optionsTreeView_AfterSelect);
            this.optionsTreeView.BeforeSelect += new TreeViewCancelEventHandler(this.optionsTreeView_BeforeSelect);
            this.optionsTreeView.BeforeExpand += new TreeViewCancelEventHandler(this.optionsTreeView_BeforeExpand);
            this.optionsTreeView.ShowRootLines = this.optionsTreeView.ShowPlusMinus = false;
            this.optionsTreeView.BorderStyle = BorderStyle.Fixed3D;
            this.exportButton.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.exportButton.Location = new Point(5, 0x143);
            this.exportButton.Size = new Size(0x4a, 0x19);
            this.exportButton.TabIndex = 4;
            this.exportButton.Text = "&Export";
            this.exportButton.Click += new EventHandler(this.exportButton_Click);
            this.importButton.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.importButton.Location = new Point(0x57, 0x143);
            this.importButton.Size = new Size(0x4a, 0x19);
            this.importButton.TabIndex = 3;
            this.importButton.Text = "&Import";
            this.importButton.Click += new EventHandler(this.importButton_Click);
            this.okButton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.okButton.Location = new Point(0x1a9, 0x143);
            this.okButton.Size = new Size(0x4a, 0x19);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.cancelButton.Location = new Point(0x1fb, 0x143);
            this.cancelButton.Size = new Size(0x4a, 0x19);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            this.rightPanel.Dock = DockStyle.Fill;
            this.rightPanel.Controls.AddRange(new Control[] { this.contentPanel, this.bottomDividerLabel });
            this.rightPanel.Location = new Point(0x7e, 0);
            this.rightPanel.Size = new Size(0x1c2, 0x12d);
            this.rightPanel.TabIndex = 2;
            this.bottomDividerLabel.BorderStyle = BorderStyle.None;
            this.bottomDividerLabel.Dock = DockStyle.Bottom;
            this.bottomDividerLabel.Location = new Point(0x12, 0x132);
            this.bottomDividerLabel.Name = "BottomDividerLabel";
            this.bottomDividerLabel.Size = new Size(0x180, 1);
            this.bottomDividerLabel.TabIndex = 11;
            this.bottomDividerLabel.BackColor = SystemColors.WindowFrame;
            this.contentPanel.Anchor = AnchorStyles.Left | (AnchorStyles.Bottom | AnchorStyles.Right);
            this.contentPanel.BackColor = SystemColors.Window;
            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Location = new Point(0, 0);
            this.contentPanel.Size = new Size(0x180, 0x12c);
            this.contentPanel.TabIndex = 4;
            this.mainImageList.ImageSize = new Size(0x10, 0x10);
            this.mainImageList.ImageStream = (ImageListStreamer) resourceManager1.GetObject("MainImageList.ImageStream");
            this.mainImageList.TransparentColor = Color.Transparent;
            this.Text = "Options";
            this.Font = new Font("Tahoma", 8.25f);
            this.AutoScaleBaseSize = new Size(5, 0x10);
            this.ShowInTaskbar = false;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Icon = null;
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Size = new Size(600, 357);
            this.MaximumSize = new Size(600, 0x18b);
            this.Load += new EventHandler(this.OptionsForm_Load);
            this.FormClosed += new FormClosedEventHandler(this.OptionsForm_FormClosed);
            this.Controls.AddRange(new Control[] { this.cancelButton, this.okButton, this.importButton, this.exportButton, this.mainPanel });
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.mainPanel.ResumeLayout(false);
            this.rightPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs on every close, Cancel included, so the size is kept either way.
        /// </summary>
        private void OptionsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Values are stored as strings and read back through GetProperty in the constructor on
            // the next open.
            IPropertyService service1 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            service1.SetProperty("OptionDialogWidth", this.Size.Width.ToString());
            service1.SetProperty("OptionDialogHeight", this.Size.Height.ToString());
        }

        /// <summary>
        /// The tree is built at Load rather than in the constructor, so the nodes are created only
        /// when the form is first shown.
        /// </summary>
        private void OptionsForm_Load(object sender, EventArgs e)
        {
            this.ShowOptions();
            switch (this.optionType)
            {
                case OptionType.General:
                    // Relies on ShowOptions having run and added at least one page under the first
                    // root.
                    this.optionsTreeView.SelectedNode = this.optionsTreeView.Nodes[0].Nodes[0];
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Setting DialogResult closes the form when it was opened with ShowDialog. Cancel skips
        /// the refresh calls.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Every page is refreshed, including pages the user never opened.
            foreach (ILabeled page in this.optionPages)
            {
                page.Refresh();
            }
            foreach (ILabeled page in this.solutionOptionPages)
            {
                page.Refresh();
            }
            base.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Flow: pick a file, load it, let ConfigurationImportDialog merge it with the current
        /// configuration, then adopt the result on OK. Exceptions from the loader, the import
        /// dialog or any subscriber are all caught below and, apart from the swallowed tag cases,
        /// shown in a message box.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            // Only used after the picker returns OK, so by then it holds the chosen name.
            string text1 = string.Empty;
            using (OpenFileDialog dialog1 = new OpenFileDialog())
            {
                dialog1.Title = "Import";
                dialog1.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
                // The dialog does not reject missing or oddly formed names. Any failure while
                // loading is reported by the catch blocks below.
                dialog1.CheckFileExists = false;
                dialog1.DereferenceLinks = true;
                dialog1.RestoreDirectory = true;
                dialog1.ValidateNames = false;
                if (dialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // The picker is disposed before the file is loaded, so an error box never appears
                // over it.
                text1 = dialog1.FileName;
            }
            try
            {
                RuleConfigurationFile file1 = new RuleConfigurationFile(text1);
                file1.ThrowIfInvalid = false;
                file1.Load();
                using (ConfigurationImportDialog form1 = new ConfigurationImportDialog())
                {
                    // The loaded file's configuration is the candidate, and the form's current
                    // configuration is the base the dialog edits and returns.
                    form1.CurrentConfiguration = file1.Configuration;
                    form1.DefaultConfiguration = this.ruleConfiguration;
                    // The form's configuration is replaced, and subscribers are notified, only
                    // when the import dialog returns OK.
                    if (form1.ShowDialog(this) == DialogResult.OK)
                    {
                        this.ruleConfiguration = form1.DefaultConfiguration;
                        // Null when no handler has been added through AddConfigurationChanged.
                        if (this.configurationChanged != null)
                        {
                            this.configurationChanged(this.ruleConfiguration);
                        }
                    }
                }
            }
            catch (InvalidTagException exception1)
            {
                // A null message, or one equal to any of these three names, is swallowed without a
                // message box. Any other tag error is shown.
                if (exception1.Message != null)
                {
                    if (exception1.Message != "GhostDoc")
                    {
                        if (exception1.Message != "GhostDocPro")
                        {
                            if (exception1.Message != "GhostDocEE")
                            {
                                MessageBox.Show(this, string.Format("Error in file format of \"{0}\":{1}{2}", text1, Environment.NewLine, exception1.ToString()), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        }
                    }
                }
            }
            catch (FileFormatException exception2)
            {
                MessageBox.Show(this, string.Format("Error in file format of \"{0}\":{1}{2}", text1, Environment.NewLine, exception2.ToString()), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception exception3)
            {
                // This also catches exceptions from the import dialog or from a subscriber, which
                // are reported as read errors.
                MessageBox.Show(this, string.Format("Error reading \"{0}\":{1}{2}", text1, Environment.NewLine, exception3.ToString()), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void exportButton_Click(object sender, EventArgs e)
        {
            using (ExportConfigurationDialog2 dialog1 = new ExportConfigurationDialog2())
            {
                // Exports the file passed to the constructor. An import changes ruleConfiguration,
                // not this field.
                dialog1.Configuration = this.ruleConfigurationFile;
                dialog1.ShowDialog(this);
            }
        }

        /// <summary>
        /// Expanding a group shows its first leaf page, so opening a group always puts a page on
        /// the right without changing SelectedNode. For example, expanding "Solution Options" finds
        /// that its first child has no children, so that page is shown.
        /// </summary>
        private void optionsTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // EnsureVisible below can expand ancestors and raise BeforeExpand again. The flag
            // stops that re-entry.
            if (this.expandEnabled)
            {
                this.expandEnabled = false;
                this.optionsTreeView.BeginUpdate();
                // BeforeExpand fires only for nodes with children, so FirstNode is not null. The
                // loop descends to the first leaf, whose page is shown without selecting it.
                TreeNode node1 = e.Node.FirstNode;
                while (node1.Nodes.Count > 0)
                {
                    node1 = node1.FirstNode;
                }
                node1.EnsureVisible();
                // The shown leaf gets the same image a selected leaf uses.
                node1.ImageIndex = 2;
                this.optionsTreeView.EndUpdate();
                this.ShowOptionPage(node1);
                this.expandEnabled = true;
            }
        }

        /// <summary>
        /// Selecting a node that has children toggles it, and its expand handler then shows its
        /// first leaf. AfterSelect still runs for it, but ShowOptionPage ignores nodes with no Tag.
        /// </summary>
        private void optionsTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // All leaves go back to their default images before the new selection. Image 2 marks
            // the shown page.
            this.ResetLeafImages(this.optionsTreeView.Nodes);
            // Leaves fall through with only the image reset, and AfterSelect shows their page.
            if (e.Node.Nodes.Count > 0)
            {
                if (e.Node.IsExpanded)
                {
                    // Top-level nodes stay expanded. OnNodeCollapsing cancels their collapse as
                    // well.
                    if (e.Node.Parent != null)
                    {
                        e.Node.Collapse();
                    }
                }
                else
                {
                    e.Node.Expand();
                }
            }
        }

        /// <summary>
        /// GetNodeAt returns null on empty space. That is never equal to a non-null selection, so
        /// such clicks do nothing.
        /// </summary>
        private void optionsTreeView_Click(object sender, EventArgs e)
        {
            // Clicking the node that is already selected raises no select events, so the toggle
            // happens here.
            if (ReferenceEquals(this.optionsTreeView.GetNodeAt(this.optionsTreeView.PointToClient(Control.MousePosition)), this.optionsTreeView.SelectedNode))
            {
                if (this.optionsTreeView.SelectedNode.IsExpanded)
                {
                    if (this.optionsTreeView.SelectedNode.Parent != null)
                    {
                        this.optionsTreeView.SelectedNode.Collapse();
                    }
                }
                else
                {
                    this.optionsTreeView.SelectedNode.Expand();
                }
            }
        }

        /// <summary>
        /// Restores OK as the Enter target after each navigation.
        /// </summary>
        private void optionsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.ShowOptionPage(this.optionsTreeView.SelectedNode);
            this.AcceptButton = this.okButton;
        }

        /// <summary>
        /// Image 1 marks an expanded parent, and OnNodeCollapsing sets image 0 back. Leaves are
        /// left to ResetLeafImages.
        /// </summary>
        private void OnNodeExpanding(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Nodes.Count > 0)
            {
                e.Node.ImageIndex = 1;
                e.Node.SelectedImageIndex = 1;
            }
        }

        private void OnNodeCollapsing(object sender, TreeViewCancelEventArgs e)
        {
            // Roots never collapse. ShowPlusMinus is off, so this handler and the select handlers
            // are the only toggle paths.
            if (e.Node.Parent == null)
            {
                e.Cancel = true;
            }
            else
            {
                if (e.Node.Nodes.Count > 0)
                {
                    e.Node.ImageIndex = 0;
                    e.Node.SelectedImageIndex = 0;
                }
            }
        }

        /// <summary>
        /// The button already carries DialogResult.Cancel, so the form closes with Cancel either
        /// way, and FormClosed still saves the size.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        /// <summary>
        /// Runs after InitializeComponent has loaded the image stream into the list it replaces.
        /// </summary>
        private void InitializeImages()
        {
            this.mainImageList.ColorDepth = ColorDepth.Depth24Bit;
            // The tree must use the scaled copy. The designer list is replaced so both fields
            // refer to the same list.
            ImageList list1 = ControlScale.ResizeImageList(this.mainImageList, 0x10);
            // From here on, the tree and every image index set in this class refer to the resized
            // list.
            this.mainImageList = list1;
            this.optionsTreeView.ImageList = list1;
        }

        /// <summary>
        /// Builds two roots, each with one leaf per page. Parents start with image 0 and leaves
        /// with image 2.
        /// </summary>
        private void ShowOptions()
        {
            TreeNode node2;
            // Clearing first means a repeated call does not duplicate nodes.
            this.optionsTreeView.Nodes.Clear();
            // Root text comes from an application constant, and the root carries no Tag.
            TreeNode node1 = new TreeNode(TalreLio.Core.Constants.ApplicationShortName, 0, 0);
            node1.NodeFont = this.treeFont;
            this.optionsTreeView.Nodes.Add(node1);
            foreach (ILabeled page in this.optionPages)
            {
                ((Control) page).Dock = DockStyle.Fill;
                node2 = new TreeNode(page.GetLabel(), 2, 2);
                node2.NodeFont = this.treeFont;
                // The Tag holds the page instance. Root nodes have no Tag, so selecting them keeps
                // the current page.
                node2.Tag = page;
                node1.Nodes.Add(node2);
            }
            // Each root is expanded as soon as its leaves are added. OnNodeCollapsing keeps roots
            // from collapsing later.
            node1.Expand();
            TreeNode node3 = new TreeNode("Solution Options", 0, 0);
            node3.NodeFont = this.treeFont;
            this.optionsTreeView.Nodes.Add(node3);
            foreach (ILabeled page in this.solutionOptionPages)
            {
                ((Control) page).Dock = DockStyle.Fill;
                node2 = new TreeNode(page.GetLabel(), 2, 2);
                node2.NodeFont = this.treeFont;
                node2.Tag = page;
                node3.Nodes.Add(node2);
            }
            node3.Expand();
        }

        /// <summary>
        /// Walks the tree depth-first and changes only leaves, which get image 3 normally and image
        /// 2 while selected. Parents keep their expand-state images. On an empty collection it does
        /// nothing.
        /// </summary>
        private void ResetLeafImages(TreeNodeCollection nodes)
        {
            IEnumerator enumerator1 = nodes.GetEnumerator();
            while (enumerator1.MoveNext())
            {
                TreeNode node1 = (TreeNode) enumerator1.Current;
                if (node1.Nodes.Count > 0)
                {
                    this.ResetLeafImages(node1.Nodes);
                    continue;
                }
                node1.ImageIndex = 3;
                node1.SelectedImageIndex = 2;
            }
        }

        /// <summary>
        /// A node without an ILabeled Tag, such as a root, leaves the current page in place. Adding
        /// a page also sets that page's parent to contentPanel, where DockStyle.Fill from
        /// ShowOptions sizes it.
        /// </summary>
        private void ShowOptionPage(TreeNode node)
        {
            ILabeled page = node.Tag as ILabeled;
            if (page != null)
            {
                // Clear detaches the previous page without disposing it. Dispose disposes all
                // pages at the end.
                this.contentPanel.Controls.Clear();
                this.contentPanel.Controls.Add((Control) page);
            }
        }

    }
}
