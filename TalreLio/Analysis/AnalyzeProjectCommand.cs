/*
 * Analyzes one project of the open solution, chosen by its index, and handles the UI and flag
 * changes around that run. RunProjectAnalysis first refuses while the solution is still loading or
 * the license check fails. It then marks the command registered under 8707 as running, sets
 * SkipProjectLoading on AnalyzeService, and prepares the output pane, analysis window and grid.
 * Next it runs AnalyzeProjectAtIndex synchronously through the AnalyzeProjectHandler delegate and
 * refreshes the solution view. Finally blocks reset the cursor, SkipProjectLoading and IsRunning
 * once the main try is entered. AnalysisCompleted has the shape of an asynchronous callback for
 * that delegate.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

namespace Analysis
{
    #region Classes

    internal sealed class AnalyzeProjectCommand : GridRuleHandlerBase
    {
        #region Constructors and Destructors

        public AnalyzeProjectCommand()
        {
            windowHandleValue = 8708;
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Reports the command as supported but never enabled, whatever the solution or analysis
        /// state.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override OLECMDF CommandStatus()
        {
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        #endregion

        #region Methods

        public override void ProcessMessage(IntPtr a, IntPtr c)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// a is the index into CurrentOpenSolution.Projects and is passed unchanged to
        /// AnalyzeProjectAtIndex. There, any exception from the lookup or the analysis, other than
        /// the memory ones, is caught and reported.
        /// </summary>
        public void RunProjectAnalysis(int a)
        {
            // Both refusal checks run before IsRunning is set, so a refused call leaves the other
            // commands' status untouched.
            if (SolutionEventsListener.GetInstance().IsSolutionUnavailable())
            {
                UnhandledExceptionManager.LogHandler("AnalyzeProjectCommand->Run: solution loading...");
                var g2 = (MessageService) ServiceManager.Services.GetService(typeof (MessageService));
                g2.ShowGrowlWarning(
                    "The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }

            var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // ValidateLicense has already shown a dialog or reported the error before returning
            // false.
            if (!ValidateLicense())
            {
                return;
            }

            var registry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
            uint cmdId = 8707;
            var analyzeCommand = registry.FindCommand(cmdId) as AnalyzeSolutionCommand;
            // While this is true, the CommandStatus methods that find this command report
            // SUPPORTED only, which greys them out. It is reset by the early return below or by
            // the outer finally.
            analyzeCommand.IsRunning = true;

            var vsService = (ViolationViewGridService)ServiceManager.Services.
                GetService(typeof(ViolationViewGridService));
            if (null == vsService)
            {
                exceptionService.LogHandler("AnalyzeProjectCommand->Run violationViewGridService == null");
            }
            var analyzeService = (AnalyzeService)ServiceManager.Services.
                GetService(typeof(AnalyzeService));
            if (null == analyzeService)
            {
                exceptionService.LogHandler("AnalyzeProjectCommand->Run analyzeService == null");
                // This return comes before the outer try, so the flag set above has to be cleared
                // here by hand.
                analyzeCommand.IsRunning = false;
                return;
            }
            try
            {
                var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                if (null == propertyService)
                {
                    exceptionService.LogHandler("AnalyzeProjectCommand->Run propertyService == null");
                }
                bool prevUnitTesting = propertyService.GetProperty("RunUnitTesting", false);
                try
                {
                    // Stays true for the whole run. It is reset in the catch for general
                    // exceptions and again in the outer finally.
                    analyzeService.SkipProjectLoading = true;

                    if (analyzeService.ShouldShowViolations())
                    {
                        if (null != vsService)
                        {
                            if (null != vsService.CurrentView())
                            {
                                try
                                {
                                    // The wait cursor goes on the view's grandparent control. A
                                    // failure is only logged, and the inner finally restores the
                                    // default cursor.
                                    vsService.CurrentView().Parent.Parent.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                                }
                                catch (Exception e)
                                {
                                    exceptionService.LogExceptionHandler(e);
                                }
                            }
                        }
                    }

                    var outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                    if (null == outputViewService)
                    {
                        exceptionService.LogHandler("AnalyzeProjectCommand->Run outputViewService == null");
                    }
                    // Output from an earlier run is cleared, and the pane is brought forward
                    // before analysis starts.
                    outputViewService.Clear();
                    outputViewService.Activate();
                    if (analyzeService.ShouldShowViolations())
                    {
                        // cmdId is reused to find the analysis window command, which is invoked
                        // directly with zero pointers, only when violations are to be shown.
                        cmdId = 8758;
                        var uiFilter = registry.FindCommand(cmdId) as ShowAnalysisWindowCommand;
                        if (null != uiFilter)
                        {
                            uiFilter.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                        }
                    }

                    // Clean the problems grid.
                    if (null != vsService)
                    {
                        if (null != vsService.SolutionView())
                        {
                            // The grid's summary message is hidden before the project runs.
                            vsService.SolutionView().UpdateSummary(null, false);
                        }
                    }

                    // Invoking the delegate directly, not through BeginInvoke, runs the analysis
                    // on the calling thread. UpdateSolutionView and DoEvents therefore run only
                    // after it returns.
                    var del = new AnalyzeProjectHandler(AnalyzeProjectAtIndex);
                    del(a);

                    UpdateSolutionView();
                    // Pending window messages are processed before the finally blocks restore the
                    // cursor and clear the flags.
                    Application.DoEvents();
                }
                catch (InsufficientMemoryException)
                {
                    // Memory exceptions propagate to the caller, but both finally blocks still run
                    // first.
                    throw;
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception e3)
                {
                    // Other exceptions are reported through the handled-exception service and are
                    // not rethrown, so the caller sees a normal return.
                    analyzeService.SkipProjectLoading = false;
                    exceptionService.HandledExceptionHandler(e3);
                }
                finally
                {
                    if (null != vsService && null != vsService.CurrentView())
                    {
                        try
                        {
                            vsService.CurrentView().Parent.Parent.Cursor = System.Windows.Forms.Cursors.Default;
                        }
                        catch (Exception e3)
                        {
                            exceptionService.LogExceptionHandler(e3);
                        }
                    }
                }
            }
            finally
            {
                analyzeService.SkipProjectLoading = false;
                analyzeCommand.IsRunning = false;
            }
        }

        /// <summary>
        /// Recovers the AnalyzeProjectHandler from the AsyncResult and calls EndInvoke, which
        /// completes the call and rethrows any exception it raised. After that it refreshes the
        /// view. The finally clears SkipProjectLoading even when EndInvoke throws or a is null.
        /// </summary>
        private void AnalysisCompleted(IAsyncResult a)
        {
            try
            {
                if (null != a)
                {
                    var del = (AnalyzeProjectHandler)(((AsyncResult)a).AsyncDelegate);
                    del.EndInvoke(a);
                    UpdateSolutionView();
                }
            }
            finally
            {
                var analyzeService = (AnalyzeService)ServiceManager.Services.
                    GetService(typeof(AnalyzeService));
                analyzeService.SkipProjectLoading = false;
            }
        }

        /// <summary>
        /// Resolves the project at index a in the current open solution and analyzes it. Non-memory
        /// exceptions are reported and not propagated, so RunProjectAnalysis still goes on to
        /// refresh the solution view.
        /// </summary>
        private void AnalyzeProjectAtIndex(int a)
        {
            try
            {
                var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                IProject project = projectService.CurrentOpenSolution.Projects[a];
                var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                analyzeService.AnalyzeProject(project);
            }
            catch (InsufficientMemoryException)
            {
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e1)
            {
                var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.HandledExceptionHandler(e1);
            }
        }

        private void UpdateSolutionView()
        {
            var vsService = (ViolationViewGridService)ServiceManager.Services.
                GetService(typeof(ViolationViewGridService));
            vsService.UpdateSolutionView();
        }

        /// <summary>
        /// Returns true when OptionStore.CheckReady succeeds. On FileNotFoundException it shows the
        /// license dialog modally, owned by ApplicationWrapper(), disposes it, and returns false
        /// whatever the dialog result. Any other exception is reported and also returns false.
        /// </summary>
        internal bool ValidateLicense()
        {
            try
            {
                OptionStore.CheckReady();
                return true;
            }
            catch (System.IO.FileNotFoundException)
            {
                var dlg = new LicenseDialog();
                try
                {
                    System.Windows.Forms.DialogResult result = dlg.ShowDialog(ApplicationWrapper());
                }
                finally
                {
                    if (null != dlg)
                    {
                        dlg.Dispose();
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.HandledExceptionHandler(e);
                return false;
            }
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Gives AnalyzeProjectAtIndex a delegate type, so it can be invoked directly or completed
        /// through EndInvoke in AnalysisCompleted.
        /// </summary>
        private delegate void AnalyzeProjectHandler(int projectIndex);

        #endregion
    }

    #endregion
}
