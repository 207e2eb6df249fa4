/*
 * A WinForms control that lists insertable macros in a tree: six fixed entries plus the public
 * instance properties of RootType that carry DiscoverableAttribute, recursing into every such
 * property whose type is not string. Picking a node shows its description text underneath. A leaf
 * can be chosen by double-click, Enter or the Insert button, and each of these raises
 * MacroSelected. The host then reads SelectedMacro, which wraps the node's dotted path as
 * "$(path)". The tree is built in OnLoad and rebuilt whenever RootType changes after that.
 */
namespace TalreLio.GhostDoc.Gui
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using TalreLio.Core.Utils;

    public sealed class MacroSelector : UserControl
    {
        #region Private Constants

        /// <summary>
        /// Indexes into m_imlIcons, matching the key names set in InitializeComponent: 0 closed
        /// folder, 1 open folder, 2 macro icon.
        /// </summary>
        private const int DoubleIndex = 2;
        private const int FolderIndex = 0;
        private const int MacroIndex = 1;
        /// <summary>
        /// Compared with a property type's FullName to decide whether the property becomes a leaf
        /// or a branch that is walked further.
        /// </summary>
        private const string StringTypeName = "System.String";

        #endregion

        #region Private Fields

        /// <summary>
        /// Set at the end of OnLoad. Until then, assigning RootType only stores the value, because
        /// OnLoad does the first build.
        /// </summary>
        private bool loaded;

        private ImageList m_imlIcons;

        private TreeView m_tvwMacros;

        private ReadOnlyRichTextBox m_rtfMacroDescription;

        private DragHandleSplitter m_splVertical;

        private IContainer components;

        private Panel m_pnlMacros;

        private Label m_lblHorzSpacer;

        private Button m_btnInsert;

        private Panel m_pnlDescription;

        private Panel pnlMacroName;

        private Label m_lblHorzDivider;

        private Label m_lblDescription;

        private Type rootType;

        #endregion

        #region Constructors and Destructors

        public MacroSelector()
        {
            InitializeComponent();

            // Must run after InitializeComponent, because it replaces the image list created there
            // and hands the new list back to the tree.
            UpdateResources();
        }

        #endregion

        #region Public Events

        public event EventHandler MacroSelected;

        #endregion

        #region Properties

        [DefaultValue(null)]
        [Browsable(false)]
        public Type RootType
        {
            get
            {
                return this.rootType;
            }

            set
            {
                this.rootType = value;

                if (this.loaded)
                {
                    this.PopulateTree();
                }
            }
        }

        [Browsable(false)]
        public string SelectedMacro
        {
            get
            {
                // Returns null when nothing is selected or when the node has children, so only
                // leaves count as macros. With PathSeparator ".", a leaf "Name" under "Member"
                // gives "$(Member.Name)", and the default "End" gives "$(End)".
                if (this.m_tvwMacros.SelectedNode == null || this.m_tvwMacros.SelectedNode.Nodes.Count != 0)
                {
                    return null;
                }

                return "$(" + this.m_tvwMacros.SelectedNode.FullPath + ")";
            }
        }

        [Description("Height of the description area")]
        public int DescriptionHeight
        {
            get
            {
                return this.m_pnlDescription.Height;
            }

            set
            {
                this.m_pnlDescription.Height = value;
            }
        }

        #endregion

        #region Protected Methods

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

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // With no RootType the tree stays empty; even the default macros are only added by
            // PopulateTree.
            if (this.rootType != null)
            {
                this.PopulateTree();
            }

            // Replaces the orange colour set in the designer, so the divider blends with the
            // control.
            this.m_lblHorzDivider.BackColor = this.BackColor;

            this.loaded = true;
        }

        protected void OnMacroSelected(EventArgs e)
        {
            if (this.MacroSelected != null)
            {
                this.MacroSelected(this, e);
            }
        }

        #endregion

        #region Methods

        private void AddDefaultMacro(string name, string description)
        {
            // Uses the macro icon for both states. The node has no children, so it can be selected
            // and inserted.
            TreeNode node = new TreeNode(name, 2, 2);

            node.Tag = description;

            int ndx = this.m_tvwMacros.Nodes.Add(node);
        }

        private void PopulateTree()
        {
            // BeginUpdate and EndUpdate hold off redraws while the tree is cleared and filled.
            // Clearing first keeps a rebuild from duplicating nodes.
            this.m_tvwMacros.BeginUpdate();

            this.m_tvwMacros.Nodes.Clear();

            this.AddDefaultMacro("End", "Specifies the place where the cursor will be located after the documentation has been generated.");
            this.AddDefaultMacro("True", "The textual representation of the \"true\" keyword.");
            this.AddDefaultMacro("False", "The textual representation of the \"false\" keyword.");
            this.AddDefaultMacro("Null", "The textual representation of the \"null\" keyword.");
            this.AddDefaultMacro("Rule", "The name of the rule that is generated the documentation (useful when trying to debug custom rules");
            this.AddDefaultMacro("%VarName%", "The value of the environment variable <VarName>.");

            this.PopulateTree(this.rootType);

            // Sorting happens after both sources are added, so the default and discovered macros
            // are mixed together by name.
            this.m_tvwMacros.Sort();

            this.m_tvwMacros.EndUpdate();
        }

        private void PopulateTree(Type type)
        {
            if (type != null)
            {
                this.PopulateTree(null, type);
            }
        }

        private void PopulateTree(TreeNode parent, Type type)
        {
            // Each property marked DiscoverableAttribute becomes one node. A string property
            // becomes a leaf, and any other type is walked the same way below its node. A
            // non-string property whose type exposes no discoverable properties ends up childless,
            // so it is treated as a leaf but still shows the folder icon.
            PropertyInfo[] props = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (PropertyInfo prop in props)
            {
                var discoverables = (DiscoverableAttribute[])prop.GetCustomAttributes(typeof(DiscoverableAttribute), true);

                if (discoverables != null && discoverables.Length > 0)
                {
                    TreeNode node;

                    if (parent == null)
                    {
                        node = this.m_tvwMacros.Nodes.Add(prop.Name);
                    }
                    else
                    {
                        node = parent.Nodes.Add(prop.Name);
                    }

                    DescriptionAttribute[] descriptions = prop.GetCustomAttributes(typeof(DescriptionAttribute), true) as DescriptionAttribute[];

                    if (descriptions != null && descriptions.Length > 0)
                    {
                        // Only the first DescriptionAttribute is used. A node without one keeps a
                        // null Tag.
                        node.Tag = descriptions[0].Description;
                    }

                    if (prop.PropertyType.FullName == StringTypeName)
                    {
                        // These image indexes are set only on string properties. Branches keep the
                        // tree's default index 0 (closed folder).
                        node.ImageIndex = DoubleIndex;
                        node.SelectedImageIndex = DoubleIndex;
                    }
                    else
                    {
                        this.PopulateTree(node, prop.PropertyType);
                    }
                }
            }
        }

        #endregion

        // ReSharper disable once InconsistentNaming
        private void m_tvwMacros_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Shows the closed-folder icon again when a branch is collapsed. AfterExpand below
            // switches it to the open one.
            e.Node.ImageIndex = 0;
            e.Node.SelectedImageIndex = 0;
        }

        // ReSharper disable once InconsistentNaming
        private void m_tvwMacros_AfterExpand(object sender, TreeViewEventArgs e)
        {
            e.Node.ImageIndex = 1;
            e.Node.SelectedImageIndex = 1;
        }

        // ReSharper disable once InconsistentNaming
        private void m_tvwMacros_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string str = e.Node.Tag as string;

            // When the node has no description, the box keeps the text of the previous selection.
            if (str != null)
            {
                this.m_rtfMacroDescription.Text = str;
            }

            // The Insert button is shown only for leaves, matching the check that SelectedMacro
            // makes.
            this.m_btnInsert.Visible = this.m_tvwMacros.SelectedNode.Nodes.Count == 0;
        }

        // ReSharper disable once InconsistentNaming
        private void m_tvwMacros_DoubleClick(object sender, EventArgs e)
        {
            if (this.m_tvwMacros.SelectedNode != null)
            {
                if (this.m_tvwMacros.SelectedNode.Nodes.Count == 0)
                {
                    this.OnMacroSelected(EventArgs.Empty);
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void m_tvwMacros_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '\r' is the Enter key. It raises MacroSelected only for a selected leaf, under the
            // same rule as double-click and Insert.
            if (e.KeyChar == '\r')
            {
                if (this.m_tvwMacros.SelectedNode != null)
                {
                    if (this.m_tvwMacros.SelectedNode.Nodes.Count == 0)
                    {
                        this.OnMacroSelected(EventArgs.Empty);

                        // Marks the key as handled, so the tree does not process the Enter any
                        // further.
                        e.Handled = true;
                    }
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void m_btnInsert_Click(object sender, EventArgs e)
        {
            if (this.m_tvwMacros.SelectedNode != null)
            {
                if (this.m_tvwMacros.SelectedNode.Nodes.Count == 0)
                {
                    this.OnMacroSelected(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The description panel and splitter are docked to the bottom and the macro panel fills
        /// the rest. PathSeparator "." is what shapes SelectedMacro's path, and the tree's events
        /// are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacroSelector));
            this.m_imlIcons = new System.Windows.Forms.ImageList(this.components);
            this.m_tvwMacros = new System.Windows.Forms.TreeView();
            this.m_pnlMacros = new System.Windows.Forms.Panel();
            this.m_pnlDescription = new System.Windows.Forms.Panel();
            this.m_rtfMacroDescription = new TalreLio.GhostDoc.Gui.ReadOnlyRichTextBox();
            this.m_lblHorzDivider = new System.Windows.Forms.Label();
            this.pnlMacroName = new System.Windows.Forms.Panel();
            this.m_btnInsert = new System.Windows.Forms.Button();
            this.m_lblDescription = new System.Windows.Forms.Label();
            this.m_lblHorzSpacer = new System.Windows.Forms.Label();
            this.m_splVertical = new TalreLio.GhostDoc.Gui.DragHandleSplitter();
            this.m_pnlMacros.SuspendLayout();
            this.m_pnlDescription.SuspendLayout();
            this.pnlMacroName.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_imlIcons
            // 
            this.m_imlIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("c_imlIcons.ImageStream")));
            this.m_imlIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.m_imlIcons.Images.SetKeyName(0, "ClosedFolder.bmp");
            this.m_imlIcons.Images.SetKeyName(1, "OpenFolder.bmp");
            this.m_imlIcons.Images.SetKeyName(2, "Macro.bmp");
            // 
            // m_tvwMacros
            // 
            this.m_tvwMacros.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_tvwMacros.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tvwMacros.ImageIndex = 0;
            this.m_tvwMacros.ImageList = this.m_imlIcons;
            this.m_tvwMacros.Location = new System.Drawing.Point(1, 1);
            this.m_tvwMacros.Name = "c_tvwMacros";
            this.m_tvwMacros.PathSeparator = ".";
            this.m_tvwMacros.SelectedImageIndex = 0;
            this.m_tvwMacros.ShowRootLines = false;
            this.m_tvwMacros.Size = new System.Drawing.Size(242, 108);
            this.m_tvwMacros.TabIndex = 0;
            this.m_tvwMacros.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.m_tvwMacros_AfterCollapse);
            this.m_tvwMacros.DoubleClick += new System.EventHandler(this.m_tvwMacros_DoubleClick);
            this.m_tvwMacros.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_tvwMacros_AfterSelect);
            this.m_tvwMacros.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_tvwMacros_KeyPress);
            this.m_tvwMacros.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.m_tvwMacros_AfterExpand);
            // 
            // m_pnlMacros
            // 
            this.m_pnlMacros.BackColor = System.Drawing.SystemColors.Window;
            this.m_pnlMacros.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_pnlMacros.Controls.Add(this.m_tvwMacros);
            this.m_pnlMacros.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlMacros.Location = new System.Drawing.Point(0, 0);
            this.m_pnlMacros.Name = "c_pnlMacros";
            this.m_pnlMacros.Padding = new System.Windows.Forms.Padding(1);
            this.m_pnlMacros.Size = new System.Drawing.Size(248, 114);
            this.m_pnlMacros.TabIndex = 3;
            // 
            // m_pnlDescription
            // 
            this.m_pnlDescription.Controls.Add(this.m_rtfMacroDescription);
            this.m_pnlDescription.Controls.Add(this.m_lblHorzDivider);
            this.m_pnlDescription.Controls.Add(this.pnlMacroName);
            this.m_pnlDescription.Controls.Add(this.m_lblDescription);
            this.m_pnlDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_pnlDescription.Location = new System.Drawing.Point(0, 120);
            this.m_pnlDescription.Name = "c_pnlDescription";
            this.m_pnlDescription.Size = new System.Drawing.Size(248, 88);
            this.m_pnlDescription.TabIndex = 4;
            // 
            // m_rtfMacroDescription
            // 
            this.m_rtfMacroDescription.BackColor = System.Drawing.SystemColors.Control;
            this.m_rtfMacroDescription.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_rtfMacroDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_rtfMacroDescription.Location = new System.Drawing.Point(0, 13);
            this.m_rtfMacroDescription.Name = "c_rtfMacroDescription";
            this.m_rtfMacroDescription.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.m_rtfMacroDescription.Size = new System.Drawing.Size(167, 75);
            this.m_rtfMacroDescription.TabIndex = 1;
            this.m_rtfMacroDescription.Text = "";
            // 
            // m_lblHorzDivider
            // 
            this.m_lblHorzDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.m_lblHorzDivider.Dock = System.Windows.Forms.DockStyle.Right;
            this.m_lblHorzDivider.Location = new System.Drawing.Point(167, 13);
            this.m_lblHorzDivider.Name = "c_lblHorzDivider";
            this.m_lblHorzDivider.Size = new System.Drawing.Size(6, 75);
            this.m_lblHorzDivider.TabIndex = 3;
            // 
            // pnlMacroName
            // 
            this.pnlMacroName.BackColor = System.Drawing.SystemColors.Control;
            this.pnlMacroName.Controls.Add(this.m_btnInsert);
            this.pnlMacroName.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlMacroName.Location = new System.Drawing.Point(173, 13);
            this.pnlMacroName.Name = "c_pnlMacroName";
            this.pnlMacroName.Size = new System.Drawing.Size(75, 75);
            this.pnlMacroName.TabIndex = 2;
            // 
            // m_btnInsert
            // 
            this.m_btnInsert.BackColor = System.Drawing.SystemColors.Control;
            this.m_btnInsert.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_btnInsert.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnInsert.Location = new System.Drawing.Point(0, 0);
            this.m_btnInsert.Name = "c_btnInsert";
            this.m_btnInsert.Size = new System.Drawing.Size(75, 23);
            this.m_btnInsert.TabIndex = 1;
            this.m_btnInsert.Text = "&Insert";
            this.m_btnInsert.UseVisualStyleBackColor = true;
            this.m_btnInsert.Click += new System.EventHandler(this.m_btnInsert_Click);
            // 
            // m_lblDescription
            // 
            this.m_lblDescription.AutoSize = true;
            this.m_lblDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_lblDescription.Location = new System.Drawing.Point(0, 0);
            this.m_lblDescription.Name = "c_lblDescription";
            this.m_lblDescription.Size = new System.Drawing.Size(63, 13);
            this.m_lblDescription.TabIndex = 5;
            this.m_lblDescription.Text = "Description:";
            // 
            // m_lblHorzSpacer
            // 
            this.m_lblHorzSpacer.Location = new System.Drawing.Point(0, 0);
            this.m_lblHorzSpacer.Name = "c_lblHorzSpacer";
            this.m_lblHorzSpacer.Size = new System.Drawing.Size(100, 23);
            this.m_lblHorzSpacer.TabIndex = 0;
            // 
            // m_splVertical
            // 
            this.m_splVertical.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_splVertical.Location = new System.Drawing.Point(0, 114);
            this.m_splVertical.Name = "c_splVertical";
            this.m_splVertical.Size = new System.Drawing.Size(248, 6);
            this.m_splVertical.TabIndex = 2;
            this.m_splVertical.TabStop = false;
            // 
            // MacroSelector
            // 
            this.Controls.Add(this.m_pnlMacros);
            this.Controls.Add(this.m_splVertical);
            this.Controls.Add(this.m_pnlDescription);
            this.Name = "MacroSelector";
            this.Size = new System.Drawing.Size(248, 208);
            this.m_pnlMacros.ResumeLayout(false);
            this.m_pnlDescription.ResumeLayout(false);
            this.m_pnlDescription.PerformLayout();
            this.pnlMacroName.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void UpdateResources()
        {
            // Scales the row height and the 16-pixel icons through ControlScale, keeping rows and
            // icons in step.
            this.m_tvwMacros.ItemHeight = ControlScale.DPI(16);

            // The resized list replaces the field, so the tree must be pointed at the new list
            // again.
            this.m_imlIcons = ControlScale.ResizeImageList(this.m_imlIcons, 16);

            this.m_tvwMacros.ImageList = this.m_imlIcons;
        }
    }
}
