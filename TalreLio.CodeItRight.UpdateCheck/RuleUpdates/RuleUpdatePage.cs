/*
 * Shows the rule updates held by the hosting wizard as a checkable tree, one folder per category,
 * so the user can choose which rules to update. PrepareData takes the collection from the
 * UpdateWizardWindow, builds the tree through PopulateRuleInstanceTreeView and AddNodeToTreeView,
 * drops empty folders and then selects the first folder that has rules. The check handler in the
 * designer part switches each rule's Status between Active and Inactive, so the check marks
 * themselves are the selection. The _updateAfterCheck flag, shared with that handler, stops a
 * parent change made by the handler from cascading back down to the children.
 */
using System;

using System.Collections;


using System.Windows.Forms;



using TalreLio.CodeItRight;

using TalreLio.CodeItRight.UpdateCheck;

using TalreLio.CodeItRight.Gui;

using TalreLio.CodeItRight.Gui.Wizards;

using TalreLio.CodeItRight.RulesEngine;

using TalreLio.CodeItRight.Sdk.Core.Rules;




namespace RuleUpdates

{
	/// <summary>

	/// Wizard page to select rules to be updated in custom profiles.

	/// </summary>

	internal sealed partial class RuleUpdatePage : CommonPage

	{
        #region Fields



        /// <summary>
        /// True only while the AfterCheck handler is itself changing a parent folder's check state,
        /// so the nested AfterCheck for that folder returns at once instead of copying its state
        /// onto every child.
        /// </summary>
        private bool _updateAfterCheck = false;



		#endregion



        #region ctor

        /// <summary>

		/// Constructor

		/// </summary>

		public RuleUpdatePage()

		{

			// This call is required by the Windows Form Designer.

			InitializeComponent();



			// Set after InitializeComponent so the caption is in place before the wizard shows the
			// page.
			this.PageCaption = "Select Rules";

		}



		#endregion



		#region Private methods



		/// <summary>

		/// Initializes rule source TreeView

		/// </summary>

		/// <param name="ruleUpdates">Rules whose nodes are added to the TreeView, grouped by category</param>

		private void PopulateRuleInstanceTreeView(RuleUpdateCollection ruleUpdates)
        {
            // Any failure while building the tree is logged and not rethrown, so the page can be
            // left with a partial or empty tree.
            try
            {
                if (ruleUpdates != null)
                {
                    this.ruleInstanceTreeView.TreeView.Nodes.Clear();

                    TreeNodeCollection treeViewNodes = this.ruleInstanceTreeView.TreeView.Nodes;

                    treeViewNodes.Clear();



                    Hashtable folderNodes = new Hashtable();

                    Hashtable generalFolderNodes = new Hashtable();

                    // The sorted list keeps category names in key order, and its keys become the
                    // folder names. The seven fixed categories are always added, even with no
                    // rules; PrepareData later removes the empty ones.
                    SortedList categories = new SortedList();

                    categories.Add("General", "General");

                    categories.Add("Design", "Design");

                    categories.Add("ExceptionHandling", "ExceptionHandling");

                    categories.Add("Naming", "Naming");

                    categories.Add("Performance", "Performance");

                    categories.Add("Security", "Security");

                    categories.Add("Usage", "Usage");



                    if (ruleUpdates != null)
                    {
                        int collectionCount = ruleUpdates.Count;
                        for (int i = 0; i < collectionCount; i++)
                        {
                            RuleInfo ruleInfo = (RuleInfo)ruleUpdates[i];
                            if (ruleInfo != null)
                            {
                                // A rule's Description serves as its folder name, so any new
                                // value, for example "Globalization", adds a folder.
                                string category = ruleInfo.Description;
                                // SortedList.Add throws on a duplicate key, so each name is added
                                // only once.
                                if (!categories.Contains(category))
                                {
                                    categories.Add(category, category);
                                }
                            }
                        }
                    }



                    string[] folderNames = null;

                    // "Other" is always created. It is appended after the sorted names unless some
                    // rule already uses it. For example, 7 fixed names plus "Globalization" give 8
                    // keys and an array of 9 with "Other" at index 8.
                    if (!categories.Contains("Other"))
                    {
                        folderNames = new string[categories.Count + 1];

                        categories.Keys.CopyTo(folderNames, 0);

                        folderNames[folderNames.Length - 1] = "Other";
                    }
                    else
                    {
                        folderNames = new string[categories.Count];

                        categories.Keys.CopyTo(folderNames, 0);
                    }

                    for (int i = 0; i < folderNames.Length; ++i)
                    {
                        string folderName = folderNames[i];



                        // Folders start with image 1, the same image BeforeExpand sets, because
                        // the tree is fully expanded at the end.
                        TreeNode folderNode = treeViewNodes.Add(folderName);

                        folderNode.ImageIndex = 1;

                        folderNode.SelectedImageIndex = 1;

                        folderNodes[folderName] = folderNode;

                        generalFolderNodes[folderName] = folderNode;
                    }



                    int ruleUpdateCount = ruleUpdates.Count;
                    for (int i = 0; i < ruleUpdateCount; ++i)
                    {
                        RuleInfo ruleInfo = (RuleInfo)ruleUpdates[i];
                        if (ruleInfo != null)
                        {
                            // The first pass made every non-null Description a key, so each rule
                            // finds its folder here.
                            TreeNode parent = folderNodes[ruleInfo.Description] as TreeNode;

                            if (parent != null)
                            {
                                TreeNode treeNode = AddNodeToTreeView(ruleInfo, parent);
                            }
                        }
                    }

                    // Sorting and expanding run only once every node has been added.
                    this.ruleInstanceTreeView.TreeView.Sort();

                    this.ruleInstanceTreeView.TreeView.ExpandAll();
                }
            }
            catch (Exception exc)
            {
                UpdateCheckProgram.LogException(exc);
            }
        }



