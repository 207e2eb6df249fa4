/*
 * Implements a Team Foundation Server check-in policy that runs the product's code analysis over
 * the files being checked in. Initialize captures the Visual Studio automation object from the
 * pending check-in. Evaluate then walks the checked pending changes, maps each added or edited
 * file to project files through the project service, and hands them to AnalyzeFromPolicyCommand. A
 * false result from that command becomes a single policy failure. Activate reacts to that failure
 * by bringing up the analysis window, and Edit lets the user pick an analysis profile whose name
 * is stored with the policy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using TalreLio.CodeItRight.AddInCommands;
using TalreLio.CodeItRight.RuleDesigner;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.Core.Services;
using Microsoft.TeamFoundation.VersionControl.Client;
using TalreLio.CodeItRight.Services;

namespace TalreLio.CodeItRight
{
  /// <summary>
  /// Because the class is serializable, the policy's configuration travels in serialized form;
  /// _profileName is the only field serialized with it.
  /// </summary>
  [Serializable]
    public class Policy : PolicyBase
    {
        #region private const

        /// <summary>
        /// Returned by both TypeDescription and Description, so the two properties always show the
        /// same text.
        /// </summary>
        private const string DescriptionText = "This policy requires that CodeIt.Right Analysis is run before check-in";
        private const string InstallationInstructionsText = "Please refer to policy documentation for installation instructions.";
  
        /// <summary>
        /// Reported when there is no solution, an empty one, or no project service to map files
        /// with.
        /// </summary>
        private const string CannotEvaluatePolicyText = "CodeIt.Right policy cannot be executed against empty or no solution.";
        private const string CannotAnalyzeFilesText = "Some files were not found in current solution and cannot be analyzed (double click for details)";
        private const string AnalysisFailedText = "CodeIt.Right Analysis failed (double click for details)";

        private const string ViolationsOpenedInEditorMessage = "CodeIt.Right violation list opened in the Visual Studio editor window.";

        #endregion
    
        #region private fields

        
        /// <summary>
        /// Excluded from serialization, so after deserialization it stays null until Initialize
        /// sets it again; Evaluate treats a null value as "no solution".
        /// </summary>
        [NonSerialized]
		private _DTE _dte;
        
        /// <summary>
        /// Set only by Edit from the profile the user confirms; nothing else in this class reads it
        /// except the reopened profile dialog.
        /// </summary>
        private string _profileName;
        #endregion

        #region Policy Type information

        public override string Type
        {
            get
            {
                return TalreLio.Core.Constants.ApplicationShortName;
            }
        }

        public override string TypeDescription
        {
            get
            {
                return DescriptionText;
            }
        }

        public override string Description
        {
            get
            {
                return DescriptionText;
            }
        }

        /// <summary>
        /// Returning true lets the host call Edit so a profile can be chosen.
        /// </summary>
        public override bool CanEdit
        {
            get
            {
                return true;
            }
        }

        public override string InstallationInstructions
        {
            get
            {
                return InstallationInstructionsText;
            }
        }


        #endregion

        #region public method




        /// <summary>
        /// Must run before Evaluate, since it is the only place _dte is assigned.
        /// </summary>
        public override void Initialize(IPendingCheckin pendingCheckin)
        {
            base.Initialize(pendingCheckin);

            // The pending check-in is cast to IServiceProvider; if the service is absent, the
            // as-cast leaves _dte null rather than throwing.
            _dte = ((IServiceProvider)pendingCheckin).GetService(typeof(_DTE)) as _DTE;
        }

        /// <summary>
        /// Called when the user activates a failure; only failures raised by this instance get the
        /// custom handling, and any other failure falls through to the base behavior.
        /// </summary>
        public override void Activate(PolicyFailure failure)
        {

            if (failure.Policy == this)
            {
                #region TFS2010 code

                var handledExceptionService = (IHandledExceptionService)Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                if (handledExceptionService != null)
                {
                    handledExceptionService.LogHandler("Activating check-in policy started...");
                }

                var analyzeFromPolicyCommand = new AnalyzeFromPolicyCommand();
                if (analyzeFromPolicyCommand != null)
                {
                    analyzeFromPolicyCommand.ShowAnalysisWindow();
                }

                // Processes pending window messages after the analysis window is requested and
                // before the modal message box below can block.
                Application.DoEvents();

                var messageService = (MessageService)Core.Services.ServiceManager.Services.GetService(typeof(MessageService));
                if (messageService == null)
                {
                    if (handledExceptionService != null)
                    {
                        handledExceptionService.LogHandler("Activate check-in policy: messageService == null");
                    }

                    return;
                }

                var propertyService = (PropertyService)Core.Services.ServiceManager.Services.GetService(typeof(PropertyService));
                if (propertyService == null)
                {
			        if(handledExceptionService != null)
                    {
                        handledExceptionService.LogHandler("Activate check-in policy: propertyService == null");
                    }

                    return;
                }

                // The stored setting defaults to true, and true means the notice is still shown.
                bool dontShowViolationsOpenedInEditorMessage = propertyService.GetProperty("ShowViolationsOpenedInEditorMessage", true);

                if (dontShowViolationsOpenedInEditorMessage)
                {
                    // The dialog receives the flag by reference and can clear it, for example when
                    // the user opts out of seeing the notice again.
                    messageService.ShowCustomMessageBox(ViolationsOpenedInEditorMessage, MessageBoxIcon.Asterisk, 40, ref dontShowViolationsOpenedInEditorMessage, MessageBoxButtons.OK);

                    // Only a change to false is persisted, so once cleared the notice is skipped
                    // on every later activation.
                    if (!dontShowViolationsOpenedInEditorMessage)
                    {
                        propertyService.SetProperty("ShowViolationsOpenedInEditorMessage", dontShowViolationsOpenedInEditorMessage.ToString());
                    }
                }
                
                // Runs whether or not the notice was shown, after any dialog has closed.
                if (analyzeFromPolicyCommand != null)
                {
                    analyzeFromPolicyCommand.FlickerEditorHeader();
                }

                return;
                #endregion
            }

            // Reached only for failures whose Policy is not this instance.
            base.Activate(failure);
        }

        /// <summary>
        /// Returns true only when a profile was confirmed; a missing profile service or a cancelled
        /// dialog returns false and leaves _profileName unchanged.
        /// </summary>
        public override bool Edit(IPolicyEditArgs policyEditArgs)
        {
            var profileService = (IProfileService)Core.Services.ServiceManager.Services.GetService(typeof(IProfileService));
            
            if (profileService == null)
            {
                var handledExceptionService = (IHandledExceptionService)Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
		        if(handledExceptionService != null)
                {
                    handledExceptionService.LogHandler("Edit check-in policy: profileService == null");
                }

                return false;
            }

            // A new policy opens the dialog without a preselection, while an existing one passes
            // the saved _profileName so the dialog starts from it.
            if (policyEditArgs.IsNew)
            {
                using (var openProfileForm = new OpenProfileForm(true))
                {
                    if (DialogResult.OK == openProfileForm.ShowDialog(null))
                    {
                        // The name is looked up by the dialog's selected index in the profile
                        // service's list, so the two must refer to the same profile ordering.
                        _profileName = profileService.Profiles[openProfileForm.SelectedProfileIndex].Name;

                        return true;
                    }
                }
            }
            else
            {
                using (OpenProfileForm openProfileForm = new OpenProfileForm(_profileName,true))
                {
                    if (DialogResult.OK == openProfileForm.ShowDialog(null))
                    {
                        _profileName = profileService.Profiles[openProfileForm.SelectedProfileIndex].Name;

                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Returns an empty array to allow the check-in or one failure to block it. Only files in
        /// the solution's projects are analyzed, so a pending file that no project contains adds
        /// nothing.
        /// </summary>
        public override PolicyFailure[] Evaluate()
        {
            IHandledExceptionService handledExceptionService = (IHandledExceptionService)Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            if (handledExceptionService != null)
            {
                handledExceptionService.LogHandler("Evaluating check-in policy started...");
            }

            var files = new List<IProjectFile>();

            try
            {
                // Each link is checked in order, so a missing solution or a zero project count
                // returns the failure before any pending change is read.
                if (_dte == null || _dte.Solution == null || _dte.Solution.Projects == null || _dte.Solution.Projects.Count == 0)
                {
                    return new PolicyFailure[] { new PolicyFailure(CannotEvaluatePolicyText, this) };
                }

                var projectService = (IProjectService)Core.Services.ServiceManager.Services.GetService(typeof(IProjectService));
                if (projectService == null)
                {
                    if (handledExceptionService != null)
                    {
                        handledExceptionService.LogHandler("Evaluate check-in policy: projectService == null");
                    }

                    return new PolicyFailure[] { new PolicyFailure(CannotEvaluatePolicyText, this) };
                }

                // Any null level in the pending check-in, its changes, or the checked subset
                // simply leaves the file list empty.
                var pendingCheckin = PendingCheckin;
                if (pendingCheckin != null)
                {
                    var pendingChanges = pendingCheckin.PendingChanges;
                    if (pendingChanges != null)
                    {
                        var checkedPendingChanges = pendingChanges.CheckedPendingChanges;
                        if (checkedPendingChanges != null)
                        {
                            int CheckedPendingChangesLength = checkedPendingChanges.Length;
                            // Only changes the user ticked for this check-in are considered; for
                            // example, a ticked folder and a ticked deletion both contribute no
                            // files.
                            for (int i = 0; i < CheckedPendingChangesLength; i++)
                            {
                                var change = checkedPendingChanges[i];
                                // we skip folders (the user may also check folders to be checked-in)
                                if (change.ItemType == ItemType.Folder)
                                {
                                    continue;
                                }

                                // we scan only added or edited files
                                if (!(change.IsAdd || change.IsEdit))
                                {
                                    continue;
                                }

                                // we extract file to check
                                var fileName = change.LocalItem;

                                if (handledExceptionService != null)
                                {
                                    handledExceptionService.LogHandler("AnalyzeFromPolicyCommand -> PendingChange: " + fileName);
                                }

                                // Unsupported file types are logged and skipped instead of failing
                                // the policy.
                                if (projectService.IsSupportedProjectFile(fileName))
                                {
                                    // Every non-null project file returned for the path is added,
                                    // so one path can contribute more than one entry, while null
                                    // entries are only logged.
                                    var projectFiles = projectService.GetProjectFilesByFileName(fileName);
                                    if (projectFiles != null)
                                    {
                                        int ProjectFilesLength = projectFiles.Count;
                                        for (int j = 0; j < ProjectFilesLength; j++)
                                        {
                                            var projectFile = projectFiles[j];
                                            if (projectFile == null)
                                            {
                                                if (handledExceptionService != null)
                                                {
                                                    handledExceptionService.LogHandler("AnalyzeFromPolicyCommand -> PendingChange: " + fileName + " projectFile is null");
                                                }
                                            }
                                            else
                                            {
                                                files.Add(projectFile);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (handledExceptionService != null)
                                    {
                                        handledExceptionService.LogHandler("AnalyzeFromPolicyCommand -> PendingChange: " + fileName + " is not supported");
                                    }
                                }
                            }
                        }
                    }
                }

                // With nothing analyzable, the check-in is allowed without running the analysis.
                if(files.Count == 0)
                {
                    if(handledExceptionService != null)
                    {
                        handledExceptionService.LogHandler("AnalyzeFromPolicyCommand -> files.Count == 0");                        
                    }
                    return new PolicyFailure[0];
                }

                    // Copies the collected list into an IProjectFile array of the same length, the
                    // form Run takes.
                    IProjectFile[] fileArray = (IProjectFile[])Array.CreateInstance(typeof(IProjectFile), files.Count);
                    files.CopyTo(fileArray);

                    AnalyzeFromPolicyCommand analyzeFromPolicyCommand = new AnalyzeFromPolicyCommand();

                    // Run returning false is the only path that produces the analysis failure; a
                    // true result falls through to the allowing return below.
                    if (analyzeFromPolicyCommand != null && analyzeFromPolicyCommand.Run(fileArray) == false) // we don't allow checkin
                    {
                        if (handledExceptionService != null)
                        {
                            handledExceptionService.LogHandler("AnalyzeFromPolicyCommand found violations...");
                        }

                        return new PolicyFailure[] { new PolicyFailure(AnalysisFailedText, this) };
                    }

            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged here and execution continues to the
                // final return, so an exception yields an empty failure list.
                if (handledExceptionService != null)
                {
                    handledExceptionService.HandledExceptionHandler(ex);
                }
            }

            if(handledExceptionService != null)
            {
                handledExceptionService.LogHandler("AnalyzeFromPolicyCommand doesn't find any violation...");
            }
            // Reached both after a clean analysis and after a caught exception.
            return new PolicyFailure[0]; // we allow checkin
        }
    }
}
