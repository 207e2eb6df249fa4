/*
 * Handles rule-level editing in the profiles editor: showing rule help, updating toolbar and
 * button states, deleting a rule, validating the rule fields and asking the user before unsaved or
 * read-only changes are lost. Rules are held in three places that must stay in step: the Rules
 * list, the ruleByName lookup and the profileTree nodes, with categoryNodes mapping names to tree
 * nodes. DeleteSelectedRule updates all three, and UpdateCommandStates recomputes enabled and
 * visible states from the current profile and the Modified, ReadOnly and Editable flags. The two
 * Confirm methods return true when the caller may go on and false when the pending action should
 * stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Reflection.Filters;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDataSource;

namespace TalreLio.CodeItRight.RuleDesigner
{
    /// <summary>
    /// Rule profiles editor.
    /// </summary>
    public sealed partial class ProfilesEditorForm : System.Windows.Forms.Form
    {
        #region event handlers

        private void OnRuleHelpRequested(object sender, EventArgs e)
        {
            // Help is shown only while the third editor tab is active; on other tabs the request
            // is ignored.
            if (editorTabs.SelectedIndex == 2)
            {
                IRule rule = CurrentRule;
                if (rule != null)
                {
                    // An empty browser is first sent to about:blank so that a document exists
                    // before the real help page is loaded.
                    if (helpBrowser.Document == null)
                    {
                        NavigateHelp("about:blank");
                    }
                    // The rule is stored before navigating, so currentRule2 names the rule whose
                    // help is being loaded.
                    currentRule2 = rule;
                    // The URL format gets the install path as {0} and the rule's short type name
                    // as {1}; Name drops the namespace, so only the class name picks the page.
                    NavigateHelp(String.Format(HelpFileUrlFormat, FileUtilityService.InstalledAppPath, rule.GetType().Name));
                }
            }
        }

        private void OnRuleSelectionChanged(object sender, EventArgs e)
        {
            LayoutEditorControls(sender, e);
        }

        private void OnDetailsPanelShown(object sender, EventArgs e)
        {
            scopesDropDown.Select();
        }

        private void OnPreviewPanelShown(object sender, EventArgs e)
        {
            targetsDropDown.Select();
        }

        private void OnEditorClosing(object sender, CancelEventArgs e)
        {
        }

        private void OnConfigurableValueChecked(object sender, EventArgs e)
        {
            // The CanFocus guard skips the focus move when the list is hidden or disabled, where
            // Focus would do nothing.
            if (scopesCheckList.CanFocus)
            {
                scopesCheckList.Focus();
            }
        }

        private void OnPropertyValueChanged(object sender, EventArgs e)
        {
            // The checked list commits its edit first, so the scopes formatted on the next line
            // include the latest change.
            scopesCheckList.UpdateValue();
            nameTextBox.TextBox.Text = FormatScopes(scopesCheckList.Value);
        }

        private void OnEditorValidating(object sender, CancelEventArgs e)
        {
        }

        #endregion

        #region helper methods

        private void UpdateCommandStates()
        {
            RulesProfile profile = profileService.CurrentProfile;

            // New, Open and Export stay enabled at all times; the other commands depend on the
            // current profile.
            toolbarsManager.Tools["mi_Profile_New"].SharedProps.Enabled = true;
            toolbarsManager.Tools["mi_Profile_Open"].SharedProps.Enabled = true;
            toolbarsManager.Tools["ddmi_Profile_Open"].SharedProps.Enabled = true;
            // Save needs a loaded profile that is not built-in and has unsaved changes; Save As
            // only needs a loaded profile, which gives built-in profiles a way to be saved under a
            // new name.
            toolbarsManager.Tools["mi_Profile_Save"].SharedProps.Enabled = (profile != null) && !profile.IsBuiltInProfile && Modified;
            toolbarsManager.Tools["ddmi_Profile_Save"].SharedProps.Enabled = (profile != null) && !profile.IsBuiltInProfile && Modified;
            toolbarsManager.Tools["mi_Profile_Save_As"].SharedProps.Enabled = (profile != null);
            toolbarsManager.Tools["mi_Rule_Add"].SharedProps.Enabled = (profile != null && ReadOnly);
            toolbarsManager.Tools["mi_Rule_Delete"].SharedProps.Enabled = (profile != null && ReadOnly && CurrentRule != null);
            toolbarsManager.Tools["mi_Profile_Export"].SharedProps.Enabled = true;

            // The toolbar commands and these buttons are keyed off different flags, ReadOnly for
            // adding and Editable for deleting and cancelling, and each button also needs a
            // current rule.
            addRuleButton.Enabled = ReadOnly && CurrentRule != null;
            deleteRuleButton.Enabled = Editable && CurrentRule != null;
            cancelButton.Enabled = Editable && CurrentRule != null;

            // With no current profile, the name is empty and the read-only indicators are hidden.
            string profileName = (profile != null) ? profile.DisplayName : String.Empty;

            // The doubled braces are literal braces around the name, so a profile named Default
            // gives the title "Profile Editor - {Default}".
            Text = String.Format(CultureInfo.CurrentUICulture, "Profile Editor - {{{0}}}", profileName);
            // The label's Tag holds the format string, so the label text can be rebuilt from it
            // each time without losing the pattern.
            profileLabel.Text = String.Format(CultureInfo.CurrentUICulture, (string)profileLabel.Tag, profileName);
            helpLabel.Tag = (profileLabel.Text + profileLabel.AccessibleDescription);

            // profile read-only indicator
            profileLabelTool.SharedProps.Visible = (profile != null) && profile.IsBuiltInProfile;
            // Built-in status and read-only status are separate flags, each with its own
            // indicator.
            ruleLabelTool.SharedProps.Visible = (profile != null) && profile.IsReadOnly;
        }

        private void DeleteSelectedRule()
        {
            if (CurrentRule != null)
            {
                // Repainting is held off while the list and tree change, so the tree does not
                // flicker through its in-between states.
                bool orgVal = LockWindowUpdate(Handle);
                try
                {
                    for (int loop = Rules.Count, i = 0; i < loop; i++)
                    {
                        IRule rule = Rules[i];
                        // The match is by reference, and the break after it removes only the first
                        // matching entry.
                        if (rule == CurrentRule)
                        {
                            Rules.RemoveAt(i);
                            // CurrentRule.Name is read for these lookups before CurrentRule is
                            // cleared further down; reversing that order would read the name of a
                            // null rule.
                            ruleByName.Remove(CurrentRule.Name);
                            // If the name maps to nothing, or to a value that is not a node
                            // collection, nodes is null and the selected node alone is removed
                            // further down.
                            ICollection<TreeNode> nodes = categoryNodes[CurrentRule.Name] as ICollection<TreeNode>;
                            categoryNodes.Remove(CurrentRule.Name);
                            Modified = true;
                            CurrentRule = null;
                            TreeNode selectNode = profileTree.TreeView.SelectedNode;
                            // With nothing selected, the rule has already left the list and
                            // lookup, and the tree is left as it is.
                            if (selectNode == null)
                            {
                                break;
                            }
                            // A new selection is chosen before any node is removed: the next
                            // sibling, then the previous one, then the parent category.
                            if (selectNode.NextNode != null)
                            {
                                profileTree.TreeView.SelectedNode = selectNode.NextNode;
                            }
                            else if (selectNode.PrevNode != null)
                            {
                                profileTree.TreeView.SelectedNode = selectNode.PrevNode;
                            }
                            else if (selectNode.Parent != null)
                            {
                                profileTree.TreeView.SelectedNode = selectNode.Parent;
                            }
                            if (nodes != null)
                            {
                                foreach (TreeNode n in nodes)
                                {
                                    TreeNode f = n.Parent;
                                    n.Remove();

                                    // A category left with no children is removed as well, along
                                    // with its categoryNodes entry, which is keyed by the
                                    // category's text.
                                    if ((f.Nodes == null) || (f.Nodes.Count == 0))
                                    {
                                        categoryNodes.Remove(f.Text);
                                        f.Remove();
                                    }
                                }
                            }
                            else
                            {
                                // Without a node collection, the selected node is taken as the
                                // rule's node; its parent is kept first so it can be tested for
                                // emptiness once the node is gone.
                                TreeNode p = selectNode.Parent;
                                selectNode.Remove();
                                if ((p.Nodes == null) || (p.Nodes.Count == 0))
                                {
                                    categoryNodes.Remove(p.Text);
                                    p.Remove();
                                }
                            }
                            if (profileTree.TreeView.SelectedNode != null)
                            {
                                // Deleting the last node of a category can remove the node chosen
                                // above, so the selection is checked for null before scrolling to
                                // it.
                                profileTree.TreeView.SelectedNode.EnsureVisible();
                            }
                            break;
                        }
                    }
                }
                finally
                {
                    // Running in the finally block means repainting resumes even if a tree edit
                    // throws.
                    LockWindowUpdate(IntPtr.Zero);
                }
            }
        }

        private void SetEditedRule(IRule rule)
        {
            propertyGrid.SelectedObject = rule;
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, which sets an error on
        /// that control, moves the user to it and returns false; a control that passes has its
        /// error cleared.
        /// </summary>
        private bool ValidateRuleInput()
        {
            string name = filterTextBox.TextBox.Text;
            if (name.Length == 0)
            {
                errorProvider.SetError(filterTextBox, "Rule name is required.");
                filterTextBox.SelectText();
                return false;
            }
            // The placeholder label given to a new rule is not accepted as a real name.
            if (name == NewRuleLabel)
            {
                errorProvider.SetError(filterTextBox, "Rule name is invalid.");
                filterTextBox.SelectText();
                return false;
            }
            if (ruleByName.ContainsKey(name))
            {
                // A name already in the lookup is a duplicate only when it belongs to another
                // rule; the current rule may keep its own name.
                if ((object)ruleByName[name] != (object)CurrentRule)
                {
                    errorProvider.SetError(filterTextBox, "Rule name is duplicated.");
                    filterTextBox.SelectText();
                    return false;
                }
            }
            errorProvider.SetError(filterTextBox, string.Empty);
            if (profileDescriptionTextBox.TextBox.Text.Length == 0)
            {
                errorProvider.SetError(profileDescriptionTextBox, "Rule title is required.");
                profileDescriptionTextBox.SelectText();
                return false;
            }
            errorProvider.SetError(profileDescriptionTextBox, string.Empty);

            if (propertyGrid.SelectedObject != null)
            {
                if (propertyGrid.Enabled)
                {
                    try
                    {
                        // Only properties marked with ConfigurablePropertyAttribute are checked;
                        // properties without that attribute may be null.
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(propertyGrid.SelectedObject, new Attribute[] { new ConfigurablePropertyAttribute() }, false);
                        if (properties != null)
                        {
                            for (int count = properties.Count, i = 0; i < count; i++)
                            {
                                PropertyDescriptor property = properties[i];
                                if (properties[i].PropertyType != null)
                                {
                                    object value = property.GetValue(propertyGrid.SelectedObject);
                                    if (value == null)
                                    {
                                        // ExcludeList is the one configurable property allowed to
                                        // be null.
                                        if (property.Name != "ExcludeList")
                                        {
                                            errorProvider.SetError(propertyGrid, "Some of the configurable properties are empty.");
                                            propertyGrid.Focus();
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here is logged and validation goes on to return true, so it
                        // does not block saving the rule.
                        IHandledExceptionService exceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        exceptionService.LogExceptionHandler(ex);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true at once for a profile that is not built-in; for a built-in profile it
        /// returns true only when the user answers Yes and then confirms the details dialog with
        /// OK.
        /// </summary>
        private bool ConfirmCopyOfReadOnlyProfile()
        {
            bool ated = true;
            RulesProfile profile = profileService.CurrentProfile;
            try
            {
                if (profile.IsBuiltInProfile)
                {
                    ated = false;
                    if (MessageBox.Show(this, "[Built-in] profile is read-only.\n\nDo you want to copy the current profile into a new one and keep the changes?", ("[Built-in] profile {" + profileService.CurrentProfile.Name + "}"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        using (ProfileDetailsForm dlg = new ProfileDetailsForm(profileService.CurrentProfile, this.Icon, DefaultProfileName))
                        {
                            if (dlg.ShowDialog(this) == DialogResult.OK)
                            {
                                // The copy is created at the current profile's index, and Modified
                                // is reset because the changes now belong to the new profile.
                                RulesProfile nextProfile = profileService.CreateNewOrUpdateProfile(dlg.ProfileName, dlg.Description, dlg.Author, profileService.CurrentProfileIndex);
                                Modified = false;
                                ated = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.HandledExceptionHandler(ex);
            }
            return ated;
        }

        /// <summary>
        /// Acts only when the rule is flagged as imported and a rule is current; otherwise the
        /// caller may go on.
        /// </summary>
        private bool ConfirmPendingRuleChanges()
        {
            bool ated = true;
            if (IsImported)
            {
                if (CurrentRule != null)
                {
                    switch (MessageBox.Show(this, String.Format(CultureInfo.CurrentUICulture, RuleChangedPrompt, CurrentRule.Name), Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                    {
                        case DialogResult.Yes:
                            // Yes commits the edits only when validation passes; on failure the
                            // flag stays set and false is returned, leaving the user on the rule
                            // to correct it.
                            if (ValidateRuleInput())
                            {
                                RefreshRuleInfo();
                                IsImported = false;
                            }
                            else
                            {
                                ated = false;
                            }
                            break;
                        case DialogResult.No:
                            // No throws the edits away: a saved rule is redisplayed from its
                            // stored values, while a rule still showing the new-rule placeholder
                            // is deleted.
                            if (profileTree.TreeView.SelectedNode.Text != NewRuleLabel)
                            {
                                ShowRule(CurrentRule);
                            }
                            else
                            {
                                DeleteSelectedRule();
                            }
                            IsImported = false;
                            break;
                        // Cancel leaves the edits and the imported flag as they are and returns
                        // false, so the caller stops.
                        case DialogResult.Cancel:
                            ated = false;
                            break;
                    }
                }
            }
            return ated;
        }

        #endregion
    }
}
