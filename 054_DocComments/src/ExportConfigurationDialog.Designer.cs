using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Gui.Controls;

namespace DocComments
{
	partial class ExportConfigurationDialog
	{
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = (new System.ComponentModel.ComponentResourceManager(typeof(ExportConfigurationDialog)));
			this.ExportButton = new UltraButton();
			this.CanclButton = new UltraButton();
			this.ConfigurationItemsTreeView = new TreeView();
			this.TreeIconsImageList = new ImageList(this.components);
			this.TreeBorderPanel = new Panel();
			this.c_ctlTreeHelper = new TreeHelper();
			this.ButtonPanel = new Panel();
			this.WorkspacePanel = new Panel();
			this.ButtonPanelDividerLabel = new Label();
			this.ButtonPanel.SuspendLayout();
			this.WorkspacePanel.SuspendLayout();
			this.TreeBorderPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ExportButton
			// 
			this.ExportButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.ExportButton.Location = new System.Drawing.Point(630, 6);
			this.ExportButton.Name = "ExportButton";
			this.ExportButton.TabIndex = 0;
			this.ExportButton.Text = "Export";
			this.ExportButton.Size = new System.Drawing.Size(74, 25);
			this.ExportButton.Click += new System.EventHandler(this.ExportButtonClicked);
			// 
			// CanclButton
			// 
			this.CanclButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.CanclButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CanclButton.Location = new System.Drawing.Point(711, 6);
			this.CanclButton.Name = "CanclButton";
			this.CanclButton.TabIndex = 1;
			this.CanclButton.Size = new System.Drawing.Size(74, 25);
			this.CanclButton.Text = "Cancel";
			// 
			// ConfigurationItemsTreeView
			// 
			this.ConfigurationItemsTreeView.CheckBoxes = true;
			this.ConfigurationItemsTreeView.Dock = DockStyle.Fill;
			this.ConfigurationItemsTreeView.ImageIndex = -1;
			this.ConfigurationItemsTreeView.Location = new System.Drawing.Point(4, 4);
			this.ConfigurationItemsTreeView.Name = "ConfigurationItemsTreeView";
			TreeNode node22 = new TreeNode("Acronyms", new TreeNode[] {
            new TreeNode("SOAP"),
            new TreeNode("DUMMY"),
            new TreeNode("XIY")});
            TreeNode node23 = new TreeNode("\"Of the\" reordering", new TreeNode[] {
            new TreeNode("Trigger words", new TreeNode[] {
            new TreeNode("size"),
            new TreeNode("name")}),
            new TreeNode("Adjectives", new TreeNode[] {
            new TreeNode("initial"),
            new TreeNode("maximum")})});
            TreeNode node24 = new TreeNode("\"No the\" words", new TreeNode[] {
            new TreeNode("As"),
            new TreeNode("To"),
            new TreeNode("Your")});
            this.ConfigurationItemsTreeView.Nodes.AddRange(new TreeNode[] {
            node22,
            node23,
            node24});
            this.ConfigurationItemsTreeView.SelectedImageIndex = -1;
            this.ConfigurationItemsTreeView.ShowRootLines = false;
            this.ConfigurationItemsTreeView.Size = new System.Drawing.Size(506, 342);
            this.ConfigurationItemsTreeView.TabIndex = 0;
            this.ConfigurationItemsTreeView.AfterCheck += new TreeViewEventHandler(ConfigurationItemsTreeView_AfterCheck);
            // 
            // TreeIconsImageList
            // 
            this.TreeIconsImageList.ColorDepth = ColorDepth.Depth16Bit;
            this.TreeIconsImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.TreeIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeIconsImageList.ImageStream")));
            this.TreeIconsImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // TreeBorderPanel
            // 
            this.TreeBorderPanel.Controls.Add(this.ConfigurationItemsTreeView);
            this.TreeBorderPanel.Location = new System.Drawing.Point(6, 7);
            this.TreeBorderPanel.Name = "TreeBorderPanel";
            this.TreeBorderPanel.Size = new System.Drawing.Size(518, 354);
            this.TreeBorderPanel.TabIndex = 2;
            // 
            // c_ctlTreeHelper
            // 
            this.c_ctlTreeHelper.Location = new System.Drawing.Point(262, 366);
            this.c_ctlTreeHelper.Name = "c_ctlTreeHelper";
            this.c_ctlTreeHelper.Size = new System.Drawing.Size(518, 16);
            this.c_ctlTreeHelper.TabIndex = 3;
            this.c_ctlTreeHelper.CheckAll += new System.EventHandler(this.c_ctlTreeHelper_CheckAll);
            this.c_ctlTreeHelper.CollapseAll += new System.EventHandler(this.c_ctlTreeHelper_CollapseAll);
            this.c_ctlTreeHelper.ExpandAll += new System.EventHandler(this.c_ctlTreeHelper_ExpandAll);
            this.c_ctlTreeHelper.UncheckAll += new System.EventHandler(this.c_ctlTreeHelper_UncheckAll);
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.ExportButton);
            this.ButtonPanel.Controls.Add(this.CanclButton);
            this.ButtonPanel.Location = new System.Drawing.Point(0, 433);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(792, 44);
            this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ButtonPanel.TabIndex = 1;
            // 
            // ButtonPanelDividerLabel
            // 
            this.ButtonPanelDividerLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ButtonPanelDividerLabel.Location = new System.Drawing.Point(0, 236);
            this.ButtonPanelDividerLabel.Name = "ButtonPanelDividerLabel";
            this.ButtonPanelDividerLabel.Size = new System.Drawing.Size(464, 2);
            this.ButtonPanelDividerLabel.TabIndex = 3;
            // 
            // WorkspacePanel
            // 
            this.WorkspacePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WorkspacePanel.Controls.Add(this.TreeBorderPanel);
            this.WorkspacePanel.Controls.Add(this.c_ctlTreeHelper);
            this.WorkspacePanel.Name = "WorkspacePanel";
            this.WorkspacePanel.Size = new System.Drawing.Size(792, 394);
            // 
            // ExportConfigurationDialog
            // 
            this.AcceptButton = this.ExportButton;
            this.MinimumSize = new System.Drawing.Size(792, 475);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Font = FontHelper.CreateFont("Tahoma", 8.25F);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(550, 500);
            this.Name = "ExportConfigurationDialog";
            this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Export";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.WorkspacePanel);
            this.Controls.Add(this.ButtonPanelDividerLabel);
            this.Controls.Add(this.ButtonPanel);
            this.Load += new System.EventHandler(this.ExportConfigurationDialog_Load);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ButtonPanel.ResumeLayout(false);
            this.WorkspacePanel.ResumeLayout(false);
            this.TreeBorderPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		private UltraButton ExportButton;
		private UltraButton CanclButton;
		private TreeView ConfigurationItemsTreeView;
		private ImageList TreeIconsImageList;
		private Panel TreeBorderPanel;
		private TreeHelper c_ctlTreeHelper;
		private Panel ButtonPanel;
		private Panel WorkspacePanel;
		private Label ButtonPanelDividerLabel;

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			InitTreeViewFromCategoriesAndCollections();
			ResizeFormControlsDPI();
		}

		private void ExportConfigurationDialog_Load(object sender, System.EventArgs e)
		{
			this.TreeBorderPanel.Size = new System.Drawing.Size(this.WorkspacePanel.Width - ControlScale.DPI(15), this.WorkspacePanel.Height - this.c_ctlTreeHelper.Height - ControlScale.DPI(20));
			this.c_ctlTreeHelper.Location = new System.Drawing.Point(ControlScale.DPI(8), this.TreeBorderPanel.Top + this.TreeBorderPanel.Height + ControlScale.DPI(5));
			this.c_ctlTreeHelper.Size = new System.Drawing.Size(this.WorkspacePanel.Width - ControlScale.DPI(15), this.c_ctlTreeHelper.Height);
			this.ButtonPanelDividerLabel.Location = new System.Drawing.Point(ControlScale.DPI(6), this.WorkspacePanel.Height);
			this.ButtonPanelDividerLabel.Size = new System.Drawing.Size(this.ButtonPanel.Width - ControlScale.DPI(15), this.ButtonPanelDividerLabel.Height);
			this.ExportButton.Location = new System.Drawing.Point(this.ButtonPanel.Width - this.ExportButton.Width - ControlScale.DPI(10) - this.CanclButton.Width - ControlScale.DPI(8), ControlScale.DPI(10));
			this.CanclButton.Location = new System.Drawing.Point(this.ButtonPanel.Width - this.CanclButton.Width - ControlScale.DPI(10), ControlScale.DPI(10));
		}
	}
}