		/// <summary>

		/// Adds a rule node to the TreeView

		/// </summary>

		/// <param name="ruleInfo">Rule which is added to the TreeView</param>

		/// <param name="parent">Folder node the rule TreeNode must be added to</param>

		private TreeNode AddNodeToTreeView(RuleInfo ruleInfo, TreeNode parent)
        {
            // Tag holds the RuleInfo so the AfterCheck handler can update its Status. Image 2
            // marks a rule, while images 0 and 1 are used for folders.
            TreeNode node = parent.Nodes.Add(ruleInfo.ShortName);

            node.ImageIndex = 2;

            node.SelectedImageIndex = 2;

            node.Tag = ruleInfo;



            // When this assignment raises AfterCheck, the rule's Status already matches. The
            // handler then only updates the parent: it checks it for an active rule, or unchecks
            // it if all siblings are unchecked.
            if (ruleInfo.Status == ActiveStatus.Active)

                node.Checked = true;

            else

                node.Checked = false;



            return node;
        }



		#endregion



        #region Overriden methods



        /// <summary>

        /// Updates other controls when the pages is created

        /// </summary>

        public override void PrepareData()
		{
			// Only an UpdateWizardWindow host gets its buttons set and the tree filled. With any
			// other host, nothing is done.
			UpdateWizardWindow dialog = this.Window as UpdateWizardWindow;

			if (dialog != null)
			{
				// Back is disabled and Finish enabled, so this page is the final step.
				dialog.PrevButtonEnabled = false;

				dialog.FinishButtonEnabled = true;



                RuleUpdateCollection ruleUpdates = dialog.RuleUpdates;

				if (ruleUpdates != null)
				{
                    PopulateRuleInstanceTreeView(ruleUpdates);
				}



				// Folders with no rules are removed. After each removal the enumeration restarts
				// from the first folder, because the node collection has changed.
				IEnumerator folders = this.ruleInstanceTreeView.TreeView.Nodes.GetEnumerator();

				if (folders != null)
				{
					while (folders.MoveNext())
					{
						TreeNode folder = folders.Current as TreeNode;

						if (folder != null)
						{
							if (folder.Nodes.Count == 0)
							{
								this.ruleInstanceTreeView.TreeView.Nodes.Remove(folder);

								folders = this.ruleInstanceTreeView.TreeView.Nodes.GetEnumerator();
							}
						}
					}	
				}

				// Done after empty folders are gone, so the selection lands on a folder that has
				// rules.
				this.ResizeFolderNode();



                #region restrict treeview for non-administrators

                // The tree is restricted when the user is not an administrator, or when updates
                // are synced from a shared folder.
                if (!TalreLio.Core.Constants.Property.IsAdmin() || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder())
                {
                    this.ruleInstanceTreeView.TreeView.IsAuthorized = false;
                }

                #endregion
            }
        }



        /// <summary>

        /// Validates the page; always succeeds

        /// </summary>

        public override bool ValidateData()
        {
            // The page accepts every state, so the user may finish with any set of rules checked.
            UpdateWizardWindow dialog = this.Window as UpdateWizardWindow;

            return true;
        }

        #endregion



        #region Additional code to size folder node appropriatly



        private void ResizeFolderNode()
        {
            TreeNodeCollection folders = this.ruleInstanceTreeView.TreeView.Nodes;

            int count = folders.Count;

            for (int i = 0; i < count; ++i)
            {
                TreeNode folder = folders[i] as TreeNode;

                if (folder != null)
                {
                    if (folder.Nodes.Count > 0)
                    {
                        // Selecting the folder and then its first rule scrolls both into view. The
                        // method returns after the first folder that has children.
                        this.ruleInstanceTreeView.TreeView.SelectedNode = folder;

                        this.ruleInstanceTreeView.TreeView.SelectedNode = folder.Nodes[0] as TreeNode;



                        //ensure content of folder are visible

                        bool snap = this.ruleInstanceTreeView.TreeView.Focus();



                        return;
                    }
                }
            }

            // If no folder has rules, the first node is selected instead. If the tree is empty,
            // nothing is selected.
            if (count > 0)
            {
                this.ruleInstanceTreeView.TreeView.SelectedNode = folders[0] as TreeNode;

                bool snap = this.ruleInstanceTreeView.TreeView.Focus();
            }
        }



        #endregion
    }
}
