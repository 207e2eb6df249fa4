using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Infragistics.Win.Misc;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using System.Reflection;
using System.Text;

namespace TalreLio.CodeItRight.RuleDesigner
{
	public sealed class AddRuleForm : Form
	{
		private const string SelectRuleMessage = "Select Base Rule from the list.";
		
		UltraButton okButton;
		UltraButton cancelButton;
		FlatTreeView rulesTreeView;
		Label infoLabel;
		ImageList treeImageList;
		FlatPanel infoPanel;
		Label nameLabel;
		Label nameInfoLabel;
		Label categoryLabel;
		Label categoryInfoLabel;
		Label authorLabel;
		Label authorInfoLabel;
		Label propertiesLabel;
		Label propertiesInfoLabel;
		RulesCollection rules;
		IRule selectedRule;
		private Container components;
		
		/// <summary>Initializes a new instance of the AddRuleForm class.</summary>
		/// <param name="rules">A rule collection containing available rules.</param>
		/// <param name="formIcon">An optional icon to use for the form.</param>
		/// <param name="treeImagelist">An optional ImageList to use for the nodes in the tree.</param>
		public AddRuleForm(RulesCollection rules, Icon formIcon, ImageList treeImagelist)
		{
			// save the passed-in tree imagelist
			treeImageList = treeImagelist;
			
			// Required for Windows Form Designer support
			InitializeComponent();
			
			// set the form icon
			this.Icon = formIcon;
			
			// set rules
			this.rules = rules;
		}
		
		/// <summary>Get the rule the user selected in the dialog.</summary>
		public IRule SelectedRule
		{
			get { return selectedRule; }
		}

