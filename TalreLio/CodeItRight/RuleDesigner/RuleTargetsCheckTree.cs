/*
 * A checkbox tree for picking a combination of RuleTargets flags. The nodes are built on Load, and
 * each node's text, with spaces removed, is parsed case-insensitively as a RuleTargets name, so
 * each node stands for one flag. AvailableValues greys out nodes whose flag is outside its mask,
 * and Value checks the nodes whose flag is inside its mask. User checks cascade to children and
 * the parent, then raise ValueChanged. Values assigned before Load are only stored, and Initialize
 * applies them once the nodes exist.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.RuleDesigner
{
    /// <summary>
    /// Represents a <see cref="TreeView"/> used for selecting a rule's
    /// targets.
    /// </summary>
    public sealed class RuleTargetsCheckTree : FramedViewControl
    {
        #region Fields

        /// <summary>
        /// The single child control, handed to the framing base class through this.Control in
        /// InitializeComponent.
        /// </summary>
        private TreeView tree;
        private Container components = null;
        
        /// <summary>
        /// None means no restriction: CheckAvailablityByTargets then enables every node.
        /// </summary>
        private RuleTargets availableValues = RuleTargets.None;
        /// <summary>
        /// Returned unchanged while the tree has no nodes; after that, each Value read overwrites
        /// it.
        /// </summary>
        private RuleTargets value = RuleTargets.None;

        private bool readOnly = false;
        /// <summary>
        /// Re-entrancy guard. While true, AfterCheck and BeforeCheck return at once, so Checked
        /// changes made by code don't cascade, don't raise ValueChanged and aren't cancelled.
        /// </summary>
        private bool updatingFromValue = false;

        /// <summary>
        /// A node counts as disabled exactly when its ForeColor equals this colour; every check of
        /// availability compares against it.
        /// </summary>
        private readonly Color disabledColor = SystemColors.GrayText;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleTargetsCheckTree"/>
        /// class.
        /// </summary>
        public RuleTargetsCheckTree()
        {
            #region Initialize Component
            
            InitializeComponent();
            
            #endregion
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when the value is changed.
        /// </summary>
        public event EventHandler ValueChanged;
        
        /// <summary>
        /// Gets or sets a flag indicating whether the control is enabled.
        /// </summary>
        /// <value>
        /// <b>true</b> to enable the controls; otherwise, <b>false</b>.
        /// </value>
        public bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                
                // Enabled uses the Window background and disabled uses the Control background,
                // applied to both the frame and the tree so they match.
                Color backgroundColor = SystemColors.Window;
                if (!value)
                {
                    backgroundColor = SystemColors.Control;
                }

                this.BackColor = backgroundColor;
                this.tree.BackColor = backgroundColor;
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether the control is in read-only
        /// mode.
        /// </summary>
        /// <value>
        /// <b>true</b> to display the control as read-only; otherwise,
        /// <b>false</b>.
        /// </value>
        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                // Only a real change does anything; read-only is shown by disabling the control,
                // and BeforeCheck also cancels checks while readOnly is set.
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    Enabled = !this.readOnly;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public RuleTargets Value
        {
            get
            {
                // Once the tree is filled, the getter rebuilds the mask from the tree every time and
                // overwrites the stored field. The result therefore reflects user edits, not the last
                // assigned value.
                TreeNodeCollection nodes = this.tree.Nodes;
                if (nodes.Count == 0)
                {
                    return this.value;
                }
                this.value = RuleTargets.None;
                int num = nodes.Count;
                for (int i = 0; i < num; i++)
                {
                    // Each root adds its own flag when checked and enabled, plus its children's
                    // flags; checking only "Class" under "Type" adds Class but not Type.
                    this.value |= GetTargetsFor(nodes[i]);
                }
                return this.value;
            }
            set
            {
                this.value = value;
                // The guard keeps SetVisibilityByValue's Checked assignments from cascading, so
                // assigning Value never raises ValueChanged.
                this.updatingFromValue = true;
                TreeNodeCollection nodes = this.tree.Nodes;
                int num = nodes.Count;
                for (int i = 0; i < num; i++)
                {
                    // Nodes are only added in Initialize, on Load. Before then the tree is empty,
                    // so this loop does nothing and Initialize applies the stored value.
                    SetVisibilityByValue(this.value, nodes[i]);
                }
                this.updatingFromValue = false;
            }
        }

        /// <summary>
        /// Gets or sets the available values.
        /// </summary>
        /// <value>The available values.</value>
        public RuleTargets AvailableValues
        {
            get { return this.availableValues; }
            set
            {
                if (this.availableValues != value)
                {
                    this.availableValues = value;
                    TreeNodeCollection nodes = this.tree.Nodes;
                    int num = nodes.Count;
                    for (int i = 0; i < num; i++)
                    {
                        // The result is discarded; the call is made only to recolour the nodes and
                        // to uncheck the ones now unavailable.
                        bool dummy = CheckAvailablityByTargets(
                            this.availableValues, nodes[i]);
                    }
                }
            }
        }
        
        #endregion
        
        #region Dispose
        
        /// <summary>
        /// Releases all resources used by this <see cref="T:System.ComponentModel.Component"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the tree itself is released through
            // the base control.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        
        #endregion
        
        #region Component Designer generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            // treeTargets
            this.tree = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            this.tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tree.CheckBoxes = true;
            this.tree.FullRowSelect = true;
            this.tree.ImageIndex = -1;
            this.tree.Location = new System.Drawing.Point(0, 0);
            this.tree.Name = "treeTargets";
            this.tree.SelectedImageIndex = 0;
            this.tree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.AfterCheck);
            this.tree.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.BeforeCheck);
            this.tree.DoubleClick += new System.EventHandler(this.TreeDoubleClick);
            this.Control = this.tree;
            // RuleTargetsCheckTree
            this.Name = "RuleTargetsCheckTree";
            this.Load += new System.EventHandler(this.Initialize);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ResumeLayout(false);
        }
        
        #endregion

        #region Initialization and event handlers

        /// <summary>
        /// Runs on Load. Every node text must match a RuleTargets name once spaces are removed
        /// ("Code Region" becomes CodeRegion), otherwise the Enum.Parse calls below throw.
        /// </summary>
        private void Initialize(object sender, EventArgs e)
        {
            #region Initialize Content

            this.SuspendLayout();

            TreeNodeCollection nodes = this.tree.Nodes;
            nodes.AddRange(new TreeNode[] {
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

            this.tree.SelectedImageIndex = -1;
            // All nodes are expanded so the second-level choices are visible without extra clicks.
            this.tree.ExpandAll();

            // Marking nodes unavailable unchecks them, so the guard keeps that from cascading or
            // raising ValueChanged during setup.
            this.updatingFromValue = true;
            for (int i = 0; i < nodes.Count; i++)
            {
                CheckAvailablityByTargets(this.availableValues, nodes[i]);
            }
            this.updatingFromValue = false;
            // Reapplies the value stored before Load, now that nodes exist; the setter sets its
            // own guard.
            Value = this.value;

            this.ResumeLayout(false);

            #endregion
        }
        
        private void AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (this.updatingFromValue)
            {
                return;
            }
            // Setting the guard makes the Checked assignments below skip this handler, so the
            // cascade goes only one level down and one level up. That covers everything only
            // because Initialize builds a tree two levels deep.
            this.updatingFromValue = true;

            #region AfterCheck: Update Children

            // Update the children of the node that was just checked
            if (e.Node != null)
            {
                TreeNode node = e.Node;
                
                TreeNodeCollection children = node.Nodes;
                int childrenCount = children.Count;
                for (int i = 0; i < childrenCount; i++)
                {
                    // don't change the disabled ones.
                    if (children[i].ForeColor != this.disabledColor)
                    {
                        // Disabled children keep whatever state they had.
                        children[i].Checked = node.Checked;
                    }
                }

                #region Update the parent node

                // The parent is checked only if all of its enabled children
                // are checked.

                if (node.Parent != null)
                {
                    // The clicked node is one of the siblings, so unchecking one child unchecks
                    // the parent. Under Member, with Constant disabled and the other seven
                    // checked, the parent is checked.
                    bool checkVal = true;

                    TreeNodeCollection siblings = node.Parent.Nodes;
                    int siblingsCount = siblings.Count;
                    for (int i = 0; i < siblingsCount; i++)
                    {
                        if (siblings[i].ForeColor != this.disabledColor)
                        {
                            if (!siblings[i].Checked)
                            {
                                checkVal = false;
                                break; // no use in going on if one enabled
                            }
                            // sibling is unchecked.
                        }
                    }
                    
                    // Because of the guard, this does not cascade back down; otherwise unchecking
                    // one child would uncheck all its siblings through the parent.
                    node.Parent.Checked = checkVal;
                }

                #endregion
            }

            #endregion
            
            #region AfterCheck: Update Self

            // Notify listeners of the change

            NotifyChanged();

            #endregion

            // ValueChanged has been raised once for the user's action, after the cascade; the
            // guard is cleared only now.
            this.updatingFromValue = false;
        }

        private void BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            if (this.updatingFromValue)
            {
                return;
            }

            #region BeforeCheck

            // Verify whether the node can be checked based on the available
            // values

            if (this.readOnly || e.Node != null
                && e.Node.ForeColor == this.disabledColor)
            {
                e.Cancel = true;
            }

            #endregion
        }

        private void TreeDoubleClick(object sender, EventArgs e)
        {
            TreeNode node = this.tree.SelectedNode;
            // Only leaf nodes toggle on double-click. The toggle still passes through BeforeCheck
            // and AfterCheck, so read-only and disabled rules apply.
            if (node != null && node.GetNodeCount(false) == 0)
            {
                node.Checked = !node.Checked;
            }
        }

        #endregion

        #region Checking methods

        private void NotifyChanged()
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private RuleTargets GetTargetsFor(TreeNode node)
        {
            #region GetTargetFor
            
            RuleTargets value = RuleTargets.None;

            if (node != null)
            {
                if (node.Checked)
                {
                    // A disabled node adds nothing even if it is checked.
                    if (node.ForeColor != this.disabledColor)
                    {
                        value |= (RuleTargets)Enum.Parse(
                            typeof(RuleTargets), node.Text.Replace(" ", ""),
                            true);
                    }
                }
                
                // Children are visited whatever the parent's state, so a checked child counts
                // under an unchecked parent.
                TreeNodeCollection children = node.Nodes;
                int num = children.Count;
                for (int i = 0; i < num; i++)
                {
                    value |= GetTargetsFor(children[i]);
                }
            }

            return value;

            #endregion
        }

        private void SetVisibilityByValue(RuleTargets value, TreeNode node)
        {
            if (node == null)
            {
                return;
            }

            // The node's flag comes from its text in the same way as in GetTargetsFor.
            RuleTargets target =
                (RuleTargets)Enum.Parse(typeof(RuleTargets),
                node.Text.Replace(" ", ""), true);

            if (node.ForeColor != this.disabledColor)
            {
                // The node is checked only when every bit of its flag is in value. If a flag spans
                // several bits, a mask holding only some of them leaves the node unchecked.
                node.Checked = ((value & target) == target);
            }
            else
            {
                // Disabled nodes are always cleared, whatever the value contains.
                node.Checked = false;
            }

            TreeNodeCollection children = node.Nodes;
            int num = children.Count;
            for (int i = 0; i < num; i++)
            {
                SetVisibilityByValue(value, children[i]);
            }
        }

        private bool CheckAvailablityByTargets(RuleTargets value, TreeNode node)
        {
            #region CheckAvailablityByTargets
            
            if (node == null)
            {
                return false;
            }

            RuleTargets target =
                (RuleTargets)Enum.Parse(typeof(RuleTargets),
                node.Text.Replace(" ", ""), true);
            
            // A mask other than None restricts the nodes: a node stays enabled only if all of its
            // flag's bits are available.
            if ( value != RuleTargets.None ) // Standard value (no root with
            {
                                                 // targets)
                if ((value & target) == target)
                {
                    //(Checking already enabled)
                    node.ForeColor = this.tree.ForeColor;
                }
                else
                {
                    // A node that is unavailable is greyed and cleared, so its old check cannot
                    // leak into Value.
                    node.ForeColor = this.disabledColor;
                    node.Checked = false;
                }
            }
            else // Root with targets - everything can be checked
            {
                node.ForeColor = this.tree.ForeColor;
            }

            bool valid = false;
            
            TreeNodeCollection children = node.Nodes;
            int num = children.Count;
            for (int i = 0; i < num; i++)
            {
                 // This node has children that are checkable. This node
                valid = CheckAvailablityByTargets(value, children[i]) || valid;
                //is valided too.
            }
            
            if ( valid )
            {
                // A parent with any enabled child is re-enabled. If only Class is available, Type
                // is first greyed and then enabled again here, so Class can be reached.
                node.ForeColor = this.tree.ForeColor;
            }

            // Returns true when the node ended up enabled, which the parent's loop uses to decide
            // its own state.
            return node.ForeColor.Equals(this.tree.ForeColor);

            #endregion
        }

        #endregion
    }
}
