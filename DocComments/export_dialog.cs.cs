/*
 * Lets the user pick which parts of an active rule configuration to copy into a new file. On load,
 * InitializeConfiguration fills a checkbox tree from the Configuration object: four word-list
 * roots, a Rules root with one group per element kind, and an Options root. The group nodes are
 * kept in fields. Checking a node pushes the value down its subtree through AfterCheck, and the
 * tree helper's buttons act on the roots. On Export, a save dialog picks a path, the active file
 * is reloaded from disk, the acronyms, words and rules whose nodes are cleared are removed, and
 * the result is saved, with any failure shown in a message box.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Gui.Controls;

namespace DocComments
{
   /// <summary>
   /// Displays the export configuration dialog.
   /// </summary>
   internal class ExportConfigurationDialog2 : EmptyPrimaryDialogTemplate
   {
      public ExportConfigurationDialog2()
      {
         this.InitializeComponent();
         ConnectToHelp("GhostDoc.chm", @"Html\Reference\GUI\exportDialog.htm", true);
         // The dividers take the panel colors at run time so they show as plain gaps.
         c_lblExportDivider.BackColor = ButtonPanel.BackColor;
         c_lblHorzDivider.BackColor = WorkspacePanel.BackColor;
         // The help pane gets its text from a resource here, so it is filled before OnLoad builds
         // the tree.
         c_rtfHelp.Rtf = Resources2.ExportConfigurationDialog;
      }
      #region members

      private const string RtfResource = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\lang1031\b\f0\fs20 (no RTF resource specified)\b0\par}";
      /// <summary>
      /// Caption for both error boxes the dialog shows, the same-file warning and the export
      /// failure.
      /// </summary>
      private static readonly string s_strMessageBoxCaption = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;

      /// <summary>
      /// True only while InitializeConfiguration rebuilds the tree, so its Checked assignments do
      /// not start the AfterCheck cascade.
      /// </summary>
      private bool m_isFilling;
      private string m_rtfResource;
      private RuleConfigurationFile m_settingsFile;
      /// <summary>
      /// These hold the group nodes that InitializeConfiguration creates, and ExportConfiguration
      /// reads their children's check marks. They are null until the dialog has loaded.
      /// </summary>
      private TreeNode m_acronyms, m_ofTheTriggerWords, m_ofTheAdjectives, m_noTheWords;
      private TreeNode m_namespaceRules, m_classRules, m_interfaceRules, m_structRules, m_enumRules, m_delegateRules;
      private TreeNode m_constructorRules, m_fieldRules, m_eventRules, m_indexerRules, m_methodRules, m_parameterRules;
      private TreeNode m_propertyRules, m_javaScriptVariableRules, m_javaScriptFunctionRules, m_options;

      private Button c_btnExport;
      private Button c_btnCancel;
      private Label c_lblExportDivider;
      private ReadOnlyRichTextBox c_rtfHelp;
      private TreeView c_tvwConfigurationItems;
      private ImageList c_imlTreeIcons;
      private Panel c_pnlTreeBorder;
      private Panel c_pnlTreePadding;
      private Label c_lblHorzDivider;
      /// <summary>
      /// Raises CheckAll, UncheckAll, ExpandAll and CollapseAll, which InitializeComponent wires to
      /// the handlers below.
      /// </summary>
      private TreeHelper c_ctlTreeHelper;
      /// <summary>
      /// Owns the image list created with it, so disposing the container disposes the icons.
      /// </summary>
      private IContainer components;

      #endregion

      /// <summary>
      /// Gets or sets the current configuration.
      /// </summary>
      [DefaultValue(null), Browsable(false)]
      public RuleConfigurationFile Configuration
      {
         get
         {
            return m_settingsFile;
         }
         // The dialog keeps this reference. It reads Configuration from it on load and reads
         // FilePath from it again at export time, both to reject the same output path and to
         // reload the file.
         set
         {
            m_settingsFile = value;
         }
      }

      #region designer

      /// <summary>
      /// Any nodes added to the tree here are cleared by InitializeConfiguration when the dialog
      /// loads.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExportConfigurationDialog2));
         this.c_btnExport = new System.Windows.Forms.Button();
         this.c_btnCancel = new System.Windows.Forms.Button();
         this.c_lblExportDivider = new System.Windows.Forms.Label();
         this.c_rtfHelp = new ReadOnlyRichTextBox();
         this.c_tvwConfigurationItems = new System.Windows.Forms.TreeView();
         this.c_imlTreeIcons = new System.Windows.Forms.ImageList(this.components);
         this.c_pnlTreeBorder = new System.Windows.Forms.Panel();
         this.c_pnlTreePadding = new System.Windows.Forms.Panel();
         this.c_lblHorzDivider = new System.Windows.Forms.Label();
         this.c_ctlTreeHelper = new TreeHelper();
         this.ButtonPanel.SuspendLayout();
         this.WorkspacePanel.SuspendLayout();
         this.c_pnlTreeBorder.SuspendLayout();
         this.c_pnlTreePadding.SuspendLayout();
         this.SuspendLayout();
         // 
         // ButtonPanel
         // 
         this.ButtonPanel.BackColor = System.Drawing.Color.Transparent;
         this.ButtonPanel.Controls.Add(this.c_btnExport);
         this.ButtonPanel.Controls.Add(this.c_lblExportDivider);
         this.ButtonPanel.Controls.Add(this.c_btnCancel);
         this.ButtonPanel.DockPadding.Bottom = 6;
         this.ButtonPanel.DockPadding.Left = 6;
         this.ButtonPanel.DockPadding.Right = 6;
         this.ButtonPanel.DockPadding.Top = 6;
         this.ButtonPanel.Location = new System.Drawing.Point(0, 433);
         this.ButtonPanel.Name = "ButtonPanel";
         this.ButtonPanel.Size = new System.Drawing.Size(792, 35);
         // 
         // WorkspacePanel
         // 
         this.WorkspacePanel.BackColor = System.Drawing.SystemColors.Window;
         this.WorkspacePanel.Controls.Add(this.c_pnlTreeBorder);
         this.WorkspacePanel.Controls.Add(this.c_ctlTreeHelper);
         this.WorkspacePanel.Controls.Add(this.c_lblHorzDivider);
         this.WorkspacePanel.Controls.Add(this.c_rtfHelp);
         this.WorkspacePanel.DockPadding.Bottom = 12;
         this.WorkspacePanel.DockPadding.Left = 12;
         this.WorkspacePanel.DockPadding.Right = 12;
         this.WorkspacePanel.DockPadding.Top = 12;
         this.WorkspacePanel.Name = "WorkspacePanel";
         this.WorkspacePanel.Size = new System.Drawing.Size(792, 394);
         // 
         // c_btnExport
         // 
         this.c_btnExport.Dock = System.Windows.Forms.DockStyle.Right;
         this.c_btnExport.Location = new System.Drawing.Point(630, 6);
         this.c_btnExport.Name = "c_btnExport";
         this.c_btnExport.TabIndex = 0;
         this.c_btnExport.Text = "Export";
         this.c_btnExport.UseVisualStyleBackColor = true;
         this.c_btnExport.Click += new System.EventHandler(this.c_btnExport_Click);
         // 
         // c_btnCancel
         // 
         this.c_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.c_btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
         this.c_btnCancel.Location = new System.Drawing.Point(711, 6);
         this.c_btnCancel.Name = "c_btnCancel";
         this.c_btnCancel.TabIndex = 1;
         this.c_btnCancel.UseVisualStyleBackColor = true;
         this.c_btnCancel.Text = "Cancel";
         // 
         // c_lblExportDivider
         // 
         this.c_lblExportDivider.BackColor = System.Drawing.Color.FromArgb(255, 224, 192);
         this.c_lblExportDivider.Dock = System.Windows.Forms.DockStyle.Right;
         this.c_lblExportDivider.Location = new System.Drawing.Point(705, 6);
         this.c_lblExportDivider.Name = "c_lblExportDivider";
         this.c_lblExportDivider.Size = new System.Drawing.Size(6, 23);
         this.c_lblExportDivider.TabIndex = 1;
         // 
         // c_rtfHelp
         // 
         this.c_rtfHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.c_rtfHelp.Cursor = System.Windows.Forms.Cursors.Default;
         this.c_rtfHelp.Dock = System.Windows.Forms.DockStyle.Left;
         this.c_rtfHelp.Location = new System.Drawing.Point(12, 12);
         this.c_rtfHelp.Name = "c_rtfHelp";
         this.c_rtfHelp.Size = new System.Drawing.Size(238, 370);
         this.c_rtfHelp.TabIndex = 0;
         this.c_rtfHelp.Text = "";
         // 
         // c_tvwConfigurationItems
         // 
         this.c_tvwConfigurationItems.BackColor = System.Drawing.SystemColors.Window;
         this.c_tvwConfigurationItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.c_tvwConfigurationItems.CheckBoxes = true;
         this.c_tvwConfigurationItems.Dock = System.Windows.Forms.DockStyle.Fill;
         this.c_tvwConfigurationItems.ImageIndex = -1;
         this.c_tvwConfigurationItems.Indent = 19;
         this.c_tvwConfigurationItems.ItemHeight = 16;
         this.c_tvwConfigurationItems.Location = new System.Drawing.Point(4, 4);
         this.c_tvwConfigurationItems.Name = "c_tvwConfigurationItems";
         this.c_tvwConfigurationItems.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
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
         this.c_tvwConfigurationItems.SelectedImageIndex = -1;
         this.c_tvwConfigurationItems.ShowLines = false;
         this.c_tvwConfigurationItems.Size = new System.Drawing.Size(506, 342);
         this.c_tvwConfigurationItems.TabIndex = 0;
         this.c_tvwConfigurationItems.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_tvwConfigurationItems_AfterCheck);
         // 
         // c_imlTreeIcons
         // 
         this.c_imlTreeIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
         this.c_imlTreeIcons.ImageSize = new System.Drawing.Size(16, 16);
         this.c_imlTreeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("c_imlTreeIcons.ImageStream")));
         this.c_imlTreeIcons.TransparentColor = System.Drawing.Color.Transparent;
         // 
         // c_pnlTreeBorder
         // 
         this.c_pnlTreeBorder.BackColor = System.Drawing.SystemColors.Control;
         this.c_pnlTreeBorder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this.c_pnlTreeBorder.Controls.Add(this.c_pnlTreePadding);
         this.c_pnlTreeBorder.Dock = System.Windows.Forms.DockStyle.Fill;
         this.c_pnlTreeBorder.Location = new System.Drawing.Point(262, 12);
         this.c_pnlTreeBorder.Name = "c_pnlTreeBorder";
         this.c_pnlTreeBorder.Size = new System.Drawing.Size(518, 354);
         this.c_pnlTreeBorder.TabIndex = 2;
         // 
         // c_pnlTreePadding
         // 
         this.c_pnlTreePadding.BackColor = System.Drawing.SystemColors.Window;
         this.c_pnlTreePadding.Controls.Add(this.c_tvwConfigurationItems);
         this.c_pnlTreePadding.Dock = System.Windows.Forms.DockStyle.Fill;
         this.c_pnlTreePadding.DockPadding.All = 4;
         this.c_pnlTreePadding.Location = new System.Drawing.Point(0, 0);
         this.c_pnlTreePadding.Name = "c_pnlTreePadding";
         this.c_pnlTreePadding.Size = new System.Drawing.Size(514, 350);
         this.c_pnlTreePadding.TabIndex = 2;
         // 
         // c_lblHorzDivider
         // 
         this.c_lblHorzDivider.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
         this.c_lblHorzDivider.Dock = System.Windows.Forms.DockStyle.Left;
         this.c_lblHorzDivider.Location = new System.Drawing.Point(250, 12);
         this.c_lblHorzDivider.Name = "c_lblHorzDivider";
         this.c_lblHorzDivider.Size = new System.Drawing.Size(12, 370);
         this.c_lblHorzDivider.TabIndex = 3;
         // 
         // c_ctlTreeHelper
         // 
         this.c_ctlTreeHelper.BackColor = System.Drawing.SystemColors.Window;
         this.c_ctlTreeHelper.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.c_ctlTreeHelper.Location = new System.Drawing.Point(262, 366);
         this.c_ctlTreeHelper.Name = "c_ctlTreeHelper";
         this.c_ctlTreeHelper.Size = new System.Drawing.Size(518, 16);
         this.c_ctlTreeHelper.TabIndex = 3;
         this.c_ctlTreeHelper.CheckAll += new System.EventHandler(this.CheckAll_Click);
         this.c_ctlTreeHelper.CollapseAll += new System.EventHandler(this.CollapseAll_Click);
         this.c_ctlTreeHelper.ExpandAll += new System.EventHandler(this.ExpandAll_Click);
         this.c_ctlTreeHelper.UncheckAll += new System.EventHandler(this.UncheckAll_Click);
         // 
         // ExportConfigurationDialog
         // 
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.BackColor = System.Drawing.SystemColors.Control;
         this.CancelButton = this.c_btnCancel;
         this.ClientSize = new System.Drawing.Size(792, 468);
         this.ControlBox = false;
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
         this.HeaderText = "Export";
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MinimumSize = new System.Drawing.Size(550, 500);
         this.Name = "ExportConfigurationDialog";
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
         this.ButtonPanel.ResumeLayout(false);
         this.WorkspacePanel.ResumeLayout(false);
         this.c_pnlTreeBorder.ResumeLayout(false);
         this.c_pnlTreePadding.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      #endregion

      protected override void Dispose(bool disposing)
      {
         // When disposing is false the call comes from finalization, and the managed components
         // are left alone.
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }
         }

         base.Dispose(disposing);
      }

      protected override void OnLoad(EventArgs e)
      {
         // Load handlers attached by callers run inside base.OnLoad, before the tree is rebuilt.
         base.OnLoad(e);
         // Configuration must be set before the dialog is shown, because the tree is built from it
         // here on load.
         InitializeConfiguration();
         // Puts the Help button right after Cancel in the tab order.
         SetHelpButtonTabIndex(c_btnCancel.TabIndex + 1);
      }

      #region event handling

      private void m_tvwConfigurationItems_AfterCheck(object sender, TreeViewEventArgs e)
      {
         // Setting Checked while the tree is being filled raises AfterCheck, and this flag keeps
         // the cascade from running then.
         if (m_isFilling) return;
         // For example, clearing the Rules root clears each element-kind group, and each group's
         // own AfterCheck then clears its rules.
         foreach (TreeNode childNode in e.Node.Nodes)
         {
            // Each child's change raises AfterCheck again, so a check change spreads down the
            // whole subtree, not only one level. Parents are never updated from their children.
            childNode.Checked = e.Node.Checked;
         }
      }

      private void c_btnExport_Click(object sender, EventArgs e)
      {
         ExportConfiguration();
         // ExportConfiguration shows its own errors and returns normally, so the dialog closes
         // with OK after every click.
         DialogResult = DialogResult.OK;
      }

      private void CheckAll_Click(object sender, EventArgs e)
      {
         // Only the roots are set here, and AfterCheck carries the value down to every descendant.
         foreach (TreeNode node in c_tvwConfigurationItems.Nodes)
         {
            node.Checked = true;
         }
      }

      private void CollapseAll_Click(object sender, EventArgs e)
      {
         c_tvwConfigurationItems.CollapseAll();
         // Leaves only the last root open, which after loading is the Options node.
         if (c_tvwConfigurationItems.Nodes.Count > 0)
         {
            c_tvwConfigurationItems.Nodes[c_tvwConfigurationItems.Nodes.Count - 1].Expand();
         }
      }

      private void ExpandAll_Click(object sender, EventArgs e)
      {
         c_tvwConfigurationItems.ExpandAll();
      }

      /// <summary>
      /// Like CheckAll, this sets only the roots and relies on AfterCheck to clear every
      /// descendant.
      /// </summary>
      private void UncheckAll_Click(object sender, EventArgs e)
      {
         foreach (TreeNode node in c_tvwConfigurationItems.Nodes)
         {
            node.Checked = false;
         }
      }
      #endregion

      #region utilities

      private void GetRtfFromFile()
      {
         if (m_rtfResource != null)
         {
            c_rtfHelp.Rtf = m_rtfResource;
            return;
         }
         c_rtfHelp.Rtf = RtfResource;
      }

      /// <summary>
      /// Builds a checked group node with one checked child per string, so by default the export
      /// keeps everything. Duplicate strings get separate nodes. The returned node is stored in a
      /// field and read again at export.
      /// </summary>
      private TreeNode CreateTreeNode(TreeNodeCollection nodes, string text, IEnumerable subNodes)
      {
         TreeNode newNode = nodes.Add(text);
         newNode.Checked = true;
         // Each element must be a string, or the cast in the loop throws InvalidCastException.
         foreach (string subNode in subNodes)
         {
            TreeNode subNewNode = newNode.Nodes.Add(subNode);
            // The Tag keeps the item itself, which is what the export removes by. For acronyms
            // this is the dictionary key.
            subNewNode.Tag = subNode;
            subNewNode.Checked = true;
         }
         return newNode;
      }

      /// <summary>
      /// Rule nodes show rule.ToString() and get no Tag, so at export a rule is matched to its node
      /// only by position.
      /// </summary>
      private TreeNode CreateTreeNode(TreeNodeCollection nodes, string name, RuleCollection rules)
      {
         TreeNode newNode = nodes.Add(name);
         newNode.Checked = true;
         foreach (Rule rule in rules)
         {
            TreeNode newSubNode = newNode.Nodes.Add(rule.ToString());
            newSubNode.Checked = true;
         }
         return newNode;
      }

      /// <summary>
      /// The Tag holds the OptionItem value rather than text, so it marks which option the node
      /// stands for.
      /// </summary>
      private void AddOption(TreeNode newNode, String text, OptionItem forOption)
      {
         TreeNode replaceOption = newNode.Nodes.Add(text);
         replaceOption.Tag = forOption;
         replaceOption.Checked = true;
      }

      /// <summary>
      /// Adds the four option nodes in a fixed order under a checked root. Each label is plain
      /// concatenation, so a null option text shows as nothing after the colon.
      /// </summary>
      private TreeNode CreateOptionsTreeNode(TreeNodeCollection nodes, string name, Options options)
      {
         TreeNode newNode = nodes.Add(name);
         newNode.Checked = true;
         // Option nodes carry an OptionItem in Tag instead of a string.
         AddOption(newNode, "Null represented as: " + options.NullAsText, OptionItem.NullAsText);
         AddOption(newNode, "False represented as: " + options.FalseAsText, OptionItem.FalseAsText);
         AddOption(newNode, "True represented as: " + options.TrueAsText, OptionItem.TrueAsText);
         AddOption(newNode, "Custom text: " + options.InitialCommentCustomText, OptionItem.InitialTemplateCustomText);
         return newNode;
      }

      /// <summary>
      /// Order matters here. The flag is raised before any Checked assignment, the designer's
      /// sample nodes are cleared, and Options is added last, which CollapseAll_Click relies on.
      /// Updates are batched between BeginUpdate and EndUpdate. A null Configuration makes the
      /// first member access throw.
      /// </summary>
      private void InitializeConfiguration()
      {
         m_isFilling = true;

         c_tvwConfigurationItems.BeginUpdate();
         c_tvwConfigurationItems.Nodes.Clear();

         // Only the dictionary keys are listed, and each key becomes both the node text and its
         // Tag.
         m_acronyms = CreateTreeNode(c_tvwConfigurationItems.Nodes, "Acronyms", m_settingsFile.Configuration.Acronyms.Keys);
         m_ofTheTriggerWords = CreateTreeNode(c_tvwConfigurationItems.Nodes, "\"Of the\" trigger words", m_settingsFile.Configuration.OfTheWords);
         m_ofTheAdjectives = CreateTreeNode(c_tvwConfigurationItems.Nodes, "\"Of the\" adjectives", m_settingsFile.Configuration.OfTheWordAdjectives);
         m_noTheWords = CreateTreeNode(c_tvwConfigurationItems.Nodes, "\"No the\" words", m_settingsFile.Configuration.NoTheWords);
         // The Rules root has no field of its own. Its check state matters only through the
         // cascade to the groups beneath it.
         TreeNode rules = c_tvwConfigurationItems.Nodes.Add("Rules");
         rules.Checked = true;
         m_namespaceRules = CreateTreeNode(rules.Nodes, "Namespace rules", m_settingsFile.Configuration.NamespaceRules);
         m_classRules = CreateTreeNode(rules.Nodes, "Class rules", m_settingsFile.Configuration.ClassRules);
         m_interfaceRules = CreateTreeNode(rules.Nodes, "Interface rules", m_settingsFile.Configuration.InterfaceRules);
         m_structRules = CreateTreeNode(rules.Nodes, "Struct rules", m_settingsFile.Configuration.StructRules);
         m_enumRules = CreateTreeNode(rules.Nodes, "Enum rules", m_settingsFile.Configuration.EnumRules);
         m_delegateRules = CreateTreeNode(rules.Nodes, "Delegate rules", m_settingsFile.Configuration.DelegateRules);
         m_constructorRules = CreateTreeNode(rules.Nodes, "Constructor rules", m_settingsFile.Configuration.ConstructorRules);
         m_fieldRules = CreateTreeNode(rules.Nodes, "Field rules", m_settingsFile.Configuration.FieldRules);
         m_eventRules = CreateTreeNode(rules.Nodes, "Event rules", m_settingsFile.Configuration.EventRules);
         m_indexerRules = CreateTreeNode(rules.Nodes, "Indexer rules", m_settingsFile.Configuration.IndexerRules);
         m_methodRules = CreateTreeNode(rules.Nodes, "Method rules", m_settingsFile.Configuration.MethodRules);
         m_parameterRules = CreateTreeNode(rules.Nodes, "Parameter rules", m_settingsFile.Configuration.ParameterRules);
         m_propertyRules = CreateTreeNode(rules.Nodes, "Property rules", m_settingsFile.Configuration.PropertyRules);
         m_javaScriptVariableRules = CreateTreeNode(rules.Nodes, "JavaScript Variable rules", m_settingsFile.Configuration.JavaScriptVarialbeRules);
         m_javaScriptFunctionRules = CreateTreeNode(rules.Nodes, "JavaScript Function rules", m_settingsFile.Configuration.JavaScriptFunctionRules);

         m_options = CreateOptionsTreeNode(c_tvwConfigurationItems.Nodes, "Options", m_settingsFile.Configuration.Options);

         // Only Rules is opened, so the groups for each element kind are listed while their rules
         // stay folded.
         c_tvwConfigurationItems.CollapseAll();
         rules.Expand();
         c_tvwConfigurationItems.EndUpdate();

         // Brings the first root into view after the tree is rebuilt.
         if (c_tvwConfigurationItems.Nodes.Count > 0)
         {
            c_tvwConfigurationItems.Nodes[0].EnsureVisible();
         }
         m_isFilling = false;
      }

      /// <summary>
      /// Returns the chosen full path, or null when the user cancels or picks the active
      /// configuration file. With AddExtension and DefaultExt, a name typed without an extension
      /// gets ".gdc", and OverwritePrompt asks before an existing file is replaced.
      /// </summary>
      private string SetSettingsOutputFileName()
      {
         using (SaveFileDialog chooseDialog = new SaveFileDialog())
         {
            chooseDialog.Title = "Export";
            chooseDialog.Filter = @"GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
            chooseDialog.CheckFileExists = false;
            chooseDialog.AddExtension = true;
            chooseDialog.CheckPathExists = true;
            chooseDialog.DefaultExt = ".gdc";
            chooseDialog.OverwritePrompt = true;
            chooseDialog.ValidateNames = true;

            if (chooseDialog.ShowDialog() != DialogResult.OK)
            {
               return null;
            }
            // The comparison ignores case, as Windows paths do. The active file is read again at
            // export, so writing to the same path would replace the active configuration.
            if (String.Compare(m_settingsFile.FilePath, chooseDialog.FileName, true) == 0)
            {
               MessageBox.Show(this, @"The specified filename is used by the currently active configration file." + Environment.NewLine + @"Please choose another filename and/or location.",
                  s_strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
               return null;
            }
            return chooseDialog.FileName;
         }
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to catch all exceptions here to nicely present them to the user")]
      private void ExportConfiguration()
      {
         // Flow: choose the path, reload the active file into a new configuration for that path,
         // strip cleared entries group by group, then save.
         string absoluteFilename = SetSettingsOutputFileName();
         // Null means the user cancelled or picked the active file, and nothing is written.
         if (absoluteFilename == null) return;
         string message = String.Empty;
         try
         {
            // The message names the step in progress and is updated before each step, so the error
            // box shows whether building or saving failed.
            message = "Exporting configuration data failed:";
            // The new configuration object is created for the chosen path, and the Save call at
            // the end of this block writes it there.
            RuleConfigurationFile settings = new RuleConfigurationFile(absoluteFilename);
            // The new file starts from the active file's saved contents, and cleared items are
            // then removed from it. Everything the tree does not show is carried over unchanged.
            settings.LoadFrom(m_settingsFile.FilePath);
            // Acronym nodes carry the dictionary key in Tag, so each cleared node removes its
            // entry by key.
            foreach (TreeNode configNode in m_acronyms.Nodes)
            {
               if (!configNode.Checked)
               {
                  settings.Configuration.Acronyms.Remove((string)configNode.Tag);
               }
            }
            RemoveUncheckedFromStringList(m_ofTheTriggerWords, settings.Configuration.OfTheWords);
            RemoveUncheckedFromStringList(m_ofTheAdjectives, settings.Configuration.OfTheWordAdjectives);
            RemoveUncheckedFromStringList(m_noTheWords, settings.Configuration.NoTheWords);
            RemoveUncheckedFromRuleCollection(m_namespaceRules, settings.Configuration.NamespaceRules);
            RemoveUncheckedFromRuleCollection(m_classRules, settings.Configuration.ClassRules);
            RemoveUncheckedFromRuleCollection(m_interfaceRules, settings.Configuration.InterfaceRules);
            RemoveUncheckedFromRuleCollection(m_structRules, settings.Configuration.StructRules);
            RemoveUncheckedFromRuleCollection(m_enumRules, settings.Configuration.EnumRules);
            RemoveUncheckedFromRuleCollection(m_delegateRules, settings.Configuration.DelegateRules);
            RemoveUncheckedFromRuleCollection(m_constructorRules, settings.Configuration.ConstructorRules);
            RemoveUncheckedFromRuleCollection(m_fieldRules, settings.Configuration.FieldRules);
            RemoveUncheckedFromRuleCollection(m_eventRules, settings.Configuration.EventRules);
            RemoveUncheckedFromRuleCollection(m_indexerRules, settings.Configuration.IndexerRules);
            RemoveUncheckedFromRuleCollection(m_methodRules, settings.Configuration.MethodRules);
            RemoveUncheckedFromRuleCollection(m_parameterRules, settings.Configuration.ParameterRules);
            RemoveUncheckedFromRuleCollection(m_propertyRules, settings.Configuration.PropertyRules);
            RemoveUncheckedFromRuleCollection(m_javaScriptVariableRules, settings.Configuration.JavaScriptVarialbeRules);
            RemoveUncheckedFromRuleCollection(m_javaScriptFunctionRules, settings.Configuration.JavaScriptFunctionRules);
            AddChildNodesToOptions(m_options, settings.Configuration.Options);
            // Set just before Save, so a failure during any removal above is still reported as an
            // export failure.
            message = "Writing configuration data failed:";
            settings.Save();
         }
         catch (Exception ex)
         {
            // For a failed save to C:\a.gdc the box reads: Error exporting to "C:\a.gdc":, then
            // "Writing configuration data failed:" on the next line, then the exception text.
            DialogResult errorResult = MessageBox.Show(this, String.Format(CultureInfo.InvariantCulture, "Error exporting to \"{0}\": {1}{2}{1}{3}",
               absoluteFilename, Environment.NewLine, message, ex.Message), s_strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
         }

      }

      /// <summary>
      /// Walks the children of one word group and removes the word in each cleared node's Tag from
      /// the list. A word not present is ignored by StringCollection.Remove.
      /// </summary>
      private void RemoveUncheckedFromStringList(TreeNode rootNode, StringCollection stringList)
      {
         foreach (TreeNode filterNode in rootNode.Nodes)
         {
            if (!filterNode.Checked)
            {
               // Remove takes out the first equal entry, so with duplicate words each cleared node
               // removes one copy.
               stringList.Remove((string)filterNode.Tag);
            }
         }
      }

      /// <summary>
      /// If the reloaded file holds more rules in a group than the tree shows, rootNode.Nodes[i]
      /// throws, and the catch in ExportConfiguration reports it.
      /// </summary>
      private void RemoveUncheckedFromRuleCollection(TreeNode rootNode, RuleCollection ruleCollection)
      {
         // Walks from the end so RemoveAt does not shift rules not yet visited. With rules A, B, C
         // and B cleared going forward, removing B would move C to index 1, where it would be read
         // against the node for B.
         for (int i = ruleCollection.Count - 1; i >= 0; --i)
         {
            // Rule nodes carry no Tag, so node i stands for rule i. This holds only while the file
            // loaded for export lists the same rules in the same order as the configuration the
            // tree was built from.
            TreeNode filterNode = rootNode.Nodes[i];
            if (!filterNode.Checked)
            {
               ruleCollection.RemoveAt(i);
            }
         }
      }

      private void AddChildNodesToOptions(TreeNode rootNode, Options options)
      {
      }
      #endregion
   }
}
