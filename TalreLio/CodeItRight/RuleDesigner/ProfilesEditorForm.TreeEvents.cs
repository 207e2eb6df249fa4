/*
 * Keeps the profile editor's rule tree and the rule detail view in step as the user selects,
 * checks and filters nodes. Node text is the key into ruleByName for the rule a node shows, and
 * into categoryNodes, which holds either one TreeNode or a collection of TreeNodes for the same
 * name. Selecting a node loads its rule, but leaving an edited rule first asks whether to keep the
 * changes. Checking a rule node enables it and unchecking disables it, and the change spreads to
 * the rule's other nodes and parents. The shared isLoading flag stops these programmatic Checked
 * changes from cascading back through the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using Holders;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.RuleDesigner
{
	public sealed partial class ProfilesEditorForm : System.Windows.Forms.Form
	{
		#region [====== Event Handlers ======]

		/// <summary>
		/// Handles the MouseDown event of the tree view.
		/// </summary>
		private void TreeViewMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Right-clicks and other buttons select the node under the pointer as well, so any
			// later command acts on that node.
			TreeNode node = this.profileTree.TreeView.GetNodeAt(e.X, e.Y);
			
			if (node != null)
			{
				this.profileTree.TreeView.SelectedNode = node;
			}
		}
		
		/// <summary>
		/// Handles the BeforeSelect event of the tree view.
		/// </summary>
		private void TreeViewBeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			try
			{
				if (e.Node != null)
				{
					if (ruleByName != null)
					{
						// Category nodes and any text missing from ruleByName give null here,
						// which clears the detail view further down.
						IRule newRule = ruleByName[e.Node.Text] as IRule;
						
						if (newRule != CurrentRule)
						{
							if (newRule != null)
							{
								this.infoLabel.Text = String.Format(CultureInfo.CurrentCulture, (string)this.infoLabel.Tag, newRule.Name);
							}

							// Pending changes are prompted for only when IsImported is set and
							// some rule is showing; saying Yes, No or Cancel decides whether the
							// selection may move.
							if (IsImported)
							{
								if (CurrentRule != null)
								{
									string messageFormatString = RuleChangedPrompt;

									DialogResult result = MessageBox.Show(this, String.Format(CultureInfo.CurrentCulture, messageFormatString, CurrentRule.Name), Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

									switch (result)
									{
										case System.Windows.Forms.DialogResult.Yes:
											// Failed validation cancels the selection change, so
											// the user stays on the rule with the invalid input.
											if (ValidateRuleInput())
											{
												RefreshRuleInfo();
											}
											else
											{
												e.Cancel = true;
												return;
											}
											break;
										case System.Windows.Forms.DialogResult.No:
											// A rule still under its NewRuleLabel name was never
											// saved, so discarding it deletes the node instead of
											// reloading the rule.
											if (profileTree.TreeView.SelectedNode.Text != NewRuleLabel)
											{
												ShowRule(CurrentRule);
											}
											else
											{
												DeleteSelectedRule();
											}
											break;
										case System.Windows.Forms.DialogResult.Cancel:
											e.Cancel = true;
											return;
									}

									// Clearing the flag after Yes or No stops the prompt from
									// showing again for the same rule.
									IsImported = false;
								}
							}

							if (newRule == null)
							{
								// Without a rule to show, the detail view is cleared, locked and
								// the command states are recomputed.
								ReadOnly = true;
								
								CurrentRule = null;
								
								this.infoLabel.Text = string.Empty;
								
								ShowRule(null);
								
								ApplyReadOnlyState();
								
								UpdateCommandStates();
							}
						}
					}
				}

				// Restores the default cursor once the handler's work is done.
				Cursor.Current = Cursors.Default;
			}
			catch (Exception ex)
			{
				// Errors are passed to the shared handled-exception service and are not thrown out
				// of the tree event.
				IHandledExceptionService handledExceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));

				handledExceptionService.HandledExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Handles the AfterSelect event of the tree view.
		/// </summary>
		private void TreeViewAfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				if (e.Node != null)
				{					
					TreeNode node = e.Node;
					
					// The rule is found by node text, so two nodes with the same text load the
					// same rule.
					IRule rule = ruleByName[node.Text] as IRule;
					
					if (rule != null)
					{
						CurrentRule = rule;

						// A newly selected rule always opens read-only and not imported.
						ReadOnly = true;

						ShowRule(rule);

						IsImported = false;
					}
				}

				Cursor.Current = Cursors.Default;
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

				handledExceptionService.HandledExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Handles the BeforeCheck event of the tree view.
		/// </summary>
		private void TreeViewBeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			// Only a built-in profile needs this step; for other profiles the check goes ahead
			// unchanged.
			bool isDefault = profileService.CurrentProfile.IsBuiltInProfile;
			
			if (isDefault)
			{
				string name = e.Node.Text;
				
				// state is the value the node's check box is about to take; for example an
				// unchecked node gives true.
				bool state = e.Node.Checked == false;
				
				// Declining the copy prompt cancels the check, so the built-in profile stays
				// unchanged.
				if (! ConfirmCopyOfReadOnlyProfile())
				{
					// cancel the check event
					e.Cancel = true;
					
					return;
				}
				
				// One TreeNode under the name is selected and given the new state; a collection
				// has every node set, and the clicked node is then selected.
				TreeNode node = categoryNodes[name] as TreeNode;
				
				if (node != null)
				{
					profileTree.TreeView.SelectedNode = node;
					
					node.Checked = state;
				}
				else
				{
					ICollection<TreeNode> nodes = categoryNodes[name] as ICollection<TreeNode>;
					
					if (nodes != null)
					{
						foreach (TreeNode item in nodes)
						{
							item.Checked = state;
						}

						profileTree.TreeView.SelectedNode = e.Node;
					}
				}				
			}
		}

        /// <summary>
		/// Handles the AfterCheck event of the tree view.
		/// </summary>
		private void TreeViewAfterCheck(object sender, TreeViewEventArgs e)
		{
			// isLoading is set while the tree is filled or while these handlers change Checked in
			// code, so only the status text is refreshed then.
			if (! isLoading)
			{
				if (e.Node != null)
				{
					// A category node passes its check state to each child, and each child's own
					// AfterCheck then updates its rule.
					if (e.Node.Nodes.Count > 0)
					{
						for (int i = 0; i < e.Node.Nodes.Count; i++)
						{
							e.Node.Nodes[i].Checked = e.Node.Checked;
						}
					}
					else
					{
						IRule rule = ruleByName[e.Node.Text] as IRule;

						if (rule != null)
						{
							if (e.Node.Checked)
							{
								// Modified is set only when the status really changes, so checking
								// an already enabled rule leaves the profile unmodified.
								if (rule.Status == ActiveStatus.Disabled)
								{
									rule.Status = ActiveStatus.Enabled;

									Modified = true;
								}

								// A single TreeNode means the rule sits in one place, so only that
								// node's parent needs checking.
								TreeNode node = categoryNodes[rule.Name] as TreeNode;

								if (node != null)
								{
									if (e.Node.Parent != null)
									{
										// prevent cascaded checking
										isLoading = true;
										
										// check the parent node
										e.Node.Parent.Checked = e.Node.Checked;
										
										// prevent cascaded checking
										isLoading = false;
									}
								}
								else
								{
									ICollection<TreeNode> nodes = categoryNodes[rule.Name] as ICollection<TreeNode>;
									
									if (nodes != null)
									{
										foreach (TreeNode item in nodes)
										{
											// The rule's other nodes are set to match, and each
											// parent is checked as well, with isLoading keeping
											// these changes from being handled again.
											if (item != e.Node)
											{
												// prevent cascaded checking
												isLoading = true;
												
												// check a stored node
												item.Checked = e.Node.Checked;
												
												// prevent cascaded checking
												isLoading = false;
											}

											if (item.Parent != null)
											{
												// prevent cascaded checking
												isLoading = true;

												// check the parent node
												item.Parent.Checked = item.Checked;

												// prevent cascaded checking
												isLoading = false;
											}
										}
									}
								}
							}
							else
							{
								if (rule.Status == ActiveStatus.Enabled)
								{
									rule.Status = ActiveStatus.Disabled;

									Modified = true;
								}
								
								TreeNode mainNode = categoryNodes[rule.Name] as TreeNode;
								
								if (mainNode != null)
								{
									if (e.Node.Parent != null)
									{
										// isChecked stays true only if none of the parent's child
										// nodes is still checked, for example after the last
										// checked rule in a category is cleared.
										bool isChecked = true;
										
										for (int i = 0; i < e.Node.Parent.Nodes.Count; i++)
										{
											if (e.Node.Parent.Nodes[i].Checked)
											{
												isChecked = false;
											}
										}
										
										if (isChecked)
										{
											// prevent cascaded checking
											isLoading = true;
											
											// uncheck the parent node
											e.Node.Parent.Checked = e.Node.Checked;
											
											// prevent cascaded checking
											isLoading = false;
										}
									}
								}
								else
								{
									// Every node of the rule is unchecked, and each parent is
									// unchecked only when none of its child nodes remains checked.
									ICollection<TreeNode> nodes = categoryNodes[rule.Name] as ICollection<TreeNode>;
									
									if (nodes != null)
									{
										foreach (TreeNode node in nodes)
										{
											if (node != e.Node)
											{
												// prevent cascaded checking
												isLoading = true;
												
												// check a stored node
												node.Checked = e.Node.Checked;
												
												// prevent cascaded checking
												isLoading = false;
											}
											
											if (node.Parent != null)
											{
												bool isChecked = true;
												
												for (int i = 0; i < node.Parent.Nodes.Count; i++)
												{
													if (node.Parent.Nodes[i].Checked)
													{
														isChecked = false;
													}
												}
												
												if (isChecked)
												{
													// prevent cascaded checking
													isLoading = true;
													
													// uncheck the parent node
													node.Parent.Checked = node.Checked;
													
													// prevent cascaded checking
													isLoading = false;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// The status text is refreshed on every check change, even while isLoading is set.
			UpdateStatusText();
		}

		/// <summary>
		/// Toggles the check state of the selected rule node.
		/// </summary>
		private void ToggleSelectedNodeCheck(object sender, EventArgs e)
		{
			TreeNode node = profileTree.TreeView.SelectedNode;
		
			// When the node's text maps to a rule, its check box is flipped, which raises the
			// BeforeCheck and AfterCheck handlers above.
			if (node.Nodes != null || (node.Nodes == null && ConfirmCopyOfReadOnlyProfile()))
			{
				IRule rule = ruleByName[node.Text] as IRule;
				
				if (rule != null)
				{
					node.Checked = ! node.Checked;					
				}
			}
		}

		/// <summary>
		/// Sets the normal image of the node.
		/// </summary>
		private void SetNodeNormalImage(object sender, TreeViewCancelEventArgs e)
		{
			TreeNode node = e.Node as TreeNode;

			if (node != null)
			{
				// Both image indexes are set the same, so the node shows image 0 whether or not it
				// is selected.
				node.SelectedImageIndex	= 0;
				
				node.ImageIndex    	= 0;
			}
		}
		
		/// <summary>
		/// Sets the selected image of the node.
		/// </summary>
		private void SetNodeSelectedImage(object sender, TreeViewCancelEventArgs  e)
		{
			TreeNode node = e.Node as TreeNode;

			if (node != null)
			{
				// Both image indexes are set the same, so the node shows image 1 whether or not it
				// is selected.
				node.SelectedImageIndex	= 1;
				
				node.ImageIndex    	= 1;
			}
		}

		private void ToolDropdownClosed(object sender, Infragistics.Win.UltraWinToolbars.ToolDropdownEventArgs e)
		{
			Infragistics.Win.UltraWinToolbars.PopupControlContainerTool tool = e.Tool as Infragistics.Win.UltraWinToolbars.PopupControlContainerTool;

			if (tool != null)
			{
				// Only a popup holding the FilterPanelControl counts, and only when popupDialog
				// reports a true Result are the filter labels and the profile node refreshed.
				if (tool.Control != null && tool.Control is FilterPanelControl && popupDialog != null)
				{
					if (popupDialog.Result)
					{
						RefreshFilterLabels();
						
						SelectProfileNode();
					}
				}
			}
		}

		private void ToolDropdownOpening(object sender, Infragistics.Win.UltraWinToolbars.ToolDropdownEventArgs e)
		{
			Infragistics.Win.UltraWinToolbars.PopupControlContainerTool tool = e.Tool as Infragistics.Win.UltraWinToolbars.PopupControlContainerTool;

			if (tool != null)
			{
				// The hosted control is made visible before the dropdown shows it.
				tool.Control.Visible = true;
			}
		}

		#endregion
	}
}
