/*
 * Event handlers for the help configuration form. Most handlers copy one control's value into the
 * help configuration at formatComboBox.SelectedIndex, and each write is skipped when the
 * configuration set, its _helpConfigurations array or the selection is missing. The format
 * checkboxes first go through ValidateHelpFormatOptions, and several handlers end with
 * UpdateButtonState so the buttons follow the edit. The project list uses two handlers in turn:
 * ItemCheck can warn about deferred projects or cancel the check, and ItemChecked then relabels
 * the item and stores the selection. The edit handler saves or adds a named configuration through
 * a dialog and then persists the whole set through the solution property service.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using TalreLio.GhostDoc.Gui;

namespace DocumentationMaintenance
{
    internal partial class HelpConfigurationForm
        : Form
    {

        #region Methods
        #region Event Handling
        /// <summary>
        /// Stores the MS Help Viewer flag for the selected configuration.
        /// </summary>
        private void HandleMSHelpViewerChanged(object sender, EventArgs e)
        {
            // If ValidateHelpFormatOptions returns true for this checkbox, the handler stops
            // before it stores the value or refreshes the buttons.
            if (ValidateHelpFormatOptions(msHelpViewerCheckBox))
            {
                return;
            }
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].HtmlFormats.MSHelpViewer =
                            msHelpViewerCheckBox.Checked;
                    }
                }
            }
            // Runs even when nothing was stored, so the button state always follows the checkbox.
            UpdateButtonState();
        }

        /// <summary>
        /// Stores the website output flag, but only lets it be turned on when
        /// IsDotNet4PolicyInstalled reports true.
        /// </summary>
        private void HandleWebsiteChanged(object sender, EventArgs e)
        {
            // Unchecking never needs the framework check, so it goes straight to validation and
            // storage.
            if (websiteCheckBox.Checked)
            {
                if (!IsDotNet4PolicyInstalled())
                {
                    // The handler is detached while the box is reset to unchecked, so that reset
                    // does not raise this handler again and re-run the check.
                    websiteCheckBox.CheckedChanged -= new EventHandler(HandleWebsiteChanged);
                    websiteCheckBox.Checked = false;
                    websiteCheckBox.CheckedChanged += new EventHandler(HandleWebsiteChanged);
                    // Tells the user which framework is needed and where to get it; the dialog is
                    // disposed in the finally block even if showing it throws.
                    CustomMessageBoxWithLinkLabel msgBox =
                        new CustomMessageBoxWithLinkLabel(
                            "Microsoft .NET Framework 4 must be installed on this computer in order to build help " +
                                "file of the format you selected.\n\n" +
                                "You can download and install it from:", "Microsoft .NET Framework download.",
                            "http://www.microsoft.com/download/details.aspx?id=17851");
                    try
                    {
                        msgBox.ShowDialog(this);
                    }
                    finally
                    {
                        if (msgBox != null)
                        {
                            msgBox.Dispose();
                        }
                    }
                    // Returns without storing anything, so the configuration keeps its previous
                    // website value.
                    return;
                }
            }
            // Same validation gate as the MS Help Viewer handler.
            if (ValidateHelpFormatOptions(websiteCheckBox))
            {
                return;
            }
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].HtmlFormats.Website =
                            websiteCheckBox.Checked;
                    }
                }
            }
            UpdateButtonState();
        }

        /// <summary>
        /// A checked chmCheck selects member-name file naming; an unchecked one selects GUID
        /// naming.
        /// </summary>
        private void HandleNamingMethodChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[
                            formatComboBox.SelectedIndex].NamingMethod = chmCheck.Checked
                                ? TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod.MemberName
                                : TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod.GUID;
                    }
                }
            }
            UpdateButtonState();
        }

        /// <summary>
        /// Copies the tag list text into the selected configuration's include scopes on every
        /// change, without touching the button state.
        /// </summary>
        private void HandleTagListChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].IncludeScopes.TagList =
                            tagListTextBox.TextBox.Text;
                    }
                }
            }
        }

        /// <summary>
        /// The include-scope handlers from here on each mirror one checkbox into the matching
        /// IncludeScopes flag of the selected configuration.
        /// </summary>
        private void HandlePrivateChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].
                            IncludeScopes.Private =
                            privateCheckBox.Checked;
                    }
                }
            }
        }

        private void HandleInheritedFromReferencesChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[
                            formatComboBox.SelectedIndex].
                            IncludeScopes.InheritedFromReferences = inheritedFromReferencesCheckBox.Checked;
                    }
                }
            }
        }

        private void HandleInheritedChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[
                            formatComboBox.SelectedIndex].
                            IncludeScopes.Inherited = inheritedCheckBox.Checked;
                    }
                }
            }
        }

        private void HandleProtectedChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].
                            IncludeScopes.Protected = protectedCheckBox.Checked;
                    }
                }
            }
        }

        private void HandleInternalChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].IncludeScopes
                            .Internal = internalCheckBox.Checked;
                    }
                }
            }
        }

        private void HandlePublicChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].IncludeScopes
                            .Public = publicCheckBox.Checked;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the enable-tags flag and then turns the tag list editor on or off to match.
        /// </summary>
        private void HandleEnableTagsChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].IncludeScopes
                            .EnableTags = enableTagsCheckBox.Checked;
                    }
                }
            }
            bool enabled = enableTagsCheckBox.Checked;
            // Both the inner TextBox and its wrapper are toggled so the editor is fully enabled or
            // disabled.
            tagListTextBox.TextBox.Enabled = enabled;
            tagListTextBox.Enabled = enabled;
            // Focus moves to the tag list only when it has just been enabled, so the user can type
            // tags at once.
            if (tagListTextBox.Enabled)
            {
                tagListTextBox.Focus();
            }
        }


        /// <summary>
        /// Header and footer handlers store the raw text of their boxes in the selected
        /// configuration.
        /// </summary>
        private void HandleHeaderTextChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].HeaderText =
                            headerTextBox.TextBox.Text;
                    }
                }
            }
        }

        private void HandleFooterTextChanged(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].FooterText =
                            footerTextBox.TextBox.Text;
                    }
                }
            }
        }

        /// <summary>
        /// Raised before an item's check state changes, so setting e.NewValue here can still veto
        /// the check.
        /// </summary>
        private void HandleProjectItemChecking(object sender, ItemCheckEventArgs e)
        {
            // Only checking is inspected; unchecking a project always goes through.
            if (e.NewValue == CheckState.Checked)
            {
                TalreLio.CodeObjectModel.Reflection.IProject project =
                    projectListView.ListView.Items[e.Index].Tag
                        as TalreLio.CodeObjectModel.Reflection.IProject;
                if (project != null)
                {
                    // Only projects in the deferred state need the warning dialog.
                    if (project.IsInDeferredState)
                    {
                        // An item whose text already holds ToBeLoadedSuffix was accepted earlier,
                        // so no new warning is shown. IndexOf greater than zero means the suffix
                        // sits after at least one leading character.
                        if (projectListView.ListView.Items[e.Index].Text.IndexOf(ToBeLoadedSuffix) > 0)
                        {
                            return;
                        }
                        DeferredProjectsWarningForm warningForm =
                            new DeferredProjectsWarningForm(Text, project);
                        try
                        {
                            DialogResult result = warningForm.ShowDialog(this);
                            // Cancel turns the pending check back to unchecked, so the item stays
                            // unselected.
                            if (result == DialogResult.Cancel)
                            {
                                e.NewValue = CheckState.Unchecked;
                                return;
                            }
                            else
                            {
                                // OK checks every item marked as not loaded or to-be-loaded, so
                                // all of them are chosen at once.
                                if (result == DialogResult.OK)
                                {
                                    // ItemCheck is detached while items are checked in code, so
                                    // the warning is not raised again for each item. ItemChecked
                                    // stays attached and still relabels each item.
                                    projectListView.ListView.ItemCheck -=
                                        new ItemCheckEventHandler(HandleProjectItemChecking);
                                    foreach (ListViewItem item in projectListView.ListView.Items)
                                    {
                                        string text = item.Text;
                                        if (text.IndexOf(NotLoadedSuffix) > 0 ||
                                            text.IndexOf(ToBeLoadedSuffix) > 0)
                                        {
                                            // Results other than OK and Cancel leave the other
                                            // items as they are and let this single check go
                                            // ahead.
                                            item.Checked = true;
                                        }
                                    }
                                    projectListView.ListView.ItemCheck +=
                                        new ItemCheckEventHandler(HandleProjectItemChecking);
                                }
                            }
                        }
                        finally
                        {
                            // Disposed in finally so the warning form is released on every path,
                            // including the early Cancel return.
                            if (warningForm != null)
                            {
                                warningForm.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after an item's check state has changed. It relabels newly checked deferred
        /// projects and then stores the current selection.
        /// </summary>
        private void HandleProjectItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e.Item != null)
            {
                if (e.Item.Checked)
                {
                    // Items that already carry ToBeLoadedSuffix are skipped, so the suffix is
                    // never appended twice.
                    if (e.Item.Text.IndexOf(ToBeLoadedSuffix) < 0)
                    {
                        TalreLio.CodeObjectModel.Reflection.IProject project =
                            e.Item.Tag as TalreLio.CodeObjectModel.Reflection.IProject;
                        if (project != null)
                        {
                            if (project.IsInDeferredState)
                            {
                                string text = e.Item.Text;
                                // The not-loaded marker is cut off before the new suffix is added.
                                // For example, a text of "Core" followed by NotLoadedSuffix
                                // becomes "Core" followed by ToBeLoadedSuffix.
                                if (text.IndexOf(NotLoadedSuffix) > 0)
                                {
                                    text = text.Substring(0, text.IndexOf(NotLoadedSuffix));
                                }
                                e.Item.Text = string.Concat(text, ToBeLoadedSuffix);
                            }
                        }
                    }
                }
            }
            // Runs for both checking and unchecking, so the stored selection always matches the
            // list.
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        // The value from SelectedLanguages() replaces the selected configuration's
                        // project selection.
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].SelectedProjects
                            .SelectedProjects = SelectedLanguages();
                    }
                }
            }
            UpdateButtonState();
        }

        /// <summary>
        /// ItemCheck is detached for the bulk change, so no deferred-project warning appears for
        /// each item. ItemChecked still fires for every item.
        /// </summary>
        private void HandleSelectAllClick(object sender, EventArgs e)
        {
            projectListView.ListView.ItemCheck -= new ItemCheckEventHandler(HandleProjectItemChecking);
            SetItemsChecked(true);
            projectListView.ListView.ItemCheck += new ItemCheckEventHandler(HandleProjectItemChecking);
        }

        /// <summary>
        /// Same detach and reattach as Select All, here for unchecking every item.
        /// </summary>
        private void HandleClearAllClick(object sender, EventArgs e)
        {
            projectListView.ListView.ItemCheck -= new ItemCheckEventHandler(HandleProjectItemChecking);
            SetItemsChecked(false);
            projectListView.ListView.ItemCheck += new ItemCheckEventHandler(HandleProjectItemChecking);
        }

        /// <summary>
        /// Closes the form when help is requested.
        /// </summary>
        private void HandleHelpRequested(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the save dialog for the selected configuration. On OK it either updates an
        /// existing configuration or adds a new one, then persists all configurations.
        /// </summary>
        private void HandleEditConfigurationClick(object sender, EventArgs e)
        {
            SaveHelpConfigurationForm saveForm =
                new SaveHelpConfigurationForm(configurations, formatComboBox.SelectedIndex);
            try
            {
                if (saveForm.ShowDialog(this) == DialogResult.OK)
                {
                    // Stays -1 unless an existing configuration has the same name as the one
                    // entered.
                    int index = -1;
                    if (configurations != null)
                    {
                        if (configurations._helpConfigurations != null)
                        {
                            for (int count =
                                configurations._helpConfigurations.
                                    Length, j = 0; j < count; j++)
                            {
                                // Names are compared without regard to case and with the invariant
                                // culture, so "Web" and "web" count as the same configuration.
                                if (
                                    string.Compare(
                                        saveForm.GetNewName(),
                                        configurations._helpConfigurations[j].Name, true,
                                        CultureInfo.InvariantCulture) ==
                                    0)
                                {
                                    index = j;
                                    break;
                                }
                            }
                        }
                    }
                    // When no name matched, the name is added to the combo box, the configuration
                    // is saved under that name, and the new last entry is selected.
                    if (index < 0)
                    {
                        formatComboBox.Items.Add(saveForm.GetNewName());
                        SaveConfiguration(saveForm.GetNewName());
                        formatComboBox.SelectedIndex = formatComboBox.Items.Count - 1;
                    }
                    else
                    {
                        // When a name matched, that configuration is edited in place and selected.
                        EditConfiguration(index);
                        formatComboBox.SelectedIndex = index;
                    }
                    // browseImageButton is first disabled, then enabled again only when there are
                    // two or more configurations. With one configuration it stays disabled; with
                    // three it is enabled.
                    if (formatComboBox.Items.Count > 0)
                    {
                        formatComboBox.Enabled = true;
                        browseImageButton.Enabled = false;
                    }
                    if (formatComboBox.Items.Count > 1)
                    {
                        browseImageButton.Enabled = true;
                    }
                    // The service is found through ServiceManager. If it is not registered, the
                    // changes stay only in memory.
                    TalreLio.Spelling.Services.SolutionPropertyService service =
                        (TalreLio.Spelling.Services.SolutionPropertyService)
                            TalreLio.Core.Services.ServiceManager.Services.GetService(
                                typeof(TalreLio.Spelling.Services.SolutionPropertyService));
                    if (service != null)
                    {
                        // Hands the whole configuration set to the service before asking it to
                        // save.
                        service.HelpConfigurations = configurations;
                        service.SaveProperties();
                    }
                }
            }
            finally
            {
                // Disposed in finally so the save dialog is released whether or not it was
                // confirmed.
                if (saveForm != null)
                {
                    saveForm.Dispose();
                }
            }
        }
        #endregion Event Handling
        #endregion Methods
    }
}
