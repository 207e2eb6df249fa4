/*
 * Runs the solution analysis limited to the documents currently open in the IDE. CommandStatus
 * hides the menu item when either solution property check fails, and disables it when there are no
 * projects or no add-in application object. It also greys the item while the solution analysis
 * command (id 8707) is running, and enables it once any open document's full path is a supported
 * project file. ProcessMessage first writes three scope options to the PageCacheLoader service and
 * has the analyze-files panel reload them, then hands the actual run to the inherited solution
 * command.
 */
using System;
using System.Collections;

using EnvDTE;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
/// <summary>
/// Inherits the run, the IsRunning flag and the service wiring from AnalyzeSolutionCommand; only
/// the command status rules and the scope options differ.
/// </summary>
internal sealed class AnalyzeOpenedFilesCommand : AnalyzeSolutionCommand
{
    // constructors
    public AnalyzeOpenedFilesCommand()
    {
        // The base constructor runs first and stores 8707, so this assignment replaces it with
        // this command's own id 8801.
        this.windowHandleValue = 8801u;
    }

    // methods
    public override OLECMDF CommandStatus()
    {
        // Without the package service the result is default(OLECMDF), meaning the command is
        // neither supported nor enabled.
        var _packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

        if (_packageService != null)
        {
            var hierarchy = (IVsSolution)_packageService.GetService(typeof(IVsSolution));

            // A false solution property skips straight to the supported-plus-invisible result,
            // which hides the menu item instead of greying it.
            if (SolutionPropertyReader.GetSolutionBoolProperty(hierarchy))
            {
                // The integer property must be positive; zero or a negative value also ends in the
                // hidden result.
                if (SolutionPropertyReader.GetSolutionIntProperty(hierarchy) > 0)
                {
                    var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    if (!projectService.HasProjects)
                    {
                        return default(OLECMDF);
                    }

                    var addinAmbienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                    if (addinAmbienceService != null)
                    {
                        if (addinAmbienceService.ApplicationObject != null)
                        {
                            var commandService =
                                (CommandRegistryService)ServiceManager.Services.GetService(
                                    typeof(CommandRegistryService));
                            const uint cmdAnalyzeSolution = 8707u;

                            // The as cast yields null when id 8707 is unregistered or maps to
                            // another type, and then the running check is skipped.
                            var command = commandService.FindCommand(cmdAnalyzeSolution) as AnalyzeSolutionCommand;
                            if (command != null)
                            {
                                // While a solution-wide analysis is in progress, the item stays
                                // visible but disabled so a second run cannot start.
                                if (command.IsRunning)
                                {
                                    return OLECMDF.OLECMDF_SUPPORTED;
                                }
                            }

                            try
                            {
                                var documents = addinAmbienceService.ApplicationObject.Documents;
                                if (documents != null)
                                {
                                    var enumerator = ((IEnumerable)documents).GetEnumerator();

                                    try
                                    {
                                        // The loop returns at the first supported document; if no
                                        // document qualifies, control falls through to the default
                                        // (disabled) result.
                                        while (enumerator.MoveNext())
                                        {
                                            var d = (Document)enumerator.Current;
                                            // An exception from one document, such as reading
                                            // FullName, is swallowed so the remaining documents
                                            // are still checked.
                                            try
                                            {
                                                var filename = d.FullName;
                                                if (!string.IsNullOrEmpty(filename))
                                                {
                                                    if (projectService.IsSupportedProjectFile(filename))
                                                    {
                                                        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                                                    }
                                                }
                                            }
                                            catch (System.Exception)
                                            {
                                                // NOP
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // A non-generic IEnumerator need not implement
                                        // IDisposable, so it is disposed only when it does,
                                        // matching what foreach does.
                                        if (enumerator is IDisposable disposable)
                                        {
                                            disposable.Dispose();
                                        }
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                                // If enumerating the Documents collection itself fails, the
                                // command stays visible but disabled.
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }

                            return default(OLECMDF);
                        }
                    }

                    return default(OLECMDF);
                }
            }

            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
        }

        return default(OLECMDF);
    }

    public override void ProcessMessage(IntPtr hierarchyPtr, IntPtr itemIdPtr)
    {
        var configurationService = (PageCacheLoader) ServiceManager.Services.GetService(typeof(PageCacheLoader));

        // These options switch the analysis scope to opened files; they must be written before
        // base.ProcessMessage starts the run that reads the scope.
        configurationService.SetProperty("OpenedFiles", true);
        configurationService.SetProperty("EnableAnalyzeFilesAfter", false);
        configurationService.SetProperty("CheckedOutFiles", false);

        var violationViewGridService = (ViolationViewGridService) ServiceManager.Services.GetService(typeof(ViolationViewGridService));

        if (violationViewGridService != null)
        {
            if (violationViewGridService.SolutionView() != null)
            {
                try
                {
                    // Walks three parents up from the solution view; the as cast gives null when
                    // that ancestor is not an AnalyzeFilesPanel, and a missing parent throws,
                    // which is logged.
                    var analyzeFilesPanel = violationViewGridService.SolutionView().Parent.Parent.Parent as AnalyzeFilesPanel;

                    if (analyzeFilesPanel != null)
                    {
                        analyzeFilesPanel.LoadAnalyzeOptions();
                    }
                }
                catch (Exception error)
                {
                    var handledExceptionService =
                        (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                    if (handledExceptionService != null)
                    {
                        handledExceptionService.LogExceptionHandler(error);
                    }
                }
            }
        }

        // The inherited method performs the loading check, the access check and the analysis
        // itself, guarded by IsRunning.
        base.ProcessMessage(hierarchyPtr, itemIdPtr);
    }
}
}
