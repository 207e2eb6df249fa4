/*
 * Shows a RuleConfiguration as a tree, with one category node per rule collection and the rules as
 * child nodes, and lets the user add, edit, remove and reorder rules through buttons, a context
 * menu and keys. Each command changes the configuration's collection and the matching tree nodes
 * together, so a rule's node index must stay equal to its collection index. The AddingRule,
 * EditingRule and RemovingRule subscribers create, edit or approve removal of rules. AfterSelect
 * tracks the current rule, and RefreshButtonsAndMenuItems recomputes the allowed commands after
 * each change.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.GhostDoc.Core;
using TalreLio.Util.Resources;
using TalreLio.Core.Utils;
using TalreLio.Core.ExceptionHandling;
using Sentinels;

namespace TalreLio.GhostDoc.Gui
{
	public sealed class RuleTree : System.Windows.Forms.UserControl
	{
		#region structors

		/// <summary>
		/// Fills the image list in the order closed folder, open folder, rule, so their positions
		/// match c_folderClosedIndex, c_folderOpenIndex and c_ruleIndex; images for rule
		/// expressions are appended later behind these three.
		/// </summary>
		public RuleTree()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// add images
			int folderClosedIndex = menuImageList.Images.Add(AppIconResource.ClosedFolder, System.Drawing.Color.Transparent);
			int folderOpenIndex = menuImageList.Images.Add(AppIconResource.OpenFolder, System.Drawing.Color.Transparent);
			int ruleIndex = menuImageList.Images.Add(AppIconResource.Rule, System.Drawing.Color.Transparent);

			// Runs after the three icons are added so they are rescaled with the list.
			ResizeControls();
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.menuImageList = new System.Windows.Forms.ImageList(this.components);
			this.ruleTreeView = new System.Windows.Forms.TreeView();
			this.ruleTreeMenu = new System.Windows.Forms.ContextMenu();
			this.menuAddRule = new System.Windows.Forms.MenuItem();
			this.menuEditRule = new System.Windows.Forms.MenuItem();
			this.menuSep1 = new System.Windows.Forms.MenuItem();
			this.menuRemoveRule = new System.Windows.Forms.MenuItem();
			this.menuSep2 = new System.Windows.Forms.MenuItem();
			this.menuMoveRuleUp = new System.Windows.Forms.MenuItem();
			this.menuMoveRuleDown = new System.Windows.Forms.MenuItem();
			this.pnlRules = new System.Windows.Forms.Panel();
			this.pnlControls = new System.Windows.Forms.Panel();
			this.lnkCollapseAll = new ImageLink();
			this.lnkExpandAll = new ImageLink();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.lblMoveUpDivider = new System.Windows.Forms.Label();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.lblRemoveDivider = new System.Windows.Forms.Label();
			this.btnRemove = new System.Windows.Forms.Button();
			this.lblEditDivider = new System.Windows.Forms.Label();
			this.btnEdit = new System.Windows.Forms.Button();
			this.lblAddDivider = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.pnlRules.SuspendLayout();
			this.pnlControls.SuspendLayout();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuImageList
			// 
			this.menuImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.menuImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.menuImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ruleTreeView
			// 
			this.ruleTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.ruleTreeView.ContextMenu = this.ruleTreeMenu;
			this.ruleTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ruleTreeView.HideSelection = false;
			this.ruleTreeView.ImageIndex = 0;
			this.ruleTreeView.ImageList = this.menuImageList;
			this.ruleTreeView.Location = new System.Drawing.Point(1, 1);
			this.ruleTreeView.Name = "c_tvwRules";
			this.ruleTreeView.SelectedImageIndex = 0;
			this.ruleTreeView.ShowPlusMinus = false;
			this.ruleTreeView.Size = new System.Drawing.Size(163, 186);
			this.ruleTreeView.TabIndex = 0;
			this.ruleTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.RuleTreeAfterExpand);
			this.ruleTreeView.DoubleClick += new System.EventHandler(this.RuleTreeDoubleClick);
			this.ruleTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.RuleAfterSelect);
			this.ruleTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RuleTreeKeyDown);
			this.ruleTreeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.RuleTreeAfterCollapse);
			this.ruleTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RuleTreeMouseDown);
			// 
			// ruleTreeMenu
			// 
			this.ruleTreeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAddRule,
            this.menuEditRule,
            this.menuSep1,
            this.menuRemoveRule,
            this.menuSep2,
            this.menuMoveRuleUp,
            this.menuMoveRuleDown});
			// 
			// menuAddRule
			// 
			this.menuAddRule.Index = 0;
			this.menuAddRule.Text = "Add";
			this.menuAddRule.Click += new System.EventHandler(this.MenuAddRuleClick);
			// 
			// menuEditRule
			// 
			this.menuEditRule.Index = 1;
			this.menuEditRule.Text = "Edit";
			this.menuEditRule.Click += new System.EventHandler(this.MenuEditRuleClick);
			// 
			// menuSep1
			// 
			this.menuSep1.Index = 2;
			this.menuSep1.Text = "-";
			// 
			// menuRemoveRule
			// 
			this.menuRemoveRule.Index = 3;
			this.menuRemoveRule.Text = "Remove";
			this.menuRemoveRule.Click += new System.EventHandler(this.MenuRemoveRuleClick);
			// 
			// menuSep2
			// 
			this.menuSep2.Index = 4;
			this.menuSep2.Text = "-";
			// 
			// menuMoveRuleUp
			// 
			this.menuMoveRuleUp.Index = 5;
			this.menuMoveRuleUp.Text = "Move up";
			this.menuMoveRuleUp.Click += new System.EventHandler(this.MenuMoveRuleUpClick);
			// 
			// menuMoveRuleDown
			// 
			this.menuMoveRuleDown.Index = 6;
			this.menuMoveRuleDown.Text = "Move down";
			this.menuMoveRuleDown.Click += new System.EventHandler(this.MenuMoveRuleDownClick);
			// 
			// pnlRules
			// 
			this.pnlRules.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlRules.Controls.Add(ruleTreeView);
			this.pnlRules.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlRules.Location = new System.Drawing.Point(0, 0);
			this.pnlRules.Name = "c_pnlRules";
			this.pnlRules.Padding = new System.Windows.Forms.Padding(1);
			this.pnlRules.Size = new System.Drawing.Size(169, 192);
			this.pnlRules.TabIndex = 3;
			// 
			// pnlControls
			// 
			this.pnlControls.BackColor = System.Drawing.SystemColors.Window;
			this.pnlControls.Controls.Add(lnkCollapseAll);
			this.pnlControls.Controls.Add(lnkExpandAll);
			this.pnlControls.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlControls.Location = new System.Drawing.Point(0, 192);
			this.pnlControls.Name = "c_pnlControls";
			this.pnlControls.Size = new System.Drawing.Size(248, 16);
			this.pnlControls.TabIndex = 4;
			// 
			// lnkCollapseAll
			// 
			this.lnkCollapseAll.BackColor = System.Drawing.SystemColors.Window;
			this.lnkCollapseAll.Dock = System.Windows.Forms.DockStyle.Left;
			this.lnkCollapseAll.Image = AppIconResource.CollapseAll;
			this.lnkCollapseAll.LinkText = "Collapse all";
			this.lnkCollapseAll.Location = new System.Drawing.Point(80, 0);
			this.lnkCollapseAll.Name = "c_lnkCollapseAll";
			this.lnkCollapseAll.Size = new System.Drawing.Size(80, 16);
			this.lnkCollapseAll.TabIndex = 1;
			this.lnkCollapseAll.Click += new System.EventHandler(this.LnkCollapseAllClick);
			// 
			// lnkExpandAll
			// 
			this.lnkExpandAll.BackColor = System.Drawing.SystemColors.Window;
			this.lnkExpandAll.Dock = System.Windows.Forms.DockStyle.Left;
			this.lnkExpandAll.Image = AppIconResource.ExpandAll;
			this.lnkExpandAll.LinkText = "Expand all";
			this.lnkExpandAll.Location = new System.Drawing.Point(0, 0);
			this.lnkExpandAll.Name = "c_lnkExpandAll";
			this.lnkExpandAll.Size = new System.Drawing.Size(80, 16);
			this.lnkExpandAll.TabIndex = 0;
			this.lnkExpandAll.Click += new System.EventHandler(this.LnkExpandAllClick);
			// 
			// pnlButtons
			// 
			this.pnlButtons.BackColor = System.Drawing.SystemColors.Window;
			this.pnlButtons.Controls.Add(btnMoveDown);
			this.pnlButtons.Controls.Add(lblMoveUpDivider);
			this.pnlButtons.Controls.Add(btnMoveUp);
			this.pnlButtons.Controls.Add(lblRemoveDivider);
			this.pnlButtons.Controls.Add(btnRemove);
			this.pnlButtons.Controls.Add(lblEditDivider);
			this.pnlButtons.Controls.Add(btnEdit);
			this.pnlButtons.Controls.Add(lblAddDivider);
			this.pnlButtons.Controls.Add(btnAdd);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlButtons.Location = new System.Drawing.Point(169, 0);
			this.pnlButtons.Name = "c_pnlButtons";
			this.pnlButtons.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.pnlButtons.Size = new System.Drawing.Size(79, 192);
			this.pnlButtons.TabIndex = 5;
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnMoveDown.Enabled = false;
			this.btnMoveDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnMoveDown.Location = new System.Drawing.Point(4, 108);
			this.btnMoveDown.Name = "c_btnMoveDown";
			this.btnMoveDown.Size = new System.Drawing.Size(75, 23);
			this.btnMoveDown.TabIndex = 4;
			this.btnMoveDown.Text = "Move down";
			this.btnMoveDown.UseVisualStyleBackColor = true;
			this.btnMoveDown.Click += new System.EventHandler(this.MenuMoveRuleDownClick);
			// 
			// lblMoveUpDivider
			// 
			this.lblMoveUpDivider.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblMoveUpDivider.Location = new System.Drawing.Point(4, 104);
			this.lblMoveUpDivider.Name = "c_lblMoveUpDivider";
			this.lblMoveUpDivider.Size = new System.Drawing.Size(75, 4);
			this.lblMoveUpDivider.TabIndex = 7;
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnMoveUp.Enabled = false;
			this.btnMoveUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnMoveUp.Location = new System.Drawing.Point(4, 81);
			this.btnMoveUp.Name = "c_btnMoveUp";
			this.btnMoveUp.Size = new System.Drawing.Size(75, 23);
			this.btnMoveUp.TabIndex = 3;
			this.btnMoveUp.Text = "Move up";
			this.btnMoveUp.UseVisualStyleBackColor = true;
			this.btnMoveUp.Click += new System.EventHandler(this.MenuMoveRuleUpClick);
			// 
			// lblRemoveDivider
			// 
			this.lblRemoveDivider.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblRemoveDivider.Location = new System.Drawing.Point(4, 77);
			this.lblRemoveDivider.Name = "c_lblRemoveDivider";
			this.lblRemoveDivider.Size = new System.Drawing.Size(75, 4);
			this.lblRemoveDivider.TabIndex = 3;
			// 
			// btnRemove
			// 
			this.btnRemove.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnRemove.Enabled = false;
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemove.Location = new System.Drawing.Point(4, 54);
			this.btnRemove.Name = "c_btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(75, 23);
			this.btnRemove.TabIndex = 2;
			this.btnRemove.Text = "Remove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.MenuRemoveRuleClick);
			// 
			// lblEditDivider
			// 
			this.lblEditDivider.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblEditDivider.Location = new System.Drawing.Point(4, 50);
			this.lblEditDivider.Name = "c_lblEditDivider";
			this.lblEditDivider.Size = new System.Drawing.Size(75, 4);
			this.lblEditDivider.TabIndex = 5;
			// 
			// btnEdit
			// 
			this.btnEdit.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnEdit.Enabled = false;
			this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnEdit.Location = new System.Drawing.Point(4, 27);
			this.btnEdit.Name = "c_btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(75, 23);
			this.btnEdit.TabIndex = 1;
			this.btnEdit.Text = "Edit...";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.MenuEditRuleClick);
			// 
			// lblAddDivider
			// 
			this.lblAddDivider.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblAddDivider.Location = new System.Drawing.Point(4, 23);
			this.lblAddDivider.Name = "c_lblAddDivider";
			this.lblAddDivider.Size = new System.Drawing.Size(75, 4);
			this.lblAddDivider.TabIndex = 2;
			// 
			// btnAdd
			// 
			this.btnAdd.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnAdd.Enabled = false;
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Location = new System.Drawing.Point(4, 0);
			this.btnAdd.Name = "c_btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 0;
			this.btnAdd.Text = "Add...";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.MenuAddRuleClick);
			// 
			// RuleTree
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(pnlRules);
			this.Controls.Add(pnlButtons);
			this.Controls.Add(pnlControls);
			this.Name = "RuleTree";
			this.Size = new System.Drawing.Size(248, 208);
			this.Click += new System.EventHandler(this.LnkExpandAllClick);
			this.pnlRules.ResumeLayout(false);
			this.pnlControls.ResumeLayout(false);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#endregion

		/// <summary>
		/// size is the DPI-scaled form of 16 logical pixels, used for the tree row height and the
		/// two link icons.
		/// </summary>
		private void ResizeControls() {
			const int unitWidth = 16;
			int size = ControlScale.DPI(unitWidth);

			// Resize tree view items
			ruleTreeView.ItemHeight = size;
			menuImageList = ControlScale.ResizeImageList(menuImageList, unitWidth);
			// The tree still references the list assigned in InitializeComponent, so it is pointed
			// at the list ResizeImageList returned.
			ruleTreeView.ImageList	= menuImageList;

			// Resize Headers
			lnkExpandAll.Image		= ControlScale.ResizeImage(lnkExpandAll.Image, size, size);
			lnkCollapseAll.Image	= ControlScale.ResizeImage(lnkCollapseAll.Image, size, size);
		}

		#region fields

		/// <summary>
		/// Slots fixed by the constructor's add order; the collapse and expand handlers use the
		/// literals 0 and 1 for the same two slots.
		/// </summary>
		private const int c_folderClosedIndex	= 0;
		private const int c_folderOpenIndex		= 1;
		private const int c_ruleIndex			= 2;
		private System.Windows.Forms.ImageList menuImageList;
		/// <summary>
		/// False until OnLoad has run.
		/// </summary>
		private bool					c_loaded;
		private RuleConfiguration		c_configuration;
		/// <summary>
		/// Rule behind the selected node, or null when a category node or nothing is selected; the
		/// commands check it before acting.
		/// </summary>
		private Rule					c_selectedRule;
		/// <summary>
		/// Maps a rule's Expression to its position in menuImageList so each embedded image is
		/// loaded and added once.
		/// </summary>
		private HybridDictionary		c_ruleImages	= new HybridDictionary();
		/// <summary>
		/// Node whose text EditRule updates when the rule's caption changes.
		/// </summary>
		private System.Windows.Forms.TreeNode c_selectedNode;
		private System.Windows.Forms.Panel pnlRules;
		private ImageLink lnkCollapseAll;
		private ImageLink lnkExpandAll;
		private System.Windows.Forms.TreeView ruleTreeView;
		private System.Windows.Forms.Panel pnlControls;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Label lblAddDivider;
		private System.Windows.Forms.Label lblEditDivider;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Label lblRemoveDivider;
		private System.Windows.Forms.Button btnMoveUp;
		private System.Windows.Forms.Label lblMoveUpDivider;
		private System.Windows.Forms.ContextMenu ruleTreeMenu;
		private System.Windows.Forms.MenuItem menuAddRule;
		private System.Windows.Forms.MenuItem menuEditRule;
		private System.Windows.Forms.MenuItem menuRemoveRule;
		private System.Windows.Forms.MenuItem menuMoveRuleUp;
		private System.Windows.Forms.MenuItem menuMoveRuleDown;
		private System.Windows.Forms.MenuItem menuSep1;
		private System.Windows.Forms.MenuItem menuSep2;
		private System.Windows.Forms.Button btnMoveDown;

		public  int                     TreeViewWidth
		{
			get
			{
				return ruleTreeView.ClientSize.Width;
			}
		}

		#endregion

		#region events

		/// <summary>
		/// This event is fired when a <see cref="Rule"/> is to be added.
		/// </summary>
		public event RuleTreeEventHandler AddingRule;

		/// <summary>
		/// This event is fired when a <see cref="Rule"/> is to be edited.
		/// </summary>
		public event RuleTreeEventHandler EditingRule;

		/// <summary>
		/// This event is fired before a <see cref="Rule"/> is removed.
		/// </summary>
		public event RuleTreeCancelEventHandler RemovingRule;

		/// <summary>
		/// This event is fired after a <see cref="Rule"/> has been moved.
		/// </summary>
		public event RuleTreeEventHandler RuleMoved;

		#endregion

		#region properties

		/// <summary>
		/// Gets/Sets the <see cref="RuleConfiguration"/>.
		/// </summary>
		[DefaultValue(null),
		Browsable(false)]
		public RuleConfiguration Configuration
		{
			get
			{
				return c_configuration;
			}
			set
			{
				c_configuration = value;

				// Before load the value is only stored; OnLoad builds the tree from it.
				if(c_loaded)
				{
					PopulateTreeView();
				}
			}
		}

		#endregion

		#region methods

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if(c_configuration != null)
			{
				PopulateTreeView();
			}

			// From here on the Configuration setter rebuilds the tree itself.
			c_loaded = true;
		}

		/// <summary>
		/// Rebuilds the tree from scratch: one category root per collection in a fixed order, each
		/// filled by PopulateCollection so child order equals collection order, then expands
		/// everything and scrolls to the first category. Root nodes carry no Tag, which is how the
		/// rest of the control tells categories from rules.
		/// </summary>
		private void PopulateTreeView()
		{
			ruleTreeView.BeginUpdate();
			ruleTreeView.Nodes.Clear();

			TreeNode root = null;

			// namespaces
			root = ruleTreeView.Nodes.Add("Namespaces");
			PopulateCollection(root, (RuleCollection) c_configuration.NamespaceRules);

			// root node
			root = ruleTreeView.Nodes.Add("Classes");
			PopulateCollection(root, (RuleCollection) c_configuration.ClassRules);

			// interfaces node
			root = ruleTreeView.Nodes.Add("Interfaces");
			PopulateCollection(root, (RuleCollection) c_configuration.InterfaceRules);

			// structs node
			root = ruleTreeView.Nodes.Add("Structs");
			PopulateCollection(root, c_configuration.StructureRules);

			// enums node
			root = ruleTreeView.Nodes.Add("Enums");
			PopulateCollection(root, c_configuration.EnumerationRules);

			root = ruleTreeView.Nodes.Add("Delegates");
			PopulateCollection(root, c_configuration.DelegateRules);

			root = ruleTreeView.Nodes.Add("Fields");
			PopulateCollection(root, c_configuration.FieldRules);

			root = ruleTreeView.Nodes.Add("Events");
			PopulateCollection(root, c_configuration.EventRules);

			root = ruleTreeView.Nodes.Add("Properties");
			PopulateCollection(root, c_configuration.PropertyRules);

			root = ruleTreeView.Nodes.Add("Indexers");
			PopulateCollection(root, c_configuration.IndexerRules);

			root = ruleTreeView.Nodes.Add("Constructors");
			PopulateCollection(root, c_configuration.ConstructorRules);

			root = ruleTreeView.Nodes.Add("Methods");
			PopulateCollection(root, c_configuration.MethodRules);

			root = ruleTreeView.Nodes.Add("Parameters");
			PopulateCollection(root, c_configuration.ParameterRules);

			root = ruleTreeView.Nodes.Add("JavaScript Variables");
			PopulateCollection(root, c_configuration.JavaScriptVariableRules);

			root = ruleTreeView.Nodes.Add("JavaScript Functions");
			PopulateCollection(root, c_configuration.JavaScriptFunctionRules);

			ruleTreeView.ExpandAll();
			ruleTreeView.Nodes[0].EnsureVisible();

			// end update
			ruleTreeView.EndUpdate();
		}

		private void RefreshButtonsAndMenuItems()
		{
			btnAdd.Enabled = c_selectedRule != null;
			btnEdit.Enabled = c_selectedRule != null;
			menuEditRule.Enabled = c_selectedRule != null;

			if(c_selectedRule != null)
			{
				RuleCollection collection = c_configuration.GetCollection(c_selectedRule.Type);
				int index = collection.IndexOf(c_selectedRule);

				// The last rule of a collection can't be removed or moved; e.g. with 4 rules,
				// index 0 allows remove and down, index 2 allows remove and up, index 3 allows
				// nothing.
				bool removeEnable = index < collection.Count - 1;

				btnRemove.Enabled = removeEnable;
				menuRemoveRule.Enabled = removeEnable;
				btnMoveUp.Enabled = index > 0 ? removeEnable : false;
				menuMoveRuleUp.Enabled = index > 0 ? removeEnable : false;
				// Count - 2 keeps the last rule in place, since moving the rule at Count - 2 down
				// would swap it with the last one.
				btnMoveDown.Enabled = index < collection.Count - 2;
				menuMoveRuleDown.Enabled = index < collection.Count - 2;
			}
			else
			{
				btnRemove.Enabled		= false;
				menuRemoveRule.Enabled	= false;
				btnMoveUp.Enabled		= false;
				menuMoveRuleUp.Enabled	= false;
				btnMoveDown.Enabled		= false;
				menuMoveRuleDown.Enabled= false;
			}
		}

		/// <summary>
		/// Rules without an Expression use the built-in rule icon; others get an image loaded once
		/// and cached by Expression.
		/// </summary>
		private int GetRuleImageIndex(Rule rule)
		{
			if(rule.Expression == null)
			{
				return c_ruleIndex;
			}

			object obj = c_ruleImages[rule.Expression];

			if(obj != null)
			{
				return (int)obj;
			}

			// Loads the image from the resources of the rule's own assembly, using Expression as
			// the resource name.
			Image image = EmbeddedResources.GetImage(
				rule.GetType().Assembly, 
				rule.Expression);

			// The index is the count before adding, so it is where the image lands; e.g. with only
			// the three built-in icons the first new expression gets 3, and later lookups of it
			// return 3 from c_ruleImages.
			int index = menuImageList.Images.Count;
			menuImageList.Images.Add(image);

			c_ruleImages[rule.Expression] = index;

			return index;
		}

		private TreeNode CreateNode(Rule rule)
		{
			TreeNode ruleNode = new TreeNode(
				rule.Caption);

			ruleNode.Tag = rule;
			ruleNode.ImageIndex = GetRuleImageIndex(rule);
			ruleNode.SelectedImageIndex = ruleNode.ImageIndex;

			return ruleNode;
		}

		/// <summary>
		/// Same as the other overload, but the node text is the given caption instead of
		/// rule.Caption.
		/// </summary>
		private TreeNode CreateNode(Rule rule, string caption)
		{
			TreeNode ruleNode = new TreeNode(
				caption);

			ruleNode.Tag = rule;
			ruleNode.ImageIndex = GetRuleImageIndex(rule);
			ruleNode.SelectedImageIndex = ruleNode.ImageIndex;

			return ruleNode;
		}

		private void PopulateCollection(TreeNode parent, RuleCollection collection)
		{
			parent.Nodes.Clear();

			foreach(Rule rule in collection)
			{
				TreeNode ruleNode = CreateNode(rule);
				parent.Nodes.Add(ruleNode);
			}
		}

		/// <summary>
		/// Every node gets captionFormat as its text, passed through unchanged.
		/// </summary>
		private void PopulateCollection(TreeNode parent, RuleCollection collection, string captionFormat)
		{
			parent.Nodes.Clear();

			foreach(Rule rule in collection)
			{
				TreeNode ruleNode = CreateNode(rule, captionFormat);
				parent.Nodes.Add(ruleNode);
			}
		}

		private void AddRule()
		{
			if(AddingRule == null)
			{
				return;
			}

			if(c_selectedRule == null)
			{
				if(ruleTreeView.SelectedNode == null)
				{
					return;
				}

				// Selecting the category's first child raises AfterSelect, which sets
				// c_selectedRule to that rule, so the new rule goes before it.
				ruleTreeView.SelectedNode = ruleTreeView.SelectedNode.Nodes[0];
			}

			RuleCollection collection = c_configuration.GetCollection(c_selectedRule.Type);
			int index = collection.IndexOf(c_selectedRule);
			
			// The subscriber receives the rule type and returns the new rule in args.Rule; leaving
			// it null adds nothing.
			RuleTreeEventArgs args = new RuleTreeEventArgs(c_selectedRule.Type);
			AddingRule(this, args);
			Rule newRule = args.Rule;

			if(newRule != null)
			{
				// add to collection
				collection.Insert(index, newRule);

				// add to ui
				TreeNode node = CreateNode(newRule);
				// Inserting at the same index in the collection and under the selected node's
				// parent keeps node order equal to collection order; the new rule lands just
				// before the selected one.
				ruleTreeView.SelectedNode.Parent.Nodes.Insert(index, node);

				// Selecting the new node raises AfterSelect, so c_selectedRule becomes the new
				// rule before the refresh.
				ruleTreeView.SelectedNode = node;
			}

			RefreshButtonsAndMenuItems();
		}
		private void RemoveRule()
		{
			if(c_selectedRule == null) 
			{
				return;
			}
			
			RuleCollection collection = c_configuration.GetCollection(c_selectedRule.Type);

			// fire event here, cancel if true
			RuleTreeCancelEventArgs cancelArgs = new RuleTreeCancelEventArgs(c_selectedRule);

			if(RemovingRule != null)
				RemovingRule(this, cancelArgs);

			// A subscriber that sets Cancel keeps the rule; collection and tree are then left
			// untouched.
			if(!cancelArgs.Cancel)
			{
				collection.Remove(c_selectedRule);
				ruleTreeView.SelectedNode.Remove();
			}

			RefreshButtonsAndMenuItems();
		}

		private void EditRule()
		{
			try
			{
				if(c_selectedRule != null && EditingRule != null)
				{
					string oldCaption = c_selectedRule.Caption;

					EditingRule(this, new RuleTreeEventArgs(c_selectedRule));
				
					// The subscriber edits the rule object in place; only a caption change needs
					// mirroring to the node.
					if(oldCaption != c_selectedRule.Caption)
					{
						c_selectedNode.Text = c_selectedRule.Caption;
					}
				}
			}
			catch(Exception e)
			{
				// Exceptions from the subscriber are logged instead of propagating out of the UI
				// event.
				UnhandledExceptionManager.LogExceptionHandler("PerformCommandEdit: ", e);
			}
		}

		private void MoveRuleUp()
		{
			if(c_selectedRule == null)
			{
				return;
			}

			RuleCollection collection = c_configuration.GetCollection(c_selectedRule.Type);
			TreeNodeCollection treeCollection = ruleTreeView.SelectedNode.Parent.Nodes;

			int ruleIndex = collection.IndexOf(c_selectedRule);
			int nodeIndex = ruleTreeView.SelectedNode.Index;

			// the first and the last rule stay in place
			if(ruleIndex == 0 || ruleIndex == collection.Count -1)
			{
				// A first rule has nothing above it, and the last rule's position is fixed.
				return;
			}

			// replace rule on candidate index
			Rule tmp = collection[ruleIndex - 1];
			collection[ruleIndex - 1] = c_selectedRule;
			collection[ruleIndex] = tmp;

			// move node to candidate index
			TreeNode tmpNode = treeCollection[nodeIndex - 1];
			// Moving the neighbour instead of the selected node keeps the selected node in the
			// tree, so selection stays on it; e.g. nodes A,B,C with B at 1: A is removed (B,C) and
			// reinserted at 1, giving B,A,C.
			treeCollection.Remove(tmpNode);
			treeCollection.Insert(nodeIndex, tmpNode);

			// fire ruleMoved event
			if(RuleMoved != null)
				RuleMoved(this, new RuleTreeEventArgs(c_selectedRule));

			RefreshButtonsAndMenuItems();
		}

		private void MoveRuleDown()
		{
			if(c_selectedRule == null)
			{
				return;
			}

			RuleCollection collection = c_configuration.GetCollection(c_selectedRule.Type);
			TreeNodeCollection treeCollection = ruleTreeView.SelectedNode.Parent.Nodes;

			int ruleIndex = collection.IndexOf(c_selectedRule);
			int nodeIndex = ruleTreeView.SelectedNode.Index;
			
			// the last rule stays last
			if(ruleIndex >= collection.Count - 2)
			{
				// Stops for the last two rules, because the last rule's position is fixed.
				return;
			}
				
			// replace rule on candidate index
			Rule tmp = collection[ruleIndex + 1];
			collection[ruleIndex + 1] = c_selectedRule;
			collection[ruleIndex] = tmp;
				
			// move node to candidate index
			TreeNode tmpNode = treeCollection[nodeIndex + 1];
			// e.g. nodes A,B,C,D with B at 1: C is removed (A,B,D) and reinserted at 1, giving
			// A,C,B,D with B still selected.
			treeCollection.Remove(tmpNode);
			treeCollection.Insert(nodeIndex, tmpNode);

			// fire ruleMoved event
			if(RuleMoved != null)
				RuleMoved(this, new RuleTreeEventArgs(c_selectedRule));

			RefreshButtonsAndMenuItems();
		}
		#endregion

		#region callbacks

		private void RuleTreeAfterCollapse(object sender, TreeViewEventArgs e)
		{
			// Only category nodes have children, so only they switch between the closed-folder (0)
			// and open-folder (1) icons.
			e.Node.ImageIndex = 0;
			e.Node.SelectedImageIndex = 0;
		}

		private void RuleTreeAfterExpand(object sender, TreeViewEventArgs e)
		{
			e.Node.ImageIndex = 1;
			e.Node.SelectedImageIndex = 1;
		}

		private void RuleAfterSelect(object sender, TreeViewEventArgs e)
		{
			// Category roots have no Tag, so this yields null and the rule commands become
			// disabled.
			c_selectedRule = e.Node.Tag as Rule;
			c_selectedNode = e.Node;

			RefreshButtonsAndMenuItems();
		}

		private void RuleTreeMouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				// Selects the node under the pointer first so the context menu acts on it rather
				// than on the previous selection.
				ruleTreeView.SelectedNode = ruleTreeView.GetNodeAt(e.X, e.Y);
			}
		}

		private void RuleTreeDoubleClick(object sender, EventArgs e)
		{
			if(c_selectedRule != null) 
				EditRule();
		}

		private void RuleTreeKeyDown(object sender, KeyEventArgs e)
		{
			if(c_selectedRule == null)
			{
				return;
			}

			// KeyData includes modifiers, so only unmodified keys match; Add and Subtract are the
			// keypad plus and minus. Each action is gated by its button's Enabled state so keys
			// obey the same position rules.
			switch(e.KeyData)
			{
				#region Ok
				case Keys.Return:
				case Keys.Space:
				case Keys.F2:
					if(btnEdit.Enabled)
					{
						EditRule();
					}
					break;
					#endregion

					#region Move up
				case Keys.Add:
					if(btnMoveUp.Enabled)
					{
						MoveRuleUp();
					}
					break;
					#endregion

					#region Move down
				case Keys.Subtract:
					if(btnMoveDown.Enabled)
					{
						MoveRuleDown();
					}
					break;
					#endregion

					#region Delete
				case Keys.Delete:
					if(btnRemove.Enabled)
					{
						RemoveRule();
					}
					break;
					#endregion

					#region Insert
				case Keys.Insert:
					if(btnAdd.Enabled)
					{
						AddRule();
					}
					break;
					#endregion
			}
		}

		private void LnkExpandAllClick(object sender, EventArgs e)
		{
			ruleTreeView.ExpandAll();
		}

		private void LnkCollapseAllClick(object sender, EventArgs e)
		{
			ruleTreeView.CollapseAll();
			// Collapsing hides every rule node, so the selected rule is cleared and the rule
			// commands disabled.
			c_selectedRule = null;
			RefreshButtonsAndMenuItems();
		}

		/// <summary>
		/// The context menu items and the buttons share these handlers.
		/// </summary>
		private void MenuAddRuleClick(object sender, EventArgs e)
		{
			AddRule();
		}

		private void MenuRemoveRuleClick(object sender, EventArgs e)
		{
			RemoveRule();
		}

		private void MenuEditRuleClick(object sender, EventArgs e)
		{
			EditRule();
		}

		private void MenuMoveRuleUpClick(object sender, EventArgs e)
		{
			MoveRuleUp();
		}

		private void MenuMoveRuleDownClick(object sender, EventArgs e)
		{
			MoveRuleDown();
		}

		#endregion
	}
}
