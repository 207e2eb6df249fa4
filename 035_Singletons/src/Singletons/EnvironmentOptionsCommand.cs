/*
 * Command 8804's status comes from the solution, the project service and whether an analysis is
 * running, all looked up through the service manager on each query. With no package service it
 * reports no flags. A closed or project-less solution hides it. If the project service reports no
 * projects, or there is no host application object, it reports no flags. A running analysis leaves
 * it supported but disabled. On execute it sets three file-scope properties and closes the
 * analysis tab, then defers to the base command.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Singletons {
    internal sealed class EnvironmentOptionsCommand : CommandBase {
        public EnvironmentOptionsCommand() {
            CommandId = 8804u;
        }
        public override OLECMDF GetStatus() {
            IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (service != null) {
                IVsSolution solution = (IVsSolution)service.GetService(typeof(IVsSolution));
                // Both conditions must hold, otherwise the result is SUPPORTED with INVISIBLE,
                // which hides the item instead of greying it.
                if (SolutionHelper.IsSolutionOpen(solution) && SolutionHelper.GetProjectCount(solution) > 0) {
                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    if (!projectService.HasProjects) {
                        // default(OLECMDF) is zero, so no flag is set, not even SUPPORTED.
                        return default(OLECMDF);
                    }
                    IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    if (ambience != null && ambience.ApplicationObject != null) {
                        CommandHostService commandHost = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
                        uint statusId = 8707u;
                        // Command 8707 is fetched from the command host, and if it is not an
                        // AnalyzeSolutionCommand the as-cast yields null and this command stays
                        // enabled.
                        AnalyzeSolutionCommand status = commandHost.GetCommand(statusId) as AnalyzeSolutionCommand;
                        if (status != null) {
                            if (status.IsAnalyzing) {
                                // While that analysis runs, this item is visible but disabled.
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                        }
                        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                    }
                    return default(OLECMDF);
                }
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            }
            return default(OLECMDF);
        }
        public override void Execute(System.IntPtr pvaIn, System.IntPtr pvaOut) {
            ExcludeLoader propertyService = (ExcludeLoader)ServiceManager.Services.GetService(typeof(ExcludeLoader));
            // The three writes happen before base.Execute, so anything it triggers sees
            // CheckedOutFiles on and the other two off.
            propertyService.SetProperty("CheckedOutFiles", true);
            propertyService.SetProperty("OpenedFiles", false);
            propertyService.SetProperty("EnableAnalyzeFilesAfter", false);
            CodeReviewService codeReviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
            if (codeReviewService != null) {
                if (codeReviewService.GetAnalysisGrid() != null) {
                    try {
                        // The tab view is found by walking three Parent links up from the grid. If
                        // that ancestor is some other type, nothing is closed. A null link along
                        // the way throws and is logged below instead of stopping the command.
                        AnalysisTabView tp = codeReviewService.GetAnalysisGrid().Parent.Parent.Parent as AnalysisTabView;
                        if (tp != null) {
                            tp.Close();
                        }
                    } catch (Exception exception) {
                        // Logging is skipped when no exception service is registered, and in
                        // either case control goes on to base.Execute.
                        IHandledExceptionService handledExceps = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        if (handledExceps != null) {
                            handledExceps.LogExceptionHandler(exception);
                        }
                    }
                }
            }
            base.Execute(pvaIn, pvaOut);
        }
    }
}
