using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using TalreLio.Core.Utils;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Summary for MacroSelector.
    /// </summary>
    public sealed class MacroSelector : UserControl
    {
        /// <summary>
        /// possible image indexes
        /// </summary>
        private const int ClosedFolder = 0, OpenFolder = 1;

        /// <summary>
        /// we need this, otherwise we can't load the type before
        /// the dialog is actually shown
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// image list for tree view
        /// </summary>
        private ImageList _imageList;

        /// <summary>
        /// tree-view with macro list
        /// </summary>
        private TreeView _treeView;

        /// <summary>
        /// textbox with description
        /// </summary>
        private ReadOnlyRichTextBox _macroDescription;

        /// <summary>
        /// handle used for resizing the tree view height
        /// </summary>
        private DragHandleSplitter _resizeHandle;

        /// <summary>
        /// container for the designer components
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Panel _treeViewPanel;
        private Label _horzSpacer;
        private Button _selectButton;
        private Panel _descriptionPanel;
        private Panel _macroNamePanel;
        private Label _separator;
        private Label _descriptionLabel;

        /// <summary>
        /// type which is used to contains the macro properties
        /// (i.e. project type)
        /// </summary>
        private System.Type _rootType;
        /// <summary>
        /// type name of the string class (used when using reflection)
        /// </summary>
        private const string STRING_TYPE_FULL_NAME = "System.String";

        /// <summary>
        /// index of the macro image in the image list
        /// </summary>
        private const int MACRO_IMAGE = 2;
        
        /// <summary>
        /// Creates a new macro selector.
        /// </summary>
        public MacroSelector()
        {
            // InitializeComponent must run first: InitializeUi replaces the image list it creates
            // and rebinds the tree to the new one.
            InitializeComponent();
            InitializeUi();
        }

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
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
        /// initializes the control components
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacroSelector));
            _imageList = new System.Windows.Forms.ImageList(components);
            _treeView = new System.Windows.Forms.TreeView();
            _treeViewPanel = new System.Windows.Forms.Panel();
            _descriptionPanel = new System.Windows.Forms.Panel();
            _macroDescription = new GhostDoc.Gui.ReadOnlyRichTextBox();
            _separator = new System.Windows.Forms.Label();
            _macroNamePanel = new System.Windows.Forms.Panel();
            _selectButton = new System.Windows.Forms.Button();
            _descriptionLabel = new System.Windows.Forms.Label();
            _horzSpacer = new System.Windows.Forms.Label();
            _resizeHandle = new GhostDoc.Gui.DragHandleSplitter();
            _treeViewPanel.SuspendLayout();
            _descriptionPanel.SuspendLayout();
            _macroNamePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // c_imlIcons
            // 
            _imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("c_imlIcons.ImageStream")));
            _imageList.TransparentColor = System.Drawing.Color.Lime;
            _imageList.Images.SetKeyName(ClosedFolder, "ClosedFolder.bmp");
            _imageList.Images.SetKeyName(OpenFolder, "OpenFolder.bmp");
            _imageList.Images.SetKeyName(MACRO_IMAGE, "Macro.bmp");
            // 
            // c_tvwMacros
            // 
            _treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            _treeView.ImageIndex = ClosedFolder;
            _treeView.ImageList = _imageList;
            _treeView.Location = new System.Drawing.Point(1, 1);
            _treeView.Name = "c_tvwMacros";
            _treeView.PathSeparator = ".";
            _treeView.SelectedImageIndex = ClosedFolder;
            _treeView.ShowLines = false;
            _treeView.Size = new System.Drawing.Size(242, 108);
            _treeView.TabIndex = 0;
            _treeView.AfterCollapse += new TreeViewEventHandler(OnTreeNodeCollapsed);
            _treeView.DoubleClick += new EventHandler(OnTreeViewDoubleClicked);
            _treeView.AfterSelect += new TreeViewEventHandler(OnTreeViewNodeSelected);
            _treeView.KeyPress += new KeyPressEventHandler(OnTreeViewKeyPressed);
            _treeView.AfterExpand += new TreeViewEventHandler(OnTreeNodeExpanded);
            // 
            // c_pnlMacros
            // 
            _treeViewPanel.BackColor = System.Drawing.SystemColors.Window;
            _treeViewPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            _treeViewPanel.Controls.Add(this._treeView);
            _treeViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _treeViewPanel.Location = new System.Drawing.Point(0, 0);
            _treeViewPanel.Name = "c_pnlMacros";
            _treeViewPanel.Padding = new System.Windows.Forms.Padding(1);
            _treeViewPanel.Size = new System.Drawing.Size(248, 114);
            _treeViewPanel.TabIndex = 3;
            // 
            // c_pnlDescription
            // 
            _descriptionPanel.Controls.Add(this._macroDescription);
            _descriptionPanel.Controls.Add(this._separator);
            _descriptionPanel.Controls.Add(this._macroNamePanel);
            _descriptionPanel.Controls.Add(_descriptionLabel);
            _descriptionPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            _descriptionPanel.Location = new System.Drawing.Point(0, 120);
            _descriptionPanel.Name = "c_pnlDescription";
            _descriptionPanel.Size = new System.Drawing.Size(248, 88);
            _descriptionPanel.TabIndex = 4;
            // 
            // c_rtfMacroDescription
            // 
            _macroDescription.BackColor = System.Drawing.SystemColors.Control;
            _macroDescription.Cursor = System.Windows.Forms.Cursors.Default;
            _macroDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            _macroDescription.Location = new System.Drawing.Point(0, 13);
            _macroDescription.Name = "c_rtfMacroDescription";
            _macroDescription.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            _macroDescription.Size = new System.Drawing.Size(167, 75);
            _macroDescription.TabIndex = 1;
            _macroDescription.Text = "";
            // 
            // c_lblHorzDivider
            // 
            _separator.BackColor = System.Drawing.Color.FromArgb(255, 128, 0);
            _separator.Dock = System.Windows.Forms.DockStyle.Right;
            _separator.Location = new System.Drawing.Point(167, 13);
            _separator.Name = "c_lblHorzDivider";
            _separator.Size = new System.Drawing.Size(6, 75);
            _separator.TabIndex = 3;
            // 
            // c_pnlMacroName
            // 
            _macroNamePanel.BackColor = System.Drawing.SystemColors.Control;
            _macroNamePanel.Controls.Add(this._selectButton);
            _macroNamePanel.Dock = System.Windows.Forms.DockStyle.Right;
            _macroNamePanel.Location = new System.Drawing.Point(173, 13);
            _macroNamePanel.Name = "c_pnlMacroName";
            _macroNamePanel.Size = new System.Drawing.Size(75, 75);
            _macroNamePanel.TabIndex = 2;
            // 
            // c_btnInsert
            // 
            _selectButton.BackColor = System.Drawing.SystemColors.Control;
            _selectButton.Dock = System.Windows.Forms.DockStyle.Top;
            _selectButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _selectButton.Location = new System.Drawing.Point(0, 0);
            _selectButton.Name = "c_btnInsert";
            _selectButton.Size = new System.Drawing.Size(75, 23);
            _selectButton.TabIndex = 1;
            _selectButton.Text = "&Insert";
            _selectButton.UseVisualStyleBackColor = true;
            _selectButton.Click += new System.EventHandler(OnMacroSelected);
            // 
            // c_lblDescription
            // 
            _descriptionLabel.AutoSize = true;
            _descriptionLabel.Dock = System.Windows.Forms.DockStyle.Top;
            _descriptionLabel.Location = new System.Drawing.Point(0, 0);
            _descriptionLabel.Name = "c_lblDescription";
            _descriptionLabel.Size = new System.Drawing.Size(63, 13);
            _descriptionLabel.TabIndex = 5;
            _descriptionLabel.Text = "Description:";
            // 
            // c_lblHorzSpacer
            // 
            _horzSpacer.Location = new System.Drawing.Point(0, 0);
            _horzSpacer.Name = "c_lblHorzSpacer";
            _horzSpacer.Size = new System.Drawing.Size(100, 23);
            _horzSpacer.TabIndex = 0;
            // 
            // c_splVertical
            // 
            _resizeHandle.Dock = System.Windows.Forms.DockStyle.Bottom;
            _resizeHandle.Location = new System.Drawing.Point(0, 114);
            _resizeHandle.Name = "c_splVertical";
            _resizeHandle.Size = new System.Drawing.Size(248, 6);
            _resizeHandle.TabIndex = 2;
            _resizeHandle.TabStop = false;
            // 
            // MacroSelector
            // 
            this.Controls.Add(this._treeViewPanel);
            this.Controls.Add(this._resizeHandle);
            this.Controls.Add(this._descriptionPanel);
            this.Name = "MacroSelector";
            this.Size = new System.Drawing.Size(248, 208);
            _treeViewPanel.ResumeLayout(false);
            _descriptionPanel.ResumeLayout(false);
            _descriptionPanel.PerformLayout();
            _macroNamePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// OnLoad handler.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnLoad(EventArgs e)
        {
            // RootType may be set before the control loads, when it only stores the type; the tree
            // is built here for that case.
            base.OnLoad(e);

            // if the root type has been set already then let's initialize the
            // tree now
            if (_rootType != null)
            {
                // With no root type set, the tree stays empty until RootType is assigned.
                PopulateTree();
            }

            // finish setting up the UI
            _separator.BackColor = BackColor;

            // finaly everything has been initialized
            _isLoaded = true;
        }

        /// <summary>
        /// Updates the tree.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event args.</param>
        private void OnTreeNodeCollapsed(object sender, TreeViewEventArgs e)
        {
            // Only nodes that can expand get this event, so macro leaves keep their macro image.
            e.Node.ImageIndex = ClosedFolder;
            e.Node.SelectedImageIndex = ClosedFolder;
        }

        /// <summary>
        /// Updates the tree.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event args.</param>
        private void OnTreeNodeExpanded(object sender, TreeViewEventArgs e)
        {
            // Open and closed folder images are swapped on both ImageIndex and SelectedImageIndex
            // so the icon doesn't change when the node is selected.
            e.Node.ImageIndex = OpenFolder;
            e.Node.SelectedImageIndex = OpenFolder;
        }

        /// <summary>
        /// Shows the macro description on every selection change.
        /// </summary>
        private void OnTreeViewNodeSelected(object sender, TreeViewEventArgs e)
        {
            // display the description on node selection
            string description = e.Node.Tag as string;
            // Nodes without a description leave the previous description on screen.
            if (description != null)
            {
                _macroDescription.Text = description;
            }

            // enable the OK button only for macros (leafs)
            _selectButton.Enabled = _treeView.SelectedNode.Nodes.Count == 0;
        }

        /// <summary>
        /// Handles a double-click on the tree view item.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Empty EventArgs.</param>
        private void OnTreeViewDoubleClicked(object sender, EventArgs e)
        {
            // A macro is any node without children; double-clicking a folder only toggles it.
            if (_treeView.SelectedNode != null)
            {
                if (_treeView.SelectedNode.Nodes.Count == 0)
                {
                    OnMacroSelected(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Handles a key on the tree view being pressed.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event args.</param>
        private void OnTreeViewKeyPressed(object sender, KeyPressEventArgs e)
        {
            // '\r' is the character Enter produces. Handled is set only when a macro fires, so
            // Enter on a folder keeps the tree's default handling.
            if (e.KeyChar == '\r')
            {
                if (_treeView.SelectedNode != null)
                {
                    if (_treeView.SelectedNode.Nodes.Count == 0)
                    {
                        OnMacroSelected(new EventArgs());
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the insert macro button click event.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Empty EventArgs.</param>
        private void OnMacroSelected(object sender, EventArgs e)
        {
            // The Insert button goes through the same leaf check as double-click and Enter before
            // raising MacroSelected.
            if (_treeView.SelectedNode != null)
            {
                if (_treeView.SelectedNode.Nodes.Count == 0)
                {
                    OnMacroSelected(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Populates the tree with the description of the exposed macros
        /// </summary>
        private void PopulateTree()
        {
            // BeginUpdate suppresses redraw while the tree is rebuilt. Clear drops the previous
            // type's nodes, so a new RootType fully replaces the tree.
            _treeView.BeginUpdate();
            _treeView.Nodes.Clear();

            // add macros which do not use the root object
            CreateMacroNode("End", "Specifies the place where the cursor will be located after the documentation has been generated.");
            CreateMacroNode("True", "The textual representation of the \"true\" keyword.");
            CreateMacroNode("False", "The textual representation of the \"false\" keyword.");
            CreateMacroNode("Null", "The textual representation of the \"null\" keyword.");
            CreateMacroNode("Rule", "The name of the rule that is generated the documentation (useful when trying to debug custom rules");
            CreateMacroNode("%VarName%", "The value of the environment variable <VarName>.");

            // add macros which use the root object
            if (_rootType != null)
            {
                AddNodesForType(_rootType);
            }
            // Sort orders every level alphabetically, so the fixed macros and the property nodes
            // end up mixed by name.
            _treeView.Sort();
            _treeView.EndUpdate();
        }

        /// <summary>
        /// creates a new macro node
        /// </summary>
        /// <param name="macroName">full macro name</param>
        /// <param name="description">description for the tooltip</param>
        private void CreateMacroNode(string macroName, string description)
        {
            // Both image indexes are set to the macro image so these nodes never show a folder
            // icon.
            TreeNode node = new TreeNode(macroName, MACRO_IMAGE, MACRO_IMAGE);
            node.Tag = description;
            int index = _treeView.Nodes.Add(node);
        }

        /// <summary>
        /// adds the properties of the specified type as tree view nodes
        /// </summary>
        /// <param name="type">type to add properties for</param>
        private void AddNodesForType(Type type)
        {
            AddNodesForType(null, type);
        }

        /// <summary>
        /// adds the properties of the specified type to the specified tree node
        /// </summary>
        /// <param name="parent">parent node</param>
        /// <param name="type">type to add properties for</param>
        private void AddNodesForType(TreeNode parent, Type type)
        {
            // Only public instance properties are considered. Inherited attributes count because
            // of the true flag.
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo property in properties)
            {
                // only add properties which are discoverable
                DiscoverableAttribute[] propertyAttributes = property.GetCustomAttributes(typeof(DiscoverableAttribute), true) as DiscoverableAttribute[];
                // A property without the Discoverable attribute is skipped along with its whole
                // subtree.
                if (propertyAttributes == null || propertyAttributes.Length == 0)
                {
                    continue;
                }

                TreeNode node;
                if (parent == null)
                {
                    // Top-level properties sit beside the fixed macros.
                    node = _treeView.Nodes.Add(property.Name);
                }
                else
                {
                    node = parent.Nodes.Add(property.Name);
                }

                // show property description as tooltip
                DescriptionAttribute[] descriptionAttributes = property.GetCustomAttributes(typeof(DescriptionAttribute), true) as DescriptionAttribute[];
                if (descriptionAttributes != null && descriptionAttributes.Length != 0)
                {
                    node.Tag = descriptionAttributes[0].Description;
                }

                // recursively call AddNodesForType if this is not a simple type
                if (property.PropertyType.FullName == STRING_TYPE_FULL_NAME)
                {
                    node.ImageIndex = MACRO_IMAGE;
                    node.SelectedImageIndex = MACRO_IMAGE;
                }
                else
                {
                    AddNodesForType(node, property.PropertyType);
                }
            }
        }

        /// <summary>
        /// Event fired when a macro has been selected.
        /// </summary>
        public event EventHandler MacroSelected;

        /// <summary>
        /// Fires the MacroSelected event.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected void OnMacroSelected(EventArgs e)
        {
            // With no subscribers nothing is raised.
            if (MacroSelected != null)
            {
                MacroSelected(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the root type of the tree.
        /// </summary>
        /// <value>Root type.</value>
        [DefaultValue(null), Browsable(false)]
        public System.Type RootType
        {
            get
            {
                return _rootType;
            }

            set 
            {
                _rootType = value;

                // Before load only the type is stored; OnLoad builds the tree.
                if (_isLoaded)
                {
                    PopulateTree();
                }
            }
        }

        /// <summary>
        /// selected macro
        /// </summary>
        [Browsable(false)]
        public string SelectedMacro
        {
            get
            {
                // Folder nodes are not macros and yield null.
                if (_treeView.SelectedNode.Nodes.Count != 0)
                {
                    return null;
                }

                // FullPath joins node texts with the "." PathSeparator, e.g. "$(End)" or
                // "$(Project.Name)".
                return "$(" + _treeView.SelectedNode.FullPath + ")";
            }
        }

        /// <summary>
        /// height of the description area
        /// </summary>
        [Description("Height of the description area")]
        public int DescriptionHeight
        {
            get
            {
                // The description panel is docked at the bottom and the tree panel fills the rest,
                // so this height also sets how much space the tree gets.
                return _descriptionPanel.Height;
            }
            set
            {
                _descriptionPanel.Height = value;
            }
        }

        /// <summary>
        /// Initializes the UI.
        /// </summary>
        private void InitializeUi()
        {
            // Row height and image list are scaled from the same 16-pixel base so the icons fit
            // the rows.
            _treeView.ItemHeight = ControlScale.DPI(16);
            _imageList = ControlScale.ResizeImageList(_imageList, 16);
            // The tree still holds the old image list, so the resized one must be assigned again.
            _treeView.ImageList = _imageList;
        }
    }
}
