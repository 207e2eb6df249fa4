/*
 * Fills the form's project list from the open solution, checks or unchecks its items, marks the
 * projects named by a help configuration, and adds, edits, removes and lists help configurations
 * from the form's controls. LoadProjects builds each item's text and image key.
 * CheckProjectsByName later strips the not-loaded or to-be-loaded suffix from that text before
 * comparing names. SaveConfiguration and EditConfiguration read the same controls into the same
 * argument list. ValidateHelpFormatOptions keeps MS Help Viewer out of a configuration that also
 * has HTML Help or website output by warning and unchecking the box just ticked.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Platform;
using TalreLio.Spelling.Services;
using System.IO;
using TalreLio.GhostDoc.Gui;
using Microsoft.Win32;
using System.Globalization;

namespace DocumentationMaintenance
{
    
    
    internal partial class HelpConfigurationForm : Form
    {
        /// <summary>
        /// Rebuilds the list with one item per project in solution order. Projects in deferred
        /// state get NotLoadedSuffix and start unchecked; the others start checked.
        /// </summary>
        private void LoadProjects()
        {
            this.SuspendLayout();
            this.projectListView.ListView.Items.Clear();
            // The ItemChecked handler is detached so that clearing and adding checked items does
            // not run HandleProjectItemChecked; the finally block reattaches it even if loading
            // throws.
            this.projectListView.ListView.ItemChecked -= new ItemCheckedEventHandler(this.HandleProjectItemChecked);
            string text;
            try
            {
                // With no open solution or a null project list, the list is left empty.
                ISolution solution = ((IProjectService)(ServiceManager.Services.GetService(typeof(IProjectService)))).CurrentOpenSolution;
                if ((solution != null))
                {
                    ProjectListDictionary projects = solution.Projects;
                    if ((projects != null))
                    {
                        int projectsCount = projects.Count;
                        for (int i = 0; (i < projectsCount); i = (i + 1))
                        {
                            IProject proj = projects[i];
                            string projectFileName = proj.FileName;
                            // The extension doubles as the image key. C# and VB get fixed
                            // upper-case keys and VBA uses its own file extension upper-cased; any
                            // other language keeps an empty key and falls through to the plain
                            // item below.
                            string projectExtention = string.Empty;
                            if ((proj.Language == ProjectLanguage.CSharp))
                            {
                                projectExtention = ".CSPROJ";
                            }
                            else
                            {
                                if ((proj.Language == ProjectLanguage.VisualBasic))
                                {
                                    projectExtention = ".VBPROJ";
                                }
                                else
                                {
                                    if ((proj.Language == ProjectLanguage.VisualBasicForApplications))
                                    {
                                        projectExtention = Path.GetExtension(proj.FileName).ToUpper();
                                    }
                                }
                            }
                            // Each extension's icon is added once, so all projects of one kind
                            // share an image; a failed icon extraction is only logged and the loop
                            // goes on with the next steps.
                            try
                            {
                                if ((this.projectListView.ListView.LargeImageList != null))
                                {
                                    if (!this.projectListView.ListView.LargeImageList.Images.ContainsKey(projectExtention))
                                    {
                                        this.projectListView.ListView.LargeImageList.Images.Add(projectExtention, Icon.ExtractAssociatedIcon(projectFileName));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ((IHandledExceptionService)(ServiceManager.Services.GetService(typeof(IHandledExceptionService)))).LogExceptionHandler(ex);
                            }
                            text = proj.Name;
                            // If any two projects share a name, every item shows UniqueName
                            // instead of Name.
                            if (solution.HasProjectNameDuplicates())
                            {
                                text = proj.UniqueName;
                            }
                            if (proj.IsInDeferredState)
                            {
                                // For example, an unloaded project named Core is shown as Core
                                // followed by NotLoadedSuffix.
                                text = (text + NotLoadedSuffix);
                            }
                            if (((projectExtention != null) 
                                        && (projectFileName != null)))
                            {
                                // An image key is used only when it is non-empty and the project
                                // file exists on disk, or when the project is deferred and so
                                // skips the file check.
                                if (((projectExtention.Length > 0) 
                                            && ((System.IO.File.Exists(projectFileName) == true) 
                                                || proj.IsInDeferredState)))
                                {
                                    ListViewItem item = new ListViewItem(new string[] {
                    text}, projectExtention);
                                    item.Checked = (proj.IsInDeferredState == false);
                                    item.Tag = proj;
                                    ListViewItem listViewItem = this.projectListView.ListView.Items.Add(item);
                                    // The continue skips the plain item below, so a project is
                                    // never added twice.
                                    continue;
                                }
                            }
                            // Fallback item with no image key, used for unknown languages or
                            // missing project files.
                            ListViewItem unknownItem = new ListViewItem(text);
                            unknownItem.Checked = (proj.IsInDeferredState == false);
                            unknownItem.Tag = proj;
                            ListViewItem listViewItem1 = this.projectListView.ListView.Items.Add(unknownItem);
                        }
                    }
                }
            }
            finally
            {
                this.projectListView.ListView.ItemChecked += new ItemCheckedEventHandler(this.HandleProjectItemChecked);
                this.ResumeLayout(false);
            }
        }
        
        /// <summary>
        /// Sets every item to the same state. The ItemChecked handler stays attached here, so each
        /// change still goes through the form's checked-item handling.
        /// </summary>
        private void SetItemsChecked(bool value)
        {
            IEnumerator enumerator = this.projectListView.ListView.Items.GetEnumerator();
            try
            {
                for (; enumerator.MoveNext(); )
                {
                    ((ListViewItem)(enumerator.Current)).Checked = value;
                }
            }
            finally
            {
                // The enumerator is disposed if it supports IDisposable, as a foreach would do.
                IDisposable disposableEnum = (enumerator as IDisposable);
                if ((disposableEnum != null))
                {
                    disposableEnum.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Returns true only when the v4.0 policy key exists under HKEY_LOCAL_MACHINE; OpenSubKey
        /// gives null for a missing key.
        /// </summary>
        private System.Boolean IsDotNet4PolicyInstalled()
        {
            if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework\\Policy\\v4.0") != null)
                return true;
            return false;
        }
  
        /// <summary>
        /// Adds a configuration named from the form with a fixed false, true and empty string in
        /// the same positions that EditConfiguration uses, then makes the new entry active.
        /// </summary>
        private void SaveConfiguration(string nameAfter)
        {
            // Argument order must match Add exactly and stay identical to the list in
            // EditConfiguration. A checked chmCheck selects MemberName naming, otherwise
            // GUID.
            this.configurations.Add(nameAfter, this.nameTextBox.TextBox.Text, false, this.helpFileBox.TextBox.Text, this.themeComboBox.Text, this.htmlHelpCheckBox.Checked, this.msHelpViewerCheckBox.Checked, this.autoStartCheckBox.Checked, this.websiteCheckBox.Checked, (this.chmCheck.Checked ? HelpFileNamingMethod.MemberName : HelpFileNamingMethod.GUID), this.publicCheckBox.Checked, this.internalCheckBox.Checked, this.protectedCheckBox.Checked, this.privateCheckBox.Checked, this.inheritedCheckBox.Checked, this.inheritedFromReferencesCheckBox.Checked, this.enableTagsCheckBox.Checked, this.tagListTextBox.TextBox.Text, this.autoGeneratedDocsComboBox.Text, this.codePageComboBox.Text, this.headerTextBox.TextBox.Text, this.footerTextBox.TextBox.Text, this.SelectedLanguages(), true, string.Empty, this.csharpCheckBox.Checked, this.allScopesCheck.Checked, this.cppCheckBox.Checked);
            // Takes the last slot of _helpConfigurations as the new entry; with four entries after
            // Add, ActiveConfiguration becomes 3.
            this.configurations.ActiveConfiguration = (this.configurations._helpConfigurations.Length - 1);
        }
        
        /// <summary>
        /// Overwrites the configuration at selectedIndex with the current control values and leaves
        /// ActiveConfiguration unchanged.
        /// </summary>
        private void EditConfiguration(int selectedIndex)
        {
            this.configurations.Edit(selectedIndex, this.nameTextBox.TextBox.Text, false, this.helpFileBox.TextBox.Text, this.themeComboBox.Text, this.htmlHelpCheckBox.Checked, this.msHelpViewerCheckBox.Checked, this.autoStartCheckBox.Checked, this.websiteCheckBox.Checked, (this.chmCheck.Checked ? HelpFileNamingMethod.MemberName : HelpFileNamingMethod.GUID), this.publicCheckBox.Checked, this.internalCheckBox.Checked, this.protectedCheckBox.Checked, this.privateCheckBox.Checked, this.inheritedCheckBox.Checked, this.inheritedFromReferencesCheckBox.Checked, this.enableTagsCheckBox.Checked, this.tagListTextBox.TextBox.Text, this.autoGeneratedDocsComboBox.Text, this.codePageComboBox.Text, this.headerTextBox.TextBox.Text, this.footerTextBox.TextBox.Text, this.SelectedLanguages(), true, string.Empty, this.csharpCheckBox.Checked, this.allScopesCheck.Checked, this.cppCheckBox.Checked);
        }
        
        /// <summary>
        /// Removes by index only; ActiveConfiguration is not adjusted here.
        /// </summary>
        private void RemoveConfiguration(int selectedIndex)
        {
            this.configurations.Remove(selectedIndex);
        }
          
        
        /// <summary>
        /// A null array leaves every check as it is. Otherwise all items are unchecked and then
        /// each item whose text matches a name is checked again, so an empty array unchecks
        /// everything. Names are compared by case-sensitive string equality, and a repeated name
        /// only re-checks the same item.
        /// </summary>
        private void CheckProjectsByName(string[] enabledProjects)
        {
            if ((enabledProjects != null))
            {
                // now show the projects which are enabled for this help config
                this.SetItemsChecked(false);
                foreach (string projName in enabledProjects)
                {
                    IEnumerator enumerator = this.projectListView.ListView.Items.GetEnumerator();
                    try
                    {
                        for (; enumerator.MoveNext(); )
                        {
                            ListViewItem item = ((ListViewItem)(enumerator.Current));
                            string itemText = item.Text;
                            // The test is greater than zero, so a suffix at position 0 is not
                            // stripped. The not-loaded suffix is tried first. For example, Core
                            // plus NotLoadedSuffix becomes Core before the comparison.
                            if (itemText.IndexOf(NotLoadedSuffix) > 0)
                            {
                                itemText = itemText.Substring(0, itemText.IndexOf(NotLoadedSuffix));
                            }
                            else
                            {
                                if (itemText.IndexOf(ToBeLoadedSuffix) > 0)
                                {
                                    itemText = itemText.Substring(0, itemText.IndexOf(ToBeLoadedSuffix));
                                }
                            }
                            if ((itemText.Equals(projName)))
                            {
                                item.Checked = true;
                                IProject projectOfItem = (item.Tag as IProject);
                                if ((projectOfItem != null))
                                {
                                    if ((projectOfItem.IsInDeferredState == true))
                                    {
                                        // A matched deferred project is relabelled, for example to
                                        // Core plus ToBeLoadedSuffix, so the list shows it will be
                                        // loaded.
                                        item.Text = (itemText + ToBeLoadedSuffix);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposableEnum = (enumerator as IDisposable);
                        if ((disposableEnum != null))
                        {
                            disposableEnum.Dispose();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Appends configuration names in array order so each combo index equals the configuration
        /// index, then selects ActiveConfiguration. Existing combo items are not cleared first. If
        /// the configurations or their array are null, the combo is left unchanged.
        /// </summary>
        private void LoadConfigurations()
        {
            if ((this.configurations != null))
            {
                if ((this.configurations._helpConfigurations != null))
                {
                    foreach (HelpConfiguration hc in this.configurations._helpConfigurations)
                    {
                        int itemIndex = this.formatComboBox.Items.Add(hc.Name);
                    }
                    this.formatComboBox.SelectedIndex = this.configurations.ActiveConfiguration;
                    this.formatComboBox.Enabled = true;
                }
            }
        }
   
        /// <summary>
        /// Returns true when it rejected the box just checked and false otherwise, including when
        /// the box is unchecked. Boxes are matched by their Name strings, so renaming a designer
        /// control changes which branch applies.
        /// </summary>
        private System.Boolean ValidateHelpFormatOptions(System.Windows.Forms.CheckBox ctrl)
        {
            if (ctrl.Checked == false)
            {
                return false;
            }
            bool allow = false;
            string saveformat = null;
            if ((ctrl.Checked == true))
            {
                // Ticking MS Help Viewer while HTML Help or website output is already on gets
                // refused.
                if (ctrl.Name.Equals("HelpFileFormatMSHelpViewerCheckBox"))
                {
                    if (((this.htmlHelpCheckBox.Checked == true) 
                                || (this.websiteCheckBox.Checked == true)))
                    {
                        saveformat = "MS Help Viewer";
                        allow = true;
                    }
                }
            }
            if ((ctrl.Checked == true))
            {
                // Ticking HTML Help or website while MS Help Viewer is already on gets refused in
                // the same way.
                if (ctrl.Name.Equals("HelpFileFormatHtmlHelpCheckBox") || ctrl.Name.Equals("HelpFileFormatWebsiteCheckBox"))
                {
                    if ((this.msHelpViewerCheckBox.Checked == true))
                    {
                        if ((this.msHelpViewerCheckBox.Checked == true))
                        {
                            saveformat = "MS Help Viewer";
                        }
                        allow = true;
                    }
                }
            }
            if ((allow == true && saveformat != null))
            {
                // warn user
                ((IMessageService)(ServiceManager.Services.GetService(typeof(IMessageService)))).ShowExclamation(this, string.Format(CultureInfo.InvariantCulture, FormatRequiresSeparateConfigMessage, new object[] {
                                saveformat}), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                if (ctrl.Name.Equals("HelpFileFormatHtmlHelpCheckBox"))
                {
                    // The box's own CheckedChanged handler is detached while it is unchecked here,
                    // so the handler does not run again for this change. It is then reattached.
                    this.htmlHelpCheckBox.CheckedChanged -= new System.EventHandler(this.OnHtmlHelpChanged);
                    ctrl.Checked = false;
                    this.htmlHelpCheckBox.CheckedChanged += new System.EventHandler(this.OnHtmlHelpChanged);
                }
                else
                {
                    if (ctrl.Name.Equals("HelpFileFormatMSHelpViewerCheckBox"))
                    {
                        this.msHelpViewerCheckBox.CheckedChanged -= new System.EventHandler(this.HandleMSHelpViewerChanged);
                        ctrl.Checked = false;
                        this.msHelpViewerCheckBox.CheckedChanged += new System.EventHandler(this.HandleMSHelpViewerChanged);
                    }
                    else
                    {
                        if (ctrl.Name.Equals("HelpFileFormatWebsiteCheckBox"))
                        {
                            this.websiteCheckBox.CheckedChanged -= new System.EventHandler(this.HandleWebsiteChanged);
                            ctrl.Checked = false;
                            this.websiteCheckBox.CheckedChanged += new System.EventHandler(this.HandleWebsiteChanged);
                        }
                    }
                }
                // True tells the caller that the check was undone after the warning.
                return true;
            }
            return false;
        }
    }
}
