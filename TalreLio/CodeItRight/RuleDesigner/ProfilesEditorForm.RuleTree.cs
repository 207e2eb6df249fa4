/*
 * Builds and filters the profile editor's rule tree, with category nodes at the top level and rule
 * nodes beneath them. PopulateRules clears the tree, then for each rule passing MatchesFilter
 * hands each of the rule's known categories to AddRuleNode. It then refreshes the status counts
 * and filter labels, sorts, expands and selects a first node through SelectFirstRule. The shared
 * state is the categoryNodes map (holding both category and rule-name entries), the ruleByName
 * table, the current ruleFilter and the Rules list. MatchesFilter also drives UpdateStatusText,
 * and GetFlags splits the filter's enum values so that each flag can be tested on its own.
 */
namespace TalreLio.CodeItRight.RuleDesigner
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Forms;

    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;

    #endregion // Using Directives

    /// <summary>
    /// The profile editor form
    /// </summary>
    public sealed partial class ProfilesEditorForm : Form
    {
        #region Public Methods

        /// <summary>
        /// Enumerates the flags contained in the given enum value.
        /// </summary>
        /// <typeparam name="TEnum">The enum type.</typeparam>
        /// <param name="input">The enum value.</param>
        /// <param name="checkZero">Whether the zero value is considered.</param>
        /// <param name="checkFlags">Whether single flags are considered.</param>
        /// <param name="checkCombinators">Whether combined values are considered.</param>
        /// <returns>The flags of the value</returns>
        public static IEnumerable<TEnum> GetFlags<TEnum>(TEnum input, bool checkZero = false, bool checkFlags = true, bool checkCombinators = true)
        {
            // The three booleans are stored on the iterator as HasValue, IsComplete and IsReady,
            // and the configured iterator object itself is returned as the sequence. MatchesFilter
            // passes (false, true, true) for scopes and languages but (false, true, false) for
            // targets.
            EnumValueIterator<TEnum> iterator = new EnumValueIterator<TEnum>(-2);
            iterator.InputValue = input;
            iterator.HasValue = checkZero;
            iterator.IsComplete = checkFlags;
            iterator.IsReady = checkCombinators;
            return iterator;
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// Selects the first rule tree node.
        /// </summary>
        private void SelectFirstRule()
        {
            // Walks the top-level category nodes in their current order, which after PopulateRules
            // is the sorted order.
            TreeNodeCollection categoriesNodes = profileTree.TreeView.Nodes;
            int categoriesCount = categoriesNodes.Count;
            for (int i = 0; i < categoriesCount; i++)
            {
                TreeNode categoryNode = categoriesNodes[i];
                if (categoryNode.Nodes != null)
                {
                    if (categoryNode.Nodes.Count > 0)
                    {
                        // The category is selected before its first child, so two selection
                        // changes happen and any AfterSelect handler attached at that moment runs
                        // for both.
                        profileTree.TreeView.SelectedNode = categoryNode;
                        profileTree.TreeView.SelectedNode = categoryNode.Nodes[0];
                        profileTree.TreeView.Focus();
                        return;
                    }
                }
            }

            // Reached only when no category has children; an empty tree leaves the selection
            // untouched.
            if (categoriesCount > 0)
            {
                profileTree.TreeView.SelectedNode = categoriesNodes[0];
                profileTree.TreeView.Focus();
            }
        }

        /// <summary>
        /// Called when the profile has changed
        /// </summary>
        private void RaiseChangedEvents()
        {
            // Each handler is optional and is raised only when something has subscribed.
            if (this.profilesChanged != null)
            {
                this.profilesChanged(this, EventArgs.Empty);
            }

            if (this.editableChangedHandler != null)
            {
                this.editableChangedHandler(this, EventArgs.Empty);
            }

            // The grid stays editable only while the form is not read-only, and Refresh redraws it
            // with the current values.
            propertyGrid.Enabled = !this.ReadOnly;
            propertyGrid.Refresh();
        }

        /// <summary>
        /// Populates the rules tree view with rules
        /// </summary>
        private void PopulateRules()
        {
            AppDomain appDomain = AppDomain.CurrentDomain;

            // Add an assembly resolver to fix problems with missing assemblies if the CodeItRight.Rules.* are loaded outside of the
            // default application base path
            appDomain.AssemblyResolve += AssemblyLoader.Instance.AssemblyResolveEventHandler;
            try
            {
                // While attached, selection changes made by SelectFirstRule below reach
                // TreeViewAfterCheck. Removing a new delegate for the same method and target in
                // the finally block detaches this one, because delegates compare by target and
                // method.
                profileTree.TreeView.AfterSelect += new TreeViewEventHandler(this.TreeViewAfterCheck);

                // With no rule list the tree keeps its old nodes and only the selection step runs.
                if (this.Rules != null)
                {
                    // The tree is hidden while nodes are rebuilt and shown again only after
                    // sorting and expanding. Clearing categoryNodes drops both category and
                    // rule-name entries from the previous build.
                    profileTree.TreeView.Visible = false;
                    profileTree.TreeView.Nodes.Clear();
                    categoryNodes.Clear();

                    // Used as a set of known category names, so a name repeated by GetCategories
                    // is stored once.
                    Hashtable categoriesTable = new Hashtable();
                    string[] categories = RuleCategory.GetCategories(this.Rules);
                    foreach (string name in categories)
                    {
                        if (!categoriesTable.ContainsKey(name))
                        {
                            categoriesTable.Add(name, null);
                        }
                    }

                    // Recreated on every build so rules from a previous population are not treated
                    // as duplicates.
                    ruleByName = new Hashtable();

                    int rulesCount = this.Rules.Count;
                    for (int i = 0; i < rulesCount; i++)
                    {
                        IRule rule = this.Rules[i];

                        if (rule != null)
                        {
                            if (MatchesFilter(rule))
                            {
                                TreeNode parentNode = null;

                                // Get the categories to which this rule belongs
                                string[] ruleCategories = rule.GetRuleCategories();
                                // parentNode changes only for known names, so an unknown name
                                // after a known one reuses the previous category. With categories
                                // ["A", "X"] and X unknown, the second call targets A again and
                                // AddRuleNode declines the duplicate. An unknown first name leaves
                                // parentNode null and nothing is added for it.
                                foreach (string name in ruleCategories)
                                {
                                    if (categoriesTable.ContainsKey(name))
                                    {
                                        if (!categoryNodes.ContainsKey(name))
                                        {
                                            // A category node is created the first time a matching
                                            // rule names it, so categories with no filtered rules
                                            // never appear.
                                            parentNode = profileTree.TreeView.Nodes.Add(name);
                                            parentNode.ImageIndex = 1;
                                            parentNode.SelectedImageIndex = 1;

                                            categoryNodes.Add(name, parentNode);
                                        }
                                        else
                                        {
                                            parentNode = (TreeNode)categoryNodes[name];
                                        }
                                    }

                                    if (parentNode != null)
                                    {
                                        TreeNode node = this.AddRuleNode(rule, parentNode);
                                    }
                                }
                            }
                        }
                    }

                    // Counts and labels are updated before sorting, which only reorders nodes and
                    // does not change them.
                    UpdateStatusText();
                    RefreshFilterLabels();

                    profileTree.TreeView.Sort();
                    profileTree.TreeView.ExpandAll();
                    profileTree.TreeView.Visible = true;
                }

                this.SelectFirstRule();

                profileTree.TreeView.Focus();
            }
            catch (Exception ex)
            {
                // Any failure while building the tree goes to the handled-exception service
                // instead of propagating to the caller.
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.HandledExceptionHandler(ex);
            }
            finally
            {
                appDomain.AssemblyResolve -= AssemblyLoader.Instance.AssemblyResolveEventHandler;
                profileTree.TreeView.AfterSelect -= new TreeViewEventHandler(this.TreeViewAfterCheck);
            }
        }

        /// <summary>
        /// Updates the status text.
        /// </summary>
        private void UpdateStatusText()
        {
            // Counts cover every non-null rule, not just those in the tree. For example, 10 rules
            // with 6 active and 4 passing the filter show "Total: 10  Active: 6  Filtered: 4", so
            // Filtered is the number matching, not the number excluded.
            int total = 0;
            int totalActive = 0;
            int totalFiltered = 0;

            // Refresh the status text
            int rulesCount = this.Rules.Count;
            for (int i = 0; i < rulesCount; i++)
            {
                IRule rule = this.Rules[i];
                if (rule != null)
                {
                    total++;

                    if (rule.Status == ActiveStatus.Active)
                    {
                        totalActive++;
                    }

                    if (MatchesFilter(rule))
                    {
                        totalFiltered++;
                    }
                }
            }

            statusBar.SetMessage(string.Format(
                CultureInfo.CurrentCulture,
                "Profile Rules - Total: {0}  Active: {1}  Filtered: {2}",
                total,
                totalActive,
                totalFiltered));
        }

        /// <summary>
        /// Determines whether the rule matches the filter.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <returns>True if passes filter, false otherwise</returns>
        private bool MatchesFilter(IRule rule)
        {
            // The selection filter runs first. Selected keeps only active rules, Unselected keeps
            // only inactive ones, and any other value keeps both.
            if (ruleFilter != null)
            {
                switch (ruleFilter.Selected)
                {
                    case SelectedRuleFilter.Selected:
                        if (rule.Status != ActiveStatus.Active)
                        {
                            return false;
                        }

                        break;
                    case SelectedRuleFilter.Unselected:
                        if (rule.Status == ActiveStatus.Active)
                        {
                            return false;
                        }

                        break;
                }
            }

            // Without a filter every rule matches; every check below may dereference ruleFilter.
            if (ruleFilter == null)
            {
                return true;
            }

            // A case-insensitive substring test, current culture. A rule with an empty ID is not
            // rejected by the ID filter.
            if (!string.IsNullOrEmpty(ruleFilter.Id))
            {
                if (!string.IsNullOrEmpty(rule.ID))
                {
                    if (rule.ID.IndexOf(ruleFilter.Id, StringComparison.CurrentCultureIgnoreCase) < 0)
                    {
                        return false;
                    }
                }
            }

            // The name text may appear in the title, the rule name or the rule's runtime type
            // name; the first hit stops the search, and missing all three rejects the rule.
            if (!string.IsNullOrEmpty(ruleFilter.Name))
            {
                bool match = false;
                if (!string.IsNullOrEmpty(rule.Title))
                {
                    if (rule.Title.IndexOf(ruleFilter.Name, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        match = true;
                    }
                }

                if (!match && !string.IsNullOrEmpty(rule.Name))
                {
                    if (rule.Name.IndexOf(ruleFilter.Name, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        match = true;
                    }
                }

                if (!match && rule.GetType().Name.IndexOf(ruleFilter.Name, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    match = true;
                }

                if (!match)
                {
                    return false;
                }
            }

            if (ruleFilter.Severities != null)
            {
                if (ruleFilter.Severities.Length > 0)
                {
                    // A list holding just "Any" or just "None" leaves severity unchecked, as does
                    // an empty or null list.
                    if (ruleFilter.Severities.Length == 1 && (ruleFilter.Severities[0] == "Any" || ruleFilter.Severities[0] == "None"))
                    {
                    }
                    else
                    {
                        // The rule's severity enum name is turned into the Text of its
                        // ElementAttribute, and that text must appear exactly in the filter's
                        // list.
                        string severity = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), Enum.GetName(typeof(SeverityLevel), rule.Severity)).Text;
                        if (Array.IndexOf(ruleFilter.Severities, severity) == -1)
                        {
                            return false;
                        }
                    }
                }
            }

            // Scopes need all flags: every flag in the filter's scope must be set on the rule. A
            // filter of A|B rejects a rule with only A.
            if (ruleFilter.Scope != RuleScopes.Unknown)
            {
                if (!ruleFilter.AllScopes)
                {
                    foreach (RuleScopes rs in ProfilesEditorForm.GetFlags(ruleFilter.Scope, false, true, true))
                    {
                        if ((rule.Scopes & rs) != rs)
                        {
                            return false;
                        }
                    }
                }
            }

            // Languages need any flag: one filter language fully present on the rule is enough,
            // and zero-valued flags are ignored.
            if (ruleFilter.Language != 0)
            {
                if (!ruleFilter.AllLanguages)
                {
                    bool found = false;
                    foreach (Languages ruleLanguage in ProfilesEditorForm.GetFlags(ruleFilter.Language, false, true, true))
                    {
                        if (ruleLanguage != 0)
                        {
                            if ((rule.Languages & ruleLanguage) == ruleLanguage)
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        return false;
                    }
                }
            }

            // Targets are checked the other way round: each single flag of the rule's targets must
            // lie within the filter's target. A rule targeting A|B fails a filter of A alone.
            if (ruleFilter.Target != 0)
            {
                if (!ruleFilter.AllTargets)
                {
                    foreach (RuleTargets rt in ProfilesEditorForm.GetFlags(rule.Targets, false, true, false))
                    {
                        if ((ruleFilter.Target & rt) != rt)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the rule node.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <returns>The added node</returns>
        private TreeNode AddRuleNode(IRule rule, TreeNode parentNode)
        {
            // PopulateRules has already filtered its rules, so this message only appears for
            // callers passing a rule the current filter hides.
            if (!MatchesFilter(rule))
            {
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                messageService.ShowExclamation(this, "Cannot add rule due to filter settings.", TalreLio.Core.Constants.ApplicationName);

                return null;
            }

            bool add = true;

            // Duplicate check. categoryNodes keyed by rule name holds either one TreeNode or, once
            // the rule sits under several categories, a collection of them. Adding is refused when
            // a node for this name already has this parent.
            if (ruleByName.ContainsKey(rule.Name))
            {
                if (categoryNodes.ContainsKey(rule.Name))
                {
                    object obj = categoryNodes[rule.Name];

                    TreeNode treeNode = obj as TreeNode;
                    if (treeNode != null)
                    {
                        // A single existing node allows a second one only under a different,
                        // non-null parent; a node with no parent blocks the add.
                        add = treeNode.Parent != null && treeNode.Parent != parentNode;
                    }
                    else
                    {
                        ICollection<TreeNode> oldTreeNodes = obj as ICollection<TreeNode>;
                        if (oldTreeNodes != null)
                        {
                            foreach (TreeNode oldTreeNode in oldTreeNodes)
                            {
                                if (oldTreeNode.Parent != null)
                                {
                                    if (oldTreeNode.Parent == parentNode)
                                    {
                                        add = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (add)
            {
                // When several rules share a name, ruleByName keeps the first one added.
                if (!ruleByName.ContainsKey(rule.Name))
                {
                    ruleByName.Add(rule.Name, rule);
                }

                // The node text is the rule name, and it uses image 2 while categories use image
                // 1.
                TreeNode ret = parentNode.Nodes.Add(rule.Name);
                ret.ImageIndex = 2;
                ret.SelectedImageIndex = 2;

                if (rule.Status == ActiveStatus.Active)
                {
                    // An active rule checks its node and also checks the category node, so a
                    // category shows checked once any active rule is placed under it. Inactive
                    // rules never uncheck it.
                    ret.Checked = true;
                    if (!ret.Parent.Checked)
                    {
                        ret.Parent.Checked = true;
                    }
                }
                else
                {
                    ret.Checked = false;
                }

                // The first node for a name is stored directly. A second one turns the entry into
                // a list holding both, and later nodes are appended to that list.
                if (!categoryNodes.ContainsKey(rule.Name))
                {
                    categoryNodes.Add(rule.Name, ret);
                }
                else
                {
                    ICollection<TreeNode> oldTreeNodes = categoryNodes[rule.Name] as ICollection<TreeNode>;
                    if (oldTreeNodes != null)
                    {
                        oldTreeNodes.Add(ret);
                    }
                    else
                    {
                        ICollection<TreeNode> treeNodes = new List<TreeNode>();
                        treeNodes.Add(categoryNodes[rule.Name] as TreeNode);
                        treeNodes.Add(ret);
                        categoryNodes[rule.Name] = treeNodes;
                    }
                }

                return ret;
            }

            // Reached when the duplicate check refused the add; PopulateRules ignores this result.
            return null;
        }

        #endregion // Private Methods
    }
}
