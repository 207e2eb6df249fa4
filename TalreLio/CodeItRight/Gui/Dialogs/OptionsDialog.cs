/*
 * Shows a modal options dialog with settings pages listed in a tree on the left and the chosen
 * page shown on the right. The constructor creates every page up front, two of them only for
 * admins, and keeps them in a list. On load, one tree node per page is built under a single root,
 * with the page stored in the node's Tag. Selecting a node swaps its page into the right-hand
 * panel, and OK calls Refresh on each page before setting the result. Tree events also swap node
 * images and toggle expansion on click, and all pages are disposed with the form.
 */
namespace TalreLio.CodeItRight.Gui.Dialogs {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using TalreLio.Core;
    using Infragistics.Win.Misc;
    using TalreLio.CodeObjectModel.Reflection;
    using Support;

    public sealed class OptionsDialog : Form {
        /// <summary>
        /// Holds the pages in tree order. Each item is cast to UserControl in Dispose and to
        /// ITitled elsewhere, so it must be both.
        /// </summary>
        private ArrayList controls = new ArrayList();
        private Panel pnlContainer;
        private UltraButton btnOK;
        private UltraButton btnCancel;
        private TreeView tvOptions;
        private Panel pnlOptions;
        private Panel pnlOptionsContainer;
        private Label BottomLabel;
        private ImageList MainImageList;
        private System.Drawing.Font treeViewFont;
        private IContainer components;
        private OptionType optionType;
        /// <summary>
        /// Stops tvOptions_BeforeExpand from re-entering while it makes its chosen leaf visible.
        /// </summary>
        private bool syncSelection = true;
        public OptionsDialog(Icon formIcon, OptionType optionType, bool showHelp, bool showHelp2, string[] profileNames) {
            this.optionType = optionType;
            this.InitializeComponent();
            // Set after InitializeComponent because that method sets Icon to null.
            // InitializeComponent2 must also come after it, since it uses the image list and tree
            // created there.
            this.Icon = formIcon;
            this.InitializeComponent2();
            // BeforeExpand is also wired to tvOptions_BeforeExpand in InitializeComponent, so both
            // handlers run on each expand.
            this.tvOptions.BeforeExpand += new TreeViewCancelEventHandler(tvOptions_SetExpandedImage);
            this.tvOptions.BeforeCollapse += new TreeViewCancelEventHandler(tvOptions_SetCollapsedImage);
            this.treeViewFont = new Font(tvOptions.Font, FontStyle.Regular);
            tvOptions.Font = this.treeViewFont;
            this.controls.Add(new GeneralOptionsPanel());
            this.controls.Add(new InstantReviewPanel(profileNames, showHelp2));
            this.controls.Add(new WarningSettingsPanel());
            this.controls.Add(new AttributeUsagePanel());
            this.controls.Add(new ExcludeRegionPanel());
            this.controls.Add(new PerformanceOptionsControl());
            this.controls.Add(new StyleCopPanel());
            this.controls.Add(new SolutionIgnoreListPanel());
            // With admin rights there are 13 pages, otherwise 11, which shifts the position of
            // every page after this one.
            if (TalreLio.Core.Constants.Property.IsAdmin()) {
                this.controls.Add(new SharedFolderPanel());
            }
            this.controls.Add(new GlobalPropertiesPanel());
            this.controls.Add(new StatisticsPanel());
            if (TalreLio.Core.Constants.Property.IsAdmin()) {
                this.controls.Add(new ProxySettingsPanel());
            }
            this.controls.Add(new UpdateSettingsPanel(showHelp));
            this.ShowIcon = true;
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // A page that is not on screen has no parent control, so only this loop disposes
                // it.
                foreach (UserControl ctrl in this.controls) {
                    ctrl.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptionsDialog));
            this.MainImageList = new System.Windows.Forms.ImageList(this.components);
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.tvOptions = new System.Windows.Forms.TreeView();
            this.btnOK = new Infragistics.Win.Misc.UltraButton();
            this.btnCancel = new Infragistics.Win.Misc.UltraButton();
            this.pnlOptionsContainer = new System.Windows.Forms.Panel();
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.BottomLabel = new System.Windows.Forms.Label();
            this.pnlContainer.SuspendLayout();
            this.pnlOptionsContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.pnlOptionsContainer,
                                                                                       this.tvOptions});
            this.pnlContainer.Location = new System.Drawing.Point(6, 7);
            this.pnlContainer.Size = new System.Drawing.Size(597, 308);
            this.pnlContainer.TabIndex = 0;
            // 
            // tvOptions
            // 
            this.tvOptions.Dock = System.Windows.Forms.DockStyle.Left;
            this.tvOptions.ImageIndex = -1;
            this.tvOptions.SelectedImageIndex = -1;
            this.tvOptions.Size = new System.Drawing.Size(175, 306);
            this.tvOptions.TabIndex = 0;
            this.tvOptions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvOptions.HideSelection = false;
            this.tvOptions.Font = new Font("Tahoma", 8.25F);
            this.tvOptions.ShowPlusMinus = false;
            this.tvOptions.FullRowSelect = false;
            this.tvOptions.Click += new System.EventHandler(tvOptions_Click);
            this.tvOptions.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(tvOptions_AfterSelect);
            this.tvOptions.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(tvOptions_BeforeSelect);
            this.tvOptions.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(tvOptions_BeforeExpand);
            this.tvOptions.ShowLines = this.tvOptions.ShowRootLines = false;
            this.tvOptions.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(447, 323);
            this.btnOK.Size = new System.Drawing.Size(74, 25);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(529, 323);
            this.btnCancel.Size = new System.Drawing.Size(74, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // pnlOptionsContainer
            // 
            this.pnlOptionsContainer.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                               this.pnlOptions,
                                                                                               this.BottomLabel});
            this.pnlOptionsContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOptionsContainer.Location = new System.Drawing.Point(126, 0);
            this.pnlOptionsContainer.Size = new System.Drawing.Size(450, 301);
            this.pnlOptionsContainer.TabIndex = 2;
            // 
            // BottomLabel
            // 
            this.BottomLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.BottomLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomLabel.Location = new System.Drawing.Point(18, 306);
            this.BottomLabel.Name = "BottomDividerLabel";
            this.BottomLabel.Size = new System.Drawing.Size(384, 2);
            this.BottomLabel.TabIndex = 11;
            // 
            // pnlOptions
            // 
            this.pnlOptions.BackColor = SystemColors.Window;
            this.pnlOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOptions.Location = new System.Drawing.Point(0, 0);
            this.pnlOptions.Size = new System.Drawing.Size(384, 300);
            this.pnlOptions.TabIndex = 4;
            // 
            // MainImageList
            // 
            this.MainImageList.ImageSize = new System.Drawing.Size(16, 16);
            MainImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("MainImageList.ImageStream")));
            this.MainImageList.TransparentColor = System.Drawing.Color.Fuchsia;
            // 
            // OptionsDialog
            // 
            this.Text = "Options";
            this.Font = new Font("Tahoma", 8.25F);
            this.MinimizeBox = this.MaximizeBox = false;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Icon = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Size = new System.Drawing.Size(613, 357);
            this.Load += new System.EventHandler(OptionsDialog_Load);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.btnCancel,
                                                                          this.btnOK,
                                                                          this.pnlContainer});
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.pnlContainer.ResumeLayout(false);
            this.pnlOptionsContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private void OptionsDialog_Load(object sender, System.EventArgs e) {
            this.UpdateTreeViewMember();
            // For any option type other than the two below, no node is selected on load.
            switch (this.optionType) {
                case OptionType.Index:
                    // The first child is the general page whether or not the admin pages are
                    // present.
                    this.tvOptions.SelectedNode = this.tvOptions.Nodes[0].Nodes[0];
                    break;
                case OptionType.Search:
                    // The admin-only panels shift the indexes of the pages added after them, so
                    // the page is taken as the last child, which it is with or without them.
                    this.tvOptions.SelectedNode = this.tvOptions.Nodes[0].LastNode;
                    break;
            }
        }
        private void btnOK_Click(object sender, System.EventArgs e) {
            // Every page gets Refresh before the dialog result is set, and setting the result
            // closes the modal form.
            foreach (ITitled ctrl in this.controls) {
                ctrl.Refresh();
            }
            this.DialogResult = DialogResult.OK;
        }
        private void tvOptions_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
            this.UpdateSelectedNode(this.tvOptions.SelectedNode);
            if (e.Node != null) {
                if (e.Node.Tag is ExcludeRegionPanel) {
                    // With no accept button, Enter reaches this page's controls instead of
                    // pressing OK.
                    this.AcceptButton = null;
                    return;
                }
            }
            this.AcceptButton = btnOK;
        }
        private void tvOptions_BeforeExpand(object sender, TreeViewCancelEventArgs e) {
            if (this.syncSelection) {
                this.syncSelection = false;
                this.tvOptions.BeginUpdate();
                // Walks down first children to the first leaf. In the built tree this is the first
                // page, so expanding the root shows that page without changing SelectedNode.
                TreeNode first = e.Node.FirstNode;
                while ((first != null) && (first.Nodes.Count > 0)) {
                    first = first.FirstNode;
                }
                first.EnsureVisible();
                // Gives that leaf image 2, the same image FullCollapseRec assigns to selected
                // leaves.
                first.ImageIndex = 2;
                this.tvOptions.EndUpdate();
                this.UpdateSelectedNode(first);
                this.syncSelection = true;
            }
        }
        private void tvOptions_BeforeSelect(object sender, TreeViewCancelEventArgs e) {
            // Resets every leaf to image 3, or 2 when selected, and then toggles the node about to
            // be selected if it has children.
            this.FullCollapseRec(this.tvOptions.Nodes);
            if (e.Node != null) {
                if (e.Node.Nodes.Count > 0) {
                    if (e.Node.IsExpanded) {
                        e.Node.Collapse();
                        return;
                    }
                    e.Node.Expand();
                }
            }
        }
        private void tvOptions_Click(object sender, System.EventArgs e) {
            if (this.tvOptions.SelectedNode != null) {
                // Clicking the node that is already selected raises no BeforeSelect, so this
                // toggles its expansion here instead.
                if (this.tvOptions.GetNodeAt(this.tvOptions.PointToClient(Cursor.Position)) == this.tvOptions.SelectedNode) {
                    if (this.tvOptions.SelectedNode.IsExpanded) {
                        this.tvOptions.SelectedNode.Collapse();
                        return;
                    }
                    this.tvOptions.SelectedNode.Expand();
                }
            }
        }
        private void tvOptions_SetExpandedImage(object sender, TreeViewCancelEventArgs e) {
            if (e.Node != null) {
                if (e.Node.Nodes.Count > 0) {
                    TreeNode node = e.Node;
                    // Parent nodes show image 1 while expanded and image 0 while collapsed.
                    node.ImageIndex = e.Node.SelectedImageIndex = 1;
                }
            }
        }
        private void tvOptions_SetCollapsedImage(object sender, TreeViewCancelEventArgs e) {
            if (e.Node != null) {
                if (e.Node.Nodes.Count > 0) {
                    TreeNode node = e.Node;
                    node.ImageIndex = e.Node.SelectedImageIndex = 0;
                }
            }
        }
        private void btnCancel_Click(object sender, System.EventArgs e) {
            this.Close();
        }
        private void InitializeComponent2() {
            // Appends a 1x1 bitmap after the images loaded from the resource stream.
            this.MainImageList.Images.Add(new Bitmap(1, 1));
            this.tvOptions.ImageList = this.MainImageList;
        }
        private void UpdateTreeViewMember() {
            // Rebuilds from scratch, so calling it again does not duplicate nodes.
            this.tvOptions.Nodes.Clear();
            TreeNode cir = new TreeNode(TalreLio.Core.Constants.ApplicationShortName, 0, 0);
            cir.NodeFont = treeViewFont;
            this.tvOptions.Nodes.Add(cir);
            foreach (ITitled panel in controls) {
                ((Control)panel).Dock = DockStyle.Fill;
                TreeNode newNode = new TreeNode(panel.Title, 0, 0);
                newNode.NodeFont = treeViewFont;
                newNode.Tag = panel;
                cir.Nodes.Add(newNode);
            }
            // Expanding the root here also raises BeforeExpand, which shows the first page before
            // any node is selected.
            cir.Expand();
        }
        private void FullCollapseRec(TreeNodeCollection nc) {
            foreach (TreeNode n in nc) {
                // Only leaves get new images. Parent nodes keep their expand or collapse image,
                // and nothing is actually collapsed.
                if (n.Nodes.Count > 0) {
                    this.FullCollapseRec(n.Nodes);
                } else {
                    n.ImageIndex = 3;
                    n.SelectedImageIndex = 2;
                }
            }
        }
        private void UpdateSelectedNode(TreeNode node) {
            ITitled ctrl = node.Tag as ITitled;
            // The root has no ITitled tag, so selecting it leaves the current page on screen.
            if (ctrl != null) {
                // Clear removes the previous page without disposing it, so the page keeps its
                // edits and can be shown again.
                this.pnlOptions.Controls.Clear();
                this.pnlOptions.Controls.Add((Control)ctrl);
            }
        }
    }
}
