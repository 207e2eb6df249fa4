/*
 * Drives an automated test cycle inside Visual Studio. It saves the solution and clean-rebuilds it
 * through DTE, then runs the solution analysis command. It then analyzes, rebuilds and reanalyzes
 * until the analyzer has content and the analysis command's status differs from
 * supported-and-enabled. Collaborators come from the shared ServiceManager, and commands are
 * looked up in CommandHostService by numeric id. Between steps, DoEvents plus a one-second sleep
 * lets the IDE process queued work. Afterwards it undoes everything through the review host's undo
 * manager and shows a completion box and the review results; a failed build ends the run early.
 */
namespace Singletons
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    
    /// <summary>
    /// Stateless command handler, so every run fetches its services and commands again.
    /// </summary>
    internal sealed class UnitTestCommand : CommandStatusHandler
    {
        public UnitTestCommand() : 
                base()
        {
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public override Microsoft.VisualStudio.OLE.Interop.OLECMDF GetStatus()
        {
            return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
        }
        
        public override void Execute(System.IntPtr variantIn, System.IntPtr variantOut)
        {
            try
            {
                // If the first rebuild fails, Execute returns without any message or undo.
                if (RebuildSolution())
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(1000);
                    // RunAnalysis looks up the same id, so the two values must stay in step.
                    uint analyzeCommandId = 8738u;
                    CommandHostService commandHost = ((CommandHostService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CommandHostService))));
                    AnalyzeCommand __AnalyzeCommand = commandHost.GetItem(analyzeCommandId) as AnalyzeCommand;
                    SolutionAnalyzer __Analyzer = ((SolutionAnalyzer)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(SolutionAnalyzer))));
                    RunSolutionAnalysis();
                    // Repeats while the analyzer is empty or the analysis command still reports
                    // supported and enabled. A failing rebuild inside the loop returns at once,
                    // skipping the undo and the result display.
                    while ((__Analyzer.HasNoContent() || __AnalyzeCommand.GetStatus() == (Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED)))
                    {
                        RunAnalysis();
                        if ((RebuildSolution() == false))
                        {
                            return;
                        }
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(1000);
                        RunSolutionAnalysis();
                    }
                    // Reached only when the loop ends normally, so results are shown after the
                    // undo stack has been unwound.
                    UndoAllChanges();
                    System.Windows.Forms.DialogResult __Response = System.Windows.Forms.MessageBox.Show(GetOwnerWindow(), "Unit Testing completed successfully.", TalreLio.Core.Constants.ApplicationShortName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    CodeReviewService __ReviewService = ((CodeReviewService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService))));
                    __ReviewService.ShowResults();
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (System.Exception __e)
            {
                // Any exception lands here, including a null command from a failed as-cast or an
                // invalid cast in UndoAllChanges, and is passed to the handled-exception service.
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService __exceptionService = ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))));
                __exceptionService.HandledExceptionHandler(__e);
            }
        }
        
        /// <summary>
        /// Executes the solution analysis command with no VARIANT arguments, then waits one fixed
        /// second. Unlike RunAnalysis, it does not poll for completion.
        /// </summary>
        private static void RunSolutionAnalysis()
        {
            CommandHostService commandHost = ((CommandHostService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CommandHostService))));
            uint analyzeSolutionCommandId = 8707u;
            AnalyzeSolutionCommand __AnalyzeSolutionCommand = commandHost.GetItem(analyzeSolutionCommandId) as AnalyzeSolutionCommand;
            __AnalyzeSolutionCommand.Execute(System.IntPtr.Zero, System.IntPtr.Zero);
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(1000);
        }
        
        private static void RunAnalysis()
        {
            CommandHostService commandHost = ((CommandHostService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CommandHostService))));
            uint analyzeCommandId = 8738u;
            AnalyzeCommand __AnalyzeCommand = commandHost.GetItem(analyzeCommandId) as AnalyzeCommand;
            __AnalyzeCommand.Execute(System.IntPtr.Zero, System.IntPtr.Zero);
            // Polls IsAnalyzing once per second and pumps messages so the analysis can progress on
            // the UI thread.
            while (__AnalyzeCommand.IsAnalyzing)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(1000);
            }
        }
        
        /// <summary>
        /// Saves all documents, cleans, then starts a non-blocking build and polls BuildState until
        /// it reports done.
        /// </summary>
        private static bool RebuildSolution()
        {
            TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService __Ambience = ((TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService))));
            EnvDTE.DTE __applicationObject = (EnvDTE.DTE)(__Ambience.ApplicationObject);
            __applicationObject.Documents.SaveAll();
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(1000);
            EnvDTE.SolutionBuild __builder = __applicationObject.Solution.SolutionBuild;
            __builder.Clean(true);
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(1000);
            __builder.Build(false);
            while ((__builder.BuildState != EnvDTE.vsBuildState.vsBuildStateDone))
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(1000);
            }
            // LastBuildInfo counts projects that failed in the last build, so any failure returns
            // false.
            if ((__builder.LastBuildInfo > 0))
            {
                return false;
            }
            __builder = null;
            System.Windows.Forms.Application.DoEvents();
            return true;
        }
        
        private static void UndoAllChanges()
        {
            CodeReviewService __ReviewService = ((CodeReviewService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService))));
            // The review host control's fourth ancestor must implement IUndoProvider, or the cast
            // throws to Execute's handler.
            IUndoProvider receiver = (IUndoProvider)(__ReviewService.GetHostControl().Parent.Parent.Parent.Parent);
            ((System.Windows.Forms.Control)receiver).Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                Microsoft.VisualStudio.OLE.Interop.IOleUndoManager undoManager = receiver.GetUndoManager();
                // Calls UndoTo(null) until a call throws, which is the only way out of the loop.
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
                ((System.Windows.Forms.Control)receiver).Cursor = System.Windows.Forms.Cursors.Default;
            }
        }
    }
}
