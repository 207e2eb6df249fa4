using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Gui.Controls;
using TalreLio.GhostDoc.Import;
using TalreLio.GhostDoc.Platform;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using Rule = TalreLio.GhostDoc.Rule;
using System.Drawing;
using System.Windows.Forms;

namespace DocComments
{
	/// <summary>
	/// Shows a dialog that allows to import configuration settings
	/// from an external configuration file.
	/// </summary>
	internal class ImportDialog : EmptyPrimaryDialogTemplate
	{
		#region names
		private const string RTFNOTFOUND
			= @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\lang1031\b\f0\fs20 (no RTF resource specified)\b0\par}";

		private const string NOTHINGTOIMPORT
			= "Nothing significant found to import.";

		private const string NOTHINGTOUPGRADE
			= "Automatic upgrade successful,\nno conflicts found.";
		#endregion

		#region fields
		private ChoiceKind purpose;
		private bool generating;
		private bool stopGenerating;
		private string defaultRtf;
		private readonly Color ItemColor
			= Color.FromArgb(0, 0, 0);
		private readonly Color NewItemColor
			= Color.FromArgb(0, 144, 0);
		private readonly Color ConflictItemColor
			= Color.FromArgb(144, 0, 0);
		private readonly Color OnlyHereItemColor
			= Color.FromArgb(0, 0, 144);

		// --------------------------------------------

		private ConfigurationComparer compareResult
			= new ConfigurationComparer();

		private bool defaultImportRules
			= true;

		private bool defaultImportCustomization
			= true;

		private static string suggestedCaption;
		private RuleConfiguration importedConfiguration;
		private RuleConfiguration currentConfiguration;

