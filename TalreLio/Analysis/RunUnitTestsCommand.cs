/*
 * Drives an automated cycle in the IDE host. It saves, cleans and rebuilds the solution, then runs
 * the analysis command. While the solution reports empty or the correct-all command reports itself
 * enabled, it applies all corrections, rebuilds and reanalyzes. Commands are found in the command
 * registry by numeric ID and invoked with zero pointers. Each step calls Application.DoEvents and
 * sleeps one second so queued UI work can run. After the loop it clears the editor pane's undo
 * history and shows a completion message, and any exception goes to the handled-exception service.
 */
using System;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Constants = TalreLio.Core.Constants;

namespace Analysis
{
    internal sealed class RunUnitTestsCommand : GridRuleHandlerBase
    {
        public override OLECMDF CommandStatus()
        {
            // The command is always enabled and supported, whatever the solution's state.
            return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
        }

        public override void ProcessMessage(IntPtr a, IntPtr c)
        {
            try
            {
                // A failed build ends the run with no message, and so does a failed rebuild inside
                // the loop, which also skips the undo clearing.
                if (BuildSolution())
                {
                    Application.DoEvents();

                    System.Threading.Thread.Sleep(1000);

                    uint correctAllCommandId = 0x2222;
                    var commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
                    // This instance is fetched once, and its CommandStatus is asked again before
                    // each pass, so its answer decides whether another correction round runs.
                    var correctAllCommand = commandRegistry.FindCommand(correctAllCommandId) as CorrectAllCommand;
                    var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

                    RunAnalysis();

                    // The status must equal exactly Enabled plus Supported. For example, a command
                    // that reports only Supported ends the loop unless IsEmptySolution is true.
                    while (analyzeService.IsEmptySolution || correctAllCommand.CommandStatus() == (OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED))
                    {
                        CorrectAll();

                        if (!BuildSolution())
                            return;

                        Application.DoEvents();

                        System.Threading.Thread.Sleep(1000);

                        RunAnalysis();
                    }

                    // This runs only after a successful final build, once no more correction
                    // passes are needed.
                    ClearUndoStack();

                    MessageBox.Show(ApplicationWrapper(), "Unit Testing completed successfully.", Constants.ApplicationShortName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    var violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                    violationViewGridService.UpdateSolutionView();
                    Application.DoEvents();
                }
            }
            catch (Exception exception)
            {
                // Exceptions from any step, including failed casts or lookups, end here and are
                // not rethrown.
                var ihandler =
                    (IHandledExceptionService)
                    ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                ihandler.HandledExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Runs the command registered as 0x2203, then yields and sleeps one second before the
        /// caller reads the status again.
        /// </summary>
        private static void RunAnalysis()
        {
            var commandRegistry =
                (CommandRegistryService)
                ServiceManager.Services.GetService(typeof(CommandRegistryService));

            uint analyzeCommandId = 0x2203;
            var analyzeCommand =
                commandRegistry.FindCommand(analyzeCommandId) as AnalyzeSolutionCommand;

            analyzeCommand.ProcessMessage(IntPtr.Zero, IntPtr.Zero);

            Application.DoEvents();

            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// Uses the same command ID, 0x2222, that ProcessMessage uses for its status check.
        /// </summary>
        private static void CorrectAll()
        {
            var commandRegistry =
                (CommandRegistryService)
                ServiceManager.Services.GetService(typeof(CommandRegistryService));

            uint correctAllCommandId = 0x2222;

            var correctAllCommand =
                commandRegistry.FindCommand(correctAllCommandId) as CorrectAllCommand;

            correctAllCommand.ProcessMessage(IntPtr.Zero, IntPtr.Zero);

            // The correction pass does not finish before ProcessMessage returns, so this polls
            // each second until IsCorrecting turns false, letting pending messages run while a
            // correction is still running.
            while (correctAllCommand.IsCorrecting())
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Returns true only when the build reports zero failures. Unsaved editor changes are
        /// written to disk first, so the build sees them.
        /// </summary>
        private static bool BuildSolution()
        {
            var ambienceaddinservice =
                (IAmbienceAddInService)
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            ambienceaddinservice.ApplicationObject.Documents.SaveAll();
            Application.DoEvents();

            System.Threading.Thread.Sleep(1000);

            SolutionBuild cmdSolutionBuild = ambienceaddinservice.ApplicationObject.Solution.SolutionBuild;

            // Clean is called with true, so it waits until cleaning is done. Build is called with
            // false and returns at once, which is why BuildState is polled below.
            cmdSolutionBuild.Clean(true);
            Application.DoEvents();

            System.Threading.Thread.Sleep(1000);

            cmdSolutionBuild.Build(false);

            while (!object.Equals(cmdSolutionBuild.BuildState, vsBuildState.vsBuildStateDone))
            {
                Application.DoEvents();

                System.Threading.Thread.Sleep(1000);
            }

            // Any build error makes the result false, and in that case the reference is not
            // dropped and Application.DoEvents is not called.
            if (cmdSolutionBuild.LastBuildInfo > 0)
                return false;

            cmdSolutionBuild = null;

            Application.DoEvents();

            return true;
        }

        private static void ClearUndoStack()
        {
            var violationViewGridService =
                (ViolationViewGridService)
                ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            // This depends on the pane sitting exactly four Parent levels above the solution view.
            // Any other nesting makes the cast throw.
            var cmdOutputPane = (CrdataEditorPane)violationViewGridService.SolutionView().Parent.Parent.Parent.Parent;

            cmdOutputPane.Cursor = System.Windows.Forms.Cursors.WaitCursor;

            try
            {
                IOleUndoManager undoManager = cmdOutputPane.GetUndoManager();
                // UndoTo(null) is called until the undo manager throws. The first exception is
                // swallowed and ends the loop.
                while (true)
                {
                    try
                    {
                        undoManager.UndoTo(null);
                    }
                    catch
                    {
                        break;
                    }
                }
            }
            finally
            {
                // The finally block restores the cursor even when getting the undo manager throws.
                cmdOutputPane.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }
    }
}
