/*
 * Enables, labels and runs a context-menu command for the solution violation grid that analyzes
 * either one file or one project. The choice depends on which grid column the grandparent group
 * row of the active group row is grouped by. CommandStatus and ProcessMessage walk the same chain
 * of checks: solution scope, a solution view, a group-by active row with child rows, and a
 * grandparent grouped by "File" or "Project". CommandStatus also sets the menu text and disables
 * the command while IsBusy reports other analysis or correction work. ProcessMessage hands the
 * work to separate commands it finds in the CommandRegistryService by id.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Services;
using TalreLio.Core;
using TalreLio.Core.Services;
using Infragistics.Win.UltraWinGrid;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Analysis
{
    /// <summary>
    /// Behaves as a grid rule handler whose menu text and state are recomputed on each status
    /// query.
    /// </summary>
    internal sealed class AnalyzeFileProjectContextCommand
        : GridRuleHandlerBase
    {
        public AnalyzeFileProjectContextCommand()
        {
            // Sets the inherited windowHandleValue field, which ties this handler to its command.
            windowHandleValue = 8770U;
        }

        /// <summary>
        /// Returns no flags when the grid is missing or not in solution scope. It returns supported
        /// only (shown but disabled) when the row shape does not fit or work is running, and
        /// supported plus enabled when the active row can be analyzed.
        /// </summary>
        public override OLECMDF CommandStatus()
        {
            var viewModel =
                (ViolationViewGridService)
                ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (viewModel != null)
            {
                // Outside solution scope the command is hidden entirely rather than shown
                // disabled.
                if (!viewModel.IsSolutionScope())
                {
                    return 0;
                }


                if (viewModel.SolutionView() != null)
                {
                    // Only group-by rows qualify; a plain data row as the active row fails this
                    // cast and falls through to the disabled "Analyze File" state.
                    var row = (viewModel.SolutionView().ActiveRow as UltraGridGroupByRow);
                    if (row != null)
                    {
                        if (row.Rows != null)
                        {
                            // At least one child row is required because the File branch reads the
                            // rule from Rows[0].
                            if (row.Rows.Count > 0)
                            {
                                if (row.ParentRow != null)
                                {
                                    if (row.ParentRow.ParentRow != null)
                                    {
                                        // The grouping key of the grandparent decides the mode,
                                        // for example a grandparent grouped by "File" gives
                                        // "Analyze File", and one grouped by "Project" gives
                                        // "Analyze Project".
                                        if (
                                            ((UltraGridGroupByRow) row.ParentRow.ParentRow).Column.Key
                                                .Equals("File"))
                                        {
                                            // The first child row's bound object must be a rule,
                                            // and its file name shows that the group maps to a
                                            // real file.
                                            var rule =
                                                 row.Rows[0].ListObject as IRule;
                                            if (rule != null)
                                            {
                                                var fileName = rule.GetFullFileName();
                                                // A null or empty file name leaves the command
                                                // disabled through the fallback below.
                                                if (fileName != null &&
                                                    fileName.Length > 0)
                                                {
                                                    NativeMethods.SetCommandText(objectHandleValue, "Analyze File");
                                                    // While other work runs the label is still set but
                                                    // the command stays disabled.
                                                    if (IsBusy())
                                                    {
                                                        return OLECMDF.OLECMDF_SUPPORTED;
                                                    }

                                                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                                                }
                                            }
                                        }
                                        else if (
                                            ((UltraGridGroupByRow) row.ParentRow.ParentRow)
                                                .Column.Key.Equals(
                                                    "Project"))
                                        {
                                            // The Project branch does not look at the child rows'
                                            // objects, so any non-empty group under a "Project"
                                            // grandparent is enabled.
                                            NativeMethods.SetCommandText(objectHandleValue, "Analyze Project");
                                            if (IsBusy())
                                            {
                                                return OLECMDF.OLECMDF_SUPPORTED;
                                            }

                                            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Every failed row check inside an existing solution view ends here with the
                    // default label and a disabled command.
                    NativeMethods.SetCommandText(objectHandleValue, "Analyze File");
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }

            // Zero means no OLECMDF flags: the command is neither supported nor enabled.
            return 0;
        }

        /// <summary>
        /// Repeats the row checks from CommandStatus and starts either a single-file or a
        /// single-project analysis. IsBusy is not consulted here, and any failed check returns
        /// silently.
        /// </summary>
        public override void ProcessMessage(IntPtr pdwNextCmdID, IntPtr pvaOut)
        {
            // The solution-loading guard comes first, so nothing is read from the grid while the
            // solution is unavailable; the user gets a warning and the event is logged.
            if (SolutionEventsListener.GetInstance().IsSolutionUnavailable())
            {
                UnhandledExceptionManager.LogHandler("AnalyzeFileProjectContextCommand->Run: solution loading...");
                var messageService =
                    (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                messageService.ShowGrowlWarning("The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }
            var viewModel =
                (ViolationViewGridService)
                ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (viewModel != null)
            {
                if (!viewModel.IsSolutionScope())
                {
                    return;
                }

                if (viewModel.SolutionView() != null)
                {
                    var row = (viewModel.SolutionView().ActiveRow as UltraGridGroupByRow);
                    if (row != null)
                    {
                        if (row.Rows != null)
                        {
                            if (row.Rows.Count > 0)
                            {
                                if (row.ParentRow != null)
                                {
                                    if (row.ParentRow.ParentRow != null)
                                    {
                                        IProjectFile projectFile;
                                        if (
                                            ((UltraGridGroupByRow) row.ParentRow.ParentRow).Column.Key
                                                .Equals("File"))
                                        {
                                            // The File branch resolves the group row to a project
                                            // file; if none is found, nothing runs.
                                            projectFile = FindProjectFileForRow(row);
                                            if (projectFile != null)
                                            {
                                                var commandService =
                                                    (CommandRegistryService)
                                                    ServiceManager.Services.GetService(
                                                        typeof(CommandRegistryService));
                                                // The file analysis is delegated to the command
                                                // registered under this id, which must be an
                                                // AnalyzeFileCommand2.
                                                const uint reportsViewCommandId = 8768U;
                                                var commandTarget =
                                                    commandService.FindCommand(
                                                        reportsViewCommandId) as
                                                    AnalyzeFileCommand2;
                                                if (commandTarget != null)
                                                {
                                                    // RunAnalysis takes an array, so the single file is
                                                    // wrapped in a one-element array.
                                                    var projectFiles =
                                                        new IProjectFile[1];
                                                    projectFiles[0] = projectFile;
                                                    commandTarget.RunAnalysis(projectFiles, false);
                                                    return;
                                                }
                                            }
                                        }
                                        else if (
                                            ((UltraGridGroupByRow) row.ParentRow.ParentRow).Column.Key
                                                .Equals("Project"))
                                        {
                                            // The Project branch needs the project's position in
                                            // the open solution, not the project object, for the
                                            // call below.
                                            var project = FindProjectForGroup(row);
                                            var projectService =
                                                (IProjectService)
                                                ServiceManager.Services.GetService(
                                                    typeof(IProjectService));
                                            if (projectService != null)
                                            {
                                                var currentOpenSolution =
                                                    projectService.CurrentOpenSolution;
                                                var projects =
                                                    currentOpenSolution.Projects;
                                                if (projects != null)
                                                {
                                                    var n = projects.Count;
                                                    // Linear search by == over the solution's projects;
                                                    // if the group's project is not in the list, the
                                                    // loop ends without running anything.
                                                    for (var i = 0; i < n; i++)
                                                    {
                                                        if (projects[i] == project)
                                                        {
                                                            var commandService =
                                                                (CommandRegistryService)
                                                                ServiceManager.Services
                                                                    .GetService(
                                                                        typeof(
                                                                            CommandRegistryService
                                                                            ));
                                                            const uint
                                                                reportsViewCommandId =
                                                                    8708U;
                                                            var commandTarget =
                                                                commandService
                                                                    .FindCommand(
                                                                        reportsViewCommandId)
                                                                as
                                                                AnalyzeProjectCommand;
                                                            if (commandTarget != null)
                                                            {
                                                                // Passes the index found, for example 2 when the
                                                                // matching project is the third in the solution's
                                                                // list.
                                                                commandTarget.RunProjectAnalysis(i);
                                                                return;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether any conflicting work is in progress, checking three sources in turn and
        /// returning true at the first one that is active.
        /// </summary>
        private bool IsBusy()
        {
            var commandService =
                (CommandRegistryService) ServiceManager.Services.GetService(typeof(CommandRegistryService));
            const uint reportsViewCommandId = 8707U;
            var commandTarget = commandService.FindCommand(reportsViewCommandId) as
                                AnalyzeSolutionCommand;
            // The solution-analysis command found by id reports whether it is running.
            if (commandTarget.IsRunning)
            {
                return true;
            }

            const uint correctAllCommandId = 8738U;
            var correctAllCommand = commandService.FindCommand(correctAllCommandId) as
                                  CorrectAllCommand;
            // A correct-all run also counts as busy, but only if that command is registered.
            if (correctAllCommand != null)
            {
                if (correctAllCommand.IsCorrecting())
                {
                    return true;
                }
            }

            var analyzeService =
                (AnalyzeService) ServiceManager.Services.GetService(typeof(AnalyzeService));
            if (analyzeService != null)
            {
                // Analysis driven by the AnalyzeService counts as busy too; a missing service is
                // treated as not busy.
                if (analyzeService.IsAnalyzing)
                {
                    return true;
                }
            }

            // Only when none of the three sources reports activity is the command free to run.
            return false;
        }
    }
}
