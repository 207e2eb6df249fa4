/*
 * Implements a command that shows the current solution's .crdata analysis file in an editor
 * window. GetStatus builds the command's flags from three things: whether the analyze command is
 * correcting, whether a solution with projects is open, and whether the solution analyzer is
 * dirty. Execute renames an older .cirdata file to .crdata when only the old one exists, then asks
 * the shell whether the file is already open, opens it through the project only if not, and shows
 * the frame. Each call fetches its services from ServiceManager.Services. The two static helpers
 * only look up documents that are already open; they never open one.
 */
using System;
using System.IO;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using System.Windows.Forms;

namespace Singletons
{
    /// <summary>
    /// Sealed command handler whose state and action are supplied by the GetStatus and Execute
    /// overrides below.
    /// </summary>
    internal sealed class CommandHandler : CommandStatusHandler
    {
        #region Constructors and Destructor
        public CommandHandler()
        {
            // Sets the inherited CommandId to this handler's command id.
            CommandId = 0x2236;
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Most paths return OLECMDF_SUPPORTED alone, which leaves the command visible but
        /// disabled. Only a solution with projects and a solution analyzer that is not dirty adds
        /// OLECMDF_ENABLED. A missing analyzer returns 0, which sets no flags.
        /// </summary>
        public override OLECMDF GetStatus()
        {
            CommandHostService commandHostService = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
            // Looks up the command registered under this id. The check below applies only when
            // that command is an AnalyzeCommand.
            uint analyzeCommandId = 0x2222;
            AnalyzeCommand analyzeCommand = commandHostService.GetItem(analyzeCommandId) as AnalyzeCommand;
            if (analyzeCommand != null)
            {
                // While the analyze command is correcting, the command stays disabled whatever the
                // solution state.
                if (analyzeCommand.IsCorrecting)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }

            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService != null)
            {
                // The shell solution is passed to SolutionHelper, which decides whether a solution
                // is open and how many projects it has.
                IVsSolution vsSolution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                if (SolutionHelper.IsSolutionOpen(vsSolution))
                {
                    if (SolutionHelper.GetProjectCount(vsSolution) > 0)
                    {
                        IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                        // The VS solution may report projects before the project service has
                        // loaded any, so a missing service or an empty one keeps the command
                        // disabled.
                        if (projectService == null || !projectService.HasProjects)
                        {
                            return OLECMDF.OLECMDF_SUPPORTED;
                        }

                        SolutionAnalyzer solutionAnalyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
                        if (solutionAnalyzer != null)
                        {
                            // Enabled only when the analyzer is clean; the separate
                            // project-analysis command uses the opposite rule.
                            if (solutionAnalyzer.GetIsDirty())
                            {
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }

                            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                        }

                        // Reached when a solution with projects is open but no SolutionAnalyzer is
                        // registered.
                        return 0;
                    }
                }

                // Covers the case where no solution is open or the open solution has no projects.
                return OLECMDF.OLECMDF_SUPPORTED;
            }

            return OLECMDF.OLECMDF_SUPPORTED;
        }

