/*
 * Shows the active rule configuration as a tree of check boxes and writes a filtered version of it
 * to a file the user picks. On load, updateConfiguration replaces the tree with one section per
 * word list, rule collection and option group, all checked, and keeps each section node in a
 * field. Changing a node's check box pushes the new state down to its descendants through
 * AfterCheck, and the tree helper's check-all and uncheck-all buttons depend on that. On Export,
 * saveConfiguration asks for a file name, creates a RuleConfigurationFile, fills it with
 * CopyFrom(Configuration), removes each unchecked word by its Tag string and each unchecked rule
 * by its position, then saves. ConfigurationFile and Configuration must both be set before the
 * dialog is shown.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui.Controls;
using TalreLio.GhostDoc.Platform;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Lets the user export the active configuration to another file, dropping every entry whose
    /// box is unchecked. The exported file names the active file as the one it inherits from.
    /// </summary>
    internal class ExportConfigurationDialog : Form
    {
        /// <summary>
        /// True while updateConfiguration rebuilds the tree, so AfterCheck does not cascade the
        /// checks made while nodes are added.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// Read only by getExportFilename, which compares its FilePath with the name the user
        /// picked before any export starts.
        /// </summary>
        private RuleConfigurationFile ruleConfigurationFile;
        /// <summary>
        /// updateConfiguration builds the tree from its lists and saveConfiguration starts the
        /// export from it through CopyFrom, so the node order in each rule section follows the
        /// order of its collections.
        /// </summary>
        private RuleConfiguration ruleConfiguration;
        /// <summary>
        /// Each section node is kept so saveConfiguration can read its children's check states
        /// without searching the tree.
        /// </summary>
        private TreeNode acronymsNode;
        private TreeNode abbreviationsNode;
        private TreeNode summaryOverridesNode;
        private TreeNode ofTheTriggerWordsNode;
        private TreeNode ofTheAdjectivesNode;
        private TreeNode noTheWordsNode;
        private TreeNode nonBreakingWordsNode;
        private TreeNode fileRulesNode;
        private TreeNode namespaceRulesNode;
        private TreeNode classRulesNode;
        private TreeNode interfaceRulesNode;
        private TreeNode structRulesNode;
        private TreeNode enumRulesNode;
        private TreeNode delegateRulesNode;
        private TreeNode constructorRulesNode;
        private TreeNode fieldRulesNode;
        private TreeNode eventRulesNode;
        private TreeNode indexerRulesNode;
        private TreeNode methodRulesNode;
        private TreeNode propertyRulesNode;
        private TreeNode javaScriptVariableRulesNode;
        private TreeNode javaScriptFunctionRulesNode;
        private TreeNode typeScriptClassRulesNode;
        private TreeNode typeScriptInterfaceRulesNode;
        private TreeNode typeScriptEnumRulesNode;
        private TreeNode typeScriptConstructorRulesNode;
        private TreeNode typeScriptPropertyRulesNode;
        private TreeNode typeScriptIndexerRulesNode;
        private TreeNode typeScriptMethodRulesNode;
        private TreeNode typeScriptMemberVariableRulesNode;
        private TreeNode typeScriptVariableRulesNode;
        /// <summary>
        /// Handed to addOptionsToConfiguration during saving, together with the exported Options.
        /// </summary>
        private TreeNode optionsNode;
        /// <summary>
        /// Export button. It is also the form's AcceptButton, so pressing Enter runs
        /// ultraButton1_Click as well.
        /// </summary>
        private UltraButton ultraButton1;
        /// <summary>
        /// Cancel button. Its DialogResult of Cancel closes the modal dialog without any handler.
        /// </summary>
        private UltraButton ultraButton2;
        private TreeView currentTreeView;
        private ImageList imageList1;
        private Panel panel1;
        /// <summary>
        /// Raises CheckAll, UncheckAll, ExpandAll and CollapseAll, which the ctlTreeHelper_
        /// handlers below act on.
        /// </summary>
        private TreeHelper ctlTreeHelper;
        /// <summary>
        /// Owns imageList1, which was created with it, so Dispose releases the list through this
        /// container.
        /// </summary>
        private IContainer components;
        private Panel buttonPanel;
        private Panel workspacePanel;
        /// <summary>
        /// A 2-pixel-high Fixed3D label used as a line between the workspace and the buttons.
        /// ExportConfigurationDialog_Load positions it.
        /// </summary>
        private Label label1;

        public ExportConfigurationDialog()
        {
            // Must come before setControlScaling, which sets properties on currentTreeView, and
            // that control only exists after this call.
            this.InitializeComponent();
            // Replaces the 792 x 475 client size set in InitializeComponent.
            this.ClientSize = new Size(600, 475);
            this.setControlScaling();
        }

        /// <summary>
        /// Must be set before Export is pressed. Its Filename becomes the inherited file name of
        /// the export and is refused as the export target.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        public RuleConfigurationFile ConfigurationFile
        {
            get
            {
                return this.ruleConfigurationFile;
            }
            set
            {
                this.ruleConfigurationFile = value;
            }
        }

        /// <summary>
        /// Must be set before the dialog loads, because updateConfiguration reads every list in it.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        public RuleConfiguration Configuration
        {
            get
            {
                return this.ruleConfiguration;
            }
            set
            {
                this.ruleConfiguration = value;
            }
        }

        /// <summary>
        /// Creates the controls with fixed positions that ExportConfigurationDialog_Load later
        /// moves. It loads the icon and the image stream from resources and wires every event
        /// handler. The sample child nodes added here appear only until updateConfiguration
        /// rebuilds the tree. Font-based autoscaling at 6 x 13 lets WinForms rescale the layout for
        /// other system fonts.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager
                (typeof(ExportConfigurationDialog));
            this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
            this.ultraButton2 = new Infragistics.Win.Misc.UltraButton();
            this.currentTreeView = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.ctlTreeHelper = new TalreLio.GhostDoc.Gui.Controls.TreeHelper();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.workspacePanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonPanel.SuspendLayout();
            this.workspacePanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.ultraButton1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left));
            this.ultraButton1.Location = new System.Drawing.Point(630, 6);
            this.ultraButton1.Name = "ExportButton";
            this.ultraButton1.TabIndex = 0;
            this.ultraButton1.Text = "Export";
            this.ultraButton1.Size = new System.Drawing.Size(74, 25);
            this.ultraButton1.Click += new System.EventHandler(this.ultraButton1_Click);
            this.ultraButton2.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left));
            this.ultraButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultraButton2.Location = new System.Drawing.Point(711, 6);
            this.ultraButton2.Name = "CanclButton";
            this.ultraButton2.TabIndex = 1;
            this.ultraButton2.Size = new System.Drawing.Size(74, 25);
            this.ultraButton2.Text = "Cancel";
            this.currentTreeView.CheckBoxes = true;
            this.currentTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.currentTreeView.HideSelection = false;
            this.currentTreeView.ImageIndex = -1;
            this.currentTreeView.Location = new System.Drawing.Point(4, 4);
            this.currentTreeView.Name = "ConfigurationItemsTreeView";
            this.currentTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("Acronyms", new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("SOAP"),
            new System.Windows.Forms.TreeNode("DUMMY"),
            new System.Windows.Forms.TreeNode("XIY")}),
            new System.Windows.Forms.TreeNode("\"Of the\" reordering", new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("Trigger words", new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("size"),
            new System.Windows.Forms.TreeNode("name")}),
            new System.Windows.Forms.TreeNode("Adjectives", new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("initial"),
            new System.Windows.Forms.TreeNode("maximum")})}),
            new System.Windows.Forms.TreeNode("\"No the\" words", new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("As"),
            new System.Windows.Forms.TreeNode("To"),
            new System.Windows.Forms.TreeNode("Your")})});
            this.currentTreeView.SelectedImageIndex = -1;
            this.currentTreeView.Size = new System.Drawing.Size(506, 342);
            this.currentTreeView.TabIndex = 0;
            this.currentTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.currentTreeView_AfterCheck);
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(manager.GetObject
                ("TreeIconsImageList.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.panel1.Controls.Add(this.currentTreeView);
            this.panel1.Location = new System.Drawing.Point(6, 7);
            this.panel1.Name = "TreeBorderPanel";
            this.panel1.Size = new System.Drawing.Size(518, 354);
            this.panel1.TabIndex = 2;
            this.ctlTreeHelper.Location = new System.Drawing.Point(262, 366);
            this.ctlTreeHelper.Name = "c_ctlTreeHelper";
            this.ctlTreeHelper.Size = new System.Drawing.Size(518, 24);
            this.ctlTreeHelper.TabIndex = 3;
            this.ctlTreeHelper.CheckAll += new EventHandler(ctlTreeHelper_CheckAll);
            this.ctlTreeHelper.CollapseAll += new EventHandler(ctlTreeHelper_CollapseAll);
            this.ctlTreeHelper.ExpandAll += new EventHandler(ctlTreeHelper_ExpandAll);
            this.ctlTreeHelper.UncheckAll += new EventHandler(ctlTreeHelper_UncheckAll);
            this.buttonPanel.Controls.Add(this.ultraButton1);
            this.buttonPanel.Controls.Add(this.ultraButton2);
            this.buttonPanel.Location = new System.Drawing.Point(0, 433);
            this.buttonPanel.Name = "ButtonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(792, 44);
            this.buttonPanel.TabIndex = 1;
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.workspacePanel.Controls.Add(this.panel1);
            this.workspacePanel.Controls.Add(this.ctlTreeHelper);
            this.workspacePanel.Name = "WorkspacePanel";
            this.workspacePanel.Size = new System.Drawing.Size(792, 394);
            this.workspacePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(0, 236);
            this.label1.Name = "ButtonPanelDividerLabel";
            this.label1.Size = new System.Drawing.Size(464, 2);
            this.label1.TabIndex = 3;
            this.AcceptButton = this.ultraButton1;
            this.ClientSize = new System.Drawing.Size(792, 475);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Icon = ((System.Drawing.Icon)(manager.GetObject("$this.Icon")));
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(550, 500);
            this.Name = "ExportConfigurationDialog";
            this.Text = GhostDoc.VersionIndependentName + " - Export";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Controls.Add(this.workspacePanel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonPanel);
            this.Load += new System.EventHandler(this.ExportConfigurationDialog_Load);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.buttonPanel.ResumeLayout(false);
            this.workspacePanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// base.Dispose releases the controls in Controls. components covers only the objects
        /// created with it, such as imageList1.
        /// </summary>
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
            // base.OnLoad raises Load, so the layout handler runs before the tree is filled.
            // Scaling is applied again afterwards.
            base.OnLoad(e);
            this.updateConfiguration();
            setControlScaling();
        }

        private void ExportConfigurationDialog_Load(object sender, EventArgs e)
        {
            // Sizes the tree to the workspace minus DPI-scaled margins. A 792-wide workspace gives
            // a panel 792 - DPI(15) wide, and the tree helper goes DPI(5) below the panel.
            this.panel1.Size = new Size(this.workspacePanel.Width - ControlScale.DPI(15), this.workspacePanel.Height - this.ctlTreeHelper.Height - ControlScale.DPI(20));
            // Example at a scale where DPI(n) returns n: a workspace 431 high (475 minus the
            // 44-high button panel) gives a panel 431 - 24 - 20 = 387 high, and the helper then
            // sits at Y = 7 + 387 + 5 = 399.
            this.ctlTreeHelper.Location = new Point(ControlScale.DPI(8), this.panel1.Location.Y + this.panel1.Height + ControlScale.DPI(5));
            this.ctlTreeHelper.Size = new System.Drawing.Size(this.workspacePanel.Width - ControlScale.DPI(15), this.ctlTreeHelper.Height);

            // Puts the divider at the bottom edge of the workspace, which is where the button
            // panel starts.
            this.label1.Location = new Point(ControlScale.DPI(6), this.workspacePanel.Height);
            this.label1.Size = new System.Drawing.Size(this.buttonPanel.Width - ControlScale.DPI(15), this.label1.Height);

            // Export sits to the left of Cancel: Cancel's width plus DPI(10) from the right edge,
            // then a DPI(8) gap.
            this.ultraButton1.Location = new Point(this.buttonPanel.Width - this.ultraButton1.Width - ControlScale.DPI(10) - this.ultraButton2.Width - ControlScale.DPI(8), ControlScale.DPI(10));
            // Example at a scale where DPI(n) returns n, with a 600-wide panel and 74-wide
            // buttons: Cancel is at X = 600 - 74 - 10 = 516 and Export at 516 - 8 - 74 = 434, so
            // Export ends at 508, 8 pixels before Cancel.
            this.ultraButton2.Location = new Point(this.buttonPanel.Width - this.ultraButton2.Width - ControlScale.DPI(10), ControlScale.DPI(10));
        }

        /// <summary>
        /// State only moves downward. Unchecking one child leaves its parent checked. Saving reads
        /// child states, so a checked section with some unchecked children exports only its checked
        /// ones.
        /// </summary>
        private void currentTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // While the tree is being built every node is set to checked anyway, so cascading at
            // that point is skipped.
            if (this.isUpdating)
            {
                return;
            }
            // Setting a child's Checked raises AfterCheck for that child. The state therefore
            // reaches every descendant, not just direct children.
            foreach (TreeNode node in e.Node.Nodes)
            {
                node.Checked = e.Node.Checked;
            }
        }

        /// <summary>
        /// Runs on click or on Enter. Setting DialogResult then closes the modally shown form.
        /// </summary>
        private void ultraButton1_Click(object sender, EventArgs e)
        {
            this.saveConfiguration();
            this.DialogResult = DialogResult.OK;
        }

        private void ctlTreeHelper_CheckAll(object sender, EventArgs e)
        {
            // Only root nodes are set. The AfterCheck cascade carries the state down to all nodes
            // below them.
            foreach (TreeNode node in this.currentTreeView.Nodes)
            {
                node.Checked = true;
            }
        }

        private void ctlTreeHelper_CollapseAll(object sender, EventArgs e)
        {
            this.currentTreeView.CollapseAll();
            if (this.currentTreeView.Nodes.Count > 0)
            {
                // Leaves the last root node (Options) open after collapsing everything.
                this.currentTreeView.Nodes[this.currentTreeView.Nodes.Count - 1].Expand();
            }
        }

        private void ctlTreeHelper_ExpandAll(object sender, EventArgs e)
        {
            this.currentTreeView.ExpandAll();
        }

        private void ctlTreeHelper_UncheckAll(object sender, EventArgs e)
        {
            // Uses the same cascade as CheckAll. Clearing the root boxes clears every word, option
            // and, through the Rules grouping node, every rule section and rule below it.
            foreach (TreeNode node in this.currentTreeView.Nodes)
            {
                node.Checked = false;
            }
        }

        /// <summary>
        /// Each word node keeps its string in Tag, because saving removes words by value. The
        /// section and all words start checked.
        /// </summary>
        private TreeNode addNode(TreeNodeCollection parentCollection, string nodeText, IEnumerable values)
        {
            TreeNode node = parentCollection.Add(nodeText);
            node.Checked = true;
            // Every element is cast to string, so values must yield strings only; any other
            // element throws InvalidCastException here. An empty list still adds the section node,
            // just with no children.
            foreach (string str in values)
            {
                TreeNode node2 = node.Nodes.Add(str);
                node2.Tag = str;
                node2.Checked = true;
            }
            return node;
        }

        /// <summary>
        /// Rule nodes carry no Tag. Saving pairs child node i with rule i, so nodes must be added
        /// in collection order.
        /// </summary>
        private TreeNode addNode(TreeNodeCollection parentCollection, string nodeText, RuleCollection rules)
        {
            TreeNode node = parentCollection.Add(nodeText);
            node.Checked = true;
            foreach (Rule rule in rules)
            {
                // The node text is rule.Name. Two rules with the same name get two nodes, and only
                // their position tells them apart.
                node.Nodes.Add(rule.Name).Checked = true;
            }
            return node;
        }

        /// <summary>
        /// Adds a leaf under parentNode rather than a new section, so unlike the other overloads it
        /// returns nothing.
        /// </summary>
        private void addNode(TreeNode parentNode, string nodeText, OptionItem value)
        {
            // Tag holds the OptionItem the node stands for.
            TreeNode node = parentNode.Nodes.Add(nodeText);
            node.Tag = value;
            node.Checked = true;
        }

        private TreeNode addNode(TreeNodeCollection parentCollection, string nodeText, Options options)
        {
            TreeNode node = parentCollection.Add(nodeText);
            node.Checked = true;
            // Each option's current value is written into the node text when the tree is built.
            // The OptionItem tag identifies the leaf without parsing that text.
            this.addNode(node, "Null represented as: " + options.NullAsText, OptionItem.NullAsText);
            this.addNode(node, "False represented as: " + options.FalseAsText, OptionItem.FalseAsText);
            this.addNode(node, "True represented as: " + options.TrueAsText, OptionItem.TrueAsText);
            this.addNode(node, "Custom text: " + options.InitialCommentCustomText, OptionItem.InitialTemplateCustomText);
            return node;
        }

        /// <summary>
        /// Rebuilds the tree from Configuration. The placeholder nodes from InitializeComponent are
        /// discarded by the Clear call.
        /// </summary>
        private void updateConfiguration()
        {
            this.isUpdating = true;
            // BeginUpdate and EndUpdate stop the tree from repainting after each of the many
            // section and child nodes added below.
            this.currentTreeView.BeginUpdate();
            this.currentTreeView.Nodes.Clear();
            // The first three sections take their words from GetIncluded, and the next four pass
            // their collections directly. In both cases each child's Tag is the word string.
            this.acronymsNode = this.addNode(this.currentTreeView.Nodes, "Acronyms", this.ruleConfiguration.Acronyms.GetIncluded());
            this.abbreviationsNode = this.addNode(this.currentTreeView.Nodes, "Abbreviations", this.ruleConfiguration.Abbreviations.GetIncluded());
            this.summaryOverridesNode = this.addNode(this.currentTreeView.Nodes, "SummaryOverrides", this.ruleConfiguration.SummaryOverrides.GetIncluded());
            this.ofTheTriggerWordsNode = this.addNode(this.currentTreeView.Nodes, "\"Of the\" trigger words", this.ruleConfiguration.OfTheWords);
            this.ofTheAdjectivesNode = this.addNode(this.currentTreeView.Nodes, "\"Of the\" adjectives", this.ruleConfiguration.OfTheWordAdjectives);
            this.noTheWordsNode = this.addNode(this.currentTreeView.Nodes, "\"No the\" words", this.ruleConfiguration.NoTheWords);
            this.nonBreakingWordsNode = this.addNode(this.currentTreeView.Nodes, "Non-breaking words", this.ruleConfiguration.NonBreakingWords);
            // This grouping node holds no data. Saving reads only the check states of its
            // children.
            TreeNode parentNode = this.currentTreeView.Nodes.Add("Rules");
            parentNode.Checked = true;
            // Each rule section goes into its own field so saveConfiguration can pair it with the
            // same-named collection in the exported configuration.
            this.fileRulesNode = this.addNode(parentNode.Nodes, "File rules", this.ruleConfiguration.FileRules);
            this.namespaceRulesNode = this.addNode(parentNode.Nodes, "Namespace rules", this.ruleConfiguration.NamespaceRules);
            this.classRulesNode = this.addNode(parentNode.Nodes, "Class rules", this.ruleConfiguration.ClassRules);
            this.interfaceRulesNode = this.addNode(parentNode.Nodes, "Interface rules", this.ruleConfiguration.InterfaceRules);
            this.structRulesNode = this.addNode(parentNode.Nodes, "Struct rules", this.ruleConfiguration.StructRules);
            this.enumRulesNode = this.addNode(parentNode.Nodes, "Enum rules", this.ruleConfiguration.EnumRules);
            this.delegateRulesNode = this.addNode(parentNode.Nodes, "Delegate rules", this.ruleConfiguration.DelegateRules);
            this.constructorRulesNode = this.addNode(parentNode.Nodes, "Constructor rules", this.ruleConfiguration.ConstructorRules);
            this.fieldRulesNode = this.addNode(parentNode.Nodes, "Field rules", this.ruleConfiguration.FieldRules);
            this.eventRulesNode = this.addNode(parentNode.Nodes, "Event rules", this.ruleConfiguration.EventRules);
            this.indexerRulesNode = this.addNode(parentNode.Nodes, "Indexer rules", this.ruleConfiguration.IndexerRules);
            this.methodRulesNode = this.addNode(parentNode.Nodes, "Method rules", this.ruleConfiguration.MethodRules);
            this.propertyRulesNode = this.addNode(parentNode.Nodes, "Property rules", this.ruleConfiguration.PropertyRules);
            this.javaScriptVariableRulesNode = this.addNode(parentNode.Nodes, "JavaScript Varialbe rules", this.ruleConfiguration.JavaScriptVarialbeRules);
            this.javaScriptFunctionRulesNode = this.addNode(parentNode.Nodes, "JavaScript Function rules", this.ruleConfiguration.JavaScriptFunctionRules);
            this.typeScriptClassRulesNode = this.addNode(parentNode.Nodes, "TypeScript Class rules", this.ruleConfiguration.TypeScriptClassRules);
            this.typeScriptInterfaceRulesNode = this.addNode(parentNode.Nodes, "TypeScript Interface rules", this.ruleConfiguration.TypeScriptInterfaceRules);
            this.typeScriptEnumRulesNode = this.addNode(parentNode.Nodes, "TypeScript Enum rules", this.ruleConfiguration.TypeScriptEnumRules);
            this.typeScriptConstructorRulesNode = this.addNode(parentNode.Nodes, "TypeScript Constructor rules", this.ruleConfiguration.TypeScriptConstructorRules);
            this.typeScriptPropertyRulesNode = this.addNode(parentNode.Nodes, "TypeScript Property rules", this.ruleConfiguration.TypeScriptPropertyRules);
            this.typeScriptIndexerRulesNode = this.addNode(parentNode.Nodes, "TypeScript Indexer rules", this.ruleConfiguration.TypeScriptIndexerRules);
            this.typeScriptMethodRulesNode = this.addNode(parentNode.Nodes, "TypeScript Method rules", this.ruleConfiguration.TypeScriptMethodRules);
            this.typeScriptMemberVariableRulesNode = this.addNode(parentNode.Nodes, "TypeScript Member Variable rules", this.ruleConfiguration.TypeScriptMemberVariableRules);
            this.typeScriptVariableRulesNode = this.addNode(parentNode.Nodes, "TypeScript Variable rules", this.ruleConfiguration.TypeScriptVariableRules);
            // Options is added last, which is why the tree helper's CollapseAll re-expands the
            // final root node.
            this.optionsNode = this.addNode(this.currentTreeView.Nodes, "Options", this.ruleConfiguration.Options);
            // Everything is collapsed except Rules, so the rule sections are visible on open.
            this.currentTreeView.CollapseAll();
            parentNode.Expand();
            this.currentTreeView.EndUpdate();
            if (this.currentTreeView.Nodes.Count > 0)
            {
                // Scrolls back to the top after the rebuild.
                this.currentTreeView.Nodes[0].EnsureVisible();
            }
            this.isUpdating = false;
        }

        /// <summary>
        /// Returns null if the user cancels or picks the active file; the caller then exports
        /// nothing.
        /// </summary>
        private string getExportFilename()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Export";
                // The first filter entry is the default, so the dialog opens on *.gdc files.
                dialog.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
                dialog.CheckFileExists = false;
                // Asks before replacing an existing file, so no separate overwrite check is needed
                // here.
                dialog.OverwritePrompt = true;
                dialog.ValidateNames = true;
                // With AddExtension on, a typed name with no extension gets this one: "shared"
                // becomes "shared.gdc".
                dialog.DefaultExt = ".gdc";
                dialog.AddExtension = true;
                // Puts the process's current directory back after the dialog closes, so browsing
                // here does not change relative paths elsewhere.
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                // The comparison ignores case, because Windows file names do. Saving over the
                // active file would also make it name itself as its inherited file.
                if (string.Compare(this.ruleConfigurationFile.FilePath, dialog.FileName, true) == 0)
                {
                    MessageBox.Show(this, "The specified filename is used by the currently active configration file." + Environment.NewLine + "Please choose another filename and/or location.", GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return null;
                }
                return dialog.FileName;
            }
        }

        /// <summary>
        /// Unchecked words are removed by their Tag string. Checked words stay untouched.
        /// </summary>
        private void addRulesToConfiguration(TreeNode rulesNode, StringCollection targetRuleStringCollection)
        {
            // StringCollection.Remove drops only the first matching entry and ignores words that
            // are not present. A word listed twice, with one of its nodes unchecked, loses a
            // single copy.
            foreach (TreeNode node in rulesNode.Nodes)
            {
                if (!node.Checked)
                {
                    targetRuleStringCollection.Remove((string)node.Tag);
                }
            }
        }

        /// <summary>
        /// Unlike the word sections, rules are matched by their position in the collection, not by
        /// name.
        /// </summary>
        private void addRulesToTargetRuleCollection(TreeNode rulesNode, RuleCollection targetRuleCollection)
        {
            // Runs from the end so that RemoveAt does not shift rules that are still to be
            // visited. Example: with rules 0-2 and rules 0 and 2 unchecked, rule 2 is removed
            // first, then rule 0, and rule 1 remains.
            for (int i = targetRuleCollection.Count - 1; i >= 0; i--)
            {
                // Relies on node i still matching rule i. A rule collection longer than the node
                // list would index past the nodes.
                if (!rulesNode.Nodes[i].Checked)
                {
                    targetRuleCollection.RemoveAt(i);
                }
            }
        }

        private void addOptionsToConfiguration(TreeNode optionsNode, Options options)
        {
        }

        private void saveConfiguration()
        {
            // A null filename means nothing is written and no error is shown.
            string exportFilename = this.getExportFilename();
            if (exportFilename != null)
            {
                // Holds the stage text for the error message. It stays empty only until the first
                // assignment inside the try block.
                string str2 = string.Empty;
                try
                {
                    // Set before each stage, so the error message tells a failure while filtering
                    // apart from a failure while writing.
                    str2 = "Exporting configuration data failed:";
                    // The file object is created for the chosen path. It is filled from the active
                    // configuration and then filtered section by section before anything is
                    // written.
                    RuleConfigurationFile file = new RuleConfigurationFile(exportFilename);
                    file.Configuration.CopyFrom(this.ruleConfiguration);
                    // Only child nodes are read; a section's own check box matters only through
                    // the cascade to its children.
                    foreach (TreeNode node in this.acronymsNode.Nodes)
                    {
                        if (!node.Checked)
                        {
                            file.Configuration.Acronyms.Remove((string)node.Tag);
                        }
                    }
                    // Abbreviations and SummaryOverrides are filtered the same way as Acronyms:
                    // the Tag string of each unchecked child is removed.
                    foreach (TreeNode node2 in this.abbreviationsNode.Nodes)
                    {
                        if (!node2.Checked)
                        {
                            file.Configuration.Abbreviations.Remove((string)node2.Tag);
                        }
                    }
                    foreach (TreeNode node3 in this.summaryOverridesNode.Nodes)
                    {
                        if (!node3.Checked)
                        {
                            file.Configuration.SummaryOverrides.Remove((string)node3.Tag);
                        }
                    }
                    // The four StringCollection word lists use the shared helper. The three
                    // sections above are filtered inline with the same rule.
                    this.addRulesToConfiguration(this.ofTheTriggerWordsNode, file.Configuration.OfTheWords);
                    this.addRulesToConfiguration(this.ofTheAdjectivesNode, file.Configuration.OfTheWordAdjectives);
                    this.addRulesToConfiguration(this.noTheWordsNode, file.Configuration.NoTheWords);
                    this.addRulesToConfiguration(this.nonBreakingWordsNode, file.Configuration.NonBreakingWords);
                    // Example: File rules has three rules and only the second is unchecked, so the
                    // exported FileRules keeps rules 0 and 2 in their original order.
                    this.addRulesToTargetRuleCollection(this.fileRulesNode, file.Configuration.FileRules);
                    this.addRulesToTargetRuleCollection(this.namespaceRulesNode, file.Configuration.NamespaceRules);
                    this.addRulesToTargetRuleCollection(this.classRulesNode, file.Configuration.ClassRules);
                    this.addRulesToTargetRuleCollection(this.interfaceRulesNode, file.Configuration.InterfaceRules);
                    this.addRulesToTargetRuleCollection(this.structRulesNode, file.Configuration.StructRules);
                    this.addRulesToTargetRuleCollection(this.enumRulesNode, file.Configuration.EnumRules);
                    this.addRulesToTargetRuleCollection(this.delegateRulesNode, file.Configuration.DelegateRules);
                    this.addRulesToTargetRuleCollection(this.constructorRulesNode, file.Configuration.ConstructorRules);
                    this.addRulesToTargetRuleCollection(this.fieldRulesNode, file.Configuration.FieldRules);
                    this.addRulesToTargetRuleCollection(this.eventRulesNode, file.Configuration.EventRules);
                    this.addRulesToTargetRuleCollection(this.indexerRulesNode, file.Configuration.IndexerRules);
                    this.addRulesToTargetRuleCollection(this.methodRulesNode, file.Configuration.MethodRules);
                    this.addRulesToTargetRuleCollection(this.propertyRulesNode, file.Configuration.PropertyRules);
                    this.addRulesToTargetRuleCollection(this.javaScriptVariableRulesNode, file.Configuration.JavaScriptVarialbeRules);
                    this.addRulesToTargetRuleCollection(this.javaScriptFunctionRulesNode, file.Configuration.JavaScriptFunctionRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptClassRulesNode, file.Configuration.TypeScriptClassRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptInterfaceRulesNode, file.Configuration.TypeScriptInterfaceRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptEnumRulesNode, file.Configuration.TypeScriptEnumRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptConstructorRulesNode, file.Configuration.TypeScriptConstructorRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptPropertyRulesNode, file.Configuration.TypeScriptPropertyRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptIndexerRulesNode, file.Configuration.TypeScriptIndexerRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptMethodRulesNode, file.Configuration.TypeScriptMethodRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptMemberVariableRulesNode, file.Configuration.TypeScriptMemberVariableRules);
                    this.addRulesToTargetRuleCollection(this.typeScriptVariableRulesNode, file.Configuration.TypeScriptVariableRules);
                    this.addOptionsToConfiguration(this.optionsNode, file.Configuration.Options);
                    // From here on, any exception is reported as a write failure.
                    str2 = "Writing configuration data failed:";
                    // If Save or any earlier step inside the try block throws, the catch below
                    // shows the filename, this stage text and the full exception in a single
                    // message box, and the method then returns normally.
                    file.Save();
                }

                catch (Exception exception)
                {
                    // Lays out the error as the quoted filename, a new line, the stage text, a new
                    // line, then the full exception text.
                    DialogResult result = MessageBox.Show(this, string.Format("Error exporting to \"{0}\": {1}{2}{1}{3}", new object[] { exportFilename, 
					Environment.NewLine, str2, exception }), GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void setControlScaling()
        {
            // Scales the tree's indent and row height through ControlScale.DPI. It runs in the
            // constructor and again on load.
            this.currentTreeView.Indent = ControlScale.DPI(19);
            this.currentTreeView.ItemHeight = ControlScale.DPI(16);
        }
    }
}
