/*
 * Implements the profile editor's rule commands: adding a rule picked from a dialog, cloning the
 * current rule into a category, deleting it after confirmation, tracking unsaved edits, reloading
 * rules when the profile changes, and saving the profile. The categoryNodes map, the profile tree,
 * the Rules list and the IsImported, Modified and ReadOnly flags are shared by every command here.
 * Editing commands first call ConfirmCopyOfReadOnlyProfile and stop when it returns false. Bulk
 * tree changes run between a LockWindowUpdate call on the form and a matching unlock in a finally
 * block. Check handlers are detached during those changes so that added nodes do not trigger them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.RuleDesigner
{
    public sealed partial class ProfilesEditorForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Wraps the Win32 LockWindowUpdate call: passing a window handle suspends its painting,
        /// and passing IntPtr.Zero resumes it.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            internal static extern bool LockWindowUpdate(IntPtr hWndLock);
        }

        /// <summary>
        /// Shows the rule picker and inserts the chosen rule, renamed to a placeholder, under a
        /// tree node for each of its categories, creating missing category nodes.
        /// </summary>
        private void AddRule()
        {
            if (!ConfirmCopyOfReadOnlyProfile())
                return;

            // Stops repainting while nodes are added; the finally block always unlocks, even when
            // an exception is handled.
            NativeMethods.LockWindowUpdate(Handle);
            try
            {
                // Detached so that adding and selecting nodes does not run TreeViewAfterCheck; it
                // is reattached in the finally block on every path.
                profileTree.TreeView.AfterCheck -= TreeViewAfterCheck;
                editorTabs.SelectedIndex = 0;
                // Only rules with Active status are offered to the dialog; rules.Count is just the
                // initial capacity, an upper bound.
                var rulesCollection = new RulesCollection(rules.Count);
                for (int i = 0; i < rules.Count; i++)
                {
                    if (rules[i].Status == ActiveStatus.Active)
                    {
                        rulesCollection.Add(rules[i]);
                    }
                }
                using (var form = new AddRuleForm2(profileService.DefaultRuleInstances, rulesCollection, this.Icon, imageList2))
                {
                    if (DialogResult.OK == form.ShowDialog(this))
                    {
                        // A selection that is not an IRule becomes null, and the command then ends
                        // without changing the tree.
                        var rule = form.SelectedRule as IRule;
                        string str1 = form.SelectedCategory;
                        if (rule != null)
                        {
                            rule.Name = "<NEW RULE>";

                            // A rule can report several categories, and it gets one node under
                            // each of them.
                            string[] ruleCategories = rule.GetRuleCategories();
                            if (ruleCategories != null)
                            {
                                foreach (string category in ruleCategories)
                                {
                                    // A null entry, or a node whose Tag is null, counts as no
                                    // usable category node: a new top-level node with image index
                                    // 1 is created and replaces any entry stored for that
                                    // category.
                                    var treeNode = (TreeNode)categoryNodes[category];
                                    if (treeNode == null || treeNode.Tag == null)
                                    {
                                        treeNode = profileTree.TreeView.Nodes.Add(category);
                                        treeNode.ImageIndex = 1;
                                        treeNode.SelectedImageIndex = 1;
                                        if (!categoryNodes.ContainsKey(category))
                                        {
                                            categoryNodes.Add(category, treeNode);
                                        }
                                        else
                                        {
                                            categoryNodes[category] = treeNode;
                                        }
                                    }
                                    TreeNode treeNode2 = null;
                                    if (treeNode != null)
                                    {
                                        treeNode2 = AddRuleNode(rule, treeNode);
                                    }
                                    if (treeNode2 != null)
                                    {
                                        // Only the node under the category chosen in the dialog is
                                        // selected and added to Rules; with categories {"A","B"}
                                        // and "B" chosen, nodes go under both, but Rules.Add runs
                                        // once.
                                        if (str1 == treeNode.Text)
                                        {
                                            profileTree.TreeView.SelectedNode = treeNode2;
                                            // Runs after the selection change, so it adds whatever
                                            // CurrentRule reports once the new node is selected.
                                            Rules.Add(CurrentRule);
                                            // Clearing ReadOnly and setting IsImported leaves a
                                            // pending edit that UpdateRuleInfo later turns into
                                            // Modified.
                                            ReadOnly = false;
                                            IsImported = true;
                                            filterTextBox.SelectText();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are passed to the registered IHandledExceptionService instead of
                // escaping the UI command.
                var services = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                services.HandledExceptionHandler(ex);
            }
            finally
            {
                NativeMethods.LockWindowUpdate(IntPtr.Zero);
                profileTree.TreeView.AfterCheck += TreeViewAfterCheck;
            }
        }

        /// <summary>
        /// Asks for confirmation by name and deletes the selected rule only when the user answers
        /// Yes; no current rule means nothing happens.
        /// </summary>
        private void ConfirmDeleteRule()
        {
            if (!ConfirmCopyOfReadOnlyProfile())
                return;
            try
            {
                if (CurrentRule != null)
                {
                    // DeleteConfirmFormat receives the rule name as its {0} argument.
                    string message = String.Format(CultureInfo.InvariantCulture, ProfilesEditorForm.DeleteConfirmFormat, CurrentRule.Name);
                    if (DialogResult.Yes == MessageBox.Show(this, message, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        DeleteSelectedRule();
                    }
                }
            }
            catch (Exception ex)
            {
                var services = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                services.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Like AddRule, but the source is a clone of the current rule and the target category
        /// comes from the tree selection.
        /// </summary>
        private void ReclassifyRule()
        {
            if (!ConfirmCopyOfReadOnlyProfile())
                return;

            if (CurrentRule == null)
                return;

            NativeMethods.LockWindowUpdate(Handle);
            try
            {
                profileTree.TreeView.AfterCheck -= TreeViewAfterCheck;
                editorTabs.SelectedIndex = 0;
                // Cloning leaves the current rule untouched; only the clone gets the placeholder
                // name and new nodes.
                var rule = (IRule)CurrentRule.Clone();
                string str1 = rule.Category;
                // The target category is the parent text of a selected rule node, or the text of a
                // selected top-level node; with no selection it stays the rule's own Category.
                // Selecting rule "X" under "Naming" gives "Naming".
                if (profileTree.TreeView.SelectedNode != null)
                {
                    if (profileTree.TreeView.SelectedNode.Parent != null)
                    {
                        str1 = profileTree.TreeView.SelectedNode.Parent.Text;
                    }
                    else if (profileTree.TreeView.SelectedNode.Parent == null)
                    {
                        str1 = profileTree.TreeView.SelectedNode.Text;
                    }
                }
                if (rule != null)
                {
                    rule.Name = "<NEW RULE>";

                    string[] ruleCategories = rule.GetRuleCategories();
                    if (ruleCategories != null)
                    {
                        foreach (string category in ruleCategories)
                        {
                            var treeNode = (TreeNode)categoryNodes[category];
                            if (treeNode == null || treeNode.Tag == null)
                            {
                                treeNode = profileTree.TreeView.Nodes.Add(category);
                                treeNode.ImageIndex = 1;
                                treeNode.SelectedImageIndex = 1;
                                if (!categoryNodes.ContainsKey(category))
                                {
                                    categoryNodes.Add(category, treeNode);
                                }
                                else
                                {
                                    categoryNodes[category] = treeNode;
                                }
                            }
                            TreeNode treeNode2 = null;
                            if (treeNode != null)
                            {
                                treeNode2 = AddRuleNode(rule, treeNode);
                                if (treeNode2 != null)
                                {
                                    // The clone is selected and added to Rules only under the
                                    // target category, even when it is listed under several.
                                    if (str1 == treeNode.Text)
                                    {
                                        profileTree.TreeView.SelectedNode = treeNode2;
                                        Rules.Add(CurrentRule);
                                        ReadOnly = false;
                                        IsImported = true;
                                        filterTextBox.SelectText();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var services = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                services.HandledExceptionHandler(ex);
            }
            finally
            {
                NativeMethods.LockWindowUpdate(IntPtr.Zero);
                profileTree.TreeView.AfterCheck += TreeViewAfterCheck;
            }
        }

        /// <summary>
        /// Fires on a name edit; the change is tracked only while Editable.
        /// </summary>
        private void OnRuleNameChanged(object sender, EventArgs e)
        {
            // Marks the rule as having a pending edit and refreshes which commands are enabled.
            if (Editable)
            {
                IsImported = true;
                UpdateCommandStates();
            }
        }

        /// <summary>
        /// Same tracking as the name handler, for a category edit.
        /// </summary>
        private void OnRuleCategoryChanged(object sender, EventArgs e)
        {
            if (Editable)
            {
                IsImported = true;
                UpdateCommandStates();
            }
        }

        /// <summary>
        /// Same tracking as the name handler, for a scope edit.
        /// </summary>
        private void OnRuleScopeChanged(object sender, EventArgs e)
        {
            if (Editable)
            {
                IsImported = true;
                UpdateCommandStates();
            }
        }

        private void OnTreeNodeSelected(object sender, EventArgs e)
        {
            // No rule is current when, for example, a category node is selected.
            if (CurrentRule == null)
                return;
            string ruleName = CurrentRule.Name;
            if (ConfirmCopyOfReadOnlyProfile())
            {
                try
                {
                    // An entry under the rule name can be a single TreeNode or a collection of
                    // nodes, one for each category that holds the rule.
                    var node = categoryNodes[ruleName] as TreeNode;
                    if (node != null)
                    {
                        profileTree.TreeView.SelectedNode = node;
                    }
                    else
                    {
                        var nodes = categoryNodes[ruleName] as ICollection<TreeNode>;
                        if (nodes != null && nodes.Count > 0)
                        {
                            TreeNode selectedNode = profileTree.TreeView.SelectedNode;
                            // The current selection is kept when it already shows this rule;
                            // otherwise the first node in the collection is selected.
                            if (selectedNode != null && selectedNode.Text == ruleName)
                            {
                                profileTree.TreeView.SelectedNode = selectedNode;
                            }
                            else
                            {
                                profileTree.TreeView.SelectedNode = ((Collection<TreeNode>)nodes)[0];
                            }
                        }
                    }
                    ReadOnly = false;
                }
                catch (Exception ex)
                {
                    var services = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                    services.HandledExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Saves the current rule only if ValidateRuleInput succeeds, then updates the info label
        /// and locks the editor again.
        /// </summary>
        private void UpdateRuleInfo(object sender, EventArgs e)
        {
            try
            {
                if (ValidateRuleInput())
                {
                    SaveRule(CurrentRule);
                    // infoLabel.Tag holds a format string whose {0} is filled with the rule name.
                    infoLabel.Text = String.Format(CultureInfo.InvariantCulture, (string)infoLabel.Tag, CurrentRule.Name);
                    // A pending edit from the change handlers becomes a profile-level Modified
                    // flag, and IsImported is cleared so it is counted once.
                    if (IsImported)
                    {
                        IsImported = false;
                        Modified = true;
                    }
                    ReadOnly = true;
                }
            }
            catch (Exception ex)
            {
                var services = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                services.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Saving selects the first child node.
        /// </summary>
        private void OnSaveClick(object sender, EventArgs e)
        {
            SelectFirstChildNode();
        }

        /// <summary>
        /// Reverting refreshes the selected node.
        /// </summary>
        private void OnRevertClick(object sender, EventArgs e)
        {
            RefreshSelectedNode();
        }

        /// <summary>
        /// UpdateRuleInfo does not use its sender or event arguments, so passing nulls is enough.
        /// </summary>
        private void RefreshRuleInfo()
        {
            UpdateRuleInfo(null, null);
        }

        /// <summary>
        /// Ends a rename: a node still labelled NewRuleLabel was never named, so its rule is
        /// deleted; otherwise the rule is shown again.
        /// </summary>
        private void OnRuleRenameCommitted(object sender, EventArgs e)
        {
            try
            {
                // A null SelectedNode throws here, and the catch passes that to the exception
                // service.
                if (profileTree.TreeView.SelectedNode.Text != NewRuleLabel)
                {
                    ShowRule(CurrentRule);
                }
                else
                {
                    DeleteSelectedRule();
                }
                ReadOnly = true;
                IsImported = false;
            }
            catch (Exception ex)
            {
                var services = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                services.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Handles ProfileIndexChanged by replacing Rules with the rule instances of the newly
        /// current profile.
        /// </summary>
        private void ReloadProfileRules(object sender, EventArgs e)
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                // Reading Handle throws once the form is disposed; the handler then unsubscribes
                // itself and returns so that later profile changes do not reach a dead form.
                handle = Handle;
            }
            catch
            {
                try
                {
                    profileService.ProfileIndexChanged -= ReloadProfileRules;
                }
                catch
                {
                }
                return;
            }
            // Painting is locked only when a handle was obtained, and the finally block unlocks
            // under the same condition.
            if (handle != IntPtr.Zero)
            {
                NativeMethods.LockWindowUpdate(Handle);
            }
            try
            {
                // BeforeCheck is detached while Rules is replaced, so rebuilding the tree does not
                // run TreeViewBeforeCheck.
                profileTree.TreeView.BeforeCheck -= TreeViewBeforeCheck;
                // Rules are looked up by the current profile's DisplayName.
                Rules = profileService.GetProfileRuleInstances(profileService.CurrentProfile.DisplayName);
                profileTree.TreeView.BeforeCheck += TreeViewBeforeCheck;
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Returns false when the user cancels, so the caller can abort; true lets it continue.
        /// </summary>
        private bool ConfirmProfileSave()
        {
            if (profileService.CurrentProfile != null)
            {
                // For a read-only profile, Yes opens the details dialog to save a copy, No returns
                // true without saving, and Cancel returns false.
                if (profileService.CurrentProfile.IsReadOnly)
                {
                    DialogResult result = MessageBox.Show(this, "User profile is read-only.\n\nDo you want to copy the current profile into a new one and keep the changes?", "User profile {" + profileService.CurrentProfile.Name + "}", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        using (var form = new ProfileDetailsForm(profileService.CurrentProfile, this.Icon, DefaultProfileName))
                        {
                            DialogResult detailsResult = form.ShowDialog(this);
                            if (detailsResult == DialogResult.OK)
                            {
                                // The new or updated profile uses the current profile index;
                                // Modified is cleared only after this succeeds.
                                profileService.CreateNewOrUpdateProfile(form.ProfileName, form.Description, form.Author, profileService.CurrentProfileIndex);
                                Modified = false;
                            }
                            else if (detailsResult == DialogResult.Cancel)
                            {
                                // A details result other than OK or Cancel falls through and
                                // returns true without saving.
                                return false;
                            }
                        }
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
                else
                {
                    // A writable profile is saved directly with the current Rules.
                    profileService.SaveCurrentProfile(Rules);
                }
            }
            return true;
        }

        /// <summary>
        /// Turns a flags value into its enum names sorted alphabetically; "Type, Assembly" becomes
        /// "Assembly, Type".
        /// </summary>
        private string FormatScopes(RuleScopes scopes)
        {
            string text = scopes.ToString();
            string[] parts = text.Split(new char[] { ',' });
            if (parts != null)
            {
                int count = parts.Length;
                for (int i = 0; i < count; i++)
                {
                    // Enum ToString separates names with ", ", so each part is trimmed before
                    // sorting to keep the leading spaces from affecting the order.
                    parts[i] = parts[i].Trim();
                }
                parts = SortArray(parts);
                // count only sets the initial capacity; the builder grows as needed.
                var builder = new StringBuilder(count);
                for (int i = 0; i < count; i++)
                {
                    builder.Append(parts[i].Trim() + ", ");
                }
                // Drops the trailing ", " added after the last name.
                if (builder.Length > 2)
                {
                    return builder.ToString().Substring(0, builder.Length - 2);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns a sorted copy using the default string comparer; the input array is left
        /// unchanged.
        /// </summary>
        public static string[] SortArray(string[] array)
        {
            var sorted = (string[])array.Clone();
            Array.Sort<string>(sorted);
            return sorted;
        }

        /// <summary>
        /// Unlike FormatScopes, the names are returned in enum ToString order, unsorted.
        /// </summary>
        private string FormatTargets(RuleTargets targets)
        {
            return targets.ToString();
        }
    }
}
