/*
 * Keeps the add-in's project model and violation grid in step with Visual Studio project document
 * events. A single shared instance registers itself through StartTracking, keeps the returned
 * cookie in eventsCookie, and StopTracking must later be given a tracker to unadvise with that
 * cookie. Only the file add, remove and rename callbacks do any work: they classify each path
 * through the project service and pass it to private helpers, which update the model and notify
 * the violation grid. Every callback catches its own exceptions and returns 0, so a failure in one
 * path stops the rest of that batch but never reaches the caller.
 */
using System.Globalization;
using System.IO;
using System.Windows.Forms;
namespace Analysis
{
    internal sealed class ProjectDocumentTracker : Microsoft.VisualStudio.Shell.Interop.IVsTrackProjectDocumentsEvents2
    {
        /// <summary>
        /// Registration cookie from AdviseTrackProjectDocumentsEvents; 0 means not registered, and
        /// StopTracking relies on that to skip the unadvise.
        /// </summary>
        private uint eventsCookie;

        private ProjectDocumentTracker()
        {
        }

        /// <summary>
        /// Created eagerly when the type is first used; the constructor is private, so this is the
        /// only instance and the one that receives events.
        /// </summary>
        private static ProjectDocumentTracker instance = new ProjectDocumentTracker();

        /// <summary>
        /// Returns the shared instance; every call gets the same object, so StartTracking and
        /// StopTracking act on one cookie.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static ProjectDocumentTracker GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Registers this instance for project document events. A null tracker throws inside the
        /// outer try and goes to the generic handler, while a failing HRESULT from the advise call
        /// is only logged.
        /// </summary>
        public void StartTracking(Microsoft.VisualStudio.Shell.Interop.IVsTrackProjectDocuments2 trackProjectDocuments)
        {
            try
            {
                // Cleared first so a failed advise does not leave an old cookie for StopTracking
                // to use.
                eventsCookie = 0u;
                int result = trackProjectDocuments.AdviseTrackProjectDocumentsEvents(this, out eventsCookie);
                try
                {
                    // Turns a failing HRESULT into an exception so it can be logged through the
                    // handled exception service; the return value is not otherwise used.
                    int checkedResult = NativeMethods.ThrowIfFailed(result, new int[0]);
                }
                catch (System.Exception exception)
                {
                    TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                    exceptionService.LogExceptionHandler(exception);
                }
            }
            catch (System.Exception exception)
            {
                // Reached for failures outside the HRESULT check, such as a null tracker or a
                // failing service lookup in the inner handler.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Unregisters the events only when a tracker is given and a cookie is held, so calling it
        /// twice or before StartTracking does nothing.
        /// </summary>
        public void StopTracking(Microsoft.VisualStudio.Shell.Interop.IVsTrackProjectDocuments2 trackProjectDocuments)
        {
            try
            {
                if (trackProjectDocuments != null)
                {
                    if (eventsCookie != 0u)
                    {
                        int result = trackProjectDocuments.UnadviseTrackProjectDocumentsEvents(eventsCookie);
                        // The cookie is cleared before the result is checked, so even a failed
                        // unadvise is not retried by a later call.
                        eventsCookie = 0u;
                        try
                        {
                            int checkedResult = NativeMethods.ThrowIfFailed(result, new int[0]);
                        }
                        catch (System.Exception exception)
                        {
                            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                            exceptionService.LogExceptionHandler(exception);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Directory renames are not handled here and return 0; directory renames reported through
        /// OnAfterRenameFiles with the directory flag are handled there instead.
        /// </summary>
        public int OnAfterRenameDirectories(int cProjects, int cDirs, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames, string[] rgszMkNewNames, Microsoft.VisualStudio.Shell.Interop.VSRENAMEDIRECTORYFLAGS[] rgFlags)
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 without filling pSummaryResult or rgResults, like the other query callbacks in
        /// this class.
        /// </summary>
        public int OnQueryRenameFiles(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cFiles, string[] rgszMkOldNames, string[] rgszMkNewNames, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEFILEFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEFILERESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEFILERESULTS[] rgResults)
        {
            return 0;
        }

        public int OnQueryRemoveDirectories(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEDIRECTORYFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEDIRECTORYRESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEDIRECTORYRESULTS[] rgResults)
        {
            return 0;
        }

        public int OnAfterSccStatusChanged(int cProjects, int cFiles, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, uint[] rgdwSccStatus)
        {
            return 0;
        }

        public int OnAfterAddDirectoriesEx(int cProjects, int cDirectories, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSADDDIRECTORYFLAGS[] rgFlags)
        {
            return 0;
        }

        public int OnQueryRenameDirectories(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cDirs, string[] rgszMkOldNames, string[] rgszMkNewNames, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEDIRECTORYFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEDIRECTORYRESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEDIRECTORYRESULTS[] rgResults)
        {
            return 0;
        }

        /// <summary>
        /// Sorts each renamed path into a directory, project file, project or solution rename and
        /// calls the matching helper. Any exception, for example from name or flag arrays shorter
        /// than cFiles, is logged and ends the loop, but the files already handled stay updated.
        /// </summary>
        public int OnAfterRenameFiles(int cProjects, int cFiles, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames, string[] rgszMkNewNames, Microsoft.VisualStudio.Shell.Interop.VSRENAMEFILEFLAGS[] rgFlags)
        {
            int index;
            string oldName, newName, projectDocument = null;
            try
            {
                // No work is done without at least one project, even for a solution rename,
                // because the .sln fallback below sits inside this check.
                if (rgpProjects != null)
                {
                    if (rgpProjects.Length > 0)
                    {
                        for (index = 0; index < cFiles; index++)
                        {
                            oldName = rgszMkOldNames[index];
                            newName = rgszMkNewNames[index];
                            // The first project in the array is used for every file in the batch;
                            // rgFirstIndices is not read.
                            Microsoft.VisualStudio.Shell.Interop.IVsProject project = rgpProjects[0];
                            if (project != null)
                            {
                                // Fetches the project's own document path for the fixed item id;
                                // the HRESULT is not checked, and the path is used only by
                                // RenameDirectory.
                                int result = project.GetMkDocument(4294967294u, out projectDocument);
                                TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                                if (projectService != null)
                                {
                                    // When bit 32 is set in this file's flags, the entry goes to
                                    // RenameDirectory and none of the file type checks below run.
                                    if (((int)rgFlags[index] & 32) == 32)
                                    {
                                        RenameDirectory(projectDocument, oldName, newName);
                                    }
                                    else
                                    {
                                        // Both names must pass the same check. For example,
                                        // renaming a supported source file to an unsupported
                                        // extension fails the second test and falls through to the
                                        // project and solution checks, and a path that matches
                                        // none of them is ignored.
                                        if (projectService.IsSupportedProjectFile(oldName))
                                        {
                                            if (projectService.IsSupportedProjectFile(newName))
                                            {
                                                RenameProjectFile(oldName, newName);
                                                continue;
                                            }
                                        }

                                        // The checks run in order (project file, project,
                                        // solution), and continue skips the later ones once a
                                        // rename is handled.
                                        if (projectService.IsSupportedProject(oldName))
                                        {
                                            if (projectService.IsSupportedProject(newName))
                                            {
                                                RenameProject(oldName, newName);
                                                continue;
                                            }
                                        }

                                        // The last case, so no continue is needed; a solution
                                        // rename is handled only if both names are supported
                                        // solutions.
                                        if (projectService.IsSupportedSolution(oldName))
                                        {
                                            if (projectService.IsSupportedSolution(newName))
                                            {
                                                RenameSolution(oldName, newName);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (oldName != null)
                            {
                                if (oldName.Length > 0)
                                {
                                    // With no project, only a solution rename is recognised, found
                                    // by a case-insensitive ".sln" extension on the old name; the
                                    // new name is not checked.
                                    if (Path.GetExtension(oldName).ToLower() == ".sln")
                                    {
                                        RenameSolution(oldName, newName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                // If the handled exception service cannot be resolved, the call throws out of this
                // catch and the callback does not return 0.
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                exceptionService.LogExceptionHandler(exception);
            }

            return 0;
        }

        /// <summary>
        /// Removes each deleted file from the project model when the project service supports that
        /// file type; files of other types are ignored.
        /// </summary>
        public int OnAfterRemoveFiles(int cProjects, int cFiles, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSREMOVEFILEFLAGS[] rgFlags)
        {
            try
            {
                for (int index = 0; index < cFiles; index++)
                {
                    string document = rgpszMkDocuments[index];
                    // The service is fetched for each file; if it is missing, the resulting
                    // exception is reported below and the remaining files are skipped.
                    TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                    if (projectService.IsSupportedProjectFile(document))
                    {
                        RemoveProjectFile(document);
                    }
                }
            }
            catch (System.Exception exception)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                exceptionService.HandledExceptionHandler(exception);
            }

            return 0;
        }

        public int OnQueryRemoveFiles(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cFiles, string[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEFILEFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEFILERESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEFILERESULTS[] rgResults)
        {
            return 0;
        }

        /// <summary>
        /// Adds each newly added supported file to the project model by looking it up through the
        /// automation model in AddProjectFile.
        /// </summary>
        public int OnAfterAddFilesEx(int cProjects, int cFiles, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSADDFILEFLAGS[] rgFlags)
        {
            try
            {
                for (int index = 0; index < cFiles; index++)
                {
                    string document = rgpszMkDocuments[index];
                    // Same per-file lookup and failure behaviour as in OnAfterRemoveFiles.
                    TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                    if (projectService.IsSupportedProjectFile(document))
                    {
                        AddProjectFile(document);
                    }
                }
            }
            catch (System.Exception exception)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                exceptionService.HandledExceptionHandler(exception);
            }

            return 0;
        }

        public int OnQueryAddFiles(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cFiles, string[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDFILEFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDFILERESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDFILERESULTS[] rgResults)
        {
            return 0;
        }

        public int OnQueryAddDirectories(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDDIRECTORYFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDDIRECTORYRESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDDIRECTORYRESULTS[] rgResults)
        {
            return 0;
        }

        public int OnAfterRemoveDirectories(int cProjects, int cDirectories, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSREMOVEDIRECTORYFLAGS[] rgFlags)
        {
            return 0;
        }

        /// <summary>
        /// Removes every model entry that matches the file name, since the service returns a
        /// collection, and tells the grid about each removal.
        /// </summary>
        private void RemoveProjectFile(string fileName)
        {
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            // A null collection means no entries were found, and nothing is removed.
            TalreLio.CodeObjectModel.Reflection.ProjectFileCollection projectFiles = projectService.GetProjectFilesByFileName(fileName);
            if (projectFiles != null)
            {
                // The count is read once before the loop, so the loop covers the entries present
                // when it starts.
                for (int count = projectFiles.Count, index = 0; index < count; index++)
                {
                    TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile = projectFiles[index];
                    if (projectFile != null)
                    {
                        // Each entry gets its own try, so one failed removal does not stop the
                        // others.
                        try
                        {
                            projectService.RemoveProjectFileFromProject(projectFile);
                            ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                            if (gridService != null)
                            {
                                // A null new name passed to OnFileRenamed is how the grid is told
                                // of a removal rather than a rename.
                                gridService.OnFileRenamed(fileName, null, ChoiceKind.Second);
                            }
                        }
                        catch (System.Exception exception)
                        {
                            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                            exceptionService.HandledExceptionHandler(exception);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the added file in the open solution through the automation model and adds that
        /// item to the project model; if the item is not found, nothing is added.
        /// </summary>
        private void AddProjectFile(string fileName)
        {
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService addInService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
            EnvDTE._DTE application = addInService.ApplicationObject;
            EnvDTE.ProjectItem projectItem = null;
            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
            try
            {
                // A failed lookup is only logged and leaves projectItem null, which skips the add
                // below.
                projectItem = application.Solution.FindProjectItem(fileName);
            }
            catch (System.Exception exception)
            {
                exceptionService.LogExceptionHandler(exception);
            }

            if (projectItem != null)
            {
                try
                {
                    projectService.AddProjectFileToProject(projectItem);
                }
                catch (System.Exception exception)
                {
                    exceptionService.HandledExceptionHandler(exception);
                }
            }
        }

        /// <summary>
        /// Passes the project document path and both directory names to the project service,
        /// handling any failure here so the caller's loop goes on.
        /// </summary>
        private void RenameDirectory(string projectDocument, string oldName, string newName)
        {
            try
            {
                TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                projectService.RenameDirectoryInProject(projectDocument, oldName, newName);
            }
            catch (System.Exception exception)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                exceptionService.HandledExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Updates the model entry for a renamed project file by finding the item under its new
        /// name, since the rename has already happened.
        /// </summary>
        private void RenameProjectFile(string oldFileName, string newFileName)
        {
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService addInService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
            EnvDTE._DTE application = addInService.ApplicationObject;
            EnvDTE.ProjectItem projectItem = null;
            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
            try
            {
                // A failed lookup is only logged and is treated as not found.
                projectItem = application.Solution.FindProjectItem(newFileName);
            }
            catch (System.Exception exception)
            {
                exceptionService.LogExceptionHandler(exception);
            }

            if (projectItem != null)
            {
                try
                {
                    // The rename is applied only when the item's first file name differs from the
                    // old name, ignoring case. For example, C:\p\A.cs to C:\p\B.cs gives an item
                    // named C:\p\B.cs, which differs and is renamed, while a.cs to A.cs compares
                    // equal and is skipped.
                    if (string.Compare(projectItem.get_FileNames(1), oldFileName, true, CultureInfo.InvariantCulture) != 0)
                    {
                        projectService.RenameProjectFileInProject(projectItem, oldFileName);
                    }
                }
                catch (System.Exception exception)
                {
                    exceptionService.HandledExceptionHandler(exception);
                }
            }
        }

        /// <summary>
        /// Updates the solution model for a renamed project file and tells the grid the project's
        /// old and new names.
        /// </summary>
        private void RenameProject(string oldFileName, string newFileName)
        {
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            // The automation project is found by its new file name; if none is found, nothing is
            // changed.
            EnvDTE.Project project = TalreLio.Core.Services.ProjectService.FindProjectByFileName(newFileName);
            if (project != null)
            {
                try
                {
                    TalreLio.CodeObjectModel.Reflection.ISolution solution = projectService.CurrentOpenSolution;
                    if (solution != null)
                    {
                        // The old name is read before RenameProject changes the model, and becomes
                        // an empty string when the old file name matches no project.
                        TalreLio.CodeObjectModel.Reflection.IProject oldProject = solution.GetProjectByProjectFileName(oldFileName);
                        string oldProjectName = oldProject != null ? oldProject.Name : string.Empty;
                        solution.RenameProject(project, oldFileName);
                        ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                        // The grid is told only when an old name was found and is not empty, so a
                        // project unknown to the model renames silently.
                        if (gridService != null && oldProjectName != null)
                        {
                            if (oldProjectName.Length > 0)
                            {
                                gridService.OnProjectRenamed(oldProjectName, project.Name, ChoiceKind.Third);
                            }
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                    exceptionService.HandledExceptionHandler(exception);
                }
            }
        }

        /// <summary>
        /// Renames the open solution in the model and, when the analysis data file for the old name
        /// can be opened, saves it under the new name.
        /// </summary>
        private void RenameSolution(string oldFileName, string newFileName)
        {
            try
            {
                TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                TalreLio.CodeObjectModel.Reflection.ISolution solution = projectService.CurrentOpenSolution;
                if (solution != null)
                {
                    // The old name and directory are captured before RenameSolution, because
                    // afterwards the solution reports its new values.
                    string oldName = solution.Name;
                    string oldDirectory = GridRuleHandlerBase.GetSolutionDirectory(solution);
                    solution.RenameSolution();
                    TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                    TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));
                    // Work continues only if both services resolve; the package service is not
                    // used further here.
                    if (packageService != null && exceptionService != null)
                    {
                        string newName = solution.Name;
                        string newDirectory = GridRuleHandlerBase.GetSolutionDirectory(solution);
                        if (newDirectory != null && oldDirectory != null)
                        {
                            // The data file is "<solution name>.crdata" in the solution directory.
                            // For example, renaming solution Foo in C:\src to Bar gives
                            // C:\src\Foo.crdata and C:\src\Bar.crdata.
                            string oldDataFile = Path.Combine(oldDirectory, string.Format("{0}.crdata", oldName));
                            string newDataFile = Path.Combine(newDirectory, string.Format("{0}.crdata", newName));
                            // The data file is copied only when the analysis window for the old
                            // file opens; otherwise the rename ends here.
                            if (ShowAnalysisWindowCommand.TryOpenAnalysisWindow(oldDataFile))
                            {
                                TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService addInService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
                                EnvDTE._DTE application = addInService.ApplicationObject;
                                if (application != null)
                                {
                                    if (application.Solution != null)
                                    {
                                        try
                                        {
                                            EnvDTE.ProjectItem dataItem = application.Solution.FindProjectItem(oldDataFile);
                                            if (dataItem != null)
                                            {
                                                // The item is saved under the new path; the result
                                                // is not checked, and pending window messages are
                                                // then processed with DoEvents.
                                                bool saved = dataItem.SaveAs(newDataFile);
                                                Application.DoEvents();
                                            }
                                        }
                                        catch (System.Exception exception)
                                        {
                                            exceptionService.LogExceptionHandler(exception);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                exceptionService.LogExceptionHandler(exception);
            }
        }
    }
}
