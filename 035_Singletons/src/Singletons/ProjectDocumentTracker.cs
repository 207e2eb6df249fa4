/*
 * Listens for Visual Studio project-document events through one shared instance. It passes file,
 * project, directory and solution renames, plus file adds and removes, to the TalreLio project
 * service. AdviseDocumentEvents hands the instance and the eventsCookie field to
 * trackProjectDocuments through InstanceHolder073.Invoke. UnadviseDocumentEvents gives that cookie
 * back through SharedSeal.Invoke, so it must follow a successful advise. The active handlers walk
 * the reported names, ask the project service what kind of item each one is, and call one private
 * helper to apply the change. Each handler returns 0, and the active ones pass caught exceptions
 * to the handled-exception service.
 */
namespace Singletons
{
    /// <summary>
    /// Implements the whole IVsTrackProjectDocumentsEvents2 interface, but only OnAfterRenameFiles,
    /// OnAfterRemoveFiles and OnAfterAddFilesEx do any work; every other callback returns 0 at
    /// once.
    /// </summary>
    sealed class ProjectDocumentTracker : Microsoft.VisualStudio.Shell.Interop.IVsTrackProjectDocumentsEvents2
    {
        /// <summary>
        /// Cookie from the last advise call; 0 means there is nothing to undo, and
        /// UnadviseDocumentEvents then skips its call entirely.
        /// </summary>
        uint eventsCookie;

