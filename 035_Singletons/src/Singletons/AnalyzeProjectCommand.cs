/*
 * Handles the Analyze Project command. RunAnalysis refuses to start while a solution is still
 * loading or when the customized-rules check fails. Otherwise it marks the solution analysis
 * command (found by id 8707) as analyzing and the SolutionAnalyzer as reloading. While those flags
 * are set, it disables the violation grid, clears and activates the output view, runs one extra
 * command in analyzing mode, shows the violation form, and analyzes the project at the given index
 * through a delegate. Nested finally blocks re-enable the grid and clear both flags on every exit
 * past the analyzer check, including the memory exceptions that are rethrown.
 */
namespace Singletons
{
    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell.Interop;
    using TalreLio.C2CodeParser;
    using TalreLio.CodeItRight;
    using TalreLio.CodeItRight.More;
    using TalreLio.CodeItRight.Actions;
    using TalreLio.CodeItRight.RuleDesigner;
    using TalreLio.CodeItRight.Refactoring.RefactorRules;
    using TalreLio.CodeItRight.Refactoring.CodeCompletion;
    using TalreLio.CodeItRight.Refactoring.RefactorRules.GeneratorActions;    
    using TalreLio.CodeItRight.Services;
    using TalreLio.CodeObjectModel.Parser;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.CodeObjectModel.Generator;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.GuiModules;
    using TalreLio.Core.Services;
    using TalreLio.Core.Layout.Dockings;
    using TalreLio.CodeItRight.Refactoring.CodeCompletion.InternalObjectsCore;
    using TalreLio.CodeItRight.CodeAutoGenerate.UI;
    using Microsoft.VisualStudio.TextManager.Interop;

    /// <summary>
    /// Class to the Analyze Project execution
    /// </summary>
    internal sealed class AnalyzeProjectCommand : CommandStatusHandler
    {
        /// <summary>
        /// Constructor Menu Command
        /// </summary>
        public AnalyzeProjectCommand()
            : base()
        {
            // Sets the id this handler is registered under; handlers are fetched from
            // CommandHostService.GetMenuCommand by such ids, as RunAnalysis does below.
            this.CommandId = 8708;
        }

