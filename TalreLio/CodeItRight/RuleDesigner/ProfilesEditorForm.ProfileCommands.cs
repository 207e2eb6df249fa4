/*
 * Runs the profile and rule commands of the rule designer's toolbar and menus: create, open, save,
 * save-as, merge, export, publish, and the rule and tree commands. OnToolClick is the single entry
 * point; it maps a tool key to one of the private methods and passes any exception to the
 * handled-exception service. Most profile commands first call ConfirmPendingRuleChanges and
 * CanCloseProfile so that unsaved rule edits are resolved before the current profile changes. They
 * then show a modal dialog and act on profileService only when the user confirms. The shared
 * Modified flag records whether the current profile has changes not yet written.
 */
#pragma warning disable 1591

namespace TalreLio.CodeItRight.RuleDesigner
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;

    using Holders;

    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinDataSource;
    using Infragistics.Win.UltraWinGrid;
    using Infragistics.Win.UltraWinToolbars;

    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.RuleDesigner.Wizards;
    using TalreLio.CodeItRight.RulesEngine;
    using TalreLio.CodeItRight.RulesEngine.Services;
    using TalreLio.CodeItRight.Sdk.Core;
    using TalreLio.CodeItRight.Sdk.Core.Collections;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;

    public sealed partial class ProfilesEditorForm : Form
    {
        #region private methods

        /// <summary>
        /// Dispatches on the tool's Key string, so a tool whose key matches no case does nothing.
        /// The open and save commands accept both the menu key and the drop-down key. The edit keys
        /// call PerformClick on the form's buttons so that the buttons' own click handlers run.
        /// Exceptions from any command that reach this handler are reported through the
        /// handled-exception service instead of escaping the toolbar event.
        /// </summary>
        void OnToolClick(object sender, ToolClickEventArgs e)
        {
            try
            {
                string toolKey;
                if ((toolKey = e.Tool.Key) != null)
                {
                    switch (toolKey)
                    {
                        case "mi_Profile_New":
                            NewProfile();
                            break;
                        case "mi_Profile_Open":
                        case "ddmi_Profile_Open":
                            OpenProfile();
                            break;
                        case "mi_Profile_Save":
                        case "ddmi_Profile_Save":
                            SaveProfile();
                            break;
                        case "mi_Profile_Save_As":
                            EditProfile();
                            break;
                        case "mi_Profile_Export":
                            ExportProfileTemplate();
                            break;
                        case "mi_Profile_Merge":
                            MergeProfiles();
                            break;
                        case "mi_Profile_Publish":
                            PublishProfiles();
                            break;
                        case "mi_Rule_Add":
                            AddRule();
                            break;
                        case "mi_Rule_Delete":
                            ConfirmDeleteRule();
                            break;
                        case "mi_Rule_Copy":
                            ReclassifyRule();
                            break;
                        case "mi_Edit_Edit":
                            addRuleButton.PerformClick();
                            break;
                        case "mi_Edit_Save":
                            deleteRuleButton.PerformClick();
                            break;
                        case "mi_Edit_Cancel":
                            cancelButton.PerformClick();
                            break;
                        case "mi_TreeContextMenu_CheckAll":
                            ExpandAllNodes();
                            break;
                        case "mi_TreeContextMenu_UncheckAll":
                            CollapseAllNodes();
                            break;
                        case "mi_TreeContextMenu_CollapseAll":
                            SelectFirstChildNode();
                            break;
                        case "mi_TreeContextMenu_ExpandAll":
                            RefreshSelectedNode();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The service is resolved at the moment of failure from the global ServiceManager
                // rather than held in a field.
                var exceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;

                exceptionService.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Unlike most commands here, this method has no try block of its own, so its exceptions go
        /// to OnToolClick's catch. It returns early if either check fails, and it does not read the
        /// merge dialog's result.
        /// </summary>
        void MergeProfiles()
        {
            if(!CanCloseProfile() || !ConfirmPendingRuleChanges())
            {
                return;
            }
            using (var mergeForm = new MergeProfilesForm(profileService.CurrentProfile.DisplayName))
            {
                var result = mergeForm.ShowDialog(this);
            }
            // The current profile is looked up again by its index and reselected by display name
            // after the dialog closes, whether or not the user merged. This reloads any changes
            // the merge wrote, and the profile is then treated as unmodified.
            var profile = profileService.Profiles[profileService.CurrentProfileIndex];
            profileService.SetCurrentProfile(profile.DisplayName);

            Modified = false;
        }

        /// <summary>
        /// Writes the enabled rules of the current profile to an XML file chosen by the user,
        /// transformed with the installed template stylesheet, and then offers to open it.
        /// </summary>
        void ExportProfileTemplate()
        {
            try
            {
                using (var saveDialog = new SaveFileDialog())
                {
                    var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;

                    // Suggested name, for example a profile named Default gives
                    // Default_Template.xml.
                    string fileName = profileService.CurrentProfile.DisplayName + "_Template.xml";

                    saveDialog.OverwritePrompt = true;
                    saveDialog.Filter = "Xml Files (*.xml) | *.xml";
                    // AddExtension is off, so the name the user types is used exactly as entered.
                    saveDialog.AddExtension = false;
                    saveDialog.FileName = fileName;

                    // The dialog starts in the open solution's folder only when a solution is
                    // open, its location is set, and that folder exists. Otherwise the dialog uses
                    // its own default.
                    if (projectService.CurrentOpenSolution != null)
                    {
                        if(projectService.CurrentOpenSolution.Location != null)
                        {
                            if (Directory.Exists(Path.GetFullPath(projectService.CurrentOpenSolution.Location)))
                            {
                                saveDialog.InitialDirectory = Path.GetFullPath(projectService.CurrentOpenSolution.Location);
                            }
                        }
                    }

                    // RestoreDirectory puts the process's working directory back after the dialog
                    // browses elsewhere.
                    saveDialog.RestoreDirectory = true;

                    var result = saveDialog.ShowDialog(this);
                    if (result == DialogResult.OK)
                    {
                        fileName = saveDialog.FileName;

                        // Only rules whose Status is ActiveStatus.Enabled go into the template.
                        // Disabled rules are left out, and the collection's capacity starts at the
                        // full rule count.
                        var enabledRules = new RulesCollection(rules.Count);
                        for (int i = 0; i < rules.Count; i++)
                        {
                            if (rules[i].Status == ActiveStatus.Enabled)
                            {
                                enabledRules.Add(rules[i]);
                            }
                        }

                        if(enabledRules != null)
                        {
                            // The stylesheet is expected at <install
                            // path>\Xsl\CodeItRightProfileTemplate.xsl.
                            var xslPath = Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath, "Xsl"), "CodeItRightProfileTemplate.xsl");

                            enabledRules.ExportProfileToXml(fileName, profileService.CurrentProfile.DisplayName, xslPath);

                            var messageService = ServiceManager.Services.GetService(typeof(IMessageService)) as IMessageService;
                            if (messageService.AskQuestion(this, string.Format(CultureInfo.CurrentCulture, TemplateSavedPrompt, fileName), ProfileTemplateCaption))
                            {
                                try
                                {
                                    // First tries Internet Explorer with the file path as its
                                    // argument. If that fails, the error is only logged and the
                                    // file is handed to the shell, which opens it with the program
                                    // associated with .xml.
                                    Process.Start("IExplore.exe", fileName);
                                }
                                catch (Exception startException)
                                {
                                    var exceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                                    exceptionService.LogExceptionHandler(startException);
                                    try
                                    {
                                        var startInfo = new ProcessStartInfo();
                                        startInfo.UseShellExecute = true;
                                        startInfo.FileName = fileName;
                                        startInfo.WindowStyle = ProcessWindowStyle.Normal;
                                        Process.Start(startInfo);
                                    }
                                    catch (Exception shellException)
                                    {
                                        // A failure of the shell fallback is logged and not shown,
                                        // so the export itself still counts as done.
                                        exceptionService.LogExceptionHandler(shellException);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var exceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                exceptionService.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Creates a profile from the details dialog, using DefaultProfileName as the suggested
        /// name and the base profile index the user picked.
        /// </summary>
        void NewProfile()
        {
            try
            {
                if(!ConfirmPendingRuleChanges())
                {
                    return;
                }

                if (!CanCloseProfile())
                {
                    return;
                }

                using (var detailsForm = new ProfileDetailsForm(null, this.Icon, DefaultProfileName))
                {
                    if (DialogResult.OK == detailsForm.ShowDialog(this))
                    {
                        var profile = 
                            profileService.CreateNewOrUpdateProfile(detailsForm.ProfileName, 
							                                        detailsForm.Description, 
							                                        detailsForm.Author, 
							                                        detailsForm.BaseProfileIndex);
                        
                        // The new profile is marked modified, so that it still has to be saved
                        // before closing.
                        Modified = true;
                    }
                }
            }
            catch (Exception e)
            {
                var exceptionService = ServiceManager.Services.GetService(typeof (IHandledExceptionService)) as IHandledExceptionService;
                exceptionService.HandledExceptionHandler(e);
            }
        }

        /// <summary>
        /// Switches to the profile chosen in OpenProfileForm.
        /// </summary>
        void OpenProfile()
        {
            try
            {
                if (!ConfirmPendingRuleChanges())
                {
                    return;
                }

                if (!CanCloseProfile())
                {
                    return;
                }

                using (var openForm = new OpenProfileForm(false))
                {
                    if(DialogResult.OK == openForm.ShowDialog(this))
                    {
                        // Choosing the profile that is already current does nothing, so its
                        // Modified state and unsaved edits are kept. Any other choice is
                        // reselected by display name and starts unmodified.
                        if (openForm.SelectedProfileIndex != profileService.CurrentProfileIndex)
                        {
                            var profile = profileService.Profiles[openForm.SelectedProfileIndex];
                            profileService.SetCurrentProfile(profile.DisplayName);

                            Modified = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var exceptionService = ServiceManager.Services.GetService(typeof (IHandledExceptionService)) as IHandledExceptionService;
                exceptionService.HandledExceptionHandler(e);
            }
        }

        /// <summary>
        /// Publishes profiles and their rules, references, rule updates and shared dictionary to
        /// the shared location chosen through PublishWizard.
        /// </summary>
        void PublishProfiles()
        {
            try
            {
                if(!ConfirmPendingRuleChanges())
                {
                    return;
                }

                if (!CanCloseProfile())
                {
                    return;
                }
                // The shared folder check runs only under VSIX and for administrators. It tries
                // the per-user SharedFolder registry value, then the global one, and asks the user
                // only when neither names an existing directory. Cancelling that dialog stops the
                // publish. The folder the user enters is stored with SetStringRegistryValue.
                if (TalreLio.Core.Constants.IsVSIX)
                {
                    if (TalreLio.Core.Constants.Property.IsAdmin())
                    {
                        string sharedFolder = RegistryAccess.GetStringRegistryValue("SharedFolder", String.Empty);

                        if ((String.IsNullOrEmpty(sharedFolder))
                            ||
                            (Directory.Exists(sharedFolder) == false))
                        {
                            sharedFolder = RegistryAccess.GetGlobalStringRegistryValue("SharedFolder", String.Empty);

                            if ((String.IsNullOrEmpty(sharedFolder))
                                ||
                                (Directory.Exists(sharedFolder) == false))
                            {
                                using (var sharedFolderForm = new SharedFolderForm())
                                {
                                    if (sharedFolderForm.ShowDialog(this) == DialogResult.OK)
                                    {
                                        RegistryAccess.SetStringRegistryValue("SharedFolder", sharedFolderForm.SharedFolder);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                using (var publishWizard = new PublishWizard(profileService.CurrentProfile))
                {
                    if(DialogResult.OK == publishWizard.ShowDialog(this))
                    {
                        // A null result from GetProfiles means there is nothing to publish, so the
                        // method ends silently.
                        RulesProfile[] profiles = publishWizard.GetProfiles();
                                                                                   
                        if( profiles != null)
                        {
                            UnhandledExceptionManager.LogHandler("Publish profiles and rules...");

                            try
                            {
                                // Publishing runs in this order: profiles, profile references,
                                // rule updates (only when the wizard returns any), then the shared
                                // dictionary. A failure at any step skips the steps after it and
                                // the success message.
                                profileService.PublishProfiles(profiles);
                                PublishProfileReferences(profiles);
                                RuleUpdateInfo[] arrRuleUpdateInfo = publishWizard.GetUpdates();

                                if (arrRuleUpdateInfo != null)
                                {
                                    PublishRuleUpdates(arrRuleUpdateInfo);
                                }
                                PublishSharedDictionary();
                                DialogResult result = MessageBox.Show(this, PublishSuccessMessage, PublishCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                UnhandledExceptionManager.LogHandler("Publish profiles and rules complete.");
                            }
                            catch (Exception e)
                            {
                                // Failures during publishing are shown to the user as "Unable to
                                // publish" with the exception message, using the form's Text as
                                // the caption. They are not passed to the exception service.
                                DialogResult errorResult = MessageBox.Show(this, 
							                                               string.Format(CultureInfo.CurrentCulture, "Unable to publish: {0}", e.Message), 
							                                               Text, 
							                                               MessageBoxButtons.OK, 
							                                               MessageBoxIcon.Stop);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var exceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                exceptionService.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// ConfirmPendingRuleChanges runs outside the try block, so any exception from it goes to
        /// OnToolClick's handler.
        /// </summary>
        void SaveProfile()
        {
            if(!ConfirmPendingRuleChanges())
            {
                return;
            }

            try
            {
                var profile = profileService.CurrentProfile;
                // With no current profile nothing is saved and Modified is left as it was.
                if (profile != null)
                {
                    // Modified is cleared only when ConfirmProfileSave reports that the profile
                    // was saved. If the user declines or the save fails, the flag stays set.
                    var saved = ConfirmProfileSave();
                    if(!saved)
                    {
                        return;
                    }
                    Modified = false;
                }
            }
            catch(Exception e)
            {
                var exceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                exceptionService.HandledExceptionHandler(e);
            }
        }

        /// <summary>
        /// Serves the save-as command: it opens the details dialog on the current profile and sends
        /// the edited name, description and author to profileService together with the current
        /// Rules.
        /// </summary>
        void EditProfile()
        {
            if (!ConfirmPendingRuleChanges())
            {
                return;
            }

            try
            {
                using (var detailsForm = new ProfileDetailsForm(profileService.CurrentProfile, this.Icon))
                {
                    if (DialogResult.OK == detailsForm.ShowDialog(this))
                    {
                        // Unlike NewProfile, this call passes the rule set instead of a base
                        // profile index, so the edited profile takes the rules currently shown in
                        // the designer.
                        var profile = 
                            profileService.CreateNewOrUpdateProfile(detailsForm.ProfileName, 
							                                        detailsForm.Description, 
							                                        detailsForm.Author,
							                                        Rules);

                        Modified = false;
                    }
                }
            }
            catch (Exception e)
            {
                var exceptionService = ServiceManager.Services.GetService(typeof (IHandledExceptionService)) as IHandledExceptionService;
                exceptionService.HandledExceptionHandler(e);
            }
        }

        #endregion
    }
}

#pragma warning restore 1591