		private System.Windows.Forms.Button c_btnImport;
		private System.Windows.Forms.Button c_btnCancel;
		private System.Windows.Forms.Label c_lblImportDivider;
		private TalreLio.GhostDoc.Gui.ReadOnlyRichTextBox c_rtfHelp;
		private System.Windows.Forms.TreeView c_tvwDifferences;
		private System.Windows.Forms.ImageList c_imlTreeIcons;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel c_pnlTreeBorder;
		private System.Windows.Forms.Panel c_pnlTreePadding;
		private System.Windows.Forms.Label c_lblHorzDivider;
		private TalreLio.GhostDoc.Gui.Controls.TreeHelper c_ctlTreeHelper;
		private System.Windows.Forms.Panel c_pnlTreeHelper;
		private System.Windows.Forms.LinkLabel c_lnkCreateBackup;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ImportDialog"/> class.
		/// </summary>
		public ImportDialog()
		{
			// Because the field is static, the most recently constructed instance sets it.
			// ShowDialog uses it as the caption of its message boxes.
			suggestedCaption
				= TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;

			InitializeComponent();

			ConnectToHelp(
				"GhostDoc.chm",
				"Html\\Reference\\GUI\\importDialog.htm",
				true);

			// The runtime colors replace the designer colors so that the divider labels match the
			// panels they sit in.
			c_lblImportDivider.BackColor = ButtonPanel.BackColor;
			c_lblHorzDivider.BackColor = WorkspacePanel.BackColor;

			// generating is still false at this point, so the name is only stored, and the RTF is
			// rendered on load.
			RtfFileName
				= Resources2.ImportConfigurationDialog;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("SOAP");
			System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("DUMMY");
			System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("XIY");
			System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Acronyms", new System.Windows.Forms.TreeNode[] {
																																			   treeNode2,
																																			   treeNode3,
																																			   treeNode4});
			System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("size");
			System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("name");
			System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Trigger words", new System.Windows.Forms.TreeNode[] {
																																				 treeNode6,
																																				 treeNode7});
			System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("initial");
			System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("maximum");
			System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Adjectives", new System.Windows.Forms.TreeNode[] {
																																				treeNode9,
																																				treeNode10});
			System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("\"Of the\" reordering", new System.Windows.Forms.TreeNode[] {
																																					 treeNode8,
																																					 treeNode11});
			System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("As");
			System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("To");
			System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Your");
			System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("\"No the\" words", new System.Windows.Forms.TreeNode[] {
																																				  treeNode13,
																																				  treeNode14,
																																				  treeNode15});
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportDialog));
			this.c_btnImport = new System.Windows.Forms.Button();
			this.c_btnCancel = new System.Windows.Forms.Button();
			this.c_lblImportDivider = new System.Windows.Forms.Label();
			this.c_rtfHelp = new TalreLio.GhostDoc.Gui.ReadOnlyRichTextBox();
			this.c_tvwDifferences = new System.Windows.Forms.TreeView();
			this.c_imlTreeIcons = new System.Windows.Forms.ImageList(this.components);
			this.c_pnlTreeBorder = new System.Windows.Forms.Panel();
			this.c_pnlTreePadding = new System.Windows.Forms.Panel();
			this.c_lblHorzDivider = new System.Windows.Forms.Label();
			this.c_ctlTreeHelper = new TalreLio.GhostDoc.Gui.Controls.TreeHelper();
			this.c_pnlTreeHelper = new System.Windows.Forms.Panel();
			this.c_lnkCreateBackup = new System.Windows.Forms.LinkLabel();
			this.ButtonPanel.SuspendLayout();
			this.WorkspacePanel.SuspendLayout();
			this.c_pnlTreeBorder.SuspendLayout();
			this.c_pnlTreePadding.SuspendLayout();
			this.c_pnlTreeHelper.SuspendLayout();
			this.SuspendLayout();
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.BackColor = System.Drawing.Color.Transparent;
			this.ButtonPanel.Controls.Add(this.c_lnkCreateBackup);
			this.ButtonPanel.Controls.Add(this.c_btnImport);
			this.ButtonPanel.Controls.Add(this.c_lblImportDivider);
			this.ButtonPanel.Controls.Add(this.c_btnCancel);
			this.ButtonPanel.Location = new System.Drawing.Point(0, 433);
			this.ButtonPanel.Size = new System.Drawing.Size(792, 35);
			// 
			// WorkspacePanel
			// 
			this.WorkspacePanel.BackColor = System.Drawing.SystemColors.Window;
			this.WorkspacePanel.Controls.Add(this.c_pnlTreeBorder);
			this.WorkspacePanel.Controls.Add(this.c_pnlTreeHelper);
			this.WorkspacePanel.Controls.Add(this.c_lblHorzDivider);
			this.WorkspacePanel.Controls.Add(this.c_rtfHelp);
			this.WorkspacePanel.Padding = new System.Windows.Forms.Padding(12);
			this.WorkspacePanel.Size = new System.Drawing.Size(792, 394);
			// 
			// c_btnImport
			// 
			this.c_btnImport.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnImport.Location = new System.Drawing.Point(630, 6);
			this.c_btnImport.Name = "c_btnImport";
			this.c_btnImport.Size = new System.Drawing.Size(75, 23);
			this.c_btnImport.TabIndex = 0;
			this.c_btnImport.Text = "Import";
			this.c_btnImport.UseVisualStyleBackColor = true;
			this.c_btnImport.Click += new System.EventHandler(this.OnImport);
			// 
			// c_btnCancel
			// 
			this.c_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.c_btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnCancel.Location = new System.Drawing.Point(711, 6);
			this.c_btnCancel.Name = "c_btnCancel";
			this.c_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.c_btnCancel.TabIndex = 1;
			this.c_btnCancel.Text = "Cancel";
			this.c_btnCancel.UseVisualStyleBackColor = true;
			// 
			// c_lblImportDivider
			// 
			this.c_lblImportDivider.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(192)));
			this.c_lblImportDivider.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_lblImportDivider.Location = new System.Drawing.Point(705, 6);
			this.c_lblImportDivider.Name = "c_lblImportDivider";
			this.c_lblImportDivider.Size = new System.Drawing.Size(6, 23);
			this.c_lblImportDivider.TabIndex = 1;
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
			// c_tvwDifferences
			// 
			this.c_tvwDifferences.BackColor = System.Drawing.SystemColors.Window;
			this.c_tvwDifferences.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.c_tvwDifferences.CheckBoxes = true;
			this.c_tvwDifferences.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_tvwDifferences.Indent = 19;
			this.c_tvwDifferences.ItemHeight = 16;
			this.c_tvwDifferences.Location = new System.Drawing.Point(4, 4);
			this.c_tvwDifferences.Name = "c_tvwDifferences";
			treeNode2.Name = "";
			treeNode2.Text = "SOAP";
			treeNode3.Name = "";
			treeNode3.Text = "DUMMY";
			treeNode4.Name = "";
			treeNode4.Text = "XIY";
			treeNode5.Name = "";
			treeNode5.Text = "Acronyms";
			treeNode6.Name = "";
			treeNode6.Text = "size";
			treeNode7.Name = "";
			treeNode7.Text = "name";
			treeNode8.Name = "";
			treeNode8.Text = "Trigger words";
			treeNode9.Name = "";
			treeNode9.Text = "initial";
			treeNode10.Name = "";
			treeNode10.Text = "maximum";
			treeNode11.Name = "";
			treeNode11.Text = "Adjectives";
			treeNode12.Name = "";
			treeNode12.Text = "\"Of the\" reordering";
			treeNode13.Name = "";
			treeNode13.Text = "As";
			treeNode14.Name = "";
			treeNode14.Text = "To";
			treeNode15.Name = "";
			treeNode15.Text = "Your";
			treeNode16.Name = "";
			treeNode16.Text = "\"No the\" words";
			this.c_tvwDifferences.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																						treeNode5,
																						treeNode12,
																						treeNode16});
			this.c_tvwDifferences.ShowPlusMinus = false;
			this.c_tvwDifferences.Size = new System.Drawing.Size(506, 342);
			this.c_tvwDifferences.TabIndex = 0;
			this.c_tvwDifferences.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeAfterCheck);
			// 
			// c_imlTreeIcons
			// 
			this.c_imlTreeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("c_imlTreeIcons.ImageStream")));
			this.c_imlTreeIcons.TransparentColor = System.Drawing.Color.Transparent;
			this.c_imlTreeIcons.Images.SetKeyName(0, "");
			this.c_imlTreeIcons.Images.SetKeyName(1, "");
			this.c_imlTreeIcons.Images.SetKeyName(2, "");
			// 
			// c_pnlTreeBorder
			// 
			this.c_pnlTreeBorder.BackColor = System.Drawing.SystemColors.Window;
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
			this.c_pnlTreePadding.Controls.Add(this.c_tvwDifferences);
			this.c_pnlTreePadding.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_pnlTreePadding.Location = new System.Drawing.Point(0, 0);
			this.c_pnlTreePadding.Name = "c_pnlTreePadding";
			this.c_pnlTreePadding.Padding = new System.Windows.Forms.Padding(4);
			this.c_pnlTreePadding.Size = new System.Drawing.Size(514, 350);
			this.c_pnlTreePadding.TabIndex = 2;
			// 
			// c_lblHorzDivider
			// 
			this.c_lblHorzDivider.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.c_lblHorzDivider.Dock = System.Windows.Forms.DockStyle.Left;
			this.c_lblHorzDivider.Location = new System.Drawing.Point(250, 12);
			this.c_lblHorzDivider.Name = "c_lblHorzDivider";
			this.c_lblHorzDivider.Size = new System.Drawing.Size(12, 370);
			this.c_lblHorzDivider.TabIndex = 3;
			// 
			// c_ctlTreeHelper
			// 
			this.c_ctlTreeHelper.BackColor = System.Drawing.SystemColors.Window;
			this.c_ctlTreeHelper.Dock = System.Windows.Forms.DockStyle.Left;
			this.c_ctlTreeHelper.Location = new System.Drawing.Point(0, 0);
			this.c_ctlTreeHelper.Name = "c_ctlTreeHelper";
			this.c_ctlTreeHelper.Size = new System.Drawing.Size(354, 16);
			this.c_ctlTreeHelper.TabIndex = 4;
			this.c_ctlTreeHelper.CollapseAll += new System.EventHandler(this.c_ctlTreeHelper_CollapseAll);
			this.c_ctlTreeHelper.UncheckAll += new System.EventHandler(this.c_ctlTreeHelper_UncheckAll);
			this.c_ctlTreeHelper.CheckAll += new System.EventHandler(this.c_ctlTreeHelper_CheckAll);
			this.c_ctlTreeHelper.ExpandAll += new System.EventHandler(this.c_ctlTreeHelper_ExpandAll);
			// 
			// c_pnlTreeHelper
			// 
			this.c_pnlTreeHelper.Controls.Add(this.c_ctlTreeHelper);
			this.c_pnlTreeHelper.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.c_pnlTreeHelper.Location = new System.Drawing.Point(262, 366);
			this.c_pnlTreeHelper.Name = "c_pnlTreeHelper";
			this.c_pnlTreeHelper.Size = new System.Drawing.Size(518, 16);
			this.c_pnlTreeHelper.TabIndex = 5;
			// 
			// c_lnkCreateBackup
			// 
			this.c_lnkCreateBackup.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_lnkCreateBackup.Location = new System.Drawing.Point(6, 6);
			this.c_lnkCreateBackup.Margin = new System.Windows.Forms.Padding(0);
			this.c_lnkCreateBackup.Name = "c_lnkCreateBackup";
			this.c_lnkCreateBackup.Size = new System.Drawing.Size(624, 23);
			this.c_lnkCreateBackup.TabIndex = 2;
			this.c_lnkCreateBackup.TabStop = true;
			this.c_lnkCreateBackup.Text = "Create a backup copy of the configuration";
			this.c_lnkCreateBackup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.c_lnkCreateBackup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnBackup);
			// 
			// ImportConfigurationDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.c_btnCancel;
			this.ClientSize = new System.Drawing.Size(792, 468);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.HeaderText = "Import";
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(750, 500);
			this.Name = "ImportConfigurationDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.ButtonPanel.ResumeLayout(false);
			this.WorkspacePanel.ResumeLayout(false);
			this.c_pnlTreeBorder.ResumeLayout(false);
			this.c_pnlTreePadding.ResumeLayout(false);
			this.c_pnlTreeHelper.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Releases the unmanaged resources used by the control and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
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
		/// Raises the <see cref="Form.Load"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			// Until this point the RtfFileName and Purpose setters only store their values and
			// leave the RTF box and caption alone. After the flag is set, SetCaptionForPurpose
			// assigns RtfFileName, and that is what first renders the help text.
			generating = false;
			base.OnLoad(e);
			generating = true;

			SetCaptionForPurpose();
			BuildCompareTree();
			// This places the help button right after Cancel in tab order: 1 + 1 = 2.
			SetHelpButtonTabIndex(
				c_btnCancel.TabIndex + 1);
		}

		/// <summary>
		/// Raises the <see cref="Form.Closed"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// The flag is cleared after closing so that later property sets no longer reach the
			// RTF box or caption.
			generating = false;
		}

		/// <summary>
		/// Called after a node was checked or unchecked; applies its state to the child nodes.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Details of the node that was checked or unchecked.</param>
		private void OnTreeAfterCheck(object sender, TreeViewEventArgs e)
		{
			// The tree build sets this flag, so assigning Checked to a new node leaves its
			// children as they are. Once the build is done, a check change on any node spreads to
			// its whole subtree.
			if (stopGenerating)
				return;

			foreach (TreeNode childNode in e.Node.Nodes)
				childNode.Checked = e.Node.Checked;
		}

		/// <summary>
		/// Called if the user clicked the import button.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		private void OnImport(object sender, EventArgs e)
		{
			// The import runs before DialogResult is set. If it throws, the form does not close
			// with OK.
			CreateImportItemList();
			DialogResult = DialogResult.OK;
		}

		private void OnBackup(object sender, LinkLabelLinkClickedEventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			try
			{
				dlg.Title
					= "Create Backup";

				dlg.Filter
					= "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";

				dlg.CheckFileExists
					= false;

				dlg.OverwritePrompt
					= true;

				dlg.AddExtension
					= true;

				dlg.DefaultExt
					= ".gdc";

				dlg.ShowHelp
					= true;

				dlg.RestoreDirectory
					= true;

				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				string path
					= dlg.FileName;

				try
				{
					// The backup is written from currentConfiguration before anything is imported.
					// A write error is reported and the dialog stays open.
					currentConfiguration.Save(path);
				}

				catch (Exception exception)
				{
					MessageBox.Show(
						this,
						"An error occurred writing a backup of the configuration:"
							+ Environment.NewLine + exception.Message,
							"Create Backup",
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
				}
			}

			finally
			{
				if (dlg != null)
				{
					dlg.Dispose();
				}
			}
		}

		#region additional properties

		/// <summary>
		/// Rule configuration to import.
		/// </summary>
		/// <value>The imported configuration.</value>
		[Browsable(false)]
		[DefaultValue(null)]
		public RuleConfiguration ImportedConfiguration
		{
			get { return importedConfiguration; }
			set { importedConfiguration = value; }
		}

		/// <summary>
		/// Current rule configuration.
		/// </summary>
		/// <value>The current configuration.</value>
		[DefaultValue(null)]
		[Browsable(false)]
		public RuleConfiguration CurrentConfiguration
		{
			get { return currentConfiguration; }
			set { currentConfiguration = value; }
		}

		/// <summary>
		/// Filename (including extension) of the embedded RTF file.
		/// </summary>
		/// <value>Filename of the embedded RTF.</value>
		[DefaultValue(null)]
		[Description("Filename (including extension) of the embedded RTF file.")]
		public string RtfFileName
		{
			get { return defaultRtf; }
			set
			{
				defaultRtf = value;
				// Before load and after close, this setter only stores the value.
				if (generating)
				{
					GenerateDescriptionRtf();
				}
			}
		}

		/// <summary>
		/// Gets or sets the import purpose (import new configuration or upgrade to new defaults).
		/// </summary>
		/// <value>The import purpose.</value>
		[DefaultValue(ChoiceKind.First)]
		[Browsable(false)]
		public ChoiceKind Purpose
		{
			get { return purpose; }
			set
			{
				purpose = value;
				// Only First counts as import mode. Until this setter runs,
				// defaultImportCustomization keeps its initial value of true.
				defaultImportCustomization
					= (purpose == ChoiceKind.First);

				if (generating)
				{
					SetCaptionForPurpose();
				}
			}
		}

		#endregion

		/// <summary>
		/// Shows the import dialog and allows the user to modify and import
		/// configuration settings.
		/// </summary>
		/// <returns>The result of calling modal dialog box.</returns>
		public DialogResult ShowDialog()
		{
			return ShowDialog((IWin32Window)null);
		}

		/// <summary>
		/// Shows the dialog.
		/// </summary>
		/// <param name="owner">The owner window.</param>
		/// <returns>The result of calling modal dialog box.</returns>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			using (WaitCursor.Now)
			{
				// The comparison runs before the form is shown. BuildCompareTree in OnLoad only
				// reads its result.
				compareResult.Compare(
					importedConfiguration, 
					currentConfiguration);
			}

			string message;

			// && binds tighter than ||, so this reads as (defaultImportCustomization and no
			// customizations) or (not defaultImportCustomization and no changes). In either case
			// the form is never shown and OnLoad never runs.
			if ((defaultImportCustomization && !compareResult.HasCustomizations) ||
				(!defaultImportCustomization) && !compareResult.HasChanges)
			{
				message = string.Empty;
				switch (purpose)
				{
					case ChoiceKind.First:
						message = NOTHINGTOIMPORT;
						break;

					case ChoiceKind.Second:
						message = NOTHINGTOUPGRADE;
						break;

					default:
						message
							= "Unknown state of import dialog, please notify support.";
						break;
				}

				if (owner == null)
				{
					MessageBox.Show(
						message,
						suggestedCaption,
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				}

				else
				{
					MessageBox.Show(
						owner,
						message,
						suggestedCaption,
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				}

				// When nothing is found, callers get None rather than Cancel, and no import has
				// run.
				return DialogResult.None;
			}

			return owner == null
				? base.ShowDialog()
				: base.ShowDialog(owner);
		}

		/// <summary>
		/// Generates the description RTF.
		/// </summary>
		private void GenerateDescriptionRtf()
		{
			// When no RTF name is set, the box shows a short RTF note instead of staying empty.
			if (defaultRtf != null)
				c_rtfHelp.Rtf = defaultRtf;

			else
				c_rtfHelp.Rtf = RTFNOTFOUND;
		}

		/// <summary>
		/// Handles the <c>CheckAll</c> event of the checkbox helper control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains event data.</param>
		private void c_ctlTreeHelper_CheckAll(object sender, EventArgs e)
		{
			// Only top-level nodes are set here. OnTreeAfterCheck carries the state down to every
			// descendant, because stopGenerating is false once the build has finished.
			foreach (TreeNode node in c_tvwDifferences.Nodes)
			{
				node.Checked = true;
			}
		}

		/// <summary>
		/// Handles the <c>ExpandAll</c> event of the checkbox helper control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains event data.</param>
		private void c_ctlTreeHelper_ExpandAll(object sender, EventArgs e)
		{
			c_tvwDifferences.ExpandAll();
		}

		/// <summary>
		/// Handles the <c>UncheckAll</c> event of the checkbox helper control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains event data.</param>
		private void c_ctlTreeHelper_UncheckAll(object sender, EventArgs e)
		{
			foreach (TreeNode node in c_tvwDifferences.Nodes)
			{
				node.Checked = false;
			}
		}

		/// <summary>
		/// Handles the <c>CollapseAll</c> event of the checkbox helper control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains event data.</param>
		private void c_ctlTreeHelper_CollapseAll(object sender, EventArgs e)
		{
			c_tvwDifferences.CollapseAll();
			// This guards against an empty tree, where Nodes[Count - 1] would throw.
			if (c_tvwDifferences.Nodes.Count > 0)
			{
				c_tvwDifferences.Nodes[c_tvwDifferences.Nodes.Count - 1].EnsureVisible();
			}
		}

		/// <summary>
		/// Sets the caption to be used for the specified purpose.
		/// </summary>
		private void SetCaptionForPurpose()
		{
			switch (purpose)
			{
			// An unknown purpose leaves the button text, header and help text unchanged.
			default:
				break;
			case ChoiceKind.First:
				RtfFileName
					= Resources2.ImportConfigurationDialog;

				c_btnImport.Text
					= "Import";

				HeaderText
					= "Import";

				break;
			case ChoiceKind.Second:
				RtfFileName
					= Resources2.ImportConfigurationDialogForUpdate;

				c_btnImport.Text
					= "Upgrade";

				HeaderText
					= "Upgrade";

				break;
			}
		}

		/// <summary>
		/// Adds a new top-level node to the tree view with the specified text.
		/// </summary>
		/// <param name="itemText">Text of the new node.</param>
		/// <returns>The newly created tree node.</returns>
		private TreeNode CreateNode(
			string itemText)
		{
			TreeNode newNode
				= c_tvwDifferences.Nodes.Add(itemText);

			// Top-level section nodes are tagged with type None, so CreateImportItemListSub skips
			// them and only descends into their children.
			newNode.Tag
				= new ImportItem(
					itemText,
					ImportItemType.None,
					ImportItemAction.None);

			newNode.Checked
				= true;

			return newNode;
		}

		/// <summary>
		/// Creates a new node with the specified text and color.
		/// </summary>
		/// <param name="parentNode">Parent of the new node.</param>
		/// <param name="itemText">Text of the new node.</param>
		/// <param name="color">Color of new node.</param>
		/// <returns>The newly created tree node.</returns>
		private TreeNode CreateNode(
			TreeNode parentNode,
			string itemText,
			Color color)
		{
			TreeNode newNode
				= parentNode.Nodes.Add(itemText);

			newNode.ForeColor
				= color;

			newNode.Tag
				= new ImportItem(
					itemText,
					ImportItemType.None,
					ImportItemAction.None);

			newNode.Checked
				= true;

			return newNode;
		}

		/// <summary>
		/// Creates a new node with the specified text and item type.
		/// </summary>
		/// <param name="parentNode">Parent of the new node.</param>
		/// <param name="itemText">Text of the new node.</param>
		/// <param name="forItem">ImportItemType of the new node.</param>
		/// <param name="canBeChecked">Initial check state of the new node.</param>
		/// <returns>The newly created tree node.</returns>
		private TreeNode CreateNode(
			TreeNode parentNode,
			string itemText,
			ImportItemType forItem,
			bool canBeChecked)
		{
			TreeNode newNode
				= parentNode.Nodes.Add(itemText);

			newNode.ForeColor
				= ItemColor;

			newNode.Checked
				= canBeChecked;

			newNode.Tag
				= new ImportItem(
					itemText,
					forItem,
					ImportItemAction.None);

			return newNode;
		}

		/// <summary>
		/// Creates a new node with the specified text, item type, action and color.
		/// </summary>
		/// <param name="parentNode">Parent of the new node.</param>
		/// <param name="itemText">Text of the new node.</param>
		/// <param name="forItem">ImportItemType of the new node.</param>
		/// <param name="forAction">ImportItemAction of the new node.</param>
		/// <param name="color">Color of the new node.</param>
		/// <returns>The newly created tree node.</returns>
		private TreeNode CreateNode(
			TreeNode parentNode,
			string itemText,
			ImportItemType forItem,
			ImportItemAction forAction,
			Color color)
		{
			TreeNode newNode
				= parentNode.Nodes.Add(itemText);

			newNode.ForeColor
				= color;

			newNode.Checked
				= true;

			newNode.Tag
				= new ImportItem(
					itemText,
					forItem,
					forAction);

			return newNode;
		}

		/// <summary>
		/// Creates a new node for a differing option value.
		/// </summary>
		/// <param name="parentNode">Parent of the new node.</param>
		/// <param name="itemText">Text of the new node.</param>
		/// <param name="newValue">The value in the configuration to import.</param>
		/// <param name="forItem">ImportItemType of the new node.</param>
		/// <returns>The newly created tree node.</returns>
		private TreeNode CreateNewNode(
			TreeNode parentNode,
			string itemText,
			string newValue,
			ImportItemType forItem)
		{
			// The node text reads "label: value", for example "Custom text: abc", while the item
			// holds only the value taken from the imported options.
			TreeNode newNode
				= parentNode.Nodes.Add(itemText + ": " + newValue);

			newNode.ForeColor
				= ConflictItemColor;

			newNode.Tag
				= new ImportItem(
					newValue,
					forItem,
					ImportItemAction.Update);

			newNode.Checked
				= true;

			return newNode;
		}

		/// <summary>
		/// Creates the required nodes for a new section.
		/// </summary>
		/// <param name="itemText">Title of the section.</param>
		/// <param name="newList">List of new items.</param>
		/// <param name="differentList">The list of differing item.</param>
		/// <param name="forItem">ImportItemType of the new node.</param>
		private void CreateSectionNodes(
			string itemText,
			ArrayList newList,
			ArrayList differentList,
			ImportItemType forItem)
		{
			// When defaultImportCustomization is set, only items new in the imported configuration
			// count. Otherwise, items found only in the current configuration count too. A section
			// with nothing to list gets no node at all.
			if (defaultImportCustomization)
			{
				if (newList.Count == 0)
					return;
			}

			else
			{
				if ((newList.Count + differentList.Count) == 0)
					return;
			}

			TreeNode sectionNode
				= CreateNode(itemText);

			if (newList.Count > 0)
			{
				string nodeText = null;

				switch (purpose)
				{
				case ChoiceKind.First:
					nodeText = "Only in configuration to import:";
					break;

				case ChoiceKind.Second:
					nodeText = "Only in configuration to upgrade:";
					break;

				default:
					throw new NotSupportedException(
						string.Format(
							"Import purpose {0} not supported",
							purpose));
				}

				sectionNode.Checked = true;
				TreeNode newNode = CreateNode(
					sectionNode, nodeText, NewItemColor);

				foreach (object item in newList)
				{
					CreateNode(newNode, item.ToString(), forItem,
						ImportItemAction.Add, NewItemColor);
				}
			}

			// The differing list is shown only when defaultImportCustomization is false. Each of
			// its entries carries Remove.
			if (differentList.Count > 0 && !defaultImportCustomization)
			{
				string nodeText = null;

				switch (purpose)
				{
				case ChoiceKind.First:
					nodeText = "Only in current configuration:";
					break;

				case ChoiceKind.Second:
					nodeText = "Only in new default configuration:";
					break;

				default:
					throw new NotSupportedException(
						string.Format(
							"Import purpose {0} not supported",
							purpose));
				}

				sectionNode.Checked = true;
				TreeNode oldNode = CreateNode(
					sectionNode, nodeText, OnlyHereItemColor);

				oldNode.Checked = true;

				foreach (object item in differentList)
				{
					CreateNode(oldNode, item.ToString(),
						forItem, ImportItemAction.Remove,
						OnlyHereItemColor);
				}
			}
		}

		/// <summary>
		/// Gets the group node for a rule, creating it if needed.
		/// </summary>
		/// <param name="parentNode">The node to look for the group node below.</param>
		/// <param name="importedRule">The rule the group node is needed for.</param>
		/// <param name="color">Color of new node.</param>
		private TreeNode GetRuleNode(
			TreeNode parentNode,
			Rule importedRule,
			Color color)
		{
			// Rules are grouped by the full name of their runtime type, so a rule of type N.X goes
			// under "N.X rules". An existing sibling with that text is reused, which means the
			// group keeps the color of the rule that first created it.
			string groupName = importedRule.GetType().ToString() + " rules";

			TreeNode groupNode = null;

			foreach (TreeNode node in parentNode.Nodes)
			{
				if (node.Text != groupName)
					continue;

				groupNode = node;
				break;
			}

			if (groupNode == null)
				groupNode = CreateNode(parentNode, groupName, color);

			return groupNode;
		}

		/// <summary>
		/// Created the appropriate node for a rule.
		/// </summary>
		/// <param name="parentNode">The node to create the rule node below.</param>
		/// <param name="importedRule">The rule the node should be created for.</param>
		/// <param name="forType">ImportItemType of the new node.</param>
		/// <param name="forAction">ImportItemAction of the new node.</param>
		/// <param name="color">Color of new node.</param>
		private TreeNode CreateRuleNode(
			TreeNode parentNode,
			Rule importedRule,
			ImportItemType forType,
			ImportItemAction forAction,
			Color color)
		{
			TreeNode groupNode = GetRuleNode(
				parentNode, importedRule, color);

			TreeNode ruleNode = groupNode.Nodes.Add(
				importedRule.Description);

			ruleNode.ForeColor = color;
			// Unlike the other nodes, this tag holds the Rule object itself rather than its text.
			ruleNode.Tag = new ImportItem(
				importedRule,
				forType,
				forAction);

			ruleNode.Checked = true;

			return ruleNode;
		}

		/// <summary>
		///  Creates the required nodes for the rules section.
		/// </summary>
		/// <param name="itemText">Title of the section.</param>
		private void CreateNewRuleNodes(string itemText)
		{
			// A differing rule order alone is enough to create the Rules section. DifferentRules
			// count only when defaultImportCustomization is false.
			if (defaultImportCustomization)
			{
				if (compareResult.NewRules.Count
					+ compareResult.ModifiedRules.Count
					+ compareResult.CustomizedRules.Count == 0)
				{
					if (!compareResult.RuleOrderDifferent)
						return;
				}
			}

			else if (compareResult.NewRules.Count
				+ compareResult.DifferentRules.Count
				+ compareResult.ModifiedRules.Count
				+ compareResult.CustomizedRules.Count == 0)
			{
				if (!compareResult.RuleOrderDifferent)
					return;
			}

			TreeNode sectionNode = CreateNode(itemText);
			sectionNode.Checked = true;
			string nodeText = null;

			if (compareResult.RuleOrderDifferent)
			{
				switch (purpose)
				{
				case ChoiceKind.First:
					nodeText = "Update rule order (recommended)";
					break;

				case ChoiceKind.Second:
					nodeText = "Upgrade rule order (recommended)";
					break;

				default:
					throw new NotSupportedException(
						string.Format(
							"Import purpose {0} not supported",
							purpose));
				}

				TreeNode orderNew = CreateNode(sectionNode,
					nodeText, ImportItemType.RuleOrder, true);
			}

			else
			{
				// Without a rule-order node, CreateImportItemListSub never touches this flag, so
				// it is reset to true here for the importer.
				defaultImportRules = true;
			}

			if (compareResult.NewRules.Count > 0)
			{
				switch (purpose)
				{
				case ChoiceKind.First:
					nodeText = "Only in configuration to import (checked items will be added):";
					break;

				case ChoiceKind.Second:
					nodeText = "Only in configuration to upgrade (checked items will be kept):";
					break;
				}

				TreeNode legacyNode = CreateNode(
					sectionNode, nodeText, NewItemColor);

				foreach (Rule newRule in compareResult.NewRules)
				{
					TreeNode ruleNode = CreateRuleNode(legacyNode, newRule,
						ImportItemType.InsertRule, ImportItemAction.Add,
						NewItemColor);
				}
			}

			if (compareResult.ModifiedRules.Count > 0)
			{
				// In import mode, newer rules start checked. In upgrade mode they start unchecked,
				// and an unchecked Add item contributes nothing to the import list.
				bool autoImport = true;

				switch (purpose)
				{
				case ChoiceKind.First:
					nodeText = "Newer in configuration to import (checked items will be imported):";
					break;

				case ChoiceKind.Second:
					nodeText = "Modified in configuration to upgrade (unchecked items will be replaced by new default):";
					autoImport = false;
					break;
				}

				TreeNode newNode = CreateNode(
					sectionNode, nodeText, ConflictItemColor);

				foreach (Rule newRule in compareResult.ModifiedRules)
				{
					TreeNode ruleNode = CreateRuleNode(newNode, newRule,
						ImportItemType.ReplaceRule, ImportItemAction.Add,
						ConflictItemColor);
				}

				// While the flag is still set, checking the node does not cascade. When autoImport
				// is false the flag is cleared, so unchecking this node also unchecks every group
				// and rule node below it, because each child's AfterCheck repeats the cascade. The
				// flag is set back to true because BuildCompareTree is still adding nodes.
				stopGenerating = autoImport;
				newNode.Checked = autoImport;
				stopGenerating = true;
			}

			// Customized rules keep their initial checked state for both purposes.
			if (compareResult.CustomizedRules.Count > 0)
			{
				switch (purpose)
				{
				case ChoiceKind.First:
					nodeText = "Older, but customized in configuration to import (checked items:";
					break;

				case ChoiceKind.Second:
					nodeText = "Older, but customized in configuration to upgrade:";
					break;
				}

				TreeNode customizedNode = CreateNode(
					sectionNode, nodeText, ConflictItemColor);

				foreach (Rule newRule in compareResult.CustomizedRules)
				{
					TreeNode ruleNode = CreateRuleNode(customizedNode, newRule,
						ImportItemType.ReplaceRule, ImportItemAction.Add,
						ConflictItemColor);
				}
			}

			if (compareResult.DifferentRules.Count > 0 && !defaultImportCustomization)
			{
				switch (purpose)
				{
				case ChoiceKind.First:
					nodeText = "Only in current configuration:";
					break;

				case ChoiceKind.Second:
					nodeText = "Only in new default configuration:";
					break;

				default:
					throw new NotSupportedException(
						string.Format(
							"Import purpose {0} not supported",
							purpose));
				}

				TreeNode oldNode = CreateNode(
					sectionNode, nodeText, OnlyHereItemColor);

				// KeepRule items carry Remove, so they are queued only when unchecked.
				foreach (Rule oldRule in compareResult.DifferentRules)
				{
					TreeNode ruleNode = CreateRuleNode(oldNode, oldRule,
						ImportItemType.KeepRule, ImportItemAction.Remove,
						OnlyHereItemColor);
				}
			}
		}

		/// <summary>
		/// Creates the nodes for the configuration option section.
		/// </summary>
		private void CreateOptionNodes()
		{
			if (!compareResult.OptionsDifferent)
				return;

			TreeNode sectionNode = CreateNode("Options");

			string diffNodeText = string.Empty;
			switch (purpose)
			{
				case ChoiceKind.First:
					diffNodeText = "Different in configuration to import:";
					break;

				case ChoiceKind.Second:
					diffNodeText = "Different in configuration to upgrade:";
					break;
			}

			TreeNode newNode = CreateNode(sectionNode, diffNodeText, ConflictItemColor);

			// Option values always come from importedConfiguration. Every entry carries Update and
			// is queued only when checked.
			if (compareResult.NullRepresentationDifferent)
			{
				CreateNewNode(newNode, "Null represented as",
					importedConfiguration.Options.NullDisplayString,
					ImportItemType.NullRepresentation);
			}

			if (compareResult.FalseRepresentationDifferent)
			{
				CreateNewNode(newNode, "False represented as", 
					importedConfiguration.Options.FalseDisplayString,
					ImportItemType.FalseRepresentation);
			}

			if (compareResult.TrueRepresentationDifferent)
			{
				CreateNewNode(newNode, "True represented as", 
					importedConfiguration.Options.TrueDisplayString,
					ImportItemType.TrueRepresentation);
			}

			if (compareResult.CustomTextDifferent)
			{
				CreateNewNode(newNode, "Custom text", 
					importedConfiguration.Options.CustomText,
					ImportItemType.CustomText);
			}
		}

		/// <summary>
		/// Fills the tree view with difference data.
		/// </summary>
		private void BuildCompareTree()
		{
			// The flag is held for the whole build so that setting Checked on each new node does
			// not cascade. It is cleared at the end so that user clicks do cascade.
			stopGenerating = true;
			c_tvwDifferences.BeginUpdate();
			// This removes the nodes added in InitializeComponent before the difference sections
			// are filled in.
			c_tvwDifferences.Nodes.Clear();

			CreateSectionNodes("Acronyms",
				compareResult.NewAcronyms,
				compareResult.DifferentAcronyms,
				ImportItemType.InsertAcronym);

			CreateSectionNodes("Abbreviations",
				compareResult.NewAbbreviations,
				compareResult.DifferentAbbreviations,
				ImportItemType.InsertAbbreviation);

			CreateSectionNodes("SummaryOverrides",
				compareResult.NewSummaryOverrides,
				compareResult.DifferentSummaryOverrides,
				ImportItemType.InsertSummaryOverride);

			CreateSectionNodes("\"Of the\" trigger words",
				compareResult.NewTriggerWords,
				compareResult.DifferentTriggerWords,
				ImportItemType.InsertTriggerWord);

			CreateSectionNodes("\"Of the\" prefix words",
				compareResult.NewPrefixWords,
				compareResult.DifferentPrefixWords,
				ImportItemType.InsertPrefixWord);

			CreateSectionNodes("\"No the\" words",
				compareResult.NewNoTheWords,
				compareResult.DifferentNoTheWords,
				ImportItemType.InsertNoTheWord);

			CreateSectionNodes("Non-breaking words",
				compareResult.NewNonBreakingWords,
				compareResult.DifferentNonBreakingWords,
				ImportItemType.InsertNonBreakingWord);

			CreateNewRuleNodes("Rules");

			CreateOptionNodes();

			// Expanding before EndUpdate avoids repainting for every node. EnsureVisible
			// afterwards scrolls back to the first section.
			c_tvwDifferences.ExpandAll();
			c_tvwDifferences.EndUpdate();

			if (c_tvwDifferences.Nodes.Count > 0)
			{
				c_tvwDifferences.Nodes[0].EnsureVisible();
			}

			stopGenerating = false;
		}

		/// <summary>
		/// Returns all selected items if the TreeNode has an action, otherwise
		/// checks the child notes.
		/// </summary>
		/// <param name="treeNode">The node to handle.</param>
		/// <param name="items">All selected items.</param>
		private void CreateImportItemListSub(
			TreeNode treeNode, ImportItemList items)
		{
			ImportItem item = treeNode.Tag as ImportItem;
			if (item != null)
			{
				switch (item.ForItem)
				{
				// Section and group nodes carry None. They only act as parents for check-state
				// cascading.
				case ImportItemType.None:
					break;

				case ImportItemType.NullRepresentation:
				case ImportItemType.TrueRepresentation:
				case ImportItemType.FalseRepresentation:
				case ImportItemType.CustomText:
					if (treeNode.Checked)
					{
						items.Add(item);
					}
					break;

				case ImportItemType.RuleOrder:
					switch (purpose)
					{
					case ChoiceKind.First:
						// The rule-order node sets defaultImportRules with the opposite sense for
						// each purpose. Import mode stores the unchecked state and upgrade mode
						// stores the checked state. It adds no item to the list.
						defaultImportRules = !treeNode.Checked;
						break;

					case ChoiceKind.Second:
						defaultImportRules = treeNode.Checked;
						break;

					default:
						throw new NotSupportedException(
							string.Format(
								"Import purpose {0} not supported",
								purpose));
					}
					break;

				default:
					switch (item.ForAction)
					{
					case ImportItemAction.Add:
					case ImportItemAction.Update:
						if (treeNode.Checked)
						{
							items.Add(item);
						}
						break;

					// Remove items are queued only when the user unchecks them, so a checked
					// Remove item adds nothing.
					case ImportItemAction.Remove:
						if (!treeNode.Checked)
						{
							items.Add(item);
						}
						break;
					}
					break;
				}
			}

			// Children are visited whatever the parent's state, so a child checked again under an
			// unchecked parent still counts.
			foreach (TreeNode childNode in treeNode.Nodes)
			{
				CreateImportItemListSub(childNode, items);
			}
		}

		/// <summary>
		/// Creates the import item list from the control content.
		/// </summary>
		private void CreateImportItemList()
		{
			ImportItemList items = new ImportItemList();
			foreach (TreeNode node in c_tvwDifferences.Nodes)
			{
				CreateImportItemListSub(node, items);
			}

			ConfigurationImporter importer
				= new ConfigurationImporter();

			// This stays true unless a rule-order node changed it during item collection.
			// Collection must therefore run before this assignment.
			importer.EnableAutomaticCommit
				= defaultImportRules;

			importer.Import(
				importedConfiguration, currentConfiguration, items);
		}
	}
}
