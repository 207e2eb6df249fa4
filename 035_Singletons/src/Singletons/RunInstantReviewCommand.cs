/*
 * Decides whether the run-review command is enabled and, when invoked, queues the active document
 * for an instant review in the background. GetStatus walks a chain of checks: whether the analyze
 * command is correcting, then the open solution and its items, the loaded projects, the solution
 * analyzer, and finally the review watcher and worker pool. Each failed check returns early with a
 * reduced flag set. Execute starts an asynchronous delegate that moves the queueing back onto the
 * UI thread.
 */
using System;

using EnvDTE;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;

namespace Singletons
{
    /// <summary>
    /// Runs instant review on the active document.
    /// </summary>
    internal sealed class RunInstantReviewCommand : CommandStatusHandler
    {
        public RunInstantReviewCommand()
        {
            this.CommandId = 8792u;
        }

        #region Implementation of CommandStatusHandler

        public override OLECMDF GetStatus() {
            CommandHostService commandHost = (CommandHostService)ServiceManager.Services.GetService(
                typeof(CommandHostService));
            uint analyzeCommandId = 8738u;
            // The analyze command is looked up by its id through the command host, and the as cast
            // gives null for any other item type, which skips this check.
            AnalyzeCommand analyzeCommand = commandHost.GetItem(analyzeCommandId) as AnalyzeCommand;

            if(analyzeCommand != null) {
                if(analyzeCommand.IsCorrecting) {
                    // While the analyze command is correcting, the command stays supported but
                    // disabled.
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

                                // The command is enabled only if reviews are possible, instant
                                // review is switched on and the pool is not processing. This keeps
                                // the button disabled while a review is still running.
                                if(!RunningDocumentWatcher.CanReview() || !RunningDocumentWatcher.IsInstantReviewEnabled() ||
                                    InstantReviewWorkersPool.GetInstance().IsProcessing()) {
                                    return OLECMDF.OLECMDF_SUPPORTED;
                                }

                                return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                            }

                            // Without a solution analyzer, no flags are returned. The other early
                            // exits keep the command supported.
                            return 0;
                        }

                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }

                // The command is hidden when no solution is open or the open solution has zero
                // items.
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            }

            return OLECMDF.OLECMDF_SUPPORTED;
        }

        public override void Execute(IntPtr pvaIn, IntPtr pvaOut)
        {
            IAmbienceAddInService addIn = (IAmbienceAddInService)ServiceManager.Services.GetService(
                typeof(IAmbienceAddInService));

            if(addIn != null) {
                _DTE applicationObject = addIn.ApplicationObject;

                if(applicationObject != null) {
                    // Any exception from reading the active document or scheduling the work is
                    // caught and dropped here.
                    try {
                        if(applicationObject.ActiveDocument != null) {
                            UserInterfaceInvokerService userInterface = (UserInterfaceInvokerService)
                                ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));

                            // BeginInvoke runs this delegate on a thread-pool thread, which posts
                            // the real work to the UI thread, so Execute returns without waiting.
                            VoidCallback callback = new VoidCallback(delegate() {
                                userInterface.InvokeOnUserInterface(new UserInvocationHandler(delegate() {
                                    try {
                                        // The document name is read inside the UI callback, so it
                                        // is whichever document is active at that moment. Errors
                                        // from queueing or processing are logged rather than
                                        // thrown.
                                        InstantReviewWorkersPool.GetInstance().QueueFile(
                                            applicationObject.ActiveDocument.FullName, false, true);
                                        InstantReviewWorkersPool.GetInstance().ProcessQueue();
                                    }
                                    catch(Exception ex) {
                                        UnhandledExceptionManager.LogExceptionHandler(ex);
                                    }
                                }));
                            });
                            callback.BeginInvoke(null, null);
                        }
                    }
                    catch(Exception) {
                    }
                }
            }
        }

        #endregion
    }
}
