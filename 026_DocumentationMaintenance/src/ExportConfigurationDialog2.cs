/*
 * Lets the user pick which parts of the active rule configuration to export, then writes those
 * parts to a new file. On load, FillTree builds a checkbox tree from the Configuration property:
 * acronyms, the "Of the" and "No the" word lists, one group per rule kind, and an Options group.
 * It keeps a reference to each group node so the export step can find it again. On Export, a copy
 * is loaded from the active file's path, items whose nodes are unchecked are removed from the copy
 * by tag or by position, and the copy is saved under the chosen name. Configuration must be set
 * before the dialog is shown, because FillTree reads it during OnLoad.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using TalreLio.GhostDoc;
    using TalreLio.GhostDoc.Gui;
    using TalreLio.GhostDoc.Gui.Controls;

    internal class ExportConfigurationDialog2 : EmptyPrimaryDialogTemplate
    {
        /// <summary>
        /// Product name used as the caption of message boxes; it is static and is reassigned by
        /// every constructor call.
        /// </summary>
        private static string s_productName;
        /// <summary>
        /// True while FillTree builds the tree, so that AfterCheck skips its cascade for the many
        /// Checked assignments made during the build.
        /// </summary>
        private bool m_updating;
        /// <summary>
        /// Configuration whose contents fill the tree and whose FilePath is both the export source
        /// and the one name the export target may not use.
        /// </summary>
        private RuleConfigurationFile m_configurationFile;
        /// <summary>
        /// Group nodes kept after FillTree so that ExportConfiguration can walk their children;
        /// each one is valid only after the tree has been filled.
        /// </summary>
        private TreeNode m_acronymsNode;
        private TreeNode m_ofTheTriggerWordsNode;
        private TreeNode m_ofTheAdjectivesNode;
        private TreeNode m_noTheWordsNode;
        private TreeNode m_namespaceRulesNode;
        private TreeNode m_classRulesNode;
        private TreeNode m_constructorRulesNode;
        private TreeNode m_fieldRulesNode;
        private TreeNode m_eventRulesNode;
        private TreeNode m_indexerRulesNode;
        private TreeNode m_interfaceRulesNode;
        private TreeNode m_methodRulesNode;
        private TreeNode m_parameterRulesNode;
        private TreeNode m_propertyRulesNode;
        private TreeNode m_structRulesNode;
        private TreeNode m_enumRulesNode;
        private TreeNode m_delegateRulesNode;
        private TreeNode m_javaScriptVariableRulesNode;
        private TreeNode m_javaScriptFunctionRulesNode;
        private TreeNode m_typeScriptClassRulesNode;
        private TreeNode m_typeScriptInterfaceRulesNode;
        private TreeNode m_typeScriptEnumRulesNode;
        private TreeNode m_typeScriptConstructorRulesNode;
        private TreeNode m_typeScriptPropertyRulesNode;
        private TreeNode m_typeScriptIndexerRulesNode;
        private TreeNode m_typeScriptMethodRulesNode;
        private TreeNode m_typeScriptMemberVariableRulesNode;
        private TreeNode m_typeScriptVariableRulesNode;
        private TreeNode m_optionsNode;
        private Button c_btnExport;
        private Button c_btnCancel;
        private Label c_lblExportDivider;
        private ReadOnlyRichTextBox c_rtfHelp;
        private System.Windows.Forms.TreeView c_tvwConfigurationItems;
        private System.Windows.Forms.ImageList c_imlTreeIcons;
        private Panel c_pnlTreeBorder;
        private Panel c_pnlTreePadding;
        private Label c_lblHorzDivider;
        private TreeHelper c_ctlTreeHelper;
        private IContainer components;

        /// <summary>
        /// Runs InitializeComponent before touching any controls, since they exist only after it
        /// has run.
        /// </summary>
        public ExportConfigurationDialog2()
        {
            s_productName = Acme.GhostDoc.Platform.GhostDoc.VersionIndependentName;
            InitializeComponent();
            base.ConnectToHelp("GhostDoc.chm", @"Html\Reference\GUI\exportDialog.htm", true);
            // Repaints the divider labels in the color of the panel each sits on, replacing the
            // colors set in InitializeComponent so that the labels act as plain spacing.
            c_lblExportDivider.BackColor = ButtonPanel.BackColor;
            c_lblHorzDivider.BackColor = WorkspacePanel.BackColor;
            c_rtfHelp.Rtf = UiResources.ExportConfigurationDialog;
        }

        private void InitializeComponent()
        {
            components = new Container();
            ResourceManager manager = new ResourceManager(typeof (ExportConfigurationDialog2));
            this.c_btnExport = new Button();
            this.c_btnCancel = new Button();
            this.c_lblExportDivider = new Label();
            this.c_rtfHelp = new ReadOnlyRichTextBox();
            this.c_tvwConfigurationItems = new System.Windows.Forms.TreeView();
            this.c_imlTreeIcons = new System.Windows.Forms.ImageList(this.components);
            this.c_pnlTreeBorder = new Panel();
            this.c_pnlTreePadding = new Panel();
            this.c_lblHorzDivider = new Label();
            this.c_ctlTreeHelper = new TreeHelper();
            ButtonPanel.SuspendLayout();
            WorkspacePanel.SuspendLayout();
            this.c_pnlTreeBorder.SuspendLayout();
            this.c_pnlTreePadding.SuspendLayout();
            base.SuspendLayout();
            ButtonPanel.BackColor = Color.Transparent;
            ButtonPanel.Controls.Add(this.c_btnExport);
            ButtonPanel.Controls.Add(this.c_lblExportDivider);
            ButtonPanel.Controls.Add(this.c_btnCancel);
            ButtonPanel.DockPadding.Bottom = 6;
            ButtonPanel.DockPadding.Left = 6;
            ButtonPanel.DockPadding.Right = 6;
            ButtonPanel.DockPadding.Top = 6;
            ButtonPanel.Location = new Point(0, 433);
            ButtonPanel.Name = "ButtonPanel";
            ButtonPanel.Size = new Size(792, 35);
            WorkspacePanel.BackColor = SystemColors.Window;
            WorkspacePanel.Controls.Add(this.c_pnlTreeBorder);
            WorkspacePanel.Controls.Add(this.c_ctlTreeHelper);
            WorkspacePanel.Controls.Add(this.c_lblHorzDivider);
            WorkspacePanel.Controls.Add(this.c_rtfHelp);
            WorkspacePanel.DockPadding.Bottom = 12;
            WorkspacePanel.DockPadding.Left = 12;
            WorkspacePanel.DockPadding.Right = 12;
            WorkspacePanel.DockPadding.Top = 12;
            WorkspacePanel.Name = "WorkspacePanel";
            WorkspacePanel.Size = new Size(792, 394);
            this.c_btnExport.Dock = DockStyle.Right;
            this.c_btnExport.Location = new Point(630, 6);
            this.c_btnExport.Name = "c_btnExport";
            this.c_btnExport.TabIndex = 0;
            this.c_btnExport.Text = "Export";
            this.c_btnExport.UseVisualStyleBackColor = true;
            this.c_btnExport.Click += new EventHandler(this.c_btnExport_Click);
            this.c_btnCancel.DialogResult = DialogResult.Cancel;
            this.c_btnCancel.Dock = DockStyle.Right;
            this.c_btnCancel.Location = new Point(0x2c7, 6);
            this.c_btnCancel.Name = "c_btnCancel";
            this.c_btnCancel.TabIndex = 1;
            this.c_btnCancel.UseVisualStyleBackColor = true;
            this.c_btnCancel.Text = "Cancel";
            this.c_lblExportDivider.BackColor = Color.FromArgb(0xff, 0xe0, 0xc0);
            this.c_lblExportDivider.Dock = DockStyle.Right;
            this.c_lblExportDivider.Location = new Point(0x2c1, 6);
            this.c_lblExportDivider.Name = "c_lblExportDivider";
            this.c_lblExportDivider.Size = new Size(6, 0x17);
            this.c_lblExportDivider.TabIndex = 1;
            this.c_rtfHelp.BorderStyle = BorderStyle.None;
            this.c_rtfHelp.BackColor = Singleton018.c9495450a44f85fef6ae7cb241984a67a();
            this.c_rtfHelp.Dock = DockStyle.Left;
            this.c_rtfHelp.Location = new Point(12, 12);
            this.c_rtfHelp.Name = "c_rtfHelp";
            this.c_rtfHelp.Size = new Size(0xee, 370);
            this.c_rtfHelp.TabIndex = 0;
            this.c_rtfHelp.Text = "";
            this.c_tvwConfigurationItems.BackColor = SystemColors.Window;
            this.c_tvwConfigurationItems.BorderStyle = BorderStyle.None;
            this.c_tvwConfigurationItems.CheckBoxes = true;
            this.c_tvwConfigurationItems.Dock = DockStyle.Fill;
            this.c_tvwConfigurationItems.ImageIndex = -1;
            this.c_tvwConfigurationItems.Indent = 0x13;
            this.c_tvwConfigurationItems.ItemHeight = 16;
            this.c_tvwConfigurationItems.Location = new Point(4, 4);
            this.c_tvwConfigurationItems.Name = "c_tvwConfigurationItems";
            this.c_tvwConfigurationItems.Nodes.AddRange(new TreeNode[] { new TreeNode("Acronyms", new TreeNode[] { new TreeNode("SOAP"), new TreeNode("DUMMY"), new TreeNode("XIY") }), new TreeNode("\"Of the\" reordering", new TreeNode[] { new TreeNode("Trigger words", new TreeNode[] { new TreeNode("size"), new TreeNode("name") }), new TreeNode("Adjectives", new TreeNode[] { new TreeNode("initial"), new TreeNode("maximum") }) }), new TreeNode("\"No the\" words", new TreeNode[] { new TreeNode("As"), new TreeNode("To"), new TreeNode("Your") }) });
            this.c_tvwConfigurationItems.SelectedImageIndex = -1;
            this.c_tvwConfigurationItems.ShowLines = false;
            this.c_tvwConfigurationItems.Size = new Size(0x1fa, 0x156);
            this.c_tvwConfigurationItems.TabIndex = 0;
            this.c_tvwConfigurationItems.AfterCheck += new TreeViewEventHandler(this.c_tvwConfigurationItems_AfterCheck);
            this.c_imlTreeIcons.ColorDepth = ColorDepth.Depth16Bit;
            this.c_imlTreeIcons.ImageSize = new Size(16, 16);
            this.c_imlTreeIcons.ImageStream =
                (ImageListStreamer) manager.GetObject("c_imlTreeIcons.ImageStream");
            this.c_imlTreeIcons.TransparentColor = Color.Transparent;
            this.c_pnlTreeBorder.BackColor = SystemColors.Control;
            this.c_pnlTreeBorder.Controls.Add(this.c_pnlTreePadding);
            this.c_pnlTreeBorder.BorderStyle = BorderStyle.Fixed3D;
            this.c_pnlTreeBorder.Dock = DockStyle.Fill;
            this.c_pnlTreeBorder.Location = new Point(0x106, 12);
            this.c_pnlTreeBorder.Name = "c_pnlTreeBorder";
            this.c_pnlTreeBorder.Size = new Size(0x206, 0x162);
            this.c_pnlTreeBorder.TabIndex = 2;
            this.c_pnlTreePadding.BackColor = SystemColors.Window;
            this.c_pnlTreePadding.Controls.Add(this.c_tvwConfigurationItems);
            this.c_pnlTreePadding.Dock = DockStyle.Fill;
            this.c_pnlTreePadding.DockPadding.All = 4;
            this.c_pnlTreePadding.Location = new Point(0, 0);
            this.c_pnlTreePadding.Name = "c_pnlTreePadding";
            this.c_pnlTreePadding.Size = new Size(0x202, 350);
            this.c_pnlTreePadding.TabIndex = 2;
            this.c_lblHorzDivider.BackColor = Color.FromArgb(0xc0, 0xff, 0xff);
            this.c_lblHorzDivider.Dock = DockStyle.Left;
            this.c_lblHorzDivider.Location = new Point(250, 12);
            this.c_lblHorzDivider.Name = "c_lblHorzDivider";
            this.c_lblHorzDivider.Size = new Size(12, 370);
            this.c_lblHorzDivider.TabIndex = 3;
            this.c_ctlTreeHelper.BackColor = SystemColors.Window;
            this.c_ctlTreeHelper.Dock = DockStyle.Bottom;
            this.c_ctlTreeHelper.Location = new Point(0x106, 0x16e);
            this.c_ctlTreeHelper.Name = "c_ctlTreeHelper";
            this.c_ctlTreeHelper.Size = new Size(0x206, 0x10);
            this.c_ctlTreeHelper.TabIndex = 3;
            this.c_ctlTreeHelper.CheckAll += new EventHandler(this.c_ctlTreeHelper_CheckAll);
            this.c_ctlTreeHelper.CollapseAll += new EventHandler(this.c_ctlTreeHelper_CollapseAll);
            this.c_ctlTreeHelper.ExpandAll += new EventHandler(this.c_ctlTreeHelper_ExpandAll);
            this.c_ctlTreeHelper.UncheckAll += new EventHandler(this.c_ctlTreeHelper_UncheckAll);
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = SystemColors.Control;
            base.CancelButton = this.c_btnCancel;
            this.ClientSize = new Size(0x318, 0x1d4);
            base.ControlBox = false;
            base.FormBorderStyle = FormBorderStyle.Sizable;
            base.HeaderText = "Export";
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.MinimumSize = new Size(550, 500);
            base.Name = "ExportConfigurationDialog";
            this.SizeGripStyle = SizeGripStyle.Show;
            ButtonPanel.ResumeLayout(false);
            WorkspacePanel.ResumeLayout(false);
            this.c_pnlTreeBorder.ResumeLayout(false);
            this.c_pnlTreePadding.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Disposes the component container, which owns the image list, before the base form
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tree when the form loads, which requires Configuration to have been set
        /// already.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.FillTree();
            // Puts the inherited help button next in tab order, right after Cancel.
            base.SetHelpButtonTabIndex(this.c_btnCancel.TabIndex + 1);
        }

        /// <summary>
        /// Copies a node's check state down to its direct children. Each child's change raises
        /// AfterCheck again, so the state spreads through the whole subtree. For example,
        /// unchecking "Rules" unchecks every rule group, and each group then unchecks its rules.
        /// </summary>
        private void c_tvwConfigurationItems_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Skipped while FillTree runs, because it sets every node's Checked itself.
            if (this.m_updating)
            {
                return;
            }
            foreach (TreeNode node in e.Node.Nodes)
            {
                node.Checked = e.Node.Checked;
            }
        }

        /// <summary>
        /// ExportConfiguration shows its own errors and returns early on cancel, so the dialog
        /// closes with OK after any outcome of the export attempt.
        /// </summary>
        private void c_btnExport_Click(object sender, EventArgs e)
        {
            this.ExportConfiguration();
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Sets only the top-level nodes. The AfterCheck cascade then checks every descendant.
        /// </summary>
        private void c_ctlTreeHelper_CheckAll(object sender, EventArgs e)
        {
            foreach (TreeNode node in this.c_tvwConfigurationItems.Nodes)
            {
                node.Checked = true;
            }
        }

        /// <summary>
        /// Collapses everything, then reopens only the last top-level node. After FillTree that
        /// node is the Options group.
        /// </summary>
        private void c_ctlTreeHelper_CollapseAll(object sender, EventArgs e)
        {
            this.c_tvwConfigurationItems.CollapseAll();
            if (this.c_tvwConfigurationItems.Nodes.Count > 0)
            {
                this.c_tvwConfigurationItems.Nodes[this.c_tvwConfigurationItems.Nodes.Count - 1].Expand();
            }
        }

        private void c_ctlTreeHelper_ExpandAll(object sender, EventArgs e)
        {
            this.c_tvwConfigurationItems.ExpandAll();
        }

        /// <summary>
        /// Clears only the top-level nodes and relies on the AfterCheck cascade to clear their
        /// descendants.
        /// </summary>
        private void c_ctlTreeHelper_UncheckAll(object sender, EventArgs e)
        {
            foreach (TreeNode node in this.c_tvwConfigurationItems.Nodes)
            {
                node.Checked = false;
            }
        }

        /// <summary>
        /// Adds a checked group node with one checked child per string. Each child's Tag holds the
        /// exact string, which is later the key for removing it from the exported copy. An empty
        /// list gives a group with no children.
        /// </summary>
        private TreeNode AddStringListNode(TreeNodeCollection nodes, string text, IEnumerable items)
        {
            TreeNode node = nodes.Add(text);
            node.Checked = true;
            foreach (string item in items)
            {
                TreeNode child = node.Nodes.Add(item);
                child.Tag = item;
                child.Checked = true;
            }
            return node;
        }

        /// <summary>
        /// Adds one checked child per rule, named after it and in the collection's enumeration
        /// order, with no Tag. RemoveUncheckedRules matches children to rules by position alone, so
        /// this order must match the order of the exported copy's collection.
        /// </summary>
        private TreeNode AddRuleListNode(TreeNodeCollection nodes, string text, RuleCollection rules)
        {
            TreeNode node = nodes.Add(text);
            node.Checked = true;
            foreach (Rule rule in rules)
            {
                node.Nodes.Add(rule.Name).Checked = true;
            }
            return node;
        }

        /// <summary>
        /// The Tag stores which option the node stands for, not the option's value; the value
        /// appears only in the node text.
        /// </summary>
        private void AddOptionNode(TreeNode parent, string text, OptionItem item)
        {
            TreeNode child = parent.Nodes.Add(text);
            child.Tag = item;
            child.Checked = true;
        }

        /// <summary>
        /// Adds four fixed option children whose text shows the current value, for example "True
        /// represented as: " followed by the configured text.
        /// </summary>
        private TreeNode AddOptionsNode(TreeNodeCollection nodes, string text, Options options)
        {
            TreeNode node = nodes.Add(text);
            node.Checked = true;
            this.AddOptionNode(node,
                "Null represented as: " + options.NullAsText,
                OptionItem.NullAsText);
            this.AddOptionNode(node,
                "False represented as: " + options.FalseAsText,
                OptionItem.FalseAsText);
            this.AddOptionNode(node,
                "True represented as: " + options.TrueAsText,
                OptionItem.TrueAsText);
            this.AddOptionNode(node,
                "Custom text: " + options.InitialCommentCustomText,
                OptionItem.InitialTemplateCustomText);
            return node;
        }

        /// <summary>
        /// Rebuilds the tree from the configuration and records each group node for later export.
        /// </summary>
        private void FillTree()
        {
            this.m_updating = true;
            // BeginUpdate and EndUpdate batch the many insertions into a single repaint.
            this.c_tvwConfigurationItems.BeginUpdate();
            // Clears any nodes already in the tree, including those added in InitializeComponent,
            // so only configuration data is shown.
            this.c_tvwConfigurationItems.Nodes.Clear();
            this.m_acronymsNode = this.AddStringListNode(
                this.c_tvwConfigurationItems.Nodes, "Acronyms",
                this.m_configurationFile.Configuration.Acronyms.Keys);
            this.m_ofTheTriggerWordsNode = this.AddStringListNode(
                this.c_tvwConfigurationItems.Nodes, "\"Of the\" trigger words",
                this.m_configurationFile.Configuration.OfTheWords);
            this.m_ofTheAdjectivesNode = this.AddStringListNode(
                this.c_tvwConfigurationItems.Nodes, "\"Of the\" adjectives",
                this.m_configurationFile.Configuration.OfTheWordAdjectives);
            this.m_noTheWordsNode = this.AddStringListNode(
                this.c_tvwConfigurationItems.Nodes, "\"No the\" words",
                this.m_configurationFile.Configuration.NoTheWords);
            // "Rules" is a plain checked parent; its groups are added under it rather than at the
            // top level.
            TreeNode rulesNode = this.c_tvwConfigurationItems.Nodes.Add("Rules");
            rulesNode.Checked = true;
            this.m_namespaceRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Namespace rules",
                this.m_configurationFile.Configuration.NamespaceRules);
            this.m_classRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Class rules",
                this.m_configurationFile.Configuration.ClassRules);
            this.m_interfaceRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Interface rules",
                this.m_configurationFile.Configuration.InterfaceRules);
            this.m_structRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Struct rules",
                this.m_configurationFile.Configuration.StructRules);
            this.m_enumRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Enum rules",
                this.m_configurationFile.Configuration.EnumRules);
            this.m_delegateRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Delegate rules",
                this.m_configurationFile.Configuration.DelegateRules);
            this.m_constructorRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Constructor rules",
                this.m_configurationFile.Configuration.ConstructorRules);
            this.m_fieldRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Field rules",
                this.m_configurationFile.Configuration.FieldRules);
            this.m_eventRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Event rules",
                this.m_configurationFile.Configuration.EventRules);
            this.m_indexerRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Indexer rules",
                this.m_configurationFile.Configuration.IndexerRules);
            this.m_methodRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Method rules",
                this.m_configurationFile.Configuration.MethodRules);
            this.m_parameterRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Parameter rules",
                this.m_configurationFile.Configuration.ParameterRules);
            this.m_propertyRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "Property rules",
                this.m_configurationFile.Configuration.PropertyRules);
            this.m_javaScriptVariableRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "JavaScript Variable rules",
                this.m_configurationFile.Configuration.JavaScriptVarialbeRules);
            this.m_javaScriptFunctionRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "JavaScript Function rules",
                this.m_configurationFile.Configuration.JavaScriptFunctionRules);
            this.m_typeScriptClassRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Class rules",
                this.m_configurationFile.Configuration.TypeScriptClassRules);
            this.m_typeScriptInterfaceRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Interface rules",
                this.m_configurationFile.Configuration.TypeScriptInterfaceRules);
            this.m_typeScriptEnumRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Enum rules",
                this.m_configurationFile.Configuration.TypeScriptEnumRules);
            this.m_typeScriptConstructorRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Constructor rules",
                this.m_configurationFile.Configuration.TypeScriptConstructorRules);
            this.m_typeScriptPropertyRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Property rules",
                this.m_configurationFile.Configuration.TypeScriptPropertyRules);
            this.m_typeScriptIndexerRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Indexer rules",
                this.m_configurationFile.Configuration.TypeScriptIndexerRules);
            this.m_typeScriptMethodRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Method rules",
                this.m_configurationFile.Configuration.TypeScriptMethodRules);
            this.m_typeScriptMemberVariableRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Member Variable rules",
                this.m_configurationFile.Configuration.TypeScriptMemberVariableRules);
            this.m_typeScriptVariableRulesNode = this.AddRuleListNode(
                rulesNode.Nodes, "TypeScript Variable rules",
                this.m_configurationFile.Configuration.TypeScriptVariableRules);
            this.m_optionsNode = this.AddOptionsNode(
                this.c_tvwConfigurationItems.Nodes, "Options",
                this.m_configurationFile.Configuration.Options);
            // Leaves only the Rules group open, and scrolls the first top-level node into view if
            // one exists.
            this.c_tvwConfigurationItems.CollapseAll();
            rulesNode.Expand();
            this.c_tvwConfigurationItems.EndUpdate();
            if (this.c_tvwConfigurationItems.Nodes.Count > 0)
            {
                this.c_tvwConfigurationItems.Nodes[0].EnsureVisible();
            }
            // Cleared only after every Checked assignment, so that later user clicks cascade.
            this.m_updating = false;
        }

        /// <summary>
        /// Returns the path the user picked, or null if the user cancels or picks the active
        /// configuration's own file. The save dialog is always disposed, on every return path.
        /// </summary>
        private string GetExportFileName()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            try
            {
                dialog.Title = "Export";
                dialog.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
                dialog.CheckFileExists = false;
                dialog.CheckPathExists = true;
                dialog.OverwritePrompt = true;
                dialog.DefaultExt = ".gdc";
                dialog.ValidateNames = true;
                dialog.AddExtension = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                // The paths are compared as strings, ignoring case, so "C:\A.gdc" and "c:\a.gdc"
                // count as the same file. Paths written differently, such as relative and absolute
                // forms, are not treated as equal here.
                if (
                    string.Compare(
                        this.m_configurationFile.FilePath,
                        dialog.FileName, true) == 0)
                {
                    MessageBox.Show(this,
                        "The specified filename is used by the currently active configration file." +
                        Environment.NewLine + "Please choose another filename and/or location.",
                        s_productName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return null;
                }
                return dialog.FileName;
            }
            finally
            {
                if (dialog != null)
                {
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes from the list every string whose child node is unchecked, using the string
        /// stored in the node's Tag. Each call removes one matching entry, so two unchecked nodes
        /// with the same text remove two entries.
        /// </summary>
        private void RemoveUncheckedStrings(TreeNode parent, StringCollection items)
        {
            foreach (TreeNode node in parent.Nodes)
            {
                if (!node.Checked)
                {
                    items.Remove((string) node.Tag);
                }
            }
        }

        /// <summary>
        /// Walks backward so that RemoveAt does not shift rules still to be checked. For example,
        /// with rules [A, B, C] and B and C unchecked: i=2 removes C, i=1 removes B, i=0 keeps A.
        /// The loop count comes from the rule collection, and child node i must be the node for
        /// rule i.
        /// </summary>
        private void RemoveUncheckedRules(TreeNode parent, RuleCollection rules)
        {
            for (int i = rules.Count - 1; i >= 0; i--)
            {
                if (!parent.Nodes[i].Checked)
                {
                    rules.RemoveAt(i);
                }
            }
        }

        private void ApplyOptions(TreeNode parent, Options options)
        {
        }

        /// <summary>
        /// Does nothing if no file name was chosen. Otherwise a fresh copy of the active
        /// configuration is loaded from disk, unchecked items are removed from the copy, and the
        /// copy is saved, so the copy held by Configuration is not edited here.
        /// </summary>
        private void ExportConfiguration()
        {
            string fileName = this.GetExportFileName();
            if (fileName == null)
            {
                return;
            }
            // Records which step was running, so the error message can tell a load or filter
            // failure from a save failure.
            string stage = string.Empty;
            try
            {
                stage = "Exporting configuration data failed:";
                // The new file object holds the target name, and its contents are read from the
                // active file's path. Its collections therefore line up with the tree built from
                // that configuration.
                RuleConfigurationFile exportFile = new RuleConfigurationFile(fileName);
                exportFile.LoadFrom(this.m_configurationFile.FilePath);
                // Acronyms are removed by dictionary key, taken from each unchecked child's Tag.
                foreach (TreeNode node in this.m_acronymsNode.Nodes)
                {
                    if (!node.Checked)
                    {
                        exportFile.Configuration.Acronyms.Remove((string) node.Tag);
                    }
                }
                this.RemoveUncheckedStrings(this.m_ofTheTriggerWordsNode, exportFile.Configuration.OfTheWords);
                this.RemoveUncheckedStrings(this.m_ofTheAdjectivesNode, exportFile.Configuration.OfTheWordAdjectives);
                this.RemoveUncheckedStrings(this.m_noTheWordsNode, exportFile.Configuration.NoTheWords);
                this.RemoveUncheckedRules(this.m_namespaceRulesNode, exportFile.Configuration.NamespaceRules);
                this.RemoveUncheckedRules(this.m_classRulesNode, exportFile.Configuration.ClassRules);
                this.RemoveUncheckedRules(this.m_interfaceRulesNode, exportFile.Configuration.InterfaceRules);
                this.RemoveUncheckedRules(this.m_structRulesNode, exportFile.Configuration.StructRules);
                this.RemoveUncheckedRules(this.m_enumRulesNode, exportFile.Configuration.EnumRules);
                this.RemoveUncheckedRules(this.m_delegateRulesNode, exportFile.Configuration.DelegateRules);
                this.RemoveUncheckedRules(this.m_constructorRulesNode, exportFile.Configuration.ConstructorRules);
                this.RemoveUncheckedRules(this.m_fieldRulesNode, exportFile.Configuration.FieldRules);
                this.RemoveUncheckedRules(this.m_eventRulesNode, exportFile.Configuration.EventRules);
                this.RemoveUncheckedRules(this.m_indexerRulesNode, exportFile.Configuration.IndexerRules);
                this.RemoveUncheckedRules(this.m_methodRulesNode, exportFile.Configuration.MethodRules);
                this.RemoveUncheckedRules(this.m_parameterRulesNode, exportFile.Configuration.ParameterRules);
                this.RemoveUncheckedRules(this.m_propertyRulesNode, exportFile.Configuration.PropertyRules);
                this.RemoveUncheckedRules(this.m_javaScriptVariableRulesNode, exportFile.Configuration.JavaScriptVarialbeRules);
                this.RemoveUncheckedRules(this.m_javaScriptFunctionRulesNode, exportFile.Configuration.JavaScriptFunctionRules);
                this.RemoveUncheckedRules(this.m_typeScriptClassRulesNode, exportFile.Configuration.TypeScriptClassRules);
                this.RemoveUncheckedRules(this.m_typeScriptInterfaceRulesNode, exportFile.Configuration.TypeScriptInterfaceRules);
                this.RemoveUncheckedRules(this.m_typeScriptEnumRulesNode, exportFile.Configuration.TypeScriptEnumRules);
                this.RemoveUncheckedRules(this.m_typeScriptConstructorRulesNode, exportFile.Configuration.TypeScriptConstructorRules);
                this.RemoveUncheckedRules(this.m_typeScriptPropertyRulesNode, exportFile.Configuration.TypeScriptPropertyRules);
                this.RemoveUncheckedRules(this.m_typeScriptIndexerRulesNode, exportFile.Configuration.TypeScriptIndexerRules);
                this.RemoveUncheckedRules(this.m_typeScriptMethodRulesNode, exportFile.Configuration.TypeScriptMethodRules);
                this.RemoveUncheckedRules(this.m_typeScriptMemberVariableRulesNode, exportFile.Configuration.TypeScriptMemberVariableRules);
                this.RemoveUncheckedRules(this.m_typeScriptVariableRulesNode, exportFile.Configuration.TypeScriptVariableRules);
                this.ApplyOptions(this.m_optionsNode, exportFile.Configuration.Options);
                // The stage changes just before Save, so only save errors are reported as writing
                // failures.
                stage = "Writing configuration data failed:";
                exportFile.Save();
            }
            catch (Exception exception)
            {
                // An example message reads: Error exporting to "x.gdc": then a line break,
                // "Writing configuration data failed:", a line break, and the exception text. {1}
                // is the line break and is used twice.
                MessageBox.Show(this,
                    string.Format(
                        "Error exporting to \"{0}\": {1}{2}{1}{3}", fileName, Environment.NewLine, stage, exception.Message),
                    s_productName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Hidden from the property grid and null by default. It must be set to a loaded
        /// configuration before the dialog loads, because FillTree and the export step both read it
        /// without a null check.
        /// </summary>
        [DefaultValue((string) null), Browsable(false)]
        public RuleConfigurationFile Configuration
        {
            get
            {
                return this.m_configurationFile;
            }
            set
            {
                this.m_configurationFile = value;
            }
        }
    }
}
