/*
 * Shows a fixed tree of checkbox nodes, one per RuleTargets flag name, and converts between the
 * checked nodes and a combined RuleTargets value. Setting Value pushes the flags into the check
 * states while the check handlers are muted. The OK handler ORs the checked nodes back into Value,
 * raises ValueChanged and closes the hosting popup. AvailableValues grays out nodes whose flags
 * fall outside the allowed set. That gray foreground colour is the shared marker that blocks user
 * checks and drops those nodes from the computed value, and the disableEvents flag lets the code's
 * own check changes skip the handlers' rules and cascading.
 */
namespace TalreLio.CodeItRight.RuleDesigner
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Infragistics.Win.Misc;

	using TalreLio.CodeItRight.Gui;
	using TalreLio.CodeItRight.Sdk.Core.Rules;

	public sealed class RuleTargetsCheckTreeEx : FramedViewControl
	{
		private const int treeLeft = 10;
		private const int treeTop = 10;
		
		/// <summary>
		/// Backing delegate for ValueChanged, replaced as a whole by the compare-and-swap loops in
		/// the event accessors.
		/// </summary>
		private EventHandler valueChanged;

		private FlatTreeView treeTargets;
		private UltraButton okButton;
		private UltraButton cancelButton;
		private Container components;

		private RuleTargets availableValues;
		private RuleTargets value = RuleTargets.None;
		private bool readOnly;
		/// <summary>
		/// True while this class itself changes check states, so BeforeCheck applies no rules and
		/// AfterCheck does not cascade.
		/// </summary>
		private bool disableEvents;
		private UltraPopupControlContainer parentContainer;

		/// <summary>
		/// A node whose ForeColor equals this colour counts as unavailable: BeforeCheck refuses
		/// user changes to it, GetNodeValue ignores it and synchronization forces it unchecked.
		/// </summary>
		private readonly Color childColor = Color.FromKnownColor(KnownColor.GrayText);

		public RuleTargetsCheckTreeEx()
		{
			InitializeComponent();
			// The nodes must exist before any Value or AvailableValues walk, since those walks
			// read only the nodes already in the tree.
			AddTreeItems(this, EventArgs.Empty);
		}

		public event EventHandler ValueChanged
		{
			add 
			{
				// Delegates are immutable, so each pass builds a new combined delegate and
				// publishes it only if the field still holds the one read; otherwise it retries
				// with the newer value.
				EventHandler handler = valueChanged;

				EventHandler tmpHandler;
				do
				{
					tmpHandler = handler;
					EventHandler newHandler = (EventHandler)Delegate.Combine(tmpHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(
						ref valueChanged, newHandler, tmpHandler);
				}
				while (handler != tmpHandler);
			}
			// Same loop with Delegate.Remove; removing a handler that was never added leaves the
			// list unchanged.
			remove
			{
				EventHandler handler = valueChanged;

				EventHandler tmpHandler;
				do
				{
					tmpHandler = handler;
					EventHandler newHandler = (EventHandler)Delegate.Remove(tmpHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(
						ref valueChanged, newHandler, tmpHandler);
				}
				while (handler != tmpHandler);
			}
		}

		public System.Windows.Forms.TreeView TreeView
		{
			get 
			{ 
				if (treeTargets != null)
				{
					return treeTargets.TreeView ;
				}

				return null;
			}
		}


		public UltraPopupControlContainer ParentContainer
		{
			get { return parentContainer; }
			set { parentContainer = value; }
		}

		public bool Enabled
		{
			get { return base.Enabled; }
			// A disabled control gets the ControlLight background, copied onto the inner tree;
			// this relies on treeTargets having been created already.
			set 
			{ 
				base.Enabled = value;
				this.BackColor = value ? 
					SystemColors.Control : 
					SystemColors.ControlLight;
				treeTargets.TreeView.BackColor = BackColor;
			}
		}

		public bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				// Only a real change touches Enabled, so turning read-only on also disables and
				// recolors the control.
				if (readOnly != value)
				{
					readOnly = value;
					Enabled = !readOnly;
				}
			}
		}

		public bool CheckedAll
		{
			get 
			{
				// Only top-level nodes are inspected, and an empty tree yields true.
				foreach (TreeNode node in treeTargets.TreeView.Nodes)
				{
					if (node.Checked == false)
					{
						return false;
					}
				}
				return true;
			}
		}

		public RuleTargets Value
		{
			get	{ return value; }
			set 
			{ 
				// Assigning Value does not raise ValueChanged; only the OK button does.
				this.value = value;
				
				SynchronizeValueWithControls();
			}
		}

		public RuleTargets AvailableValues
		{
			get { return availableValues; }
			set 
			{ 
				// CheckEnabled recurses from each top-level node, so the whole tree is recolored;
				// assigning None restores the normal colour to every node.
				if (availableValues != value)
				{
					availableValues = value;
					
					TreeNodeCollection nodes = treeTargets.TreeView.Nodes;
					int	nc = nodes.Count;

					for (int i = 0; i < nc; i++)
					{
						bool c;
						c = CheckEnabled(availableValues, nodes[i]);
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets up the checkbox tree and wires its BeforeCheck, AfterCheck and DoubleClick
		/// handlers, and creates the OK and Cancel buttons wired to their click handlers.
		/// </summary>
		private void InitializeComponent()
		{
      this.treeTargets = new TalreLio.CodeItRight.Gui.FlatTreeView();
      this.okButton = new Infragistics.Win.Misc.UltraButton();
      this.cancelButton = new Infragistics.Win.Misc.UltraButton();
      this.SuspendLayout();
      //
      // treeTargets
      //
      this.treeTargets.TreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.treeTargets.TreeView.CheckBoxes = true;
      this.treeTargets.TreeView.FullRowSelect = true;
      this.treeTargets.TreeView.ImageIndex = -1;
      this.treeTargets.Location = new System.Drawing.Point(10, 10);
      this.treeTargets.Name = "treeTargets";
      this.treeTargets.Size = new System.Drawing.Size(380, 460);
      this.treeTargets.TabIndex = 0;
      this.treeTargets.TreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeTargets_AfterCheck);
      this.treeTargets.TreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeTargets_BeforeCheck);
      this.treeTargets.TreeView.DoubleClick += new System.EventHandler(this.treeTargets_DoubleClick);
      //
      // okButton
      //
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left));
      this.okButton.BackColor = System.Drawing.SystemColors.Control;
      this.okButton.Location = new System.Drawing.Point(242, 538);
      this.okButton.Name = "OkButton";
      this.okButton.Size = new System.Drawing.Size(72, 25);
      this.okButton.TabIndex = 21;
      this.okButton.Text = "OK";
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      //
      // cancelButton
      //
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left));
      this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
      this.cancelButton.Location = new System.Drawing.Point(319, 538);
      this.cancelButton.Name = "CncelButton";
      this.cancelButton.Size = new System.Drawing.Size(72, 25);
      this.cancelButton.TabIndex = 22;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      //
      // RuleTargetsCheckTree
      //
      this.AllowDrop = true;
      this.Controls.Add(this.treeTargets);
      this.Name = "RuleTargetsCheckTree";
      this.Size = new System.Drawing.Size(425, 400);
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ResumeLayout(false);
    }

		public void SynchronizeValueWithControls()
		{
      
			this.SuspendLayout();

			// Muting the handlers keeps AfterCheck from cascading each assignment onto children
			// and parents, which would overwrite states taken from value.
			disableEvents = true;
			
			TreeNodeCollection nodes = treeTargets.TreeView.Nodes;
			int	nc = nodes.Count;

			for (int i = 0; i < nc; i++)
			{
				SynchronizeNodeValue(value, nodes[i]);
			}

			disableEvents = false;

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Rebuilds value from the tree without raising ValueChanged; unchecked and gray nodes add
		/// nothing.
		/// </summary>
		public void UpdateValue()
		{
			value = RuleTargets.None;
			TreeNodeCollection nodes = treeTargets.TreeView.Nodes;
			int	nc = nodes.Count;
			for (int i = 0; i < nc; i++)
			{
				value |= GetNodeValue(nodes[i]);
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Without a popup container the OK click does nothing, not even recompute value.
			if (parentContainer != null)
			{
				value = RuleTargets.None;
				TreeNodeCollection nodes = treeTargets.TreeView.Nodes;
				int	nc = nodes.Count;
				for (int i = 0; i < nc; i++)
				{
					value |= GetNodeValue(nodes[i]);
				}

				OnValueChanged();

				parentContainer.Close();
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			if (parentContainer != null)
			{
				parentContainer.Close();
			}
		}

		/// <summary>
		/// Each node's text, with spaces removed and case ignored, must name a RuleTargets member;
		/// otherwise Enum.Parse throws in the later value, synchronization and enabling walks.
		/// </summary>
		private void AddTreeItems(object sender, System.EventArgs e)
		{

			this.SuspendLayout();

      TreeNodeCollection nodes = treeTargets.TreeView.Nodes;
			nodes.AddRange(new TreeNode[] 
			{
				new TreeNode("Type", new TreeNode[] {
																					new TreeNode("Class"),
																					new TreeNode("Interface"),
																					new TreeNode("Struct"),
																					new TreeNode("Delegate"),
																					new TreeNode("Enumeration"),
																					new TreeNode("Module")}),
				new TreeNode("Member", new TreeNode[] {
																							new TreeNode("Constant"),
																							new TreeNode("Field"),
																							new TreeNode("Event"),
																							new TreeNode("Property"),
																							new TreeNode("Indexer"),
																							new TreeNode("Method"),
																							new TreeNode("Operator"),
																							new TreeNode("EnumerationItem")}),
				new TreeNode("Namespace"),
				new TreeNode("Solution"),
				new TreeNode("Project"),
				new TreeNode("File"),
				new TreeNode("Code Region"),
				new TreeNode("XmlComment"),
				new TreeNode("Comment"),
				new TreeNode("Parameter"),
				new TreeNode("Local Constant"),
				new TreeNode("Variable"),
				new TreeNode("Statement"),
				new TreeNode("Expression")});
			treeTargets.TreeView.SelectedImageIndex = -1;
			treeTargets.TreeView.ExpandAll();

			this.ResumeLayout(false);
		}

		private void treeTargets_BeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// User changes are cancelled on gray nodes and on any node while read-only; changes
			// made while disableEvents is set pass through.
			if (!disableEvents)
			{
				if (this.readOnly || (e.Node != null && e.Node.ForeColor == childColor))
				{
					e.Cancel = true;
				}
			}
		}

		private void treeTargets_DoubleClick(object sender, EventArgs e)
		{
			TreeNode node = treeTargets.TreeView.SelectedNode;
			// Only leaf nodes toggle on double-click, and this path bypasses none of the
			// BeforeCheck rules. Nothing happens when no node is selected.
			if (node != null && node.GetNodeCount(false) == 0)
			{
				node.Checked = !(node.Checked);
			}
		}

		private void treeTargets_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (!disableEvents)
			{
				// Setting the flag first stops the assignments below from re-entering this
				// handler, so a change spreads only one level down and one level up.
				disableEvents = true;
				if (e.Node != null)
				{
					TreeNode node = e.Node;
					TreeNodeCollection nodes = node.Nodes;
					int nodesCount = nodes.Count;
					for (int i = 0; i < nodesCount; i++)
					{
						// Gray children keep their state.
						if (nodes[i].ForeColor != childColor)
						{
							nodes[i].Checked = node.Checked;
						}
					}

					if (node.Parent != null)
					{
						// Example: checking Class while the other five Type children are checked
						// sets Type checked; unchecking any one clears it. Gray siblings stay
						// unchecked, so a parent with a gray child is not checked this way.
						bool check = true;
						TreeNodeCollection siblings = node.Parent.Nodes;
						int siblingsCount = siblings.Count;
						for (int i = 0; i < siblingsCount; i++)
						{
							if (siblings[i].Checked == false)
							{
								check = false;
								break;
							}
						}
						node.Parent.Checked = check;
					}
				}
				disableEvents = false;
			}
		}

		private void OnValueChanged()
		{
			if (valueChanged != null)
			{
				valueChanged(this, EventArgs.Empty);
			}
		}

		private RuleTargets GetNodeValue(TreeNode node)
		{
			RuleTargets value = RuleTargets.None;
			if (node != null)
			{
				if (node.Checked)
				{
					if (node.ForeColor != childColor)
					{
						// A checked parent contributes its own flag as well: Type checked with
						// Class and Struct checked yields the Type, Class and Struct flags ORed
						// together.
						value |= (RuleTargets)Enum.Parse(
												typeof(RuleTargets), 
												node.Text.Replace(" ", ""), 
												true);
					}
				}

				TreeNodeCollection nodes = node.Nodes;
				int nodesCount = nodes.Count;
				for (int i = 0; i < nodesCount; i++)
				{
					value |= GetNodeValue(nodes[i]);
				}
			}
			return value;
		}

		private void SynchronizeNodeValue(RuleTargets ruleTargets, TreeNode node)
		{
			if (node != null)
			{
				RuleTargets nodeValue = (RuleTargets)Enum.Parse(
										  typeof(RuleTargets), 
										  node.Text.Replace(" ", ""), 
										  true);

				if (node.ForeColor != childColor)
				{
					// Checked only when every bit of the node's flag is present in ruleTargets.
					node.Checked = (ruleTargets & nodeValue) == nodeValue;
				}
				else
				{
					// Gray nodes are forced unchecked whatever ruleTargets holds.
					node.Checked = false;
				}

				TreeNodeCollection nodes = node.Nodes;
				int nodesCount = nodes.Count;
				for (int i = 0; i < nodesCount; i++)
				{
					SynchronizeNodeValue(ruleTargets, nodes[i]);
				}
			}
		}

		private bool CheckEnabled(RuleTargets ruleTargets, TreeNode node)
		{
			if (node != null)
			{
				RuleTargets nodeValue = (RuleTargets)Enum.Parse(
										typeof(RuleTargets), 
										node.Text.Replace(" ", ""), 
										true);
				if (ruleTargets != RuleTargets.None)
				{
                    // A node whose flag bits are not all in the allowed set turns gray and loses
                    // its check; a node whose bits are all there gets the tree's own colour.
                    if ((ruleTargets & nodeValue) == nodeValue)
                    {
                        node.ForeColor = treeTargets.TreeView.ForeColor;
                    }
                    else
                    {
                        node.ForeColor = childColor;
                        node.Checked = false;
                    }
				}
				else
				{
					node.ForeColor = treeTargets.TreeView.ForeColor;
				}

				bool childHasParent = false;
				TreeNodeCollection nodes = node.Nodes;
				int nodesCount = nodes.Count;
				for (int i = 0; i < nodesCount; i++)
				{
					bool childIsParent = CheckEnabled(ruleTargets, nodes[i]);
					// Stays true once any child has returned true.
					childHasParent = childHasParent ? true : childIsParent; 
				}
				// When any child reports true, this node gets the tree's colour again even if its
				// own flag lay outside the set.
				if (childHasParent)
				{
					node.ForeColor = treeTargets.TreeView.ForeColor;
				}

				return node.IsExpanded;
			}
			return false;
		}

	}
}
