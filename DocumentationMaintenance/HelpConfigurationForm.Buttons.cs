/*
 * Event handlers for the help configuration form's buttons: removing a help configuration,
 * browsing for output and image folders, and saving. Save validates the scope, language, tag,
 * image-folder and output-folder inputs in order and stops at the first failure, focusing the
 * offending control. After that it writes the output path into the selected entry of
 * `configurations._helpConfigurations`, persists the configurations through the solution property
 * service, loads any deferred projects, and closes the form with an OK result. The selected index
 * of `formatComboBox` is shared state: it picks which entry of `_helpConfigurations` the remove,
 * image-folder and save handlers read or write.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.Spelling.Services;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.Core.Utils;
using Infragistics.Win.Misc;

namespace DocumentationMaintenance
{
    internal partial class HelpConfigurationForm :
        Form
    {
        /// <summary>
        /// Removes the selected configuration only after the user confirms, then keeps the
        /// selection at the same position where possible. For example, removing index 2 of 3 leaves
        /// 2 items, so 2 is not below 2 and index 1 is selected. Removing index 0 of 3 selects the
        /// new index 0.
        /// </summary>
        private void OnRemoveClick(object sender, EventArgs e)
        {
            GrowlMessageService service = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
            if (service.AskQuestion(this, "Are you sure want to remove this help configuration?", Text))
            {
                int x = formatComboBox.SelectedIndex;
                // The combo item and the stored configuration are removed at the same index so the
                // two lists stay aligned.
                formatComboBox.Items.RemoveAt(x);
                RemoveConfiguration(x);
                // With nothing left, the combo and the image browse button are disabled and no
                // selection is made.
                if (formatComboBox.Items.Count <= 0)
                {
                    formatComboBox.Enabled = false;
                    browseImageButton.Enabled = false;
                    return;
                }
                if (x < formatComboBox.Items.Count)
                {
                    formatComboBox.SelectedIndex = x;
                    return;
                }
                formatComboBox.SelectedIndex = x - 1;
            }
        }

        /// <summary>
        /// Lets the user pick the output folder and writes the chosen path back into `nameTextBox`;
        /// cancelling leaves the text unchanged.
        /// </summary>
        private void OnGenerateClick(object sender, EventArgs e)
        {
            ISolution currentOpenSolution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            try
            {
                folderBrowserDialog1.Reset();
                folderBrowserDialog1.Description = "Please select output folder for generating help:";
                folderBrowserDialog1.ShowNewFolderButton = true;
                string text = nameTextBox.TextBox.Text;
                if (!string.IsNullOrEmpty(text))
                {
                    // A trailing backslash is appended to the current text before it seeds the
                    // dialog, so `C:\Docs` is passed as `C:\Docs\`.
                    if (text.Length > 0 &&
                        text[text.Length - 1] != '\\')
                    {
                        text += "\\";
                    }
                }
                folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;
                folderBrowserDialog1.SelectedPath = text;
                GenerationContext context = new GenerationContext();
                // While the modal folder dialog is open, this timer calls `context.OnTimerTick`
                // every 50 ms; it is disposed in the `finally` block whether or not the dialog was
                // confirmed.
                context.PollTimer = new Timer();
                try
                {
                    context.PollTimer.Tick += new EventHandler(context.OnTimerTick);
                    context.PollTimer.Interval = 50;
                    context.PollTimer.Start();
                    if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
                    {
                        nameTextBox.TextBox.Text = folderBrowserDialog1.SelectedPath;
                    }
                }
                finally
                {
                    if (context.PollTimer != null)
                    {
                        context.PollTimer.Dispose();
                    }
                }
            }
            finally
            {
                if (folderBrowserDialog1 != null)
                {
                    folderBrowserDialog1.Dispose();
                }
            }
        }

        /// <summary>
        /// Stores the image folder from `helpFileBox` as a path relative to the configurations, in
        /// the configuration selected in the combo. It does nothing when there are no
        /// configurations or when nothing is selected (index -1).
        /// </summary>
        private void SaveImageFolder(object sender, EventArgs e)
        {
            if (configurations != null)
            {
                if (configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        configurations._helpConfigurations[formatComboBox.SelectedIndex].ImageFolderPath = configurations.GetRelativePath(helpFileBox.TextBox.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a folder dialog that starts at the current image folder text and writes the chosen
        /// folder back only when the user confirms.
        /// </summary>
        private void OnImageBrowseClick(object sender, EventArgs e)
        {
            ISolution currentOpenSolution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            try
            {
                folderBrowserDialog1.Description = "Please select the folder with images:";
                folderBrowserDialog1.SelectedPath = helpFileBox.TextBox.Text;
                folderBrowserDialog1.ShowNewFolderButton = true;
                if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
                {
                    helpFileBox.TextBox.Text = folderBrowserDialog1.SelectedPath;
                }
            }
            finally
            {
                if (folderBrowserDialog1 != null)
                {
                    folderBrowserDialog1.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves only when the project list has at least one item. Each check below returns early
        /// after showing a message and focusing the offending control, so the first failing check
        /// wins and nothing is persisted.
        /// </summary>
        private void OnSaveClick(object sender, EventArgs e)
        {
            bool force = false;
            if (projectListView.ListView.Items.Count > 0 | force)
            {
                // Removes surrounding whitespace and any leading double quotes from both paths; a
                // trailing quote is left in place.
                nameTextBox.TextBox.Text = nameTextBox.TextBox.Text.Trim().TrimStart(new char[] { '\"' });
                helpFileBox.TextBox.Text = helpFileBox.TextBox.Text.Trim().TrimStart(new char[] { '\"' });
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                // At least one scope option (an access level, inherited members, or tags) must be
                // checked.
                if (!publicCheckBox.Checked &&
                    !internalCheckBox.Checked &&
                    !protectedCheckBox.Checked &&
                    !privateCheckBox.Checked &&
                    !inheritedCheckBox.Checked &&
                    !inheritedFromReferencesCheckBox.Checked &&
                    !enableTagsCheckBox.Checked)
                {
                    if (projectListView.ListView.Items.Count > 0)
                    {
                        messageService.ShowExclamation(this, scopeRequiredMessage, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                        publicCheckBox.Focus();
                        return;
                    }
                }
                // At least one of the three language check boxes must be checked.
                if (!csharpCheckBox.Checked &&
                    !allScopesCheck.Checked &&
                    !cppCheckBox.Checked)
                {
                    messageService.ShowExclamation(this, languageRequiredMessage, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                    csharpCheckBox.Focus();
                    return;
                }
                // Tags that are enabled need a non-blank tag list.
                if (enableTagsCheckBox.Checked)
                {
                    if (tagListTextBox.TextBox.Text.Trim().Length == 0)
                    {
                        if (projectListView.ListView.Items.Count > 0)
                        {
                            messageService.ShowExclamation(this, tagsRequiredMessage, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                            tagListTextBox.TextBox.Focus();
                            return;
                        }
                    }
                }
                // An image folder is optional, but when one is given it must already exist; it is
                // never created here.
                if (helpFileBox.TextBox.Text.Trim().Length > 0)
                {
                    if (!Directory.Exists(helpFileBox.TextBox.Text))
                    {
                        if (projectListView.ListView.Items.Count > 0)
                        {
                            messageService.ShowExclamation(this, invalidImageFolderMessage, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                            helpFileBox.TextBox.Focus();
                            return;
                        }
                    }
                }
                string temp_OutputPath = nameTextBox.TextBox.Text;
                try
                {
                    // A relative output path is resolved through the configurations to an absolute
                    // one. A failure there shows the exception message and aborts the save.
                    if (!Path.IsPathRooted(temp_OutputPath) && configurations != null)
                    {
                        temp_OutputPath = configurations.GetAbsolutePath(temp_OutputPath);
                    }
                }
                catch (Exception ex)
                {
                    messageService.ShowExclamation(this, ex.Message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                    return;
                }
                // A missing output folder is created here. Existence is checked again after
                // `CreateDirectory`, and an error in creation is reported with the path that
                // failed.
                if (!Directory.Exists(temp_OutputPath))
                {
                    try
                    {
                        DirectoryInfo directoryInfo = Directory.CreateDirectory(temp_OutputPath);
                        if (!Directory.Exists(temp_OutputPath))
                        {
                            messageService.ShowExclamation(this, invalidOutputFolderMessage, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                            nameTextBox.TextBox.Focus();
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        messageService.ShowExclamation(this, "Cannot create directory \"" + temp_OutputPath + "\"", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                        nameTextBox.TextBox.Focus();
                        return;
                    }
                }

                // A true result from either format-option check ends the save; the second check
                // runs only when the first returns false.
                if (ValidateHelpFormatOptions(autoStartCheckBox) || ValidateHelpFormatOptions(msHelpViewerCheckBox))
                {
                    return;
                }

                // The selected configuration stores the output path relative to the configurations
                // when it was typed as rooted, and as typed otherwise. `temp_OutputPath` keeps the
                // absolute form for the folder work below.
                if (configurations != null && configurations._helpConfigurations != null)
                {
                    if (formatComboBox.SelectedIndex >= 0)
                    {
                        HelpConfiguration helpConfiguration = configurations._helpConfigurations[formatComboBox.SelectedIndex];
                        if (Path.IsPathRooted(nameTextBox.TextBox.Text))
                        {
                            helpConfiguration.OutputPath = configurations.GetRelativePath(nameTextBox.TextBox.Text);
                        }
                        else
                        {
                            helpConfiguration.OutputPath = nameTextBox.TextBox.Text;
                        }
                    }
                }

                string[] checkedItems = SelectedLanguages();
                SolutionPropertyService solutionProperties = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
                // When the solution property service is available, the edited configurations are
                // handed to it and saved, and the help builder's intermediates are then cleaned.
                // Without that service, neither step runs.
                if (solutionProperties != null)
                {
                    solutionProperties.HelpConfigurations = configurations;
                    solutionProperties.SaveProperties();
                    HelpDocumentationBuilder helpDocumentationBuilder = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
                    if (helpDocumentationBuilder != null)
                    {
                        helpDocumentationBuilder.CleanIntermediates();
                    }
                }

                string outputFolder = temp_OutputPath;
                if (!Directory.Exists(outputFolder))
                {
                    Directory.CreateDirectory(outputFolder);
                }
                // Deferred projects are loaded before the suffix is stripped and the form closes.
                EnsureProjectsLoaded();
                foreach (ListViewItem listViewItem in projectListView.ListView.Items)
                {
                    // The suffix is removed only when it follows some text (index above 0). For
                    // example, `Core` followed by the suffix becomes `Core`.
                    int suffixIndex = listViewItem.Text.IndexOf(NotLoadedSuffix);
                    if (suffixIndex > 0)
                    {
                        listViewItem.Text = listViewItem.Text.Substring(0, suffixIndex);
                    }
                }
                // Setting `DialogResult` to OK before `Close` is what tells the caller that the
                // save succeeded.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Looks up a project hierarchy by unique name through the Visual Studio solution service.
        /// It returns null when that service cannot be obtained; otherwise it returns whatever
        /// `GetProjectOfUniqueName` sets in its out parameter.
        /// </summary>
        private static IVsHierarchy FindHierarchy(string uniqueName)
        {
            IVsHierarchy hierarchy = null;
            IVsSolution solutionService = (IVsSolution)((IPackageService)ServiceManager.Services.GetService(typeof(IPackageService))).GetService(typeof(SVsSolution));
            if (solutionService != null)
            {
                int r = solutionService.GetProjectOfUniqueName(uniqueName, out hierarchy);
            }
            return hierarchy;
        }

        /// <summary>
        /// Collects the hierarchies of every listed project that is still in a deferred state and
        /// hands them to the loading helper in one batch. Items whose `Tag` is not an `IProject`,
        /// and projects whose hierarchy cannot be found, are skipped.
        /// </summary>
        private void EnsureProjectsLoaded()
        {
            List<IVsHierarchy> nodesToLoad = new List<IVsHierarchy>();
            if (projectListView.ListView.Items != null)
            {
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                foreach (ListViewItem listViewItem in projectListView.ListView.Items)
                {
                    IProject project = listViewItem.Tag as IProject;
                    if (project != null)
                    {
                        if (project.IsInDeferredState)
                        {
                            IVsHierarchy hierarchy = FindHierarchy(project.UniqueName);
                            if (hierarchy != null)
                            {
                                nodesToLoad.Add(hierarchy);
                            }
                        }
                    }
                }
            }

            if (nodesToLoad != null)
            {
                // The helper is called only when at least one deferred project was found.
                if (nodesToLoad.Count > 0)
                {
                    LSLUtility.EnsureProjectsAreLoadedHelper(nodesToLoad);
                }
            }
        }

        /// <summary>
        /// Enables `addScopeButton` only when there is at least one project, the output path text
        /// is non-empty, and at least one output format (HTML help, auto start, help viewer or
        /// website) is checked.
        /// </summary>
        private void UpdateButtonState()
        {
            bool isButton = projectListView.ListView.Items.Count > 0;
            UltraButton button = addScopeButton;
            button.Enabled = isButton && nameTextBox.TextBox.Text.Length > 0 &&
                (htmlHelpCheckBox.Checked ||
                autoStartCheckBox.Checked ||
                msHelpViewerCheckBox.Checked ||
                websiteCheckBox.Checked);
        }
    }
}