        /// <summary>
        /// Private, so Instance is the only way to reach an object, and all advise and unadvise
        /// calls share the one eventsCookie field.
        /// </summary>
        ProjectDocumentTracker()
        {
        }
        /// <summary>
        /// Created eagerly when the type is first used, so the getter below needs no locking or
        /// null check.
        /// </summary>
        static ProjectDocumentTracker instance = new ProjectDocumentTracker();
        public static ProjectDocumentTracker Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// A failure that makes ComResultChecker.Check throw is only logged through the
        /// handled-exception service, so callers get no signal. Any other exception, including a
        /// failing service lookup inside the inner catch, goes to the generic unhandled-exception
        /// handler.
        /// </summary>
        public void AdviseDocumentEvents(Microsoft.VisualStudio.Shell.Interop.IVsTrackProjectDocuments2 trackProjectDocuments)
        {
            try
            {
                // Cleared before the call, so a cookie from an earlier advise is never kept if the
                // call leaves the ref argument unwritten.
                eventsCookie = 0U;
                int num = InstanceHolder073.Invoke(trackProjectDocuments, this, ref eventsCookie);
                try
                {
                    int num2 = ComResultChecker.Check(num, new int[0]);
                }
                catch (System.Exception error)
                {
					// A failed check is logged and not rethrown, so the method returns normally
					// even when the call reported failure.
					TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionHandler =
						(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
						TalreLio.Core.Services.ServiceManager.Services.GetService(
						InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
					exceptionHandler.LogExceptionHandler(error);
                }
            }
            catch (System.Exception error2)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(error2);
            }
        }

        /// <summary>
        /// Does nothing when trackProjectDocuments is null or no cookie is stored. Calling it
        /// twice, or before AdviseDocumentEvents, therefore makes no call.
        /// </summary>
        public void UnadviseDocumentEvents(Microsoft.VisualStudio.Shell.Interop.IVsTrackProjectDocuments2 trackProjectDocuments)
        {
            try
            {
				if (trackProjectDocuments != null)
				{
					if (eventsCookie != 0U)
					{
						int num = SharedSeal.Invoke(trackProjectDocuments, eventsCookie);
						// Cleared before the result is checked, so even a failing call leaves the
						// tracker marked as unadvised, and a later call will not pass the same
						// cookie again.
						eventsCookie = 0U;
						try
						{
							int num2 = ComResultChecker.Check(num, new int[0]);
						}
						catch (System.Exception error)
						{
							TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionHandler =
								(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
								TalreLio.Core.Services.ServiceManager.Services.GetService(
								InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
							exceptionHandler.LogExceptionHandler(error);
						}
					}
				}
            }
            catch (System.Exception error2)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(error2);
            }
        }

        /// <summary>
        /// Directory renames are accepted without any action; returning 0 (S_OK) reports success to
        /// the caller.
        /// </summary>
        public int OnAfterRenameDirectories(int cProjects, int cDirs, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, System.String[] rgszMkOldNames, System.String[] rgszMkNewNames, Microsoft.VisualStudio.Shell.Interop.VSRENAMEDIRECTORYFLAGS[] rgFlags)
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 and leaves pSummaryResult and rgResults as the caller passed them; the other
        /// query callbacks below behave the same way.
        /// </summary>
        public int OnQueryRenameFiles(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cFiles, System.String[] rgszMkOldNames, System.String[] rgszMkNewNames, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEFILEFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEFILERESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEFILERESULTS[] rgResults)
        {
            return 0;
        }

        public int OnQueryRemoveDirectories(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cDirectories, System.String[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEDIRECTORYFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEDIRECTORYRESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEDIRECTORYRESULTS[] rgResults)
        {
            return 0;
        }

        public int OnAfterSccStatusChanged(int cProjects, int cFiles, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, System.String[] rgpszMkDocuments, uint[] rgdwSccStatus)
        {
            return 0;
        }

        public int OnAfterAddDirectoriesEx(int cProjects, int cDirectories, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, System.String[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSADDDIRECTORYFLAGS[] rgFlags)
        {
            return 0;
        }

        public int OnQueryRenameDirectories(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cDirs, System.String[] rgszMkOldNames, System.String[] rgszMkNewNames, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEDIRECTORYFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEDIRECTORYRESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYRENAMEDIRECTORYRESULTS[] rgResults)
        {
            return 0;
        }

        /// <summary>
        /// Sends each renamed name to one helper. A name flagged as a directory goes to
        /// RenameDirectory. Otherwise the old and new names must both pass the same IProjectService
        /// test, tried in the order project file, project, solution, and the first test that both
        /// pass wins. If the pair passes no test, or each name passes a different one, the rename
        /// is dropped. Returns 0 even when an exception stops the loop.
        /// </summary>
        public int OnAfterRenameFiles(int cProjects, int cFiles, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, System.String[] rgszMkOldNames, System.String[] rgszMkNewNames, Microsoft.VisualStudio.Shell.Interop.VSRENAMEFILEFLAGS[] rgFlags)
        {
            // Declared outside the loop and filled by reference through
            // SelfInstanceHolder082.Invoke for each file before any directory dispatch.
            string rootName = null;
            try
            {
                // A null or empty project array skips the whole batch, including the solution
                // branch below.
                if (rgpProjects != null && rgpProjects.Length > 0)
                {

                    // cFiles bounds the loop, so rgszMkOldNames, rgszMkNewNames and rgFlags must
                    // each hold at least cFiles entries. A shorter array throws, the catch below
                    // logs it, and the batch ends there.
                    for (int num = 0; num < cFiles; num++)
                    {
                        string text = rgszMkOldNames[num];
                        string text2 = rgszMkNewNames[num];

                        // Each file is checked against the first entry of rgpProjects; when that
                        // entry is null the file is tried as a solution instead.
                        Microsoft.VisualStudio.Shell.Interop.IVsProject Project = rgpProjects[0];
                        if (Project != null)
                        {
                            int num2 = SelfInstanceHolder082.Invoke(Project, 4294967294u, ref rootName);

							TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
								(TalreLio.CodeObjectModel.Reflection.IProjectService)
								TalreLio.Core.Services.ServiceManager.Services.GetService(
								InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
							// Without a registered project service the file is skipped, and the
							// solution branch is not tried either, because it hangs off the
							// null-project test.
							if (projectService != null)
                            {
                                // Bitwise test, so a directory rename is still caught when other
                                // flag bits are set; Directory plus any other bit still goes to
                                // RenameDirectory.
                                if ((rgFlags[num] & Microsoft.VisualStudio.Shell.Interop.VSRENAMEFILEFLAGS.VSRENAMEFILEFLAG_Directory) == Microsoft.VisualStudio.Shell.Interop.VSRENAMEFILEFLAGS.VSRENAMEFILEFLAG_Directory)
                                {
                                    RenameDirectory(rootName, text, text2);
                                }
                                else if (projectService.IsSupportedProjectFile(text) && projectService.IsSupportedProjectFile(text2))
                                {
                                    RenameProjectFile(text, text2);
                                }
                                else if (projectService.IsSupportedProject(text) && projectService.IsSupportedProject(text2))
                                {
                                    RenameProject(text, text2);
                                }
                                else if (projectService.IsSupportedSolution(text) && projectService.IsSupportedSolution(text2))
                                {
                                    RenameSolution(text, text2);
                                }
                            }
                        }
						else if (text != null) //Solution文件.sln
						{
							// Empty names are skipped before the ".sln" comparison, and only a
							// match is handed to RenameSolution; text2 is passed on without a
							// check of its own.
							if (text.Length > 0 && StringEqualityChecker.Call(StaticHolder59.Call(SingletonHolder0602.Invoke(text)), ".sln"))
							{
								RenameSolution(text, text2);
							}
						}
                    }
                }
			}
            catch (System.Exception error)
            {
				// An exception for one file ends the loop, so later names in the same batch are
				// not processed; it is logged and 0 is still returned.
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(
					InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
				handledExceptionService.LogExceptionHandler(error);
            }
            return 0;
        }

        /// <summary>
        /// Removes from the model each name that the project service accepts as a project file and
        /// ignores other names; the service is fetched again for every name.
        /// </summary>
        public int OnAfterRemoveFiles(int cProjects, int cFiles, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, System.String[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSREMOVEFILEFLAGS[] rgFlags)
        {
            try
            {
                for (int num = 0; num < cFiles; num++)
                {
                    string text = rgpszMkDocuments[num];

					TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
						(TalreLio.CodeObjectModel.Reflection.IProjectService)
						TalreLio.Core.Services.ServiceManager.Services.GetService(
						InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
					if (projectService.IsSupportedProjectFile(text))
                    {
                        RemoveProjectFile(text);
                    }
                }
            }
            catch (System.Exception error)
            {
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(
					InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
				// Here the failure goes to HandledExceptionHandler rather than
				// LogExceptionHandler, and it also stops the remaining names in the batch.
				handledExceptionService.HandledExceptionHandler(error);
            }
            return 0;
        }

        public int OnQueryRemoveFiles(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cFiles, System.String[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEFILEFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEFILERESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYREMOVEFILERESULTS[] rgResults)
        {
            return 0;
        }

        /// <summary>
        /// Mirrors OnAfterRemoveFiles: each supported project file goes to AddProjectFile, and the
        /// first exception ends the batch and goes to HandledExceptionHandler.
        /// </summary>
        public int OnAfterAddFilesEx(int cProjects, int cFiles, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, System.String[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSADDFILEFLAGS[] rgFlags)
        {
            try
            {
                for (int num = 0; num < cFiles; num++)
                {
                    string text = rgpszMkDocuments[num];

					TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
						(TalreLio.CodeObjectModel.Reflection.IProjectService)
						TalreLio.Core.Services.ServiceManager.Services.GetService(
						InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
					if (projectService.IsSupportedProjectFile(text))
                    {
                        AddProjectFile(text);
                    }
                }
			}
			catch (System.Exception error)
            {
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(
					InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
				handledExceptionService.HandledExceptionHandler(error);
            }
            return 0;
        }

        public int OnQueryAddFiles(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cFiles, System.String[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDFILEFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDFILERESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDFILERESULTS[] rgResults)
        {
            return 0;
        }

        public int OnQueryAddDirectories(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, int cDirectories, System.String[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDDIRECTORYFLAGS[] rgFlags, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDDIRECTORYRESULTS[] pSummaryResult, Microsoft.VisualStudio.Shell.Interop.VSQUERYADDDIRECTORYRESULTS[] rgResults)
        {
            return 0;
        }

        public int OnAfterRemoveDirectories(int cProjects, int cDirectories, Microsoft.VisualStudio.Shell.Interop.IVsProject[] rgpProjects, int[] rgFirstIndices, System.String[] rgpszMkDocuments, Microsoft.VisualStudio.Shell.Interop.VSREMOVEDIRECTORYFLAGS[] rgFlags)
        {
            return 0;
        }

        /// <summary>
        /// Removes every model entry that GetProjectFilesByFileName returns for the name, then
        /// notifies CodeReviewService with kind Removed once for each entry removed; a null
        /// collection skips everything.
        /// </summary>
        void RemoveProjectFile(string fileName)
        {
			TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
				(TalreLio.CodeObjectModel.Reflection.IProjectService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
				InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
			TalreLio.CodeObjectModel.Reflection.ProjectFileCollection projectFilesByFileName = projectService.GetProjectFilesByFileName(fileName);
            if (projectFilesByFileName != null)
            {
                // The count from InstanceHolder54.Invoke bounds an index loop over the collection,
                // and null entries are skipped.
                int ProjectFileCoun = InstanceHolder54.Invoke(projectFilesByFileName);
                for (int num = 0; num < ProjectFileCoun; num++)
                {
                    TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile = projectFilesByFileName[num];
                    if (projectFile != null)
                    {
                        // Each entry has its own try, so a failure on one entry is handled and the
                        // loop moves to the next; the notification follows only a removal that did
                        // not throw.
                        try
                        {
                            projectService.RemoveProjectFileFromProject(projectFile);
							CodeReviewService SolutionService =
								(CodeReviewService)
								TalreLio.Core.Services.ServiceManager.Services.GetService(
								InstanceHolder0802.Call(typeof(CodeReviewService).TypeHandle));
							if (SolutionService != null)
                            {
                                SolutionService.NotifyFileChanged(fileName, null, ProjectChangeKinds.Removed);
                            }
                        }
                        catch (System.Exception error)
                        {
							TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
								(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
								TalreLio.Core.Services.ServiceManager.Services.GetService(
								InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
							handledExceptionService.HandledExceptionHandler(error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the DTE project item for fileName and adds it to the project service. A failing
        /// lookup is only logged and leaves projectItem null, so nothing is added. A failing add
        /// goes to HandledExceptionHandler instead.
        /// </summary>
        void AddProjectFile(string fileName)
        {
			TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
				(TalreLio.CodeObjectModel.Reflection.IProjectService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
				InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
			TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambience =
				(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
				InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService).TypeHandle));
			EnvDTE._DTE applicationObject = ambience.ApplicationObject;
            EnvDTE.ProjectItem projectItem = null;

			TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionHandler =
				(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
				InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
			try
            {
                projectItem = QuarryBox.Invoke(Holder050.Invoke(applicationObject), fileName);
            }
            catch (System.Exception error)
            {
                exceptionHandler.LogExceptionHandler(error);
            }

            if (projectItem != null)
            {
                try
                {
                    projectService.AddProjectFileToProject(projectItem);
                }
                catch (System.Exception error)
                {
                    exceptionHandler.HandledExceptionHandler(error);
                }
            }
        }

        /// <summary>
        /// Passes rootName and both names straight to RenameDirectoryInProject. Any failure,
        /// including a missing project service, is handled here rather than in OnAfterRenameFiles,
        /// so the loop there goes on to the next file.
        /// </summary>
        void RenameDirectory(string rootName, string oldName, string newName)
        {
            try
            {
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
					(TalreLio.CodeObjectModel.Reflection.IProjectService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(
					InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
				projectService.RenameDirectoryInProject(rootName, oldName, newName);
			}
            catch (System.Exception error)
            {
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(
					InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
				handledExceptionService.HandledExceptionHandler(error);
            }
        }

        /// <summary>
        /// Looks up the DTE item under newFileName and, if one is found, may update the project
        /// service using oldFileName. A lookup failure is logged and skips the update; failures in
        /// the comparison or the update go to HandledExceptionHandler.
        /// </summary>
        void RenameProjectFile(string oldFileName, string newFileName)
        {
			TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
				(TalreLio.CodeObjectModel.Reflection.IProjectService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
				InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
			TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambience =
				(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
				InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService).TypeHandle));
			EnvDTE._DTE applicationObject = ambience.ApplicationObject;
            EnvDTE.ProjectItem projectItem = null;

			TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionHandler =
				(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
				InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));

			try
            {
                projectItem = QuarryBox.Invoke(Holder050.Invoke(applicationObject), newFileName);
            }
            catch (System.Exception error)
            {
                exceptionHandler.LogExceptionHandler(error);
            }

            if (projectItem != null)
            {
                try
                {
                    // The update runs only when SingletonHolder1002.Call returns nonzero for a
                    // value taken from the item and oldFileName; a zero result leaves the project
                    // service unchanged.
                    if (SingletonHolder1002.Call(Holder0072.Invoke(projectItem), oldFileName, true, ProjectReferenceGraph.Call()) != 0)
                    {
                        projectService.RenameProjectFileInProject(projectItem, oldFileName);
                    }
                }
                catch (System.Exception error)
                {
                    exceptionHandler.HandledExceptionHandler(error);
                }
            }
        }

        /// <summary>
        /// Finds the DTE project under newFileName. With a solution open, it renames that project
        /// in the solution model and then notifies CodeReviewService with the old project name. If
        /// no project is found or no solution is open, nothing happens.
        /// </summary>
        void RenameProject(string oldFileName, string newFileName)
        {
			TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
				(TalreLio.CodeObjectModel.Reflection.IProjectService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
				InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
			EnvDTE.Project project = TalreLio.Core.Services.ProjectService.FindProjectByFileName(newFileName);
            if (project != null)
            {
                try
                {
					TalreLio.CodeObjectModel.Reflection.ISolution currentOpenSolution = projectService.CurrentOpenSolution;
					if (currentOpenSolution != null)
                    {
						// Looked up and read before RenameProject runs, so the notification
						// carries the name held before the rename.
						TalreLio.CodeObjectModel.Reflection.IProject projectByProjectFileName = currentOpenSolution.GetProjectByProjectFileName(oldFileName);
                        // An unmatched old file name yields an empty string; the length check
                        // below then skips the notification, while the rename itself still
                        // happens.
                        string projectName = (projectByProjectFileName != null) ? projectByProjectFileName.Name : string.Empty;
                        currentOpenSolution.RenameProject(project, oldFileName);
						CodeReviewService SolutionService =
							(CodeReviewService)
							TalreLio.Core.Services.ServiceManager.Services.GetService(
							InstanceHolder0802.Call(typeof(CodeReviewService).TypeHandle));
						if (SolutionService != null && projectName != null)
                        {
                            if (projectName.Length > 0)
                            {
                                SolutionService.NotifyProjectChanged(projectName, Holder0253.Invoke(project), ProjectChangeKinds.Renamed);
                            }
                        }
                    }
                }
                catch (System.Exception error)
                {
					TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
						(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
						TalreLio.Core.Services.ServiceManager.Services.GetService(
						InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
					handledExceptionService.HandledExceptionHandler(error);
                }
            }
        }

        /// <summary>
        /// Renames the open solution in the model, then handles a .crdata item. The solution name
        /// and directory are read once before RenameSolution and once after, and the two readings
        /// give the old and new .crdata paths. The item found under the old path is passed with the
        /// new path to InstanceHolder332.Invoke, followed by AlderSlot.Call.
        /// </summary>
        void RenameSolution(string oldFileName, string newFileName)
        {
            try
            {
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
					(TalreLio.CodeObjectModel.Reflection.IProjectService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(
					InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
				TalreLio.CodeObjectModel.Reflection.ISolution currentOpenSolution = projectService.CurrentOpenSolution;
				if (currentOpenSolution != null)
                {
					// Captured before RenameSolution so the old .crdata path can still be built
					// afterwards.
					string name = currentOpenSolution.Name;
					string fullName = CommandStatusHandler.GetDirectory(currentOpenSolution);
					currentOpenSolution.RenameSolution();

					TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService =
						(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
						TalreLio.Core.Services.ServiceManager.Services.GetService(
						InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
					TalreLio.CodeObjectModel.Reflection.IPackageService packageService =
						(TalreLio.CodeObjectModel.Reflection.IPackageService)
						TalreLio.Core.Services.ServiceManager.Services.GetService(
						InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService).TypeHandle));
					if (packageService != null && exceptionService != null)
					{
						string name2 = currentOpenSolution.Name;
						string fullName2 = CommandStatusHandler.GetDirectory(currentOpenSolution);
						// Both directories must be known; otherwise the .crdata step is skipped
						// without error.
						if (fullName2 != null && fullName != null)
						{
							// For example, a solution named App that becomes Main uses the
							// "{0}.crdata" pattern with App for the old path and with Main for the
							// new one, each combined with its own directory by QuarrySlot.Call.
							string OldFileName = QuarrySlot.Call(fullName, SelfInstanceHolder054.Call("{0}.crdata", name));
							string NewFileName = QuarrySlot.Call(fullName2, SelfInstanceHolder054.Call("{0}.crdata", name2));
							// Only an existing old .crdata file is acted on; a solution without
							// one is renamed with no further step.
							if (CommandHandler.FileExists(OldFileName))
							{
								TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambience =
									(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)
									TalreLio.Core.Services.ServiceManager.Services.GetService(
									InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService).TypeHandle));
								EnvDTE._DTE applicationObject = ambience.ApplicationObject;
								// Needs a DTE application object and a non-null Holder050.Invoke
								// result; otherwise the .crdata step is skipped.
								if (applicationObject != null && Holder050.Invoke(applicationObject) != null)
								{
									try
									{
										EnvDTE.ProjectItem projectItem = QuarryBox.Invoke(Holder050.Invoke(applicationObject), OldFileName);
										if (projectItem != null)
										{
											bool flag = InstanceHolder332.Invoke(projectItem, NewFileName);
											AlderSlot.Call();
										}
									}
									catch (System.Exception error)
									{
										// Failures here are only logged and do not undo the
										// solution rename already applied above.
										exceptionService.LogExceptionHandler(error);
									}
								}
							}
						}
					}
				}
			}
            catch (System.Exception error)
            {
				// The outer catch covers the service lookups and the model rename and also logs,
				// so the loop in OnAfterRenameFiles normally goes on to the next file.
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(
					InstanceHolder0802.Call(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle));
				handledExceptionService.LogExceptionHandler(error);
            }
        }
    }
}
