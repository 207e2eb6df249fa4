/*
 * Runs code analysis on the files or folders picked in Solution Explorer, as a Visual Studio menu
 * command. GetStatus picks the menu label and enabled state from the current selection and from
 * the busy flags that CanAnalyze reads. Execute gathers the same selection through
 * GetSelectedProjectFiles and hands it to RunAnalysis. RunAnalysis marks the solution-analysis
 * command as busy and flags the analyzer as reloading. It then clears the output and explorer
 * views, analyzes the files through AddProjectFile and refreshes violations. It resets both flags
 * at the end, whether or not the analysis fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace Singletons
{
    /// <summary>
    /// Command handler whose state lives in shared services fetched from ServiceManager, not in
    /// fields, so the status and execute paths always see the same analyzer and command objects.
    /// </summary>
    internal class CommandBase : CommandStatusHandler
    {
        /// <summary>
        /// Signature of AddProjectFile; RunAnalysis calls it synchronously, and
        /// AddProjectFile_Completed expects an instance of it as the AsyncState of an asynchronous
        /// call.
        /// </summary>
        private delegate void AnalyzeFilesDelegate(IProjectFile[] projectFiles, bool showProgress);

        #region Properties

        /// <summary>
        /// The ampersand marks the following letter as the menu access key, so these labels show as
        /// underlined mnemonics.
        /// </summary>
        protected const string AnalyzeFileLabel = "Analyze &File";
        private const string AnalyzeMultipleMenuText = "Analyze &Files";
        private const string AnalyzeFolderMenuText = "Analyze &Folder";

        #endregion

        #region Ctor

        public CommandBase()
        {
            // Id under which this command is registered; the sibling commands looked up later use
            // the ids 8707, 8738 and 8758.
            CommandId = 8768u;
        }

        #endregion

        #region Methods

        // Called by VisualStudio to determine if the command should be shown or
        // hidden, and if the command should be selectable in the menus or not.
        public override OLECMDF GetStatus()
        {
            {
                // Without the package service the method returns zero flags, so the command is
                // reported as not supported at all.
                IPackageService package = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (package != null)
                {
                    var vsSolution = (IVsSolution)package.GetService(typeof(IVsSolution));
                    // A solution that is not loaded, or one with no files, drops through to the
                    // supported-but-invisible result at the end, which hides the menu item.
                    if (vsSolution.IsLoaded())
                    {
                        if (vsSolution.SolutionFilesCount() > 0)
                        {
                            IProjectService projectService =
                                (IProjectService)
                                ServiceManager.Services.GetService(typeof(IProjectService));

                            // A solution with files but no projects, or a missing add-in service,
                            // returns zero flags instead of hiding the item.
                            if (projectService.HasProjects)
                            {
                                var ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                                if (ambienceAddInService != null)
                                {
                                    var isFolder = false;
                                    // The selection is read again on every status query, so the
                                    // label follows the current Solution Explorer selection;
                                    // isFolder comes back true if any selected item was treated as
                                    // a folder.
                                    IProjectFile[] selectedProjectFiles = GetSelectedProjectFiles(ambienceAddInService.ApplicationObject, ref isFolder);
                                    if (selectedProjectFiles != null)
                                    {
                                        if (isFolder)
                                        {
                                            ComResultChecker.SetText(MenuCommand, AnalyzeFolderMenuText);
                                        }
                                        else
                                        {
                                            // For example, two selected files that each map to one
                                            // project file give an array of length 2 and the label
                                            // "Analyze &Files".
                                            if (selectedProjectFiles.Length == 1)
                                            {
                                                ComResultChecker.SetText(MenuCommand, AnalyzeFileLabel);
                                            }
                                            else if (selectedProjectFiles.Length > 1)
                                            {
                                                ComResultChecker.SetText(MenuCommand, AnalyzeMultipleMenuText);
                                            }
                                            else
                                            {
                                                // A zero-length array is handled here, but
                                                // GetSelectedProjectFiles returns null rather than
                                                // an empty array, so this branch only guards the
                                                // case.
                                                ComResultChecker.SetText(MenuCommand, AnalyzeFileLabel);
                                                return OLECMDF.OLECMDF_SUPPORTED;
                                            }
                                        }

                                        // CanAnalyze returns true while an analysis is running or
                                        // the analyzer is dirty, so the item is enabled only when
                                        // it returns false; otherwise control falls through to the
                                        // supported-but-disabled result below.
                                        if (!CanAnalyze())
                                        {
                                            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                                        }
                                    }

                                    // Reached when nothing usable is selected or the command is
                                    // busy: the label is reset and the item stays visible but
                                    // disabled.
                                    if (isFolder)
                                    {
                                        ComResultChecker.SetText(MenuCommand, AnalyzeFolderMenuText);
                                    }
                                    else
                                    {
                                        ComResultChecker.SetText(MenuCommand, AnalyzeFileLabel);
                                    }
                                    return OLECMDF.OLECMDF_SUPPORTED;
                                }
                            }

                            return default(OLECMDF);
                        }
                    }

                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
                }

                return default(OLECMDF);
            }
        }

        // The function is called by VisualStudio when this command is clicked.
        public override void Execute(IntPtr vEventArgs, IntPtr pvOut)
        {
            var ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (ambienceAddInService != null)
            {
                var isFolder = false;
                // The folder flag is passed on as showProgress, so progress is shown only when a
                // folder was part of the selection.
                IProjectFile[] projectFiles = GetSelectedProjectFiles(ambienceAddInService.ApplicationObject, ref isFolder);
                if (projectFiles != null)
                {
                    RunAnalysis(projectFiles, isFolder);
                }
            }
        }

        public void RunAnalysis(IProjectFile[] projectFiles, bool showProgress)
        {
            // While the solution is still loading, the run is refused with a warning notification
            // and no flags are touched.
            if (SolutionLoadWatcher.GetInstance().IsSolutionLoadPending())
            {
                UnhandledExceptionManager.LogHandler("AnalyzeFileCommand->Run: solution loading...");
                var messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                messageService.ShowGrowlWarning("The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }

            var exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // The license check may show a modal dialog; a false result ends the run before any
            // busy flag is set.
            if (!CheckAnalyzerAvailable())
            {
                return;
            }

            var commandService = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
            var commandRunning = commandService.GetItem(8707u) as AnalyzeSolutionCommand;
            // Setting this flag makes CanAnalyze report busy, so GetStatus disables this command
            // until the outer finally clears it.
            commandRunning.IsAnalyzing = true;

            var violationViewGridService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
            if (violationViewGridService == null)
            {
                exService.LogHandler("AnalyzeFileCommand->Run violationViewGridService == null");
            }

            var analyzeService = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
            if (analyzeService == null)
            {
                exService.LogHandler("AnalyzeFileCommand->Run analyzeService == null");
            }

            try
            {
                var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                if (propertyService == null)
                {
                    exService.LogHandler("AnalyzeFileCommand->Run propertyService == null");
                }

                var isRunningUnitTesting = propertyService.GetProperty("RunUnitTesting", false);
                try
                {
                    // Marks the analyzer as reloading for the length of the run; the inner catch,
                    // the outer finally and AddProjectFile_Completed all set it back to false.
                    analyzeService.SetIsReloading(true);

                    if (analyzeService.ShowButtonViolations())
                    {
                        if (violationViewGridService != null)
                        {
                            if (violationViewGridService.ViolationsUltraDropDown() != null)
                            {
                                try
                                {
                                    // Applied before the analysis to the violations drop-down; the
                                    // finally block below applies the same chain with a different
                                    // last argument, and failures in either call are only logged.
                                    InstanceHolder0323.Invoke(SlotHolder059.Invoke(SlotHolder059.Invoke(violationViewGridService.ViolationsUltraDropDown())), SingletonHolder072.Call());
                                }
                                catch (Exception ex)
                                {
                                    exService.LogExceptionHandler(ex);
                                }
                            }
                        }
                    }

                    var outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                    if (outputViewService == null)
                    {
                        exService.LogHandler("AnalyzeFileCommand->Run outputViewService == null");
                    }

                    // Clears the output pane and brings it forward so it shows only this run's
                    // messages.
                    outputViewService.Clear();
                    outputViewService.Activate();

                    if (analyzeService.ShowButtonViolations())
                    {
                        // When violation buttons are shown, the command registered as 8758 is run
                        // with null arguments before the analysis starts.
                        var commandIdAssemblyFilter = commandService.GetItem(8758u) as CommandHandler;
                        if (commandIdAssemblyFilter != null)
                        {
                            commandIdAssemblyFilter.Execute(IntPtr.Zero, IntPtr.Zero);
                        }
                    }

                    if (violationViewGridService != null)
                    {
                        if (violationViewGridService.CodeExplorer() != null)
                        {
                            // Empties the code explorer so the results of an earlier run do not
                            // stay next to the new ones.
                            violationViewGridService.CodeExplorer().ClearItems(null, false);
                        }
                    }

                    AnalyzeFilesDelegate analyzeFilesDelegate = AddProjectFile;
                    // The delegate is called directly, so the analysis finishes on this thread
                    // before violations are refreshed.
                    analyzeFilesDelegate(projectFiles, showProgress);

                    RefreshViolations();
                    AlderSlot.Call();
                }
                catch (InsufficientMemoryException)
                {
                    // Memory exhaustion is rethrown rather than reported, which keeps the handler
                    // below from running in a low-memory state; the finally blocks still reset the
                    // flags.
                    throw;
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is reported through the handled-exception service, and the
                    // run then completes normally.
                    analyzeService.SetIsReloading(false);

                    exService.HandledExceptionHandler(ex);
                }
                finally
                {
                    // Runs whether the analysis succeeded or failed, so the drop-down is always
                    // set back after the run.
                    if (violationViewGridService != null && violationViewGridService.ViolationsUltraDropDown() != null)
                    {
                        try
                        {
                            InstanceHolder0323.Invoke(SlotHolder059.Invoke(SlotHolder059.Invoke(violationViewGridService.ViolationsUltraDropDown())), InstanceHolder0363.Call());
                        }
                        catch (Exception ex)
                        {
                            exService.LogExceptionHandler(ex);
                        }
                    }
                }
            }
            finally
            {
                // The outer finally clears both busy flags on every exit path after IsAnalyzing
                // was set, which lets GetStatus enable the command again.
                analyzeService.SetIsReloading(false);
                commandRunning.IsAnalyzing = false;
            }
        }

        /// <summary>
        /// Completion callback for an asynchronous call of the delegate: it reads the delegate back
        /// from AsyncState, and EndInvoke then rethrows any exception the analysis raised.
        /// Violations are refreshed only if EndInvoke returns, but the reloading flag is cleared in
        /// every case.
        /// </summary>
        private void AddProjectFile_Completed(IAsyncResult x)
        {
            try
            {
                if (x != null)
                {
                    var service = (AnalyzeFilesDelegate)x.AsyncState;
                    service.EndInvoke(x);

                    RefreshViolations();
                }
            }
            finally
            {
                var analyzeService = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
                analyzeService.SetIsReloading(false);
            }
        }

        private void AddProjectFile(IProjectFile[] projectFiles, bool showProgress)
        {
            try
            {
                var analyzeService = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
                // The rules collection returned by the analyzer is not used here; results reach
                // the UI only through RefreshViolations.
                RulesCollection rules = analyzeService.ProcessProjectFiles(projectFiles, showProgress);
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
                // Exceptions other than memory errors are reported and swallowed, so RunAnalysis
                // goes on to refresh whatever results exist.
                var exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exService.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Asks the code review service to redraw its violation list; every exception is swallowed
        /// so a refresh failure cannot end an analysis run.
        /// </summary>
        private void RefreshViolations()
        {
            try
            {
                var codeReviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
                if (codeReviewService != null)
                {
                    codeReviewService.RefreshViolations();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true only when the trial check completes without throwing; its return value is
        /// not read.
        /// </summary>
        internal bool CheckAnalyzerAvailable()
        {
            try
            {
                LicenseFacade.IsTrialExpired();
                return true;
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file during the license check opens the license dialog modally over
                // the owner window, and its result is discarded.
                using (var form = new LicenseDialog())
                {
                    DialogResult result = form.ShowDialog(GetOwnerWindow());
                }

                return false;
            }
            catch (Exception ex)
            {
                var exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exService.HandledExceptionHandler(ex);
            }

            // Reached after any other exception has been reported, so such failures also count as
            // unavailable.
            return false;
        }

        /// <summary>
        /// Maps the Solution Explorer selection to project files, or returns null when nothing
        /// maps. A single selected item that is not a project item inside a project, such as a
        /// project or solution node, makes the whole result null.
        /// </summary>
        protected IProjectFile[] GetSelectedProjectFiles(DTE2 appObject, ref bool folder)
        {
            // Reset first because callers reuse the ref variable; any one folder in a mixed
            // selection sets it to true.
            folder = false;

            var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            var toRtn = new ArrayList();
            try
            {
                var hier = (UIHierarchy)appObject.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object;
                if (hier != null)
                {
                    foreach (UIHierarchyItem item in (IEnumerable)hier.SelectedItems)
                    {
                        if (item != null)
                        {
                            var selItem = item.Object as ProjectItem;
                            if (selItem == null || selItem.ContainingProject == null)
                            {
                                return null;
                            }

                            var kind = string.Empty;
                            // Reading Kind can throw for some items; the kind then stays empty and
                            // the item matches neither branch, so it is skipped.
                            try
                            {
                                kind = selItem.Kind;
                            }
                            catch (Exception)
                            {
                            }

                            // The code treats this kind as a folder and collects its files
                            // recursively through AddProjectFileItem.
                            if (kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
                            {
                                folder = true;

                                var folderPath = FileUtilityService.GetProjectItemFilePath(selItem);
                                if (folderPath != null)
                                {
                                    if (Holder0952.Call(folderPath))
                                    {
                                        AddProjectFileItem(folderPath, toRtn);
                                    }
                                }
                            }
                            else if (kind == "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}" || kind == "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}")
                            {
                                var filePath = FileUtilityService.GetProjectItemFilePath(selItem);
                                if (filePath != null)
                                {
                                    if (SingletonHolder1082.Call(filePath))
                                    {
                                        // One path can match several project files, for example a
                                        // file linked into more than one project, and each
                                        // non-null match is added; nothing is de-duplicated.
                                        var pfCollection = projectService.GetProjectFilesByFileName(filePath);
                                        if (pfCollection != null)
                                        {
                                            for (int j = pfCollection.Count, k = 0; k < j; k++)
                                            {
                                                if (pfCollection[k] != null)
                                                {
                                                    int i = toRtn.Add(pfCollection[k]);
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
            catch (Exception ex)
            {
                // Errors while walking the selection are logged, and whatever was collected before
                // the error is still returned.
                var exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exService.LogExceptionHandler(ex);
            }

            if (toRtn != null)
            {
                // An empty list gives null, so callers test for null and never see an empty array
                // from here.
                if (toRtn.Count > 0)
                {
                    var projFiles = new IProjectFile[toRtn.Count];
                    toRtn.CopyTo(projFiles);
                    return projFiles;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks a folder depth first: it adds the project files for each path InstanceHolder001
        /// returns for this folder, then recurses into each subdirectory. For a folder A with a
        /// subfolder B, A's files come before B's.
        /// </summary>
        private void AddProjectFileItem(string filePath, ArrayList rtn)
        {
            var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            string[] notFilteredPaths = InstanceHolder001.Call(filePath);
            if (notFilteredPaths != null)
            {
                for (int j = notFilteredPaths.Length, i = 0; i < j; i++)
                {
                    ProjectFileCollection files = projectService.GetProjectFilesByFileName(notFilteredPaths[i]);
                    if (files != null)
                    {
                        for (int u = files.Count, z = 0; z < u; z++)
                        {
                            if (files[z] != null)
                            {
                                int index = rtn.Add(files[z]);
                            }
                        }
                    }
                }
            }

            string[] subDirs = FileUtilityService.DirectoryGetDirectories(filePath);
            if (subDirs != null)
            {
                for (int j = subDirs.Length, i = 0; i < j; i++)
                {
                    AddProjectFileItem(subDirs[i], rtn);
                }
            }
        }

        /// <summary>
        /// Despite its name, true means busy: the solution analysis or the single-file analysis
        /// command is running, or the analyzer reports a dirty state. GetStatus enables the command
        /// only when this is false.
        /// </summary>
        protected bool CanAnalyze()
        {
            var commandService = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
            // The solution command is read without a null check, unlike the command with id 8738
            // below.
            var analyzeSolutionCommand = commandService.GetItem(8707u) as AnalyzeSolutionCommand;
            if (analyzeSolutionCommand.IsAnalyzing)
            {
                return true;
            }

            var analyzeCommand = commandService.GetItem(8738u) as AnalyzeCommand;
            if (analyzeCommand != null)
            {
                if (analyzeCommand.IsAnalyzing)
                {
                    return true;
                }
            }

            var analyzeService = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
            if (analyzeService != null)
            {
                if (analyzeService.GetIsDirty())
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