        /// <summary>
        /// Gets the status option box
        /// </summary>
        public override OLECMDF GetStatus()
        {
            {
                // Always reports supported without the enabled flag, whatever the solution or
                // analysis state.
                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        public override void Execute(IntPtr pvaIn, IntPtr pvaOut)
        {
            throw StaticHolder111.Invoke();
        }

        /// <summary>
        /// Initiator class for Analyze Project.
        /// </summary>
        public void RunAnalysis(int projectIndex)
        {
            // Bails out before any flag is set, so nothing has to be cleaned up on this path.
            if (SolutionLoadWatcher.GetInstance().IsSolutionLoadPending())
            {
                UnhandledExceptionManager.LogHandler("AnalyzeProjectCommand->Run: solution loading...");
                MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                messageService.ShowGrowlWarning("The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }

            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            // A failed check has already shown the license dialog or reported the error inside
            // CheckLicense, so this only returns.
            if (!CheckLicense())
            {
                return;
            }
       
            CommandHostService menuService = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
            uint commandId = 8707;
            // The IsAnalyzing flag on this shared instance is the busy marker;
            // OpenFilesAnalyzeCommand.GetStatus reads it to keep its own item disabled while an
            // analysis runs.
            AnalyzeSolutionCommand menuCommand = menuService.GetMenuCommand(commandId) as AnalyzeSolutionCommand;

            // From here on every exit must clear IsAnalyzing; the early return below does it by
            // hand and the outer finally does it for the rest.
            menuCommand.IsAnalyzing = true;
            CodeReviewService violationViewGridService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
            // A missing review service is only logged; every later grid step checks it for null
            // again.
            if (violationViewGridService == null)
            {
                handledExceptionService.LogHandler("AnalyzeProjectCommand->Run violationViewGridService == null");
            }

            SolutionAnalyzer analyzeService = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
            // Without the analyzer nothing can run, and the try/finally that normally resets the
            // busy flag has not started yet, so the flag is cleared here directly.
            if (analyzeService == null)
            {
                handledExceptionService.LogHandler("AnalyzeProjectCommand->Run analyzeService == null");
                menuCommand.IsAnalyzing = false;
                return;
            }

            try
            {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                if (propertyService == null)
                {
                    handledExceptionService.LogHandler("AnalyzeProjectCommand->Run propertyService == null");
                }

                bool runUnitTesting = propertyService.GetProperty("RunUnitTesting", false);

                try
                {
                    try
                    {
                        // Stays true for the whole run; the outer finally sets it back to false.
                        analyzeService.SetIsReloading(true);

                        // In analyzing mode the grid's first nested control is disabled for the
                        // duration of the run, and the inner finally enables it again. If that
                        // control cannot be reached, the failure is logged rather than allowed to
                        // stop the analysis.
                        if (analyzeService.GetAnalyzingMode())
                        {
                            if (violationViewGridService != null)
                            {
                                if (violationViewGridService.GetViolationViewGridControl() != null)
                                {
                                    try
                                    {
                                        violationViewGridService.GetViolationViewGridControl().Controls[0].Controls[0].Enabled = false;
                                    }
                                    catch (Exception ex)
                                    {
                                        handledExceptionService.LogExceptionHandler(ex);
                                    }
                                }
                            }
                        }

                        OutputViewService outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                        if (outputViewService == null)
                        {
                            handledExceptionService.LogHandler("AnalyzeProjectCommand->Run outputViewService == null");
                        }

                        // Clears previous output and brings the pane forward before the analysis
                        // starts.
                        outputViewService.Clear();
                        outputViewService.Activate();

                        if (analyzeService.GetAnalyzingMode())
                        {
                            // The commandId variable is reused for a second lookup. In analyzing
                            // mode, the command registered under 8758 is executed with empty
                            // arguments if the host returns one of the expected type.
                            commandId = 8758;
                            CommandHandler menuCommand8758 = menuService.GetMenuCommand(commandId) as CommandHandler;
                            if (menuCommand8758 != null)
                            {
                                menuCommand8758.Execute(IntPtr.Zero, IntPtr.Zero);
                            }
                        }

                        if (violationViewGridService != null)
                        {
                            if (violationViewGridService.GetViolationViewGridForm() != null)
                            {
                                // Shows the violation form, when one exists, before the analysis
                                // begins.
                                violationViewGridService.GetViolationViewGridForm().Show(null, false);
                            }
                        }

                        // The delegate resolves the project by index in the currently open
                        // solution and passes it to a freshly fetched SolutionAnalyzer. Ordinary
                        // exceptions from the lookup or the analysis are reported and swallowed
                        // here, so the follow-up calls after Invoke still run; memory exceptions
                        // propagate.
                        AnalyzeProjectHandler invoker = new AnalyzeProjectHandler(delegate(int idx)
                        {
                            try
                            {
                                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                                IProject activeProject = projectService.CurrentOpenSolution.Projects[idx];

                                SolutionAnalyzer analyzeService2 = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
                                analyzeService2.AnalyzeProject(activeProject);
                            }
                            catch (InsufficientMemoryException)
                            {
                                throw;
                            }
                            catch (OutOfMemoryException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                IHandledExceptionService handledExceptionService2 = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                handledExceptionService2.HandledExceptionHandler(ex);
                            }
                        });

                        // A plain delegate Invoke runs synchronously, so the project analysis has
                        // finished before the two follow-up calls below.
                        invoker.Invoke(projectIndex);
                        CustomizeMenuCommand8712();
                        AlderSlot.Invoke();
                    }
                    catch (InsufficientMemoryException)
                    {
                        // Memory exceptions are rethrown unchanged, and the finally blocks still
                        // restore the grid and both flags on the way out.
                        throw;
                    }
                    catch (OutOfMemoryException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Other failures reset the reloading flag and are reported rather than
                        // rethrown, so RunAnalysis returns normally once the finally blocks have
                        // run.
                        analyzeService.SetIsReloading(false);
                        handledExceptionService.HandledExceptionHandler(ex);
                    }
                }
                finally
                {
                    // The grid is re-enabled on every path when the review service is available.
                    if (violationViewGridService != null && violationViewGridService.GetViolationViewGridControl() != null)
                    {
                        try
                        {
                            // Failures to reach the nested control are only logged, so they cannot
                            // replace an exception that is already propagating.
                            violationViewGridService.GetViolationViewGridControl().Controls[0].Controls[0].Enabled = true;
                        }
                        catch (Exception ex)
                        {
                            handledExceptionService.LogExceptionHandler(ex);
                        }
                    }
                }
            }
            finally
            {
                // Runs last on every path past the analyzer check, so neither the reloading flag
                // nor IsAnalyzing can stay set after a failure.
                analyzeService.SetIsReloading(false);
                menuCommand.IsAnalyzing = false;
            }
        }

        private void CustomizeMenuCommand8712()
        {
            CodeReviewService violationViewGridService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
            // Delegates to the review service's method of the same name once the project analysis
            // has completed.
            violationViewGridService.CustomizeMenuCommand8712();
        }

        /// <summary>
        /// Returns true only when FileServices.CheckCustomizedRulesFilesExists completes without
        /// throwing. A FileNotFoundException shows a modal LicenseDialog owned by the main window,
        /// disposes it however it closes, and then returns false. Any other exception is reported
        /// through the handled-exception service and also yields false.
        /// </summary>
        internal bool CheckLicense()
        {
            #region Code checking for customized rules

            LicenseDialog checkCustomizedRulesForm;
            IHandledExceptionService handledExceptionService;
            try
            {
                FileServices.CheckCustomizedRulesFilesExists();
                return true;
            }                
            catch (System.IO.FileNotFoundException)
            {
                checkCustomizedRulesForm = new LicenseDialog();
                try
                {
                    DialogResult dr = checkCustomizedRulesForm.ShowDialog(TalreLio.Core.Services.ServiceManager.MainWindow);
                }
                finally
                {
                    if (checkCustomizedRulesForm != null)
                    {
                        checkCustomizedRulesForm.Dispose();
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);
            }
            #endregion Code checking for customized rules
            // Reached only after an exception other than FileNotFoundException has been reported.
            return false;
        }

        /// <summary>
        /// Signature of the inline analysis delegate in RunAnalysis, which takes the project's
        /// index in the open solution.
        /// </summary>
        private delegate void AnalyzeProjectHandler(int projectIndex);
    }
}
