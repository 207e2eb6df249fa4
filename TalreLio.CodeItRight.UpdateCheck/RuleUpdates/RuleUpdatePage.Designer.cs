using System.Windows.Forms;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace RuleUpdates

{

	partial class RuleUpdatePage

	{

		/// <summary> 

		/// Required designer variable.

		/// </summary>

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label ruleUpdateLabel;

		private FlatTreeView ruleInstanceTreeView;

		private System.Windows.Forms.ImageList treeViewImageList;



		#region Code généré par le Concepteur de composants



		/// <summary> 

		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas

		/// le contenu de cette méthode avec l'éditeur de code.

		/// </summary>

		private void InitializeComponent()

		{

			this.components = new System.ComponentModel.Container();

			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RuleUpdatePage));

			this.treeViewImageList = new System.Windows.Forms.ImageList(this.components);

			this.ruleUpdateLabel = new System.Windows.Forms.Label();

			this.ruleInstanceTreeView = new TalreLio.CodeItRight.Gui.FlatTreeView();

			this.CenterPanel.SuspendLayout();

			// 

			// ruleUpdateLabel

			// 

			this.ruleUpdateLabel.AutoSize = true;

			this.ruleUpdateLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);

			this.ruleUpdateLabel.Location = new System.Drawing.Point(13, 12);

			this.ruleUpdateLabel.Name = "RuleUpdateLabel";

			this.ruleUpdateLabel.Size = new System.Drawing.Size(225, 17);

			this.ruleUpdateLabel.TabIndex = 1;

			this.ruleUpdateLabel.Text = "Select rules to be updated in custom profiles:";

			// 

			// treeViewImageList

			// 

			this.treeViewImageList.ImageSize = new System.Drawing.Size(16, 16);

			this.treeViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeViewImageList.ImageStream")));

			this.treeViewImageList.TransparentColor = System.Drawing.Color.Transparent;

			// 

			// ruleInstanceTreeView

			// 

			this.ruleInstanceTreeView.TreeView.CheckBoxes = true;

			this.ruleInstanceTreeView.TreeView.FullRowSelect = true;

			this.ruleInstanceTreeView.TreeView.HideSelection = false;

			this.ruleInstanceTreeView.TreeView.ImageList = this.treeViewImageList;

			this.ruleInstanceTreeView.Location = new System.Drawing.Point(13, 38);

			this.ruleInstanceTreeView.Name = "RuleInstanceTreeView";

			this.ruleInstanceTreeView.Size = new System.Drawing.Size(419, 320);

			this.ruleInstanceTreeView.TreeView.ThreeState = true;

			this.ruleInstanceTreeView.TabIndex = 2;

			this.ruleInstanceTreeView.TreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ruleInstanceTreeView_AfterCheck);
			this.ruleInstanceTreeView.TreeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.ruleInstanceTreeView_BeforeCollapse);
			this.ruleInstanceTreeView.TreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.ruleInstanceTreeView_BeforeExpand);
			// 

			// CenterPanel

			// 

			this.CenterPanel.Controls.Add(this.ruleInstanceTreeView);

			this.CenterPanel.Controls.Add(this.ruleUpdateLabel);

			this.CenterPanel.Location = new System.Drawing.Point(175, 0);

			this.CenterPanel.Name = "CenterPanel";

			this.CenterPanel.Size = new System.Drawing.Size(445, 394);

			// 

			// RuleUpdatePage

			// 

			this.Name = "RuleUpdatePage";

			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

			this.CenterPanel.ResumeLayout(false);



		}

		#endregion



		#region Auto generated events of private controls



		/// <summary>

		/// Event delegate for checking rules

		/// </summary>

		/// <param name="sender"></param>

		/// <param name="e"></param>

		private void ruleInstanceTreeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
			if (this._updateAfterCheck == false && e.Node != null)
			{
				//check if it is a folder
				if (e.Node.Nodes.Count > 0)
				{
					//a folder was checked, so check all child nodes
					for (int i = 0; i < e.Node.Nodes.Count; i++)
						e.Node.Nodes[i].Checked = e.Node.Checked;
					return;
				}
				//the rule of the selected node
				RuleInfo rule = e.Node.Tag as RuleInfo;
				if (rule != null)
				{
					if (e.Node.Checked)
					{
						if (rule.Status == ActiveStatus.Inactive)
						{
							rule.Status = ActiveStatus.Active;
						}
                        if (e.Node.Parent != null)
                        {
							this._updateAfterCheck = true;
							e.Node.Parent.Checked = e.Node.Checked;
							this._updateAfterCheck = false;
                            return;
                        }
					}
					else
					{
						if (rule.Status == ActiveStatus.Active)
						{
							rule.Status = ActiveStatus.Inactive;
						}
                        if (e.Node.Parent != null)
                        {
							bool allNodesUnchecked = true;
							for (int i = 0; i < e.Node.Parent.Nodes.Count; i++)
							{
								if (e.Node.Parent.Nodes[i].Checked)
								{
									allNodesUnchecked = false;
								}
							}
							if (allNodesUnchecked)
							{
                                this._updateAfterCheck = true;
                                e.Node.Parent.Checked = e.Node.Checked;
                                this._updateAfterCheck = false;
                            }
                        }
					}
				}
			}
		}



		/// <summary>

		/// Event delegate for collapsing rules

		/// </summary>

		/// <param name="sender"></param>

		/// <param name="e"></param>

		private void ruleInstanceTreeView_BeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
			TreeNode node = e.Node;
			if (node != null)
			{
				node.ImageIndex = 0;
				node.SelectedImageIndex = 0;
			}
		}



		/// <summary>

		/// Event delegate for expanding rules

		/// </summary>

		/// <param name="sender"></param>

		/// <param name="e"></param>

		private void ruleInstanceTreeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
			TreeNode node = e.Node;
			if (node != null)
			{
				node.ImageIndex = 1;
				node.SelectedImageIndex = 1;
			}
		}



		#endregion
	}
}
