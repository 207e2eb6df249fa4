/*
 * Runs code analysis over the whole open solution as an IDE command. CommandStatus greys the
 * command while it is already running or while the CorrectAll command (id 8738) is correcting, and
 * hides it when either solution property check fails. It disables the command when there are no
 * projects, and otherwise enables it unless AnalyzeService reports an analysis in progress.
 * ProcessMessage refuses to run while the solution is still loading or when HostBridge denies
 * access. It then sets IsRunning and SkipProjectLoading, prepares the UI (wait cursor, cleared
 * output, analysis window), runs ProcessSolution synchronously and refreshes the solution view.
 * Finally blocks restore the cursor and clear both flags.
 */
namespace Analysis
{
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

internal class AnalyzeSolutionCommand : GridRuleHandlerBase
{
    // attributes
    private bool isRunning;

    // constructors
    public AnalyzeSolutionCommand()
    {
        // The opened-files command looks this id up through CommandRegistryService to read
        // IsRunning.
        this.windowHandleValue = 8707u;
    }

    // properties
    public bool IsRunning
    {
        get { return this.isRunning; }
        set { this.isRunning = value; }
    }

    // methods
    public override OLECMDF CommandStatus()
    {
        // Reentrancy guard: while a run is in progress the command is shown but disabled.
        if (this.isRunning)
        {
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        var commandService = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
        const uint cmdCorrectAll = 8738u;
        // Null when id 8738 is unregistered or not a CorrectAllCommand, in which case correction
        // state is ignored.
        var correctAllCommand = commandService.FindCommand(cmdCorrectAll) as CorrectAllCommand;

        if (correctAllCommand != null)
        {
            if (correctAllCommand.IsCorrecting())
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        var _packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

        if (_packageService != null)
        {
            var hierarchy = (IVsSolution)_packageService.GetService(typeof(IVsSolution));

            if (SolutionPropertyReader.GetSolutionBoolProperty(hierarchy))
            {
                if (SolutionPropertyReader.GetSolutionIntProperty(hierarchy) > 0)
                {
                    var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                    // A null solution, a null project list or a count of zero all give
                    // default(OLECMDF), so the command is neither supported nor enabled.
                    if (projectService.CurrentOpenSolution == null
                        || projectService.CurrentOpenSolution.Projects == null
                        || projectService.CurrentOpenSolution.Projects.Count <= 0)
                    {
                        return default(OLECMDF);
                    }

                    var analyzeService =
                        (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

                    if (analyzeService != null)
                    {
                        // Supported alone greys the item during an analysis; supported plus
                        // enabled allows a new run.
                        return analyzeService.IsAnalyzing ? OLECMDF.OLECMDF_SUPPORTED : OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                    }

                    return default(OLECMDF);
                }
            }

            // Reached when either solution property check fails; the command is reported as
            // supported but invisible.
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
        }

        return default(OLECMDF);
    }

    public override void ProcessMessage(IntPtr hierarchyPtr, IntPtr itemIdPtr)
    {
        // Returns before IsRunning is set, so nothing needs resetting and the user gets a warning
        // instead of a run.
        if (SolutionEventsListener.GetInstance().IsSolutionUnavailable())
        {
            UnhandledExceptionManager.LogHandler("AnalyzeSolutionCommand->Run: solution loading...");

            var messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
            messageService.ShowGrowlWarning("The action cannot be performed at this time - Visual Studio still loading the project.");
            return;
        }

        var handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

        // A failed access check also returns before IsRunning is set; any dialog or error
        // reporting has already happened inside LoadAddInCommandTask.
        if (!this.LoadAddInCommandTask())
        {
            return;
        }

        // From here on, the outer finally always clears IsRunning and SkipProjectLoading, whether
        // the run succeeds or throws.
        this.IsRunning = true;

        var resultsGridService =
            (ViolationViewGridService)
            ServiceManager.Services.GetService(typeof(ViolationViewGridService));
        if (resultsGridService is null)
        {
            handledExceptionService.LogHandler("AnalyzeSolutionCommand->Run violationViewGridService == null");
        }

        var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

        if (analyzeService is null)
        {
            handledExceptionService.LogHandler("AnalyzeSolutionCommand->Run analyzeService == null");
        }

        try
        {
            var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (propertyService is null)
            {
                handledExceptionService.LogHandler("AnalyzeSolutionCommand->Run propertyService == null");
            }

            var runTests = (bool)propertyService.GetProperty("RunUnitTesting", false);

            try
            {
                // Stays true for the duration of the run; it is reset in the generic catch and
                // again unconditionally in the outer finally.
                analyzeService.SkipProjectLoading = true;

                if (analyzeService.ShouldShowViolations() && resultsGridService != null)
                {
                    if (resultsGridService.CurrentView() != null)
                    {
                        try
                        {
                            // Sets the wait cursor on the grandparent of the current view; a
                            // failure here is logged and does not stop the analysis.
                            resultsGridService.CurrentView().Parent.Parent.Cursor = Cursors.WaitCursor;
                        }
                        catch (Exception error)
                        {
                            handledExceptionService.LogExceptionHandler(error);
                        }
                    }
                }

                var outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                if (outputViewService is null)
                {
                    handledExceptionService.LogHandler("AnalyzeSolutionCommand->Run outputViewService == null");
                }

                outputViewService.Clear();
                outputViewService.Activate();

                if (analyzeService.ShouldShowViolations())
                {
                    const uint cmdShowAnalysisWindow = 8758u;

                    var commandService = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
                    var showAnalysisWindowCommand = commandService.FindCommand(cmdShowAnalysisWindow) as ShowAnalysisWindowCommand;

                    if (showAnalysisWindowCommand != null)
                    {
                        // Runs the show-window command directly with zero pointers, so the
                        // analysis window is opened before the results arrive.
                        showAnalysisWindowCommand.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                    }
                }

                if (resultsGridService != null)
                {
                    if (resultsGridService.SolutionView() != null)
                    {
                        resultsGridService.SolutionView().UpdateSummary(null, false);
                    }
                }

                // The delegate is invoked synchronously, so the analysis finishes before
                // RefreshSelectedFilesState updates the view.
                MethodInvoker processSolutionInvoker = this.ProcessSolution;
                processSolutionInvoker();

                this.RefreshSelectedFilesState();

                // Forces a full collection once the analysis and the view refresh are done.
                GC.Collect();
            }
            catch (InsufficientMemoryException)
            {
                // Memory exceptions are rethrown rather than reported; the finally blocks still
                // restore the cursor and clear the flags.
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception error)
            {
                // Any other failure is passed to the handled-exception service, and the command
                // then returns normally.
                analyzeService.SkipProjectLoading = false;
                handledExceptionService.HandledExceptionHandler(error);
            }
            finally
            {
                // Runs on every path, including the rethrown memory exceptions, so the cursor
                // never stays on WaitCursor.
                if (resultsGridService != null && resultsGridService.CurrentView() != null)
                {
                    try
                    {
                        resultsGridService.CurrentView().Parent.Parent.Cursor = Cursors.Default;
                    }
                    catch (Exception error)
                    {
                        handledExceptionService.LogExceptionHandler(error);
                    }
                }
            }
        }
        finally
        {
            analyzeService.SkipProjectLoading = false;
            this.IsRunning = false;
        }
    }

    /// <summary>
    /// Completion callback for an asynchronous invoke: AsyncState must hold the MethodInvoker,
    /// EndInvoke rethrows any exception from it, and the finally clears SkipProjectLoading even
    /// then or when arg is null.
    /// </summary>
    private void HandleProcessOperationCompleted(IAsyncResult arg)
    {
        try
        {
            if (arg != null)
            {
                var operation = (MethodInvoker)arg.AsyncState;

                operation.EndInvoke(arg);

                this.RefreshSelectedFilesState();
            }
        }
        finally
        {
            var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            analyzeService.SkipProjectLoading = false;
        }
    }

    [SuppressMessage("Microsoft.Design", "CA1031", Justification = "Reviewed. Suppression is OK here.")]
    private void ProcessSolution()
    {
        try
        {
            var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

            // ProcessSolution catches every exception here itself, so ProcessMessage's catch never
            // sees analysis errors and still proceeds to refresh the view.
            analyzeService.AnalyzeSolution(projectService.CurrentOpenSolution);
        }
        catch (Exception error)
        {
            UnhandledExceptionManager.GenericExceptionHandler(error);
        }
    }

    private void RefreshSelectedFilesState()
    {
        var violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
        // Reloads the solution view from the grid service so it reflects the results of the
        // finished analysis.
        violationViewGridService.UpdateSolutionView();
    }

    private bool LoadAddInCommandTask()
    {
        try
        {
            // A FileNotFoundException from the access check shows the license dialog and yields
            // false; any other exception is reported and also yields false.
            HostBridge.HasAccess();
            return true;
        }
        catch (System.IO.FileNotFoundException)
        {
            using (var licenseDialog = new LicenseDialog())
            {
                // Shown modally with the application wrapper as owner; whatever the user chooses,
                // the command still returns false and does not run.
                var result = licenseDialog.ShowDialog(this.ApplicationWrapper());
            }

            return false;
        }
        catch (Exception error)
        {
            var handledExceptionService =
                (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            handledExceptionService.HandledExceptionHandler(error);
        }

        return false;
    }
}
}
