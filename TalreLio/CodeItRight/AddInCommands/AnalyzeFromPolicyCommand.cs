/*
 * Runs a policy-driven analysis of given project files and reports whether it passed. Run checks
 * access first, then clears and shows the output view and opens the analysis window through
 * ShowAnalysisWindow. It then analyzes with an extra assembly-resolve path pointing at the rules
 * directory. Run returns false only when the analysis found violations; FlickerEditorHeader
 * separately clears the solution rules from the violation grid.
 */
using System;
using System.Windows.Forms;
using Analysis;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.Core;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.AddInCommands
{
    public sealed class AnalyzeFromPolicyCommand
    {
        public AnalyzeFromPolicyCommand()
        {
        }

        /// <summary>
        /// Opens the analysis window by invoking the registered ShowAnalysisWindowCommand directly
        /// with zero pointers. When the registry or the command cannot be found, the method only
        /// writes log entries.
        /// </summary>
        public void ShowAnalysisWindow()
        {
            var commandService = (CommandRegistryService) ServiceManager.Services.GetService(typeof(CommandRegistryService));
            if (commandService == null)
            {
                UnhandledExceptionManager.LogHandler("AnalyzeFromPolicyCommand->ShowAnalysisWindow, cmdService = null");
                // Logs the service container's text form next to the null-registry message.
                UnhandledExceptionManager.LogHandler("AnalyzeFromPolicyCommand->ShowAnalysisWindow, " +
                                                     ServiceManager.Services.ToString());
            }
            else
            {
                const uint reportsViewCommandId = 8758U;
                var commandTarget = commandService.FindCommand(reportsViewCommandId) as ShowAnalysisWindowCommand;
                if (commandTarget != null)
                {
                    commandTarget.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("AnalyzeFromPolicyCommand->ShowAnalysisWindow, cmd = null");
                }
            }
        }

        /// <summary>
        /// The result means "passed": true on expired access, when there is no open solution, when
        /// no violations are found, and after any caught exception. It is false only when Analyze
        /// returns a non-empty list, for example three rules gives false, while null or zero rules
        /// gives true.
        /// </summary>
        public bool Run(IProjectFile[] projectFiles)
        {
            var handledExceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            if (!ValidateLicense())
            {
                UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Policy, AnalyzeFromPolicyCommand: evaluation expired.");
                var r = MessageBox.Show("CodeIt.Right evaluation copy expired.", Constants.ApplicationShortName, MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return true;
            }

            var analyzeService =
                (AnalyzeService) ServiceManager.Services.GetService(typeof(AnalyzeService));
            try
            {
                var projectService = (IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
                var service = (OutputViewService) ServiceManager.Services.GetService(typeof(OutputViewService));
                // Clearing and activating the output view, then pumping the message loop, lets the
                // view repaint before the long-running analysis blocks the thread.
                service.Clear();
                service.Activate();
                Application.DoEvents();
                // A missing solution is only logged here; the window is still shown, but the
                // analysis below is skipped.
                if (projectService.CurrentOpenSolution == null)
                {
                    handledExceptionService.LogHandler("AnalyzeFromPolicyCommand->Run-> projectService.CurrentOpenSolution == null");
                }

                handledExceptionService.LogHandler("AnalyzeFromPolicyCommand->Run-> Show analysis window");
                ShowAnalysisWindow();
                if (projectService.CurrentOpenSolution != null)
                {
                    var currentDomain = AppDomain.CurrentDomain;
                    // Rule assemblies may need resolving during analysis, so the resolve handler
                    // and the rules directory are installed just for this call.
                    currentDomain.AssemblyResolve +=
                        AssemblyLoader.Instance.AssemblyResolveEventHandler;
                    var additionalPathes = new string[1];
                    var ruleService = (IRuleService) ServiceManager.Services.GetService(typeof(IRuleService));
                    additionalPathes[0] = ruleService.RulesDirectory;
                    AssemblyLoader.Instance.AdditionalPathes = additionalPathes;
                    try
                    {
                        handledExceptionService.LogHandler("AnalyzeFromPolicyCommand->Run-> AnalyzeProjectFiles...");
                        var rules = analyzeService.Analyze(projectFiles, false);
                        handledExceptionService.LogHandler("AnalyzeFromPolicyCommand->Run-> AnalyzeProjectFiles violations: " +
                                                           ((rules == null) ? "null" : rules.Count.ToString()));
                        if (rules != null && rules.Count > 0)
                        {
                            return false;
                        }
                    }
                    finally
                    {
                        // The finally block removes the extra path and the handler even when
                        // Analyze throws, so later assembly loads in the domain do not use them.
                        AssemblyLoader.Instance.AdditionalPathes = null;
                        currentDomain.AssemblyResolve -=
                            AssemblyLoader.Instance.AssemblyResolveEventHandler;
                    }
                }
            }
            catch (InsufficientMemoryException)
            {
                // Both out-of-memory exceptions show a dialog instead of being logged, and Run
                // then returns true.
                VsPackage.ShowOomDialog();
            }
            catch (OutOfMemoryException)
            {
                VsPackage.ShowOomDialog();
            }
            catch (Exception obj)
            {
                handledExceptionService.LogExceptionHandler(obj);
            }

            return true;
        }

        /// <summary>
        /// Despite its name, the method only clears the solution rules from the violation grid
        /// service, and does nothing when that service is absent.
        /// </summary>
        public void FlickerEditorHeader()
        {
            var violationViewGridService = (ViolationViewGridService) ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (violationViewGridService != null)
            {
                violationViewGridService.ClearSolutionRules();
            }
        }

        /// <summary>
        /// Access is judged only by whether HostBridge.HasAccess throws, not by any value it
        /// returns. A missing file means no access without logging, and any other exception is
        /// passed to the handled-exception service before returning false.
        /// </summary>
        private bool ValidateLicense()
        {
            IHandledExceptionService handledExceptionService;
            try
            {
                HostBridge.HasAccess();
                return true;
            }
            catch (System.IO.FileNotFoundException)
            {
                return false;
            }
            catch (Exception obj)
            {
                handledExceptionService =
                    (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(obj);
            }

            return false;
        }
    }
}