        /// <summary>
        /// Opens or re-shows the .crdata file for the open solution. Failures in single steps such
        /// as the file move, the open-state query or HRESULT checks are logged and the method goes
        /// on. Any other exception reaches the outer catch.
        /// </summary>
        public override void Execute(IntPtr vsCommandExecOption, IntPtr vsCommandOutput)
        {
            // Fetched before the try block so that every catch below, the outer one included, can
            // log through it.
            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            try
            {
                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null)
                {
                    IVsSolution vsSolution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                    if (vsSolution == null)
                    {
                        // Only logs; the null solution is still passed to GetSolutionDirectory
                        // below.
                        handledExceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> vsSolution == null");
                    }

                    // This string becomes the base file name of the data files, e.g. "Foo" gives
                    // "<projectDirectoryPath>\Foo.crdata".
                    string solutionDirectory = SolutionHelper.GetSolutionDirectory(vsSolution);
                    IProjectService projectService = null;
                    // A failing service lookup is logged and leaves projectService null instead of
                    // ending the command.
                    try
                    {
                        projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    }
                    catch
                    {
                        handledExceptionService.LogHandler("ShowAnalysisWindowCommand -> Run -> error during getting IProjectService");
                    }

                    if (projectService == null)
                    {
                        handledExceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> projectService == null");
                    }

                    if (projectService.CurrentOpenSolution == null)
                    {
                        handledExceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> projectService.CurrentOpenSolution == null");
                    }

                    // Everything from building the path to showing the window needs an open
                    // solution in the project service.
                    if (projectService.CurrentOpenSolution != null)
                    {
                        string projectDirectoryPath = GetCiRProjectDirectory(projectService.CurrentOpenSolution);

                        // Runs before the file checks, so the folder for the current solution is
                        // ensured before any file in it is tested or moved.
                        ApplicationCodeIt.EnsureCirFolderForCurrentSolution();

                        var cirDataFilePathCheck = Path.Combine(projectDirectoryPath, string.Format("{0}.cirdata", solutionDirectory));
                        var crDataFilePath = Path.Combine(projectDirectoryPath, string.Format("{0}.crdata", solutionDirectory));

                        // Migrates the older extension only when the new file is absent, so an
                        // existing .crdata is never overwritten. A failed move is logged, and the
                        // command goes on with the .crdata path.
                        if (File.Exists(cirDataFilePathCheck))
                        {
                            if (!File.Exists(crDataFilePath))
                            {
                                try
                                {
                                    File.Move(cirDataFilePathCheck, crDataFilePath);
                                }
                                catch (Exception ex)
                                {
                                    handledExceptionService.LogExceptionHandler(ex);
                                }
                            }
                        }

                        IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                        // A missing setting reads as "". It is then stored as "basic", but the
                        // local copy stays "", so detailed logging is off for this call.
                        string logDetails = propertyService.GetProperty("LogDetails", "");
                        if (logDetails == "")
                        {
                            propertyService.SetProperty("LogDetails", "basic");
                        }

                        if (logDetails != null)
                        {
                            // Keeps the text after the first ';' only when that ';' is not the
                            // first character: "x;advanced" becomes "advanced", but ";advanced"
                            // stays as it is and does not turn logging on.
                            if (logDetails.IndexOf(";") > 0)
                            {
                                logDetails = logDetails.Substring(logDetails.IndexOf(";") + 1);
                            }
                        }

                        // Only the exact value "advanced" turns on the extra log lines for the
                        // path and the visibility.
                        bool showLogDetails = logDetails == "advanced";

                        if (showLogDetails)
                        {
                            handledExceptionService.LogHandler("Run ShowAnalysisWindow: " + crDataFilePath);
                        }


                        // The empty GUID is used as the view for both the open-state query and the
                        // open call. The hierarchy and item id start empty and are output-only for
                        // the query.
                        Guid filePhysicalView = Guid.Empty;
                        Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = packageService.ServiceProvider;
                        IVsUIHierarchy uiHierarchy = null;
                        uint itemID = 0;
                        IVsWindowFrame windowFrame = null;
                        IVsUIShellOpenDocument uiShellOpenDocument = (IVsUIShellOpenDocument)packageService.GetService(typeof(SVsUIShellOpenDocument));
                        if (uiShellOpenDocument == null)
                        {
                            handledExceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> uiShellOpenDocument == null");
                        }

                        // Stays 0 when the query throws, so a failed query falls through to
                        // opening the document.
                        int editor_already_opened = 0;
                        uint[] openItemIds;
                        try
                        {
                            openItemIds = null;
                            // IDO_IgnoreLogicalView matches the file open in any view. The call
                            // fills editor_already_opened with a nonzero value and returns the
                            // existing frame when the file is open.
                            var littleResult = uiShellOpenDocument.IsDocumentOpen(
                                    uiHierarchy,
                                    itemID,
                                    crDataFilePath,
                                    ref filePhysicalView,
                                    (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
                                    out uiHierarchy,
                                    openItemIds,
                                    out windowFrame,
                                    out editor_already_opened);
                        }
                        catch(Exception ex)
                        {
                            handledExceptionService.LogExceptionHandler(ex);
                        }                        

                        
                        // Starts as S_OK so the failure check below passes when the document was
                        // already open and no open call was made.
                        int hr = VSConstants.S_OK;
                        // Opens the file only when it is not open or no frame came back, so a
                        // second call brings the existing window forward instead of opening a
                        // duplicate.
                        if (editor_already_opened == 0 || windowFrame == null)
                        {
                            // Opens the file through the owning project and returns its frame,
                            // hierarchy and item id; sp is overwritten by this call.
                            hr = uiShellOpenDocument.OpenDocumentViaProject(
                                            crDataFilePath,
                                            ref filePhysicalView,
                                            out sp,
                                            out uiHierarchy,
                                            out itemID,
                                            out windowFrame);
                        }
                        try
                        {
                            // Turns a failed HRESULT into an exception only to log it; the method
                            // goes on, and the frame check below decides what happens next.
                            ErrorHandler.ThrowOnFailure(hr);
                        }
                        catch(Exception ex)
                        {
                            handledExceptionService.LogExceptionHandler(ex);
                        }

                        if (windowFrame != null)
                        {
                            // Show brings the frame to the front; its HRESULT is checked the same
                            // way, after the visibility is read.
                            hr = windowFrame.Show();
                            int isVisible = windowFrame.IsVisible();
                            if (showLogDetails)
                            {
                                handledExceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> isVisible == " + isVisible);
                            }

                            try
                            {
                                ErrorHandler.ThrowOnFailure(hr);
                            }
                            catch (Exception ex)
                            {
                                handledExceptionService.LogExceptionHandler(ex);
                            }

                            // Tab counts are refreshed only on a fresh open, not when an existing
                            // window was just brought forward.
                            if (editor_already_opened == 0)
                            {
                                CodeReviewService codeReviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
                                if (codeReviewService != null)
                                {
                                    if (codeReviewService.GetResultsControl() != null)
                                    {
                                        // Walks three parents up from the results control. The
                                        // counts are refreshed only if that ancestor is an
                                        // AnalysisTabView, so a change in control nesting silently
                                        // skips the refresh.
                                        var tabView = codeReviewService.GetResultsControl().Parent.Parent.Parent as AnalysisTabView;

                                        if (tabView != null)
                                        {
                                            tabView.RefreshTabCounts();
                                        }
                                    }
                                }
                            }
                        }
                        
                    }
                }
                else
                {
                    handledExceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> packageService == null");
                }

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
                handledExceptionService.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Returns true only when the shell reports filePath as already open with a frame. If the
        /// query throws, the defaults 0 and null make it return false. It never opens the document,
        /// and it returns false when no package service exists.
        /// </summary>
        internal static bool OpenDocument(string filePath)
        {
            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService != null)
            {
                Guid filePhysicalView = Guid.Empty;
                Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = packageService.ServiceProvider;
                IVsUIHierarchy uiHierarchy = null;
                uint itemID = 0;
                IVsWindowFrame windowFrame = null;
                IVsUIShellOpenDocument uiShellOpenDocument = (IVsUIShellOpenDocument)packageService.GetService(typeof(SVsUIShellOpenDocument));
                if (uiShellOpenDocument == null)
                {
                    handledExceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> uiShellOpenDocument == null");
                }

                int editor_already_opened = 0;
                uint[] openItemIds;
                try
                {
                    openItemIds = null;
                    var littleResult = uiShellOpenDocument.IsDocumentOpen(
                            uiHierarchy,
                            itemID,
                            filePath,
                            ref filePhysicalView,
                            (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
                            out uiHierarchy,
                            openItemIds,
                            out windowFrame,
                            out editor_already_opened);
                }
                catch (Exception ex)
                {
                    handledExceptionService.LogExceptionHandler(ex);
                }

                // Stays S_OK because no open call is made here, so the check below only runs for a
                // document that is already open.
                int hr = VSConstants.S_OK;
                if (editor_already_opened == 0 || windowFrame == null)
                {
                    return false;
                }

                try
                {
                    ErrorHandler.ThrowOnFailure(hr);
                }
                catch (Exception ex)
                {
                    handledExceptionService.LogExceptionHandler(ex);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same already-open query as OpenDocument, but it returns the existing frame, or null when
        /// the file is not open or no package service exists. It logs through the static
        /// UnhandledExceptionManager instead of the handled-exception service.
        /// </summary>
        internal static IVsWindowFrame OpenWindowFrame(string filePath)
        {
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService != null)
            {
                Guid filePhysicalView = Guid.Empty;
                Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = packageService.ServiceProvider;
                IVsUIHierarchy uiHierarchy = null;
                uint itemID = 0;
                IVsWindowFrame windowFrame = null;
                IVsUIShellOpenDocument uiShellOpenDocument = (IVsUIShellOpenDocument)packageService.GetService(typeof(SVsUIShellOpenDocument));
                if (uiShellOpenDocument == null)
                {
                    UnhandledExceptionManager.LogHandler("ShowAnalysisWindowCommand->Run-> uiShellOpenDocument == null");
                }

                int editor_already_opened = 0;
                uint[] openItemIds;
                try
                {
                    openItemIds = null;
                    var littleResult = uiShellOpenDocument.IsDocumentOpen(
                            uiHierarchy,
                            itemID,
                            filePath,
                            ref filePhysicalView,
                            (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
                            out uiHierarchy,
                            openItemIds,
                            out windowFrame,
                            out editor_already_opened);
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }

                int hr = VSConstants.S_OK;
                // A null frame means the caller must open the document itself; this method never
                // does.
                if (editor_already_opened == 0 || windowFrame == null)
                {
                    return null;
                }

                try
                {
                    ErrorHandler.ThrowOnFailure(hr);
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }

                return windowFrame;
            }

            return null;
        }
        #endregion
    }
}
