/*
 * Opens the profiles editor dialog modally and decides when its command is hidden, disabled or
 * enabled. CommandStatus checks in a fixed order: a running correct-all disables it, a non-admin
 * user hides it, and when both solution properties are set the analysis state decides.
 * ProcessMessage blocks re-entry with isEditorShown and listens to ProfileSaved only while the
 * dialog is open. When the saved profile is the configured instant-review profile, ProfileSaved
 * restarts the running-document review on the UI thread.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.RuleDesigner;
using TalreLio.CodeItRight.RulesEngine.Services;

namespace Analysis
{
    internal sealed class ProfilesEditorCommand : GridRuleHandlerBase
    {
        /// <summary>
        /// Set while the dialog is open so a second invocation returns at once. It is reset in
        /// finally, so it clears even after an exception.
        /// </summary>
        private bool isEditorShown;

        public ProfilesEditorCommand()
        {
            windowHandleValue = 8706u;
        }

        public override OLECMDF CommandStatus()
        {
            var commandRegistryService = (CommandRegistryService)ServiceManager.Services.GetService(
                typeof(CommandRegistryService));
            uint commandId = 8738u;
            var correctAllCommand = commandRegistryService.FindCommand(commandId) as CorrectAllCommand;
            if (correctAllCommand != null)
            {
                if (correctAllCommand.IsCorrecting())
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            // This is checked after the correct-all test, so during correction non-admins see the
            // command disabled rather than hidden.
            if (!TalreLio.Core.Constants.Property.IsAdmin())
            {
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            }
            var packageService = (IPackageService)ServiceManager.Services.GetService(
                typeof(IPackageService));
            if (packageService != null)
            {
                var solution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                // Analysis state matters only when the bool property is true and the int property
                // is positive. Otherwise the command is enabled whenever the package service
                // exists.
                if (SolutionPropertyReader.GetSolutionBoolProperty(solution))
                {
                    if (SolutionPropertyReader.GetSolutionIntProperty(solution) > 0)
                    {
                        var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(
                            typeof(AnalyzeService));
                        if (analyzeService != null)
                        {
                            if (analyzeService.IsAnalyzing)
                            {
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                            return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                        }
                        // With both solution properties set but no analyze service, the status is
                        // zero: neither supported nor enabled.
                        return default(OLECMDF);
                    }
                }
                return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
            }
            // Without a package service, the command is supported but disabled.
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        public override void ProcessMessage(IntPtr vOut, IntPtr pVa)
        {
            if (isEditorShown)
                return;

            isEditorShown = true;
            var handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(
                typeof(IHandledExceptionService));
            var profileService = (ProfileService)ServiceManager.Services.GetService(
                typeof(ProfileService));
            if (profileService != null)
            {
                // The handler is subscribed before the dialog opens so that saves made inside it
                // reach ProfileSaved. Finally removes it, so repeated openings do not stack
                // subscriptions.
                profileService.ProfileSaved += ProfileSaved;
            }
            try
            {
                using (var rulesProfileDesigner = new ProfilesEditorForm())
                {
                    if (!rulesProfileDesigner.IsDisposed)
                    {
                        // ShowDialog blocks until the editor closes, with the window from
                        // ApplicationWrapper as owner.
                        DialogResult designerResult = rulesProfileDesigner.ShowDialog(
                            ApplicationWrapper());
                    }
                    else
                    {
                        handledExceptionService.LogHandler("ProfilesEditorForm was disposed unexpectedly.");
                    }
                }

            }
            catch (InsufficientMemoryException)
            {
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception exc)
            {
                handledExceptionService.HandledExceptionHandler(exc);

            }
            finally
            {
                if (profileService != null)
                {
                    profileService.ProfileSaved -= ProfileSaved;
                }

                isEditorShown = false;
            }
        }

        private void ProfileSaved(TalreLio.CodeItRight.RulesEngine.RulesProfile entity)
        {
            var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            string instantReviewProfileName = propertyService.GetProperty(
               "InstantReviewProfile",
               "[Built-in] TalreLio Instant Review Profile");

            if (entity != null)
            {
                // The comparison ignores case, so "MyProfile" matches "myprofile". Any other saved
                // profile is ignored.
                if (string.Compare(entity.DisplayName, instantReviewProfileName, true) == 0)
                {
                    var userInterfaceInvokerService = (UserInterfaceInvokerService)ServiceManager.Services.GetService(
                        typeof(UserInterfaceInvokerService));
                    // The action only posts the review start to the UI thread through the invoker
                    // service. BeginInvoke runs the action asynchronously, so the save
                    // notification returns without waiting for it.
                    Action action = new Action(() =>
                    {
                        userInterfaceInvokerService.InvokeOnUserInterface(new UserInvocationHandler(delegate
                        {
                            try
                            {
                                // Exceptions from starting the review are logged and swallowed
                                // inside the delegate, so none escape the UI-thread callback.
                                RunningDocumentMonitor.GetInstance().StartReview(false);
                            }
                            catch (Exception exc)
                            {
                                UnhandledExceptionManager.LogExceptionHandler(exc);
                            }


                        }));
                    });

                    IAsyncResult result = action.BeginInvoke(null, null);
                }
            }
        }
    }
}