		/// <summary>This method is required for Windows Forms designer support. Do not edit the contents of this method with the code editor.</summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.okButton = new Infragistics.Win.Misc.UltraButton();
			this.cancelButton = new Infragistics.Win.Misc.UltraButton();
			this.rulesTreeView = new FlatTreeView();
			this.infoPanel = new FlatPanel();
			this.infoLabel = new System.Windows.Forms.Label();
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameInfoLabel = new System.Windows.Forms.Label();
			this.categoryLabel = new System.Windows.Forms.Label();
			this.categoryInfoLabel = new System.Windows.Forms.Label();
			this.authorLabel = new System.Windows.Forms.Label();
			this.authorInfoLabel = new System.Windows.Forms.Label();
			this.propertiesLabel = new System.Windows.Forms.Label();
			this.propertiesInfoLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// OKButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(270, 474);
			this.okButton.Name = "OKButton";
			this.okButton.Size = new System.Drawing.Size(74, 25);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// CancelBtn
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(350, 474);
			this.cancelButton.Name = "CancelBtn";
			this.cancelButton.Size = new System.Drawing.Size(74, 25);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// InfoLabel
			// 
			this.infoLabel.AutoSize = true;
			this.infoLabel.Location = new System.Drawing.Point(10, 12);
			this.infoLabel.Name = "InfoLabel";
			this.infoLabel.Size = new System.Drawing.Size(318, 24);
			this.infoLabel.TabIndex = 1;
			this.infoLabel.Text = SelectRuleMessage;
			// 
			// RuleTypesTreeView
			// 
			this.rulesTreeView.TreeView.ImageList = this.treeImageList;
			this.rulesTreeView.Location = new System.Drawing.Point(10, 32);
			this.rulesTreeView.Name = "RuleTypesTreeView";
			this.rulesTreeView.Size = new System.Drawing.Size(414, 338);
			this.rulesTreeView.TabIndex = 2;
			this.rulesTreeView.TreeView.DoubleClick += new System.EventHandler(this.rulesTreeView_DoubleClick);
			this.rulesTreeView.TreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.rulesTreeView_BeforeExpand);
			this.rulesTreeView.TreeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.rulesTreeView_BeforeCollapse);
			this.rulesTreeView.TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.rulesTreeView_AfterSelect);
			// 
			// NameLabel
			// 
			this.nameLabel.AutoSize = true;
			this.nameLabel.Location = new System.Drawing.Point(5, 5);
			this.nameLabel.Name = "NameLabel";
			this.nameLabel.Size = new System.Drawing.Size(318, 16);
			this.nameLabel.TabIndex = 3;
			this.nameLabel.Text = "&Name:";
			// 
			// NameInfoLabel
			// 
			this.nameInfoLabel.Location = new System.Drawing.Point(90, 5);
			this.nameInfoLabel.Name = "NameInfoLabel";
			this.nameInfoLabel.Size = new System.Drawing.Size(318, 16);
			this.nameInfoLabel.TabIndex = 4;
			this.nameInfoLabel.Text = "";
			// 
			// CategoryLabel
			// 
			this.categoryLabel.AutoSize = true;
			this.categoryLabel.Location = new System.Drawing.Point(5, 25);
			this.categoryLabel.Name = "CategoryLabel";
			this.categoryLabel.Size = new System.Drawing.Size(318, 16);
			this.categoryLabel.TabIndex = 5;
			this.categoryLabel.Text = "&Category:";
			// 
			// CategoryInfoLabel
			// 
			this.categoryInfoLabel.Location = new System.Drawing.Point(90, 25);
			this.categoryInfoLabel.Name = "CategoryInfoLabel";
			this.categoryInfoLabel.Size = new System.Drawing.Size(318, 16);
			this.categoryInfoLabel.TabIndex = 6;
			this.categoryInfoLabel.Text = "";
			// 
			// AuthorLabel
			// 
			this.authorLabel.AutoSize = true;
			this.authorLabel.Location = new System.Drawing.Point(5, 45);
			this.authorLabel.Name = "AuthorLabel";
			this.authorLabel.Size = new System.Drawing.Size(318, 16);
			this.authorLabel.TabIndex = 5;
			this.authorLabel.Text = "&Author:";
			// 
			// AuthorInfoLabel
			// 
			this.authorInfoLabel.Location = new System.Drawing.Point(90, 45);
			this.authorInfoLabel.Name = "AuthorInfoLabel";
			this.authorInfoLabel.Size = new System.Drawing.Size(318, 16);
			this.authorInfoLabel.TabIndex = 6;
			this.authorInfoLabel.Text = "";
			// 
			// PropertiesLabel
			// 
			this.propertiesLabel.AutoSize = true;
			this.propertiesLabel.Location = new System.Drawing.Point(5, 65);
			this.propertiesLabel.Name = "PropertiesLabel";
			this.propertiesLabel.Size = new System.Drawing.Size(318, 16);
			this.propertiesLabel.TabIndex = 7;
			this.propertiesLabel.Text = "&Properties:";
			// 
			// PropertiesInfoLabel
			// 
			this.propertiesInfoLabel.Location = new System.Drawing.Point(90, 65);
			this.propertiesInfoLabel.Name = "PropertiesInfoLabel";
			this.propertiesInfoLabel.Size = new System.Drawing.Size(318, 15);
			this.propertiesInfoLabel.TabIndex = 8;
			this.propertiesInfoLabel.Text = "";
			// 
			// InfoPanel
			// 
			this.infoPanel.Location = new System.Drawing.Point(10, 375);
			this.infoPanel.Name = "InfoPanel";
			this.infoPanel.Size = new System.Drawing.Size(414, 90);
			this.infoPanel.TabIndex = 1;
			this.infoPanel.Panel.Controls.Add(this.nameLabel);
			this.infoPanel.Panel.Controls.Add(this.nameInfoLabel);
			this.infoPanel.Panel.Controls.Add(this.categoryLabel);
			this.infoPanel.Panel.Controls.Add(this.categoryInfoLabel);
			this.infoPanel.Panel.Controls.Add(this.authorLabel);
			this.infoPanel.Panel.Controls.Add(this.authorInfoLabel);
			this.infoPanel.Panel.Controls.Add(this.propertiesLabel);
			this.infoPanel.Panel.Controls.Add(this.propertiesInfoLabel);
			// 
			// AddRuleForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(433, 505);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.rulesTreeView);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.infoPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AddRuleForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Rule";
			this.Load += new System.EventHandler(this.AddRuleForm_Load);
			this.VisibleChanged += new System.EventHandler(this.AddRuleForm_VisibleChanged);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);

		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void AddRuleForm_VisibleChanged(object sender, EventArgs e)
		{
			bool focused = rulesTreeView.TreeView.Focus();
		}

		private void AddRuleForm_Load(object sender, EventArgs e)
		{
			if (rules != null) {
				TreeView treeView = rulesTreeView.TreeView;
				TreeNodeCollection nodes = treeView.Nodes;
				treeView.Nodes.Clear();
				
				Hashtable categoryNodes = new Hashtable();
				
				// fill category nodes, skipping the first category
				string[] categories = RuleCategory.GetCategories(rules);
				for (int count = categories.Length, index = 1; index < count; index++) {
					string category = categories[index];

					// set up node
					TreeNode categoryNode = new TreeNode(category);
					categoryNode.ImageIndex = 1;
					categoryNode.SelectedImageIndex = 1;
					
					// add to hash
					categoryNodes.Add(category, categoryNode);
					
					// add to tree
					nodes.Add(categoryNode);
				}
				
				// add rules sorted into their category nodes
				for (int i = rules.Count, ndx = 0; ndx < i; ndx++)
				{
					IRule rule = rules[ndx];
					
					// skip empty entries
					if (rule == null) continue;

					// get the category node
					TreeNode cmkNode = (TreeNode)categoryNodes[rule.Category];
					
					// only add the rule if the category exists, this means the rule is visible
					if (cmkNode != null) {
						TreeNode newNode = new TreeNode(rule.Title);
						newNode.ImageIndex = 3;
						newNode.SelectedImageIndex = 3;

						// set tag pointing to rule
						newNode.Tag = rule;

						// add to category node
						CollectionUtils.InsertSorted(newNode, cmkNode.Nodes, TreeNodeComparer.Instance);
					}
				}
				
				// expand all categories
				treeView.ExpandAll();
				
				// select the first rule, which updates dependent labels
				updateLabels();
			}
		}

		private void rulesTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode node = e.Node;
			
			if (node != null) {
				IRule rule = node.Tag as IRule;

				if (rule != null) {
					nameInfoLabel.Text = rule.Name;
					categoryInfoLabel.Text = rule.Category.ToString();
					
					if ((rule.Author == null) || (rule.Author.Length == 0)) {
						authorInfoLabel.Text = "N/A";
					}
					else {
						authorInfoLabel.Text = rule.Author;
					}
					
					// loop over all properties and list each configurable option
					StringBuilder sbProps = new StringBuilder();
					
					Type type = rule.GetType();
					PropertyInfo[] info = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
					
					for (int i = info.Length, ndx = 0; ndx < i; ndx++)
					{
						var propInfo = info[ndx];
						
						// only readable and writable properties
						if (propInfo.CanRead & propInfo.CanWrite) {
							// check for attribute
							object[] attribs = propInfo.GetCustomAttributes(typeof(ConfigurablePropertyAttribute), true);
							
							if (attribs != null && attribs.Length > 0) {
								ConfigurablePropertyAttribute cpa = (ConfigurablePropertyAttribute)attribs[0];
								
								// only for configurable, non-predefined properties
								if (!cpa.IsPredefinedProperty) {
									// separate items
									if (sbProps.Length > 0) {
										sbProps.Append(", ");
									}
									
									// append
									sbProps.Append(propInfo.Name);
								}
							}
						}
					}
					
					// set properties
					if (sbProps.Length > 0) {
						propertiesInfoLabel.Text = sbProps.ToString();
					}
					else {
						propertiesInfoLabel.Text = "N/A";
					}

					return;
				}
			}
		}

		private void rulesTreeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			TreeNode node = e.Node;
			
			if (node != null) {
				node.ImageIndex = 0;
				node.SelectedImageIndex = 0;
			}
		}

		private void rulesTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			TreeNode node = e.Node;
			
			if (node != null) {
				node.ImageIndex = 1;
				node.SelectedImageIndex = 1;
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			TreeView treeView = rulesTreeView.TreeView;

			if (treeView.SelectedNode != null) {
				TreeNode node = treeView.SelectedNode;
				IRule rule = node.Tag as IRule;

				if (rule != null) {
					this.DialogResult = DialogResult.OK;
					selectedRule = rule;
					Close();
					return;
				}

				// a category node with rules was selected, do nothing
				if (node.Nodes != null && node.Nodes.Count > 0) {
					return;
				}

				showSelectRuleMessage();
				return;
			}

			showSelectRuleMessage();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void rulesTreeView_DoubleClick(object sender, EventArgs e)
		{
			okButton.PerformClick();
		}

		private void showSelectRuleMessage()
		{
			MessageBox.Show(this, SelectRuleMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		void updateLabels()
		{
			TreeNodeCollection collRootsns = rulesTreeView.TreeView.Nodes;
			int rootNodeCount = collRootsns.Count;

			for (int i = 0; i < rootNodeCount; i++) {
				var node = collRootsns[i];

				if (node.Nodes != null && node.Nodes.Count > 0) {
					var tv = rulesTreeView.TreeView;
					tv.SelectedNode = node.Nodes[0];
					collRootsns[0].EnsureVisible();
					rulesTreeView.TreeView.Focus();
					return;
				}
			}

			if (rootNodeCount > 0) {
				rulesTreeView.TreeView.SelectedNode = collRootsns[0];
				rulesTreeView.TreeView.SelectedNode.EnsureVisible();
			}
		}
	}
}
