#region Using Directives

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalreLio.Util.Resources;

#endregion Using Directives

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    ///   A tree that displays the rules for a <see cref = "RuleConfiguration" />.
    /// </summary>
    public sealed class RuleTree : UserControl
    {
        /// <summary>
        ///   The index of the image that represents a closed folder icon.
        /// </summary>
        private const int ClosedFolderImageIndex = 0;

        /// <summary>
        ///   The index of the image that represents a open folder icon.
        /// </summary>
        private const int OpenFolderImageIndex = 1;

        /// <summary>
        ///   The index of the image that represents a rule icon.
        /// </summary>
        private const int DefaultRuleImageIndex = 2;

        #region Fields

        /// <summary>
        ///   The grayed out color for checkbox texts.
        /// </summary>
        private static readonly Color grayColor = SystemColors.ControlDarkDark;

        /// <summary>
        ///   A collection of all images.
        /// </summary>
        private ImageList imageList;

        /// <summary>
        ///   A collection of all components.
        /// </summary>
        private IContainer components;

        /// <summary>
        ///   Indicates if <see cref = "OnLoad" /> has already been invoked.
        /// </summary>
        private bool initialized;

        private Panel c_pnlControls;
        private Infragistics.Win.Misc.UltraButton expandAllButton;
        private Infragistics.Win.Misc.UltraButton collapseAllButton;
        private CheckBoxTreeView c_tvwRules;
        private Panel c_pnlRules;
        private Panel c_pnlButtons;
        private Button cmdBtnAdd;
        private Button cmdBtnRemove;
        private Label c_lblAddDivider;
        private Label c_lblRemoveDivider;
        private Button cmdBtnEdit;
        private Label c_lblEditDivider;
        private Button cmdBtnMoveUp;
        private Label c_lblMoveUpDivider;
        private ContextMenu c_mnuContext;
        private MenuItem mnuCtxAdd;
        private MenuItem mnuCtxRemove;
        private MenuItem mnuCtxEdit;
        private MenuItem mnuCtxMoveUp;
        private MenuItem mnuCtxMoveDown;
        private MenuItem mnuCtxSeparator2;
        private MenuItem mnuCtxSeparator1;
        private Button cmdBtnMoveDown;
        private Label libraryLabelTopDivider;
        private Label libraryLabel;
        private Label libraryLabelBottomDivider;
        private Button cmdBtnExport;
        private Label c_lblExportDivider;
        private Button cmdBtnImport;

        #region Properties

        /// <summary>
        ///   A mapping from icon names to images.
        /// </summary>
        private readonly HybridDictionary imageMap =
            new HybridDictionary();

        /// <summary>
        ///   A configuration whose settings are to be displayed.
        /// </summary>
        private RuleConfiguration configuration;

        /// <summary>
        ///   The selected rule.
        /// </summary>
        private Rule selectedRule;

        /// <summary>
        ///   The tree node that is currently selected.
        /// </summary>
        private TreeNode selectedNode;

        /// <summary>
        ///   An event that occurs whenever a new rule should be added to the configuration.
        /// </summary>
        public event RuleTreeEventHandler AddingRule;

        /// <summary>
        ///   An event that occurs whenever a rule should be edited.
        /// </summary>
        public event RuleTreeEventHandler EditingRule;

        /// <summary>
        ///   An event that occurs whenever a rule is about to be removed.
        /// </summary>
        public event RuleTreeCancelEventHandler RemovingRule;

        /// <summary>
        ///   An event that occurs whenever a rule has been moved.
        /// </summary>
        public event RuleTreeEventHandler RuleMoved;

        #endregion Properties

        #endregion Fields

        #region Methods

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref = "RuleTree" /> class.
        /// </summary>
        public RuleTree()
        {
            InitializeComponent();

            // The three images are added in this order so that their positions match
            // ClosedFolderImageIndex, OpenFolderImageIndex and DefaultRuleImageIndex. Lime pixels
            // are treated as transparent.
            var closedFolderImageIndex = imageList.Images.Add(
                Properties.Resources.ClosedFolder, Color.Lime);

            var openFolderImageIndex = imageList.Images.Add(
                Properties.Resources.OpenFolder, Color.Lime);

            var ruleImageIndex = imageList.Images.Add(
                Properties.Resources.Rule, Color.Lime);

            // Add starts disabled. UpdateCommands never changes it, so both the Insert key and the
            // Add menu item do nothing while it stays off.
            cmdBtnAdd.Enabled = false;
            mnuCtxAdd.Enabled = false;

            ResizeComponent();
        }

        #endregion Constructors

        /// <summary>
        /// Gets the tree view width.
        /// </summary>
        /// <value>The width of the tree view.</value>
        public int TreeViewWidth
        {
            get
            {
                return c_tvwRules.Size.Width;
            }
        }

        /// <summary>
        ///   Gets or sets the configuration whose rules are displayed.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        public RuleConfiguration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                configuration = value;

                // Before OnLoad the value is only stored and the tree is built in OnLoad. After
                // OnLoad every assignment rebuilds the whole tree at once.
                if (initialized)
                {
                    InitializeTree();
                }
            }
        }

        /// <summary>
        ///   Creates and lays out the child controls.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            imageList = new ImageList(components);
            c_tvwRules = new CheckBoxTreeView();
            c_mnuContext = new ContextMenu();
            mnuCtxAdd = new MenuItem();
            mnuCtxEdit = new MenuItem();
            mnuCtxSeparator1 = new MenuItem();
            mnuCtxRemove = new MenuItem();
            mnuCtxSeparator2 = new MenuItem();
            mnuCtxMoveUp = new MenuItem();
            mnuCtxMoveDown = new MenuItem();
            c_pnlRules = new Panel();
            c_pnlControls = new Panel();
            collapseAllButton = new Infragistics.Win.Misc.UltraButton();
            expandAllButton = new Infragistics.Win.Misc.UltraButton();
            c_pnlButtons = new Panel();
            cmdBtnMoveDown = new Button();
            c_lblMoveUpDivider = new Label();
            cmdBtnMoveUp = new Button();
            c_lblRemoveDivider = new Label();
            cmdBtnRemove = new Button();
            c_lblEditDivider = new Label();
            cmdBtnEdit = new Button();
            c_lblAddDivider = new Label();
            cmdBtnAdd = new Button();
            libraryLabel = new Label();
            cmdBtnExport = new Button();
            libraryLabelBottomDivider = new Label();
            libraryLabelTopDivider = new Label();
            c_lblExportDivider = new Label();
            cmdBtnImport = new Button();
            c_pnlRules.SuspendLayout();
            c_pnlControls.SuspendLayout();
            c_pnlButtons.SuspendLayout();
            this.SuspendLayout();

            // imageList
            imageList.ColorDepth = ColorDepth.Depth24Bit;
            imageList.ImageSize = new Size(16, 16);
            imageList.TransparentColor = Color.Lime;

            // c_tvwRules
            c_tvwRules.BorderStyle = BorderStyle.None;
            c_tvwRules.ContextMenu = c_mnuContext;
            c_tvwRules.Dock = DockStyle.Fill;
            c_tvwRules.HideSelection = false;
            c_tvwRules.ImageIndex = 0;
            c_tvwRules.ImageList = imageList;
            c_tvwRules.Location = new Point(1, 1);
            c_tvwRules.Name = "c_tvwRules";
            c_tvwRules.SelectedImageIndex = 0;
            c_tvwRules.ShowLines = false;
            c_tvwRules.Size = new Size(163, 186);
            c_tvwRules.TabIndex = 0;
            c_tvwRules.AfterCollapse += new TreeViewEventHandler(OnAfterCollapse);
            c_tvwRules.DoubleClick += new EventHandler(OnTreeDoubleClick);
            c_tvwRules.AfterSelect += new TreeViewEventHandler(OnAfterSelect);
            c_tvwRules.KeyDown += new KeyEventHandler(OnTreeKeyDown);
            c_tvwRules.AfterExpand += new TreeViewEventHandler(OnAfterExpand);
            c_tvwRules.MouseDown += new MouseEventHandler(OnTreeMouseDown);

            // c_mnuContext
            c_mnuContext.MenuItems.AddRange(new MenuItem[]
            {
                mnuCtxAdd,
                mnuCtxEdit,
                mnuCtxSeparator1,
                mnuCtxRemove,
                mnuCtxSeparator2,
                mnuCtxMoveUp,
                mnuCtxMoveDown
            });

            // mnuCtxAdd
            mnuCtxAdd.Index = 0;
            mnuCtxAdd.Text = "Add";
            mnuCtxAdd.Click += new EventHandler(OnAddClick);

            // mnuCtxEdit
            mnuCtxEdit.Index = 1;
            mnuCtxEdit.Text = "Edit";
            mnuCtxEdit.Click += new EventHandler(OnEditClick);

            // mnuCtxSeparator1
            mnuCtxSeparator1.Index = 2;
            mnuCtxSeparator1.Text = "-";

            // mnuCtxRemove
            mnuCtxRemove.Index = 3;
            mnuCtxRemove.Text = "Remove";
            mnuCtxRemove.Click += new EventHandler(OnRemoveClick);

            // mnuCtxSeparator2
            mnuCtxSeparator2.Index = 4;
            mnuCtxSeparator2.Text = "-";

            // mnuCtxMoveUp
            mnuCtxMoveUp.Index = 5;
            mnuCtxMoveUp.Text = "Move up";
            mnuCtxMoveUp.Click += new EventHandler(OnMoveUpClick);

            // mnuCtxMoveDown
            mnuCtxMoveDown.Index = 6;
            mnuCtxMoveDown.Text = "Move down";
            mnuCtxMoveDown.Click += new EventHandler(OnMoveDownClick);

            // c_pnlRules
            c_pnlRules.BorderStyle = BorderStyle.Fixed3D;
            c_pnlRules.Controls.Add(c_tvwRules);
            c_pnlRules.Dock = DockStyle.Fill;
            c_pnlRules.Location = new Point(0, 0);
            c_pnlRules.Name = "c_pnlRules";
            c_pnlRules.Padding = new Padding(1);
            c_pnlRules.Size = new Size(169, 192);
            c_pnlRules.TabIndex = 3;

            // c_pnlControls
            c_pnlControls.BackColor = Color.Transparent;
            c_pnlControls.Controls.Add(collapseAllButton);
            c_pnlControls.Controls.Add(expandAllButton);
            c_pnlControls.Dock = DockStyle.Bottom;
            c_pnlControls.Location = new Point(0, 192);
            c_pnlControls.Name = "c_pnlControls";
            c_pnlControls.Size = new Size(248, 28);
            c_pnlControls.TabIndex = 4;

            // collapseAllButton
            collapseAllButton.BackColor = Color.Transparent;
            collapseAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            collapseAllButton.Text = "&Collapse all";
            collapseAllButton.Location = new Point(85, 6);
            collapseAllButton.Name = "CollapseAllButton";
            collapseAllButton.Size = new Size(80, 23);
            collapseAllButton.TabIndex = 1;
            collapseAllButton.Click += new EventHandler(OnCollapseAllClick);
            collapseAllButton.Visible = false;

            // expandAllButton
            expandAllButton.BackColor = Color.Transparent;
            expandAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            expandAllButton.Text = "&Expand all";
            expandAllButton.Location = new Point(0, 6);
            expandAllButton.Name = "ExpandAllButton";
            expandAllButton.Size = new Size(80, 23);
            expandAllButton.TabIndex = 0;
            expandAllButton.Click += new EventHandler(OnExpandAllClick);
            expandAllButton.Visible = false;

            // c_pnlButtons
            c_pnlButtons.BackColor = Color.Transparent;
            c_pnlButtons.Controls.Add(cmdBtnImport);
            c_pnlButtons.Controls.Add(c_lblExportDivider);
            c_pnlButtons.Controls.Add(cmdBtnExport);
            c_pnlButtons.Controls.Add(libraryLabelBottomDivider);
            c_pnlButtons.Controls.Add(libraryLabel);
            c_pnlButtons.Controls.Add(libraryLabelTopDivider);
            c_pnlButtons.Controls.Add(cmdBtnMoveDown);
            c_pnlButtons.Controls.Add(c_lblMoveUpDivider);
            c_pnlButtons.Controls.Add(cmdBtnMoveUp);
            c_pnlButtons.Controls.Add(c_lblRemoveDivider);
            c_pnlButtons.Controls.Add(cmdBtnRemove);
            c_pnlButtons.Controls.Add(c_lblEditDivider);
            c_pnlButtons.Controls.Add(cmdBtnEdit);
            c_pnlButtons.Controls.Add(c_lblAddDivider);
            c_pnlButtons.Controls.Add(cmdBtnAdd);
            c_pnlButtons.Dock = DockStyle.Right;
            c_pnlButtons.Location = new Point(169, 0);
            c_pnlButtons.Name = "c_pnlButtons";
            c_pnlButtons.Padding = new Padding(4, 0, 0, 0);
            c_pnlButtons.Size = new Size(79, 192);
            c_pnlButtons.TabIndex = 5;

            // libraryLabelTopDivider
            libraryLabelTopDivider.Dock = DockStyle.Top;
            libraryLabelTopDivider.Location = new Point(4, 77);
            libraryLabelTopDivider.Name = "LibraryLabelTopDivider";
            libraryLabelTopDivider.Size = new Size(75, 16);
            libraryLabelTopDivider.TabIndex = 3;

            // libraryLabel
            libraryLabel.AutoSize = true;
            libraryLabel.Dock = DockStyle.Top;
            libraryLabel.Location = new Point(4, 258);
            libraryLabel.Name = "LibraryLabel";
            libraryLabel.Size = new Size(75, 25);
            libraryLabel.TabIndex = 4;
            libraryLabel.Text = "Library:";

            // libraryLabelBottomDivider
            libraryLabelBottomDivider.Dock = DockStyle.Top;
            libraryLabelBottomDivider.Location = new Point(4, 77);
            libraryLabelBottomDivider.Name = "LibraryLabelBottomDivider";
            libraryLabelBottomDivider.Size = new Size(75, 6);
            libraryLabelBottomDivider.TabIndex = 3;

            // cmdBtnExport
            cmdBtnExport.Dock = DockStyle.Top;
            cmdBtnExport.Enabled = true;
            cmdBtnExport.FlatStyle = FlatStyle.System;
            cmdBtnExport.Location = new Point(4, 286);
            cmdBtnExport.Name = "c_btnExport";
            cmdBtnExport.Size = new Size(75, 23);
            cmdBtnExport.TabIndex = 4;
            cmdBtnExport.Text = "Save...";
            cmdBtnExport.UseVisualStyleBackColor = true;
            cmdBtnExport.Click += new EventHandler(OnExportClick);

            // c_lblExportDivider
            c_lblExportDivider.Dock = DockStyle.Top;
            c_lblExportDivider.Location = new Point(4, 77);
            c_lblExportDivider.Name = "c_lblExportDivider";
            c_lblExportDivider.Size = new Size(75, 4);
            c_lblExportDivider.TabIndex = 3;

            // cmdBtnImport
            cmdBtnImport.Dock = DockStyle.Top;
            cmdBtnImport.FlatStyle = FlatStyle.System;
            cmdBtnImport.Location = new Point(4, 313);
            cmdBtnImport.Name = "c_btnImport";
            cmdBtnImport.Size = new Size(75, 23);
            cmdBtnImport.TabIndex = 5;
            cmdBtnImport.Text = "Load...";
            cmdBtnImport.UseVisualStyleBackColor = true;
            cmdBtnImport.Click += new EventHandler(OnImportClick);

            // cmdBtnMoveDown
            cmdBtnMoveDown.Dock = DockStyle.Top;
            cmdBtnMoveDown.Enabled = false;
            cmdBtnMoveDown.FlatStyle = FlatStyle.System;
            cmdBtnMoveDown.Location = new Point(4, 108);
            cmdBtnMoveDown.Name = "c_btnMoveDown";
            cmdBtnMoveDown.Size = new Size(75, 23);
            cmdBtnMoveDown.TabIndex = 4;
            cmdBtnMoveDown.Text = "Move down";
            cmdBtnMoveDown.UseVisualStyleBackColor = true;
            cmdBtnMoveDown.Click += new EventHandler(OnMoveDownClick);
            cmdBtnMoveDown.Visible = false;

            // c_lblMoveUpDivider
            c_lblMoveUpDivider.Dock = DockStyle.Top;
            c_lblMoveUpDivider.Location = new Point(4, 104);
            c_lblMoveUpDivider.Name = "c_lblMoveUpDivider";
            c_lblMoveUpDivider.Size = new Size(75, 4);
            c_lblMoveUpDivider.TabIndex = 7;
            c_lblMoveUpDivider.Visible = false;

            // cmdBtnMoveUp
            cmdBtnMoveUp.Dock = DockStyle.Top;
            cmdBtnMoveUp.Enabled = false;
            cmdBtnMoveUp.FlatStyle = FlatStyle.System;
            cmdBtnMoveUp.Location = new Point(4, 81);
            cmdBtnMoveUp.Name = "c_btnMoveUp";
            cmdBtnMoveUp.Size = new Size(75, 23);
            cmdBtnMoveUp.TabIndex = 3;
            cmdBtnMoveUp.Text = "Move up";
            cmdBtnMoveUp.UseVisualStyleBackColor = true;
            cmdBtnMoveUp.Click += new EventHandler(OnMoveUpClick);
            cmdBtnMoveUp.Visible = false;

            // c_lblRemoveDivider
            c_lblRemoveDivider.Dock = DockStyle.Top;
            c_lblRemoveDivider.Location = new Point(4, 77);
            c_lblRemoveDivider.Name = "c_lblRemoveDivider";
            c_lblRemoveDivider.Size = new Size(75, 4);
            c_lblRemoveDivider.TabIndex = 3;
            c_lblRemoveDivider.Visible = false;

            // cmdBtnRemove
            cmdBtnRemove.Dock = DockStyle.Top;
            cmdBtnRemove.Enabled = false;
            cmdBtnRemove.FlatStyle = FlatStyle.System;
            cmdBtnRemove.Location = new Point(4, 54);
            cmdBtnRemove.Name = "c_btnRemove";
            cmdBtnRemove.Size = new Size(75, 23);
            cmdBtnRemove.TabIndex = 2;
            cmdBtnRemove.Text = "Remove";
            cmdBtnRemove.UseVisualStyleBackColor = true;
            cmdBtnRemove.Click += new EventHandler(OnRemoveClick);
            cmdBtnRemove.Visible = false;

            // c_lblEditDivider
            c_lblEditDivider.Dock = DockStyle.Top;
            c_lblEditDivider.Location = new Point(4, 50);
            c_lblEditDivider.Name = "c_lblEditDivider";
            c_lblEditDivider.Size = new Size(75, 4);
            c_lblEditDivider.TabIndex = 5;

            // cmdBtnEdit
            cmdBtnEdit.Dock = DockStyle.Top;
            cmdBtnEdit.Enabled = false;
            cmdBtnEdit.FlatStyle = FlatStyle.System;
            cmdBtnEdit.Location = new Point(4, 27);
            cmdBtnEdit.Name = "c_btnEdit";
            cmdBtnEdit.Size = new Size(75, 23);
            cmdBtnEdit.TabIndex = 1;
            cmdBtnEdit.Text = "Edit...";
            cmdBtnEdit.UseVisualStyleBackColor = true;
            cmdBtnEdit.Click += new EventHandler(OnEditClick);
            cmdBtnEdit.Location = new Point(4, 0);

            // c_lblAddDivider
            c_lblAddDivider.Dock = DockStyle.Top;
            c_lblAddDivider.Location = new Point(4, 23);
            c_lblAddDivider.Name = "c_lblAddDivider";
            c_lblAddDivider.Size = new Size(75, 4);
            c_lblAddDivider.TabIndex = 2;
            c_lblAddDivider.Visible = false;

            // cmdBtnAdd
            cmdBtnAdd.Dock = DockStyle.Top;
            cmdBtnAdd.Enabled = false;
            cmdBtnAdd.FlatStyle = FlatStyle.System;
            cmdBtnAdd.Location = new Point(4, 0);
            cmdBtnAdd.Name = "c_btnAdd";
            cmdBtnAdd.Size = new Size(75, 23);
            cmdBtnAdd.TabIndex = 0;
            cmdBtnAdd.Text = "Add...";
            cmdBtnAdd.UseVisualStyleBackColor = true;
            cmdBtnAdd.Click += new EventHandler(OnAddClick);
            cmdBtnAdd.Visible = false;

            // RuleTree
            this.BackColor = Color.Transparent;
            this.Controls.Add(c_pnlRules);
            this.Controls.Add(c_pnlButtons);
            this.Controls.Add(c_pnlControls);
            this.Name = "RuleTree";
            this.Size = new Size(248, 208);
            this.Click += new EventHandler(OnExpandAllClick);
            c_pnlRules.ResumeLayout(false);
            c_pnlControls.ResumeLayout(false);
            c_pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        ///   Releases the resources used by the control.
        /// </summary>
        /// <param name = "disposing">Indicates if the object is beeing disposed.</param>
        protected override
        void Dispose(
            bool disposing)
        {
            if (disposing)
            {
                // cleanup code
                if (components != null)
                {
                    // components owns the ImageList created in InitializeComponent.
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (configuration != null)
            {
                InitializeTree();
            }

            // This is set after the first build so that the Configuration setter does not build
            // the tree a second time during loading.
            initialized = true;
        }

        /// <summary>
        ///   Initializes the tree.
        /// </summary>
        private
        void InitializeTree()
        {
            c_tvwRules.BeginUpdate();
            c_tvwRules.Nodes.Clear();
            // CheckBoxes is turned on before any node is added. Each CategoryNode then goes
            // through WndProc, which removes its check box.
            c_tvwRules.CheckBoxes = true;

            CategoryNode category = null;

            category = new CategoryNode("Files");
            var filesCategory = c_tvwRules.Nodes.Add(category);
            // Every rule node is labelled with its category's template caption instead of
            // RuleDisplayText. The order of the categories here is the fixed order shown to the
            // user.
            UpdateCategory(category, configuration.FileRules, "File Header Template");

            category = new CategoryNode("Namespaces");
            var namespaceCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.NamespaceRules, "Namespace Template");

            category = new CategoryNode("Classes");
            var classCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.ClassRules, "Class Template");

            category = new CategoryNode("Interfaces");
            var interfaceCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.InterfaceRules, "Interface Template");

            category = new CategoryNode("Structs");
            var structCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.StructRules, "Struct Template");

            category = new CategoryNode("Enums");
            var enumCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.EnumRules, "Enum Template");

            category = new CategoryNode("Delegates");
            var delegateCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.DelegateRules, "Delegate Template");

            category = new CategoryNode("Fields");
            var fieldCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.FieldRules, "Field Template");

            category = new CategoryNode("Events");
            var eventCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.EventRules, "Event Template");

            category = new CategoryNode("Properties");
            var propertyCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.PropertyRules, "Property Template");

            category = new CategoryNode("Indexers");
            var indexerCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.IndexerRules, "Indexer Template");

            category = new CategoryNode("Constructors");
            var ctorCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.ConstructorRules, "Constructor Template");

            category = new CategoryNode("Methods");
            var methodCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.MethodRules, "Method Template");

            category = new CategoryNode("JavaScript Variables");
            var jsVariableCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.JavaScriptVarialbeRules, "JavaScript Variable Template");

            category = new CategoryNode("JavaScript Functions");
            var jsFunctionCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.JavaScriptFunctionRules, "JavaScript Function Template");

            category = new CategoryNode("TypeScript Classes");
            var tsClassCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptClassRules, "TypeScript Class Template");

            category = new CategoryNode("TypeScript Interfaces");
            var tsInterfaceCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptInterfaceRules, "TypeScript Interface Template");

            category = new CategoryNode("TypeScript Enums");
            var tsEnumCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptEnumRules, "TypeScript Enum Template");

            category = new CategoryNode("TypeScript Member Variables");
            var tsMemberVariableCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptMemberVariableRules, "TypeScript Member Variables Template");

            category = new CategoryNode("TypeScript Properties");
            var tsPropertyCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptPropertyRules, "TypeScript Property Template");

            category = new CategoryNode("TypeScript Indexers");
            var tsIndexerCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptIndexerRules, "TypeScript Indexer Template");

            category = new CategoryNode("TypeScript Constructors");
            var tsConstructorCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptConstructorRules, "TypeScript Constructor Template");

            category = new CategoryNode("TypeScript Methods");
            var tsMethodCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptMethodRules, "TypeScript Method Template");

            category = new CategoryNode("TypeScript Variables");
            var tsVariableCategory = c_tvwRules.Nodes.Add(category);
            UpdateCategory(category, configuration.TypeScriptVariableRules, "TypeScript Variable Template");

            // Expanding everything would leave the view scrolled down, so the first category is
            // brought back into view before painting resumes.
            c_tvwRules.ExpandAll();
            c_tvwRules.Nodes[0].EnsureVisible();
            c_tvwRules.EndUpdate();
        }

        /// <summary>
        ///   Updates the enabled status of all command buttons.
        /// </summary>
        private
        void UpdateCommands()
        {
            // selectedRule is null whenever a category node is selected, because OnAfterSelect
            // casts Tag to Rule. So every command is disabled on category nodes.
            var hasSelectedNode = selectedRule != null;

            cmdBtnEdit.Enabled = hasSelectedNode;
            mnuCtxEdit.Enabled = hasSelectedNode;

            if (hasSelectedNode)
            {
                var rules = configuration.GetRules(selectedRule.Category);
                var index = rules.IndexOf(selectedRule);
                // In every category the last rule can never be removed or moved. Example: with 4
                // rules, indexes 0 to 2 can be removed, 1 and 2 can move up, and 0 and 1 can move
                // down.
                var enableRemove = index < rules.Count - 1;

                cmdBtnRemove.Enabled = enableRemove;
                mnuCtxRemove.Enabled = enableRemove;
                // Moving up also requires that the rule is not last. This mirrors the guard in
                // HandleMoveUpClick.
                cmdBtnMoveUp.Enabled = index > 0 && enableRemove;
                mnuCtxMoveUp.Enabled = index > 0 && enableRemove;
                // Count - 2 keeps the second-to-last rule from swapping with the last one. This
                // matches the guard in HandleMoveDownClick.
                cmdBtnMoveDown.Enabled = index < (rules.Count - 2);
                mnuCtxMoveDown.Enabled = index < (rules.Count - 2);
            }
            else
            {
                cmdBtnRemove.Enabled = false;
                mnuCtxRemove.Enabled = false;
                cmdBtnMoveUp.Enabled = false;
                mnuCtxMoveUp.Enabled = false;
                cmdBtnMoveDown.Enabled = false;
                mnuCtxMoveDown.Enabled = false;
            }
        }

        /// <summary>
        ///   Gets the index of the image that represents a rule, loading its icon if necessary.
        /// </summary>
        /// <param name = "rule">The rule.</param>
        /// <returns>The index of the image in the image list.</returns>
        private
        int GetImageIndex(
            Rule rule)
        {
            // Rules without an icon name share the built-in rule image.
            if (rule.IconName == null)
            {
                return DefaultRuleImageIndex;
            }

            // Icons are loaded once per icon name and then reused from imageMap. A missing key
            // yields null, which is why the null check comes before the cast.
            var cachedIndex = imageMap[rule.IconName];

            if (cachedIndex != null)
            {
                return (int)cachedIndex;
            }

            var image = EmbeddedResources.GetImage(rule.GetType().Assembly, rule.IconName);
            // Images.Add appends to the end, so the count taken before the call is the index the
            // new image receives.
            var index = imageList.Images.Count;
            imageList.Images.Add(image);
            imageMap.Add(rule.IconName, index);

            return index;
        }

        /// <summary>
        ///   Creates a tree node for a rule.
        /// </summary>
        /// <param name = "rule">The rule.</param>
        /// <returns>The new <see cref = "TreeNode" />.</returns>
        private
        TreeNode CreateRuleNode(
            Rule rule)
        {
            // The node keeps a reference to its Rule in Tag. OnAfterSelect and OnAfterCheck read
            // it back from there, and nodes whose Tag is not a Rule are treated as categories.
            var node = new TreeNode(rule.RuleDisplayText) { Tag = rule };
            node.ImageIndex = GetImageIndex(rule);
            node.SelectedImageIndex = node.ImageIndex;

            return node;
        }

        /// <summary>
        ///   Creates a tree node for a rule with the specified text.
        /// </summary>
        /// <param name = "rule">The rule.</param>
        /// <param name = "text">The text of the node.</param>
        /// <returns>The new <see cref = "TreeNode" />.</returns>
        private
        TreeNode CreateRuleNode(
            Rule rule,
            string text)
        {
            var node = new TreeNode(text) { Tag = rule };
            node.ImageIndex = GetImageIndex(rule);
            node.SelectedImageIndex = node.ImageIndex;

            return node;
        }

        /// <summary>
        ///   Updates a rule category.
        /// </summary>
        /// <param name = "node">The category's <see cref = "TreeNode" />.</param>
        /// <param name = "rules">A collection of <see cref = "Rule" /> objects.</param>
        private
        void UpdateCategory(
            TreeNode node,
            RuleCollection rules)
        {
            node.Nodes.Clear();

            foreach (Rule rule in rules)
            {
                var child = CreateRuleNode(rule);

                if (rule.Enabled)
                {
                    child.Checked = true;
                }

                node.Nodes.Add(child);
            }
        }

        /// <summary>
        ///   Updates a rule category.
        /// </summary>
        /// <param name = "node">The category's <see cref = "TreeNode" />.</param>
        /// <param name = "rules">A collection of <see cref = "Rule" /> objects.</param>
        /// <param name="extraText">Additional text</param>
        private
        void UpdateCategory(
            TreeNode node,
            RuleCollection rules,
            string extraText)
        {
            node.Nodes.Clear();

            foreach (Rule rule in rules)
            {
                var child = CreateRuleNode(rule, extraText);

                if (rule.Enabled)
                {
                    child.Checked = true;
                }

                // A node that is not checked is drawn gray from the start, matching what
                // OnAfterCheck does on later changes.
                child.ForeColor = child.Checked ? Color.Black : grayColor;
                node.Nodes.Add(child);
            }
        }

        /// <summary>
        ///   Handles Add click event.
        /// </summary>
        private
        void HandleAddClick()
        {
            if (AddingRule == null)
            {
                return;
            }

            if (selectedRule == null)
            {
                // Setting SelectedNode raises AfterSelect synchronously. That sets selectedRule to
                // the category's first rule before it is read on the next line, so the new rule
                // goes in front of that rule.
                c_tvwRules.SelectedNode = c_tvwRules.SelectedNode.Nodes[0];
            }

            var rules = configuration.GetRules(selectedRule.Category);
            var index = rules.IndexOf(selectedRule);

            var addEventArgs = new RuleTreeEventArgs(selectedRule.Category);
            // A handler supplies the new rule through addEventArgs.Rule. If it leaves it null,
            // nothing is inserted and only the commands are refreshed.
            AddingRule(this, addEventArgs);

            var rule = addEventArgs.Rule;

            if (rule != null)
            {
                // The rule is inserted before the selected rule, and the node goes in at the same
                // index under the same parent. This keeps tree order and collection order equal.
                // It also means an added rule never lands after the last rule.
                rules.Insert(index, rule);

                var node = CreateRuleNode(rule);
                c_tvwRules.SelectedNode.Parent.Nodes.Insert(index, node);

                c_tvwRules.SelectedNode = node;
            }

            UpdateCommands();
        }

        /// <summary>
        ///   Handles Remove click event.
        /// </summary>
        private
        void HandleRemoveClick()
        {
            if (selectedRule == null)
            {
                return;
            }

            var rules = configuration.GetRules(selectedRule.Category);

            var removeEventArgs = new RuleTreeCancelEventArgs(selectedRule);

            if (RemovingRule != null)
            {
                RemovingRule(this, removeEventArgs);
            }

            // A RemovingRule handler can cancel the removal. In that case neither the collection
            // nor the tree is changed.
            if (removeEventArgs.Cancel)
            {
                return;
            }

            // The rule is removed from the collection before its node. Both removals rely on the
            // selected node being the node of selectedRule.
            rules.Remove(selectedRule);
            c_tvwRules.SelectedNode.Remove();

            UpdateCommands();
        }

        /// <summary>
        ///   Handles Edit click event.
        /// </summary>
        private
        void HandleEditClick()
        {
            try
            {
                if ((selectedRule == null) || (EditingRule == null))
                {
                    return;
                }

                var name = selectedRule.RuleDisplayText;

                // perform default editing
                EditingRule(this, new RuleTreeEventArgs(selectedRule));

                // The node text is replaced only when the edit changed RuleDisplayText. After such
                // an edit the node shows RuleDisplayText instead of the template caption it was
                // built with.
                if (name != selectedRule.RuleDisplayText)
                {
                    selectedNode.Text = selectedRule.RuleDisplayText;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the EditingRule handlers are logged here and not passed on to
                // the caller.
                UnhandledExceptionManager.LogExceptionHandler("PerformCommandEdit: ", ex);
            }
        }

        /// <summary>
        ///   Handles MoveUp click event.
        /// </summary>
        private
        void HandleMoveUpClick()
        {
            if (selectedRule == null)
            {
                return;
            }

            var rules = configuration.GetRules(selectedRule.Category);

            var siblings = c_tvwRules.SelectedNode.Parent.Nodes;

            var ruleIndex = rules.IndexOf(selectedRule);
            var siblingIndex = c_tvwRules.SelectedNode.Index;

            // The first rule has nowhere to move up to. The last rule of a category is never
            // moved, by this method or by HandleMoveDownClick. So it always stays last.
            if ((ruleIndex == 0) || (ruleIndex == (rules.Count - 1)))
            {
                return;
            }

            var tempRule = rules[(ruleIndex - 1)];
            rules[ruleIndex - 1] = selectedRule;
            rules[ruleIndex] = tempRule;

            // Removing the upper sibling shifts the selected node up by one, and inserting at the
            // old index puts the sibling below it. Example: selected at 2 and sibling at 1. After
            // the remove the selected node is at 1, and after the insert the sibling is at 2.
            var tempSibling = siblings[siblingIndex - 1];
            // The tree nodes are swapped the same way as the rules above. Child order under a
            // category therefore stays equal to the order of its RuleCollection.
            siblings.Remove(tempSibling);
            siblings.Insert(siblingIndex, tempSibling);

            if (RuleMoved != null)
            {
                RuleMoved(this, new RuleTreeEventArgs(selectedRule));
            }

            UpdateCommands();
        }

        /// <summary>
        ///   Handles MoveDown click event.
        /// </summary>
        private
        void HandleMoveDownClick()
        {
            if (selectedRule == null)
            {
                return;
            }

            var rules = configuration.GetRules(selectedRule.Category);

            var siblings = c_tvwRules.SelectedNode.Parent.Nodes;

            var ruleIndex = rules.IndexOf(selectedRule);
            var siblingIndex = c_tvwRules.SelectedNode.Index;

            // Moving down is refused for the last two positions, so the last rule is never
            // displaced. Example: with 4 rules only indexes 0 and 1 can move down.
            if (ruleIndex >= (rules.Count - 2))
            {
                return;
            }

            var tempRule = rules[(ruleIndex + 1)];
            rules[ruleIndex + 1] = selectedRule;
            rules[ruleIndex] = tempRule;

            // Removing the lower sibling at index i+1 and inserting it at i puts it above the
            // selected node. Example: selected at 1 and sibling at 2. After this the sibling is at
            // 1 and the selected node is at 2.
            var tempSibling = siblings[siblingIndex + 1];
            siblings.Remove(tempSibling);
            siblings.Insert(siblingIndex, tempSibling);

            if (RuleMoved != null)
            {
                RuleMoved(this, new RuleTreeEventArgs(selectedRule));
            }

            UpdateCommands();
        }

        /// <summary>
        ///   Handles AfterCollapse event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnAfterCollapse(
            object sender,
            TreeViewEventArgs e)
        {
            e.Node.ImageIndex = ClosedFolderImageIndex;
            e.Node.SelectedImageIndex = ClosedFolderImageIndex;
        }

        /// <summary>
        ///   Handles AfterExpand event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnAfterExpand(
            object sender,
            TreeViewEventArgs e)
        {
            e.Node.ImageIndex = OpenFolderImageIndex;
            e.Node.SelectedImageIndex = OpenFolderImageIndex;
        }

        /// <summary>
        ///   Handles AfterSelect event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnAfterSelect(
            object sender,
            TreeViewEventArgs e)
        {
            selectedRule = e.Node.Tag as Rule;
            selectedNode = e.Node;

            UpdateCommands();
        }

        /// <summary>
        ///   Handles MouseDown event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnTreeMouseDown(
            object sender,
            MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // A right click selects the node under the pointer before the context menu opens.
                // The menu items then reflect that node through AfterSelect and UpdateCommands.
                c_tvwRules.SelectedNode = c_tvwRules.GetNodeAt(e.X, e.Y);
            }
        }

        /// <summary>
        ///   Handles DoubleClick event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnTreeDoubleClick(
            object sender,
            EventArgs e)
        {
            if (selectedRule != null)
            {
                HandleEditClick();
            }
        }

        /// <summary>
        ///   Handles keyboard events.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnTreeKeyDown(
            object sender,
            KeyEventArgs e)
        {
            // With a category node selected, no key does anything.
            if (selectedRule == null)
            {
                return;
            }

            switch (e.KeyCode)
            {
                case Keys.Return:
                case Keys.Space:
                case Keys.F2:

                    if (cmdBtnEdit.Enabled)
                    {
                        HandleEditClick();
                    }
                    break;

                    // Keys.Add and Keys.Subtract are the numeric keypad plus and minus keys: plus
                    // moves the rule up and minus moves it down. Each key acts only when the
                    // matching button is enabled, so the limits from UpdateCommands apply to the
                    // keyboard too.
                    case Keys.Add:

                        if (cmdBtnMoveUp.Enabled)
                        {
                            HandleMoveUpClick();
                        }
                        break;

                    case Keys.Subtract:

                        if (cmdBtnMoveDown.Enabled)
                        {
                            HandleMoveDownClick();
                        }
                        break;

                case Keys.Delete:

                    if (cmdBtnRemove.Enabled)
                    {
                        HandleRemoveClick();
                    }
                    break;

                case Keys.Insert:

                    if (cmdBtnAdd.Enabled)
                    {
                        HandleAddClick();
                    }
                    break;
            }
        }

        /// <summary>
        ///   Handles ExpandAll click event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnExpandAllClick(
            object sender,
            EventArgs e)
        {
            c_tvwRules.ExpandAll();
        }

        /// <summary>
        ///   Handles CollapseAll click event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnCollapseAllClick(
            object sender,
            EventArgs e)
        {
            c_tvwRules.CollapseAll();

            // Collapsing can leave a node selected without AfterSelect firing. Clearing
            // selectedRule keeps every command disabled until the user selects again.
            selectedRule = null;

            UpdateCommands();
        }

        /// <summary>
        ///   Handles Add click event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnAddClick(
            object sender,
            EventArgs e)
        {
            HandleAddClick();
        }

        /// <summary>
        ///   Handles Remove click event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnRemoveClick(
            object sender,
            EventArgs e)
        {
            HandleRemoveClick();
        }

        /// <summary>
        ///   Handles Edit click event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnEditClick(
            object sender,
            EventArgs e)
        {
            HandleEditClick();
        }

        /// <summary>
        ///   Handles MoveUp click event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnMoveUpClick(
            object sender,
            EventArgs e)
        {
            HandleMoveUpClick();
        }

        /// <summary>
        ///   Handles MoveDown click event.
        /// </summary>
        /// <param name = "sender" />
        /// <param name = "e" />
        private
        void OnMoveDownClick(
            object sender,
            EventArgs e)
        {
            HandleMoveDownClick();
        }

        /// <summary>
        /// Handles export actions.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnExportClick(
            object sender,
            EventArgs e)
        {
            using (var dialog = new SelectRuleForm(configuration))
            {
                var result = dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Called to handle import commands.
        /// </summary>
        /// <param name="parent">The parent window</param>
        /// <param name="configuration">The configuration object</param>
        public void HandleImportClick(IWin32Window parent, RuleConfiguration configuration)
        {
            string fileName = string.Empty;

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Template Library";
                dialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                dialog.Filter = "Template Library (*.templates.gdp.xml)|*.templates.gdp.xml";
                dialog.ReadOnlyChecked = false;
                // Only an existing single file matching *.templates.gdp.xml can be picked. If the
                // dialog is canceled, the method returns before any cursor change or rebuild.
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                dialog.Multiselect = false;

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                fileName = dialog.FileName;
            }

            Cursor.Current = Cursors.WaitCursor;
            // The wait cursor covers only the library validation. It is reset on both paths before
            // any dialog is shown.
            if (!SelectRuleForm.IsValidTemplateLibrary(fileName))
            {
                Cursor.Current = Cursors.Default;
                DialogResult result = MessageBox.Show(parent, "The Template Library file \"" + fileName + "\" is invalid.", Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Cursor.Current = Cursors.Default;
            using (var dialog = new SelectRuleForm(configuration, fileName))
            {
                var result = dialog.ShowDialog(parent);
                // The tree is rebuilt after the dialog closes whatever its result is.
                // InitializeTree reads the configuration field, not the configuration parameter of
                // this method.
                InitializeTree();
            }
        }

        /// <summary>
        /// Handles Import click event.
        /// </summary>
        /// <param name="sender">The object sending the command.</param>
        /// <param name="e">The parameters associated with the command.</param>
        private void OnImportClick(object sender, EventArgs e)
        {
            HandleImportClick(this, configuration);
        }

        /// <summary>
        /// Changes the overall scaling of the component
        /// </summary>
        private void ResizeComponent()
        {
            // The item height follows the 16-pixel icon size scaled through ControlScale, so rows
            // and icons stay in proportion.
            int newItemHeight = ControlScale.DPI(16);
            this.c_tvwRules.ItemHeight = newItemHeight;

            // Resize template image list
            this.imageList = ControlScale.ResizeImageList(this.imageList, 16);
            // ResizeImageList returns the list that is used from here on. The tree must be pointed
            // at it, and GetImageIndex adds later icons to it.
            this.c_tvwRules.ImageList = this.imageList;
        }

        /// <summary>
        /// Writes the T4 template of the specified rule to a file in the specified folder.
        /// </summary>
        /// <param name="folder">The target folder.</param>
        /// <param name="node">The rule.</param>
        void GenerateFile(string folder, Rule node)
        {
            // A null rule or a rule without a T4Template writes nothing. The file is named after
            // the rule as Name plus ".t4" inside the given folder.
            if (node != null)
            {
                var t4Template = node.T4Template;
                if (t4Template != null)
                {
                    string path = Path.Combine(folder, node.Name + ".t4");
                    if (File.Exists(path))
                    {
                        // FileMode.CreateNew throws when the file already exists, so an older file
                        // is deleted first. This makes the call overwrite any previous export.
                        File.Delete(path);
                    }

                    using (FileStream stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.Write))
                    {
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            writer.Write(t4Template);
                            writer.Flush();
                        }
                    }
                }
            }
        }

        #endregion Methods

        /// <summary>
        /// Represents a node that cannot be manipulated by the user.
        /// </summary>
        internal sealed class CategoryNode : TreeNode
        {
            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="RuleTree.CategoryNode" /> class that is the root of a <see cref="T:System.Windows.Forms.TreeView" />.
            /// </summary>
            public CategoryNode()
                : base()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RuleTree.CategoryNode" /> class with the specified label text.
            /// </summary>
            /// <param name="text">A <see cref="T:System.String" /> that specifies the initial <see cref="P:System.Windows.Forms.TreeNode.Text" /> of the node.</param>
            public CategoryNode(string text)
                : base(text)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RuleTree.CategoryNode" /> class with the specified label text and child tree nodes.
            /// </summary>
            /// <param name="text">A <see cref="T:System.String" /> specifying the <see cref="P:System.Windows.Forms.TreeNode.Text" /> starting value of the node.</param>
            /// <param name="children">The child <see cref="T:System.Windows.Forms.TreeNode" />s to add to this tree node.</param>
            public CategoryNode(string text, TreeNode[] children)
                : base(text, children)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RuleTree.CategoryNode" /> class with the specified label text and images to display when the tree node is in selected and unselected states.
            /// </summary>
            /// <param name="text">A <see cref="T:System.String" /> that specifies the initial <see cref="P:System.Windows.Forms.TreeNode.Text" /> of the node.</param>
            /// <param name="imageIndex">The index value of the <see cref="P:System.Windows.Forms.TreeNode.ImageList" /> image that is displayed when the tree node is in the unselected state.</param>
            /// <param name="selectedImageIndex">The index value of the <see cref="P:System.Windows.Forms.TreeNode.ImageList" /> image that is displayed when the tree node is in the selected state.</param>
            public CategoryNode(string text, int imageIndex, int selectedImageIndex)
                : base(text, imageIndex, selectedImageIndex)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RuleTree.CategoryNode" /> class with the specified label text, images to display when the tree node is in selected and unselected states, and child tree nodes.
            /// </summary>
            /// <param name="text">A <see cref="T:System.String" /> that specifies the initial <see cref="P:System.Windows.Forms.TreeNode.Text" /> of the node.</param>
            /// <param name="imageIndex">The index value of the <see cref="P:System.Windows.Forms.TreeNode.ImageList" /> image that is displayed when the tree node is in the unselected state.</param>
            /// <param name="selectedImageIndex">The index value of the <see cref="P:System.Windows.Forms.TreeNode.ImageList" /> image that is displayed when the tree node is in the selected state.</param>
            /// <param name="children">The child <see cref="T:System.Windows.Forms.TreeNode" />s to add to this tree node.</param>
            public CategoryNode(string text, int imageIndex, int selectedImageIndex, TreeNode[] children)
                : base(text, imageIndex, selectedImageIndex, children)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RuleTree.CategoryNode" /> class with the specified serialization and context information.
            /// 
            /// </summary>
            /// <param name="serializationInfo">A <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that contains the information required to serialize the new <see cref="RuleTree.CategoryNode" />.</param>
            /// <param name="context">A <see cref="T:System.Runtime.Serialization.StreamingContext" /> structure that contains the source and destination of the serialized stream associated with the new <see cref="RuleTree.CategoryNode" />.</param>
            protected CategoryNode(
                  SerializationInfo serializationInfo,
                  StreamingContext context)
              : base(serializationInfo, context)
            {
            }
            #endregion Constructors
        }

        /// <summary>
        /// Represents a checkbox-enabled tree view.
        /// </summary>   
        internal sealed class CheckBoxTreeView : TreeView
        {
            #region Nested Types

            /// <summary>
            /// The field order and sequential layout follow the Win32 TVITEM structure. This is
            /// needed because the struct is marshaled through GetLParam and SendMessage.
            /// CharSet.Auto matches the SendMessage declaration.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public struct TVITEM
            {
                public int mask;
                public IntPtr hItem;
                public int state;
                public int stateMask;
                public IntPtr pszText;
                public int cchTextMax;
                public int iImage;
                public int iSelectedImage;
                public int cChildren;
                public IntPtr lParam;
            }

            #endregion Nested Types

            /// <summary>
            /// Indicates if a category node's check box is being removed.
            /// </summary>
            private bool uncheckingInProgress;

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="RuleTree.CheckBoxTreeView"/> class.
            /// </summary>
            public CheckBoxTreeView()
            {
            }

            #endregion Constructors

            /// <summary>
            /// Handles reflected events.
            /// </summary>
            /// <param name="message">The message.</param>
            [System.Security.SecuritySafeCritical]
            protected override void WndProc(ref Message message)
            {
                base.WndProc(ref message);
                // Base handling runs first, so the item state is already applied when any
                // TVM_SETITEM variant arrives here. This is the point where a category node's
                // check box is stripped again after the tree view sets it.
                if (message.Msg == TVM_SETITEMA || message.Msg == TVM_SETITEM || message.Msg == TVM_SETITEMW)
                {
                    // The SendMessage in CheckCategoryNodeClicked sends TVM_SETITEM to this same
                    // window, which comes back through WndProc. This flag stops that inner call
                    // from starting another clear-and-resend round.
                    if (!uncheckingInProgress)
                    {
                        // The tree view only draws check box state images while CheckBoxes is on.
                        // With it off there is nothing to remove, so the message is not decoded.
                        if (CheckBoxes)
                        {
                            TVITEM item = (TVITEM)message.GetLParam(typeof(TVITEM));
                            CheckCategoryNodeClicked(item);
                        }
                    }
                }
            }

            /// <summary>
            /// Removes the check box of a category node.
            /// </summary>
            /// <param name="info">The item that has been set.</param>
            [System.Security.SecuritySafeCritical]
            protected void CheckCategoryNodeClicked(TVITEM info)
            {
                IntPtr hNode = info.hItem;
                if (hNode != IntPtr.Zero)
                {
                    TreeNode selNode = TreeNode.FromHandle(this, hNode);
                    // Only CategoryNode items lose their check box. Rule nodes keep theirs, and
                    // that check box drives Rule.Enabled in OnAfterCheck.
                    if (selNode is CategoryNode)
                    {
                        HandleRef hRef = new HandleRef(this, this.Handle);

                        TVITEM query = new TVITEM();
                        query.hItem = hNode;
                        query.mask = TVIF_STATE;
                        // TVIS_STATEIMAGEMASK covers the state image bits (0xF000, bits 12 to 15).
                        // The check box is drawn from these bits, so that is the part queried
                        // here.
                        query.stateMask = TVIS_STATEIMAGEMASK;
                        query.state = 0;

                        IntPtr ret = SendMessage(
                                hRef, TVM_GETITEM,
                                0, ref query);

                        // A nonzero return from TVM_GETITEM means the query succeeded. The item is
                        // only rewritten when it still reports a state image. This keeps an item
                        // that is already cleared from triggering another TVM_SETITEM.
                        if ((ret.ToInt32() > 0) && (query.state != 0))
                        {
                            TVITEM item = new TVITEM();

                            item.hItem = hNode;
                            item.mask = TVIF_STATE;
                            item.stateMask = TVIS_STATEIMAGEMASK;
                            // Writing zero under TVIS_STATEIMAGEMASK with TVIF_STATE removes the
                            // state image, so no check box is drawn for the category. Other state
                            // bits are left alone because only this mask is given.
                            item.state = 0;

                            // The flag is set only for the length of the nested SendMessage and is
                            // cleared straight after it.
                            uncheckingInProgress = true;
                            IntPtr updRet = SendMessage(
                                    hRef, TVM_SETITEM,
                                    0, ref item);
                            uncheckingInProgress = false;
                        }
                    }
                }
            }

            /// <summary>
            /// Raises the <see cref="TreeView.BeforeCheck" /> event.
            /// </summary>
            /// <param name="e">A <see cref="TreeViewCancelEventArgs" /> that contains the event data.</param>
            protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
            {
                base.OnBeforeCheck(e);

                if (e.Node is CategoryNode)
                {
                    // Category nodes can never change check state, whether by mouse, by space key
                    // or by code. Canceling here also keeps OnAfterCheck from ever running for
                    // them.
                    e.Cancel = true;
                    return;
                }
            }

            /// <summary>
            /// Raises the <see cref="TreeView.AfterCheck" /> event.
            /// </summary>
            /// <param name="e">A <see cref="TreeViewEventArgs" /> that contains the event data.</param>
            protected override void OnAfterCheck(TreeViewEventArgs e)
            {
                base.OnAfterCheck(e);
                if (e.Node != null)
                {
                    Rule rule = e.Node.Tag as Rule;

                    if (rule != null)
                    {
                        // The check box is the only place in this control that writes
                        // Rule.Enabled. Unchecking a rule node disables that rule in the
                        // configuration at once.
                        rule.Enabled = e.Node.Checked;
                    }

                    // Unchecked nodes are drawn in grayColor and checked ones in black. This is
                    // the same rule UpdateCategory applies when the nodes are built.
                    e.Node.ForeColor = e.Node.Checked ? Color.Black : grayColor;
                }
            }

            #region Constants

            public const int TVIF_STATE = 8;
            public const int TVIS_STATEIMAGEMASK = 0xF000;
            public const int TVM_SETITEMA = (0x1100 + 13);
            public const int TVM_SETITEM = (0x1100 + 13);
            public const int TVM_SETITEMW = (0x1100 + 63);
            public const int TVM_GETITEM = (0x1100 + 12);

            #endregion Constants

            #region Methods

            /// <summary>
            /// Sends a message.
            /// </summary>
            /// <param name="hWnd">Window</param>
            /// <param name="msg">Message</param>
            /// <param name="wParam">wParam</param>
            /// <param name="lParam">lParam</param>
            /// <returns>result</returns>
            [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
            [System.Security.SecuritySafeCritical]
            public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, ref TVITEM lParam);

            #endregion Methods
        }
    }
}
