/*
 * Toggles the instant review setting and keeps the menu caption and checked state in line with it.
 * GetStatus repeats the solution, project and analyzer checks of the run-review command, but
 * writes a caption into pCmdText before choosing flags. Execute flips the stored "InstantReview"
 * property, turns off violation margins and clears review markers, then verifies settings. If that
 * verification throws FileNotFoundException, Execute restores the previous value and shows the
 * license dialog. Otherwise it asks the running-document watcher, on the UI thread, to refresh the
 * review state.
 */
using System;
using System.Windows.Forms;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;

namespace Singletons
{
    /// <summary>
    /// Represents the "Enable Instant Review" menu item
    /// and toolbar button.
    /// </summary>
    internal sealed class ToggleInstantReviewCommand : CommandStatusHandler
    {
        public ToggleInstantReviewCommand()
        {
            this.CommandId = 8791u;
        }

        #region Implementation of CommandStatusHandler

        public override OLECMDF GetStatus() {
            // The default caption is set first, so every early return below leaves the item
            // reading "Enable Instant Review".
            ComResultChecker.SetMenuItemText(pCmdText, "Enable Instant Review");

            CommandHostService commandHost = (CommandHostService)ServiceManager.Services.GetService(
                typeof(CommandHostService));
            uint analyzeCommandId = 8738u;
            AnalyzeCommand analyzeCommand = commandHost.GetItem(analyzeCommandId) as AnalyzeCommand;

            if(analyzeCommand != null) {
                if(analyzeCommand.IsCorrecting) {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }

            IPackageService package = (IPackageService)ServiceManager.Services.GetService(
                typeof(IPackageService));

            if(package != null) {
                IVsSolution solution = (IVsSolution)package.GetService(typeof(IVsSolution));

                if(SolutionHelper.IsSolutionOpen(solution)) {
                    if(SolutionHelper.GetOpenSolutionItemsCount(solution) > 0) {
                        IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
                            typeof(IProjectService));

                        if(projectService != null && projectService.HasProjects) {
                            SolutionAnalyzer analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(
                                typeof(SolutionAnalyzer));

                            if(analyzer != null) {
                                if(analyzer.GetIsDirty()) {
                                    return OLECMDF.OLECMDF_SUPPORTED;
                                }
                                else if(RunningDocumentWatcher.CanReview()) {
                                    if(RunningDocumentWatcher.IsInstantReviewEnabled()) {
                                        ComResultChecker.SetMenuItemText(pCmdText, "Disable Instant Review");
                                        // The latched flag shows the item as checked, and the
                                        // caption switches to the opposite action.
                                        return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_LATCHED;
                                    }

                                    ComResultChecker.SetMenuItemText(pCmdText, "Enable Instant Review");
                                    return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                }
                                else {
                                    return OLECMDF.OLECMDF_SUPPORTED;
                                }
                            }
                            else {
                                // A missing analyzer yields no flags at all, while the other
                                // failed checks keep the command supported.
                                return 0;
                            }
                        }

                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }

                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            }

            return OLECMDF.OLECMDF_SUPPORTED;
        }

        /// <summary>
        /// Executed when the command is invoked.
        /// </summary>
        public override void Execute(IntPtr pvaIn, IntPtr pvaOut)
        {
            // get the property service
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(
                typeof(IPropertyService));

            if(propertyService != null) {
                // Stores the inverse of the current value. When the read returns true (true is
                // also the fallback passed in), the new value is false; otherwise it is true.
                bool instantReview = true;

                if(propertyService.GetProperty("InstantReview", true)) {
                    instantReview = false;
                }

                UnhandledExceptionManager.LogHandler("EnableInstantReviewCommand->Run");
                // The value is stored as the bool's string form, for example "False" after turning
                // review off.
                propertyService.SetProperty("InstantReview", instantReview.ToString());
            }

            // Margins are disabled before markers are cleared. DoEvents after each step lets
            // queued UI messages run before the next step.
            ViolationMarkMarginFactory.SetMarginsEnabled(false);
            Application.DoEvents();

            DocumentMarkerService markerService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
            if(markerService != null) {
                markerService.ClearInstantReviewMarkers();
                Application.DoEvents();
            }

            if(propertyService != null) {
                // All stored markers are cleared only when the new value is false, that is, when
                // review has just been turned off.
                if(!propertyService.GetProperty("InstantReview", true)) {
                    MarkerStore.Instance().ClearAllMarkers();
                    Application.DoEvents();
                }
            }

            try{
                // On FileNotFoundException the toggle is undone by writing back the negation of
                // the value just stored. The license dialog is then shown and the method returns
                // without a refresh, while margins and markers cleared above stay cleared.
                SettingsLoader.Verify();
            }
            catch(System.IO.FileNotFoundException){
                // revert the instant review setting
                propertyService.SetProperty("InstantReview",
                    (!propertyService.GetProperty("InstantReview", true)).ToString());

                using(LicenseDialog wnd = new LicenseDialog()) {
                    wnd.ShowDialog(GetOwnerWindow());
                }
                return;
            }

            if(propertyService != null) {
                UserInterfaceInvokerService userInterface = (UserInterfaceInvokerService)
                    ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));

                // As in the run-review command, the refresh is posted to the UI thread from a
                // thread-pool delegate so Execute returns at once, and any error is logged.
                VoidCallback callback = new VoidCallback(delegate() {
                    userInterface.InvokeOnUserInterface(new UserInvocationHandler(delegate() {
                        try {
                            RunningDocumentWatcher.GetInstance().RefreshReviewState(false);
                        }
                        catch(Exception ex) {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }));
                });
                callback.BeginInvoke(null, null);
            }
        }

        #endregion
    }
}
