/*
 * Mirrors Visual Studio project-document events into the reflected solution model held by
 * IProjectService, covering file adds, removes and renames. One shared instance is registered with
 * Connect, which stores the advise cookie that Disconnect later uses to unregister. Only
 * OnAfterRenameFiles, OnAfterRemoveFiles and OnAfterAddFilesEx do any work. Each of them filters
 * paths through the service's support checks, then hands off to a private helper that finds the
 * EnvDTE project item or project and calls the service. Every callback returns 0, and the working
 * ones log failures instead of letting them reach the shell.
 */
using System;
using System.IO;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;

namespace DocumentationMaintenance
{

	/// <summary>
	/// The private constructor and the static instance make this the only sink object, so the
	/// advise and unadvise calls always act on the same registration.
	/// </summary>
	internal class TrackProjectDocumentsEventHandler : IVsTrackProjectDocumentsEvents2
	{

		/// <summary>
		/// Bit tested in the rename flags to choose the folder path. A flag value of 33 contains
		/// bit 32, since 33 &amp; 32 == 32, so that entry goes to RenameDirectoryByPath.
		/// </summary>
		private const int RenameFlagIsFolder = 32;

		/// <summary>
		/// Zero means not registered. Disconnect checks this before unadvising.
		/// </summary>
		private uint m_AdviseCookie;



		/// <summary>
		/// Private Constructor
		/// </summary>
		private TrackProjectDocumentsEventHandler()
		{
		}



		/// <summary>
		/// Built eagerly by the static initializer, so GetInstance never returns null.
		/// </summary>
		private static TrackProjectDocumentsEventHandler _singletonInstance =
					new TrackProjectDocumentsEventHandler();

		/// <summary>
		/// Get the one instance of this class
		/// </summary>
		public static TrackProjectDocumentsEventHandler GetInstance()
		{
			return _singletonInstance;
		}



		/// <summary>
		/// Register with the track project document service.
		/// </summary>
		public void Connect(IVsTrackProjectDocuments2 trackDoc)
		{
			try
			{
				m_AdviseCookie = 0;
				// Each call overwrites the stored cookie, so a later Disconnect can undo only the
				// most recent registration.
				int hr = trackDoc.AdviseTrackProjectDocumentsEvents(this, out m_AdviseCookie);
				try
				{
					// A failing HRESULT becomes an exception that is logged here, so Connect
					// returns normally even when registration failed.
					ErrorHandler.ThrowOnFailure(hr);
				}
				catch (Exception e)
				{
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(e);
				}
			}
			catch (Exception ex)
			{
				// Catches failures outside the HRESULT check, such as a null trackDoc or a missing
				// exception service.
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}



		/// <summary>
		/// Unregister with the track project document service.
		/// </summary>
		/// <remarks>release all registerd events (event sinks)</remarks>
		public void Disconnect(IVsTrackProjectDocuments2 trackDoc)
		{
			try
			{
				if (trackDoc != null)
				{
					// A zero cookie means never connected or already disconnected, so repeated
					// Disconnect calls do nothing.
					if (m_AdviseCookie != 0)
					{
						int hr = trackDoc.UnadviseTrackProjectDocumentsEvents(m_AdviseCookie);
						// Cleared before the HRESULT is checked, so a failed unadvise is not
						// attempted again by a later Disconnect.
						m_AdviseCookie = 0;
						try
						{
							ErrorHandler.ThrowOnFailure(hr);
						}
						catch (Exception e)
						{
							((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(e);
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}



		#region IVsTrackProjectDocumentsEvents2 Members

		/// <summary>
		/// Notifications this handler ignores return 0 at once. The query callbacks leave their
		/// result arrays untouched.
		/// </summary>
		public int OnAfterRenameDirectories(int cProjects, int cDirs, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames, string[] rgszMkNewNames, VSRENAMEDIRECTORYFLAGS[] rgFlags)
		{
			return 0;
		}

		public int OnQueryRenameFiles(IVsProject pProject, int cFiles, string[] rgszMkOldNames, string[] rgszMkNewNames, VSQUERYRENAMEFILEFLAGS[] rgFlags, VSQUERYRENAMEFILERESULTS[] pSummaryResult, VSQUERYRENAMEFILERESULTS[] rgResults)
		{
			return 0;
		}

		public int OnQueryRemoveDirectories(IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, VSQUERYREMOVEDIRECTORYFLAGS[] rgFlags, VSQUERYREMOVEDIRECTORYRESULTS[] pSummaryResult, VSQUERYREMOVEDIRECTORYRESULTS[] rgResults)
		{
			return 0;
		}

		public int OnAfterSccStatusChanged(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, uint[] rgdwSccStatus)
		{
			return 0;
		}

		public int OnAfterAddDirectoriesEx(int cProjects, int cDirectories, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSADDDIRECTORYFLAGS[] rgFlags)
		{
			return 0;
		}

		public int OnQueryRenameDirectories(IVsProject pProject, int cDirs, string[] rgszMkOldNames, string[] rgszMkNewNames, VSQUERYRENAMEDIRECTORYFLAGS[] rgFlags, VSQUERYRENAMEDIRECTORYRESULTS[] pSummaryResult, VSQUERYRENAMEDIRECTORYRESULTS[] rgResults)
		{
			return 0;
		}



		/// <summary>
		/// Renames items in a project
		/// </summary>
		/// <param name="cProjects"></param>
		/// <param name="cFiles"></param>
		/// <param name="rgpProjects"></param>
		/// <param name="rgFirstIndices"></param>
		/// <param name="rgszMkOldNames"></param>
		/// <param name="rgszMkNewNames"></param>
		/// <param name="rgFlags"></param>
		/// <returns></returns>
		public int OnAfterRenameFiles(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames, string[] rgszMkNewNames, VSRENAMEFILEFLAGS[] rgFlags)
		{
			// Fetched once for the whole batch. If it is null, the loop still runs and logs, but
			// no file is acted on.
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			string projectDocument = null;

			try
			{
				// Nothing happens unless at least one project is supplied.
				if (rgpProjects != null && rgpProjects.Length > 0)
				{
					// Indexes the old-name, new-name and flag arrays by cFiles. If an array is
					// shorter, the exception lands in the catch below and the remaining files are
					// skipped.
					for (int i = 0; i < cFiles; i++)
					{
						string oldName = rgszMkOldNames[i];
						string newName = rgszMkNewNames[i];

						UnhandledExceptionManager.LogHandler(string.Format("TrackProjectDocumentsEventHandler.OnAfterRenameFiles rename '{0}' to '{1}'", oldName, newName));

						// The first project is used for every file, whatever rgFirstIndices says.
						// When that entry is null, the only rename handled is one whose old name
						// has a .sln extension (compared in lower case), and it is treated as a
						// solution rename.
						IVsProject ivsProject = rgpProjects[0];
						if (ivsProject != null)
						{
							// hr is not checked. projectDocument is only passed on to the
							// folder-rename branch.
							int hr = ivsProject.GetMkDocument(VSConstants.VSITEMID_NIL, out projectDocument);

							if (projectService != null)
							{
								// IsFolder
								if ((((int)rgFlags[i] & RenameFlagIsFolder) == RenameFlagIsFolder))
								{
									// Directory renames go to the service together with the
									// project document path. The support checks below do not apply
									// to them.
									RenameDirectoryByPath(projectDocument, oldName, newName);
								}
								else // IsFile
								{
									// The tests run in order: project file, then project, then
									// solution. The first match wins. Both the old and new names
									// must pass the same test, so renaming a supported item to a
									// name the service rejects is ignored.
									if (projectService.IsSupportedProjectFile(oldName) && projectService.IsSupportedProjectFile(newName))
									{
										UnhandledExceptionManager.LogHandler(string.Format("OnAfterRenameFiles: rename file from '{0}' to '{1}'", oldName, newName));
										// seems to be an itemrename inside a project							
										RenameProjectItem(oldName, newName);
									}
									else if (projectService.IsSupportedProject(oldName) && projectService.IsSupportedProject(newName))
									{
										// project was renamed
										RenameProject(oldName, newName);
									}
									else if (projectService.IsSupportedSolution(oldName) && projectService.IsSupportedSolution(newName))
									{
										// solution was renamed
										RenameSolution(oldName, newName);
									}
								}
							}
						}
						else if (oldName != null &&
								 oldName.Length > 0 &&
								 Path.GetExtension(oldName).ToLower().Equals(".sln"))
						{
							// rename a solution which has no folder
							RenameSolution(oldName, newName);
						}
					} // for
				} // if
			}
			catch (Exception ex)
			{
				// If the exception service cannot be found, the exception is dropped without
				// logging.
				IHandledExceptionService handledExceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				if (handledExceptionService != null)
				{
					handledExceptionService.LogExceptionHandler(ex);
				}
			}

			// Returns 0 even after a failure, so the shell never sees an error from this handler.
			return 0;
		}



		public int OnAfterRemoveFiles(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSREMOVEFILEFLAGS[] rgFlags)
		{
			try
			{
				// Only the document paths are used. The projects, first indices and flags are
				// ignored, and the service is looked up again for each file.
				for (int i = 0; i < cFiles; i++)
				{
					string filename = rgpszMkDocuments[i];

					// find projectitem and delete (may not possible on solution item removes)
					IProjectService projectService =
						(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

					// Paths the service does not treat as project files, such as solution items,
					// are skipped without a message.
					if (projectService != null && projectService.IsSupportedProjectFile(filename))
						RemoveProjectItem(filename);
				}
			}
			catch (Exception ex)
			{
				// an Array may be empty (rgpszMkDocuments, rgFlags, rgpProjects, rgFirstIndices)
				UnhandledExceptionManager.LogExceptionHandler("OnAfterRemoveFiles: ", ex);
			}

			// Always reports success to the shell.
			return 0;
		}



		public int OnQueryRemoveFiles(IVsProject pProject, int cFiles, string[] rgpszMkDocuments, VSQUERYREMOVEFILEFLAGS[] rgFlags, VSQUERYREMOVEFILERESULTS[] pSummaryResult, VSQUERYREMOVEFILERESULTS[] rgResults)
		{
			return 0;
		}




		public int OnAfterAddFilesEx(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSADDFILEFLAGS[] rgFlags)
		{

			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			if (projectService != null)
			{
				// If the service exists but no solution is open, nothing is added. If the service
				// itself is null, the loop still runs but adds nothing.
				if (projectService.CurrentOpenSolution == null) return 0; // no working solution, no actions !
			}

			try
			{
				for (int i = 0; i < cFiles; i++)
				{
					string newFileFullName = rgpszMkDocuments[i];

					// only add the file if it is a projectFile
					if (projectService != null)
					{
						// Only paths the service accepts as project files are passed to
						// AddProjectItem. All others are ignored.
						if (projectService.IsSupportedProjectFile(newFileFullName))
						{
							UnhandledExceptionManager.LogHandler(string.Format("TrackProjectDocumentsEventHandler.OnAfterAddFilesEx: add valid project item '{0}'", newFileFullName));

							AddProjectItem(newFileFullName);
						}
					}

				} // foreach file
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

				if (handledExceptionService != null)
				{
					// Here the exception goes to HandledExceptionHandler rather than to the
					// LogExceptionHandler used by the other callbacks.
					handledExceptionService.HandledExceptionHandler(ex);
				}
			}

			return 0;
		}

		public int OnQueryAddFiles(IVsProject pProject, int cFiles, string[] rgpszMkDocuments, VSQUERYADDFILEFLAGS[] rgFlags, VSQUERYADDFILERESULTS[] pSummaryResult, VSQUERYADDFILERESULTS[] rgResults)
		{
			return 0;
		}

		public int OnQueryAddDirectories(IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, VSQUERYADDDIRECTORYFLAGS[] rgFlags, VSQUERYADDDIRECTORYRESULTS[] pSummaryResult, VSQUERYADDDIRECTORYRESULTS[] rgResults)
		{
			return 0;
		}

		public int OnAfterRemoveDirectories(int cProjects, int cDirectories, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSREMOVEDIRECTORYFLAGS[] rgFlags)
		{
			return 0;
		}



		#endregion // IVsTrackProjectDocumentsEvents2 members



		/// <summary>
		/// Removes every project file the service maps to one path, since a single path can yield
		/// several entries.
		/// </summary>
		private void RemoveProjectItem(string filename)
		{
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			ProjectFileCollection projectfiles = null;
			try
			{
				// If the lookup throws, projectfiles stays null and the method ends without
				// removing anything.
				projectfiles = projectService.GetProjectFilesByFileName(filename);
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.LogExceptionHandler(exc);
			}

			if (projectfiles != null)
			{
				int pfcount = projectfiles.Count;

				for (int i = 0; i < pfcount; i++)
				{
					IProjectFile projectfile = projectfiles[i];

					// Null entries are skipped. Each removal has its own try, so one failure does
					// not stop the rest.
					if (projectfile != null)
					{
						try
						{
							// search de projectFile and remove it from the list
							projectService.RemoveProjectFileFromProject(projectfile);
						}
						catch (Exception exc)
						{
							UnhandledExceptionManager.LogExceptionHandler(exc);
						}
					}
				}
			}

		} // RemoveProjectItem



		/// <summary>
		/// Turns a full path into an EnvDTE ProjectItem through a solution-wide search, then asks
		/// the service to add it.
		/// </summary>
		private void AddProjectItem(string projectFileNameFullPath)
		{
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			IParserService parserService =
				(IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			EnvDTE._DTE DTE = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
			EnvDTE.ProjectItem projectItem = null;

			IHandledExceptionService handledExceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			try
			{
				// use faster Solution-Method
				projectItem = DTEWrapper.GetSolution(DTE).FindProjectItem(projectFileNameFullPath);
			}
			catch (Exception e)
			{
				handledExceptionService.LogExceptionHandler(e);
			}

			if (projectItem != null)
			{
				try
				{
					// Runs only when the search found an item. A failure here is logged and the
					// method returns normally.
					projectService.AddProjectFileToProject(projectItem);
				}
				catch (Exception exc)
				{
					UnhandledExceptionManager.LogExceptionHandler(exc);
				}
			}
			else
			{
				// A path the solution does not contain is only logged, so the reflected model gets
				// no new entry.
				UnhandledExceptionManager.LogHandler("TrackProjectDocumentsEventHandler.AddProjectItem: projectItem == null");
			}

		} // AddProjectItem



		/// <summary>
		/// Forwards the project document path and the old and new folder names to the service. Any
		/// failure, including a null service, is logged rather than thrown.
		/// </summary>
		private void RenameDirectoryByPath(string projectFileName, string oldName, string newName)
		{
			try
			{
				((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).RenameDirectoryInProject(projectFileName, oldName, newName);
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.LogExceptionHandler(exc);
			}
		}



		///<summary>
		///rename projectItem (file) solutionwide in any projectList
		///ever called by
		///- OnAfterRenameFiles
		///</summary> 
		private void RenameProjectItem(string oldName, string newName)
		{
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			EnvDTE._DTE DTE = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
			EnvDTE.ProjectItem projectItem = null;

			IHandledExceptionService handledExceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			try
			{
				// use faster Solution-Method
				projectItem = DTEWrapper.GetSolution(DTE).FindProjectItem(newName);
			}
			catch (Exception e)
			{
				UnhandledExceptionManager.LogExceptionHandler(e);
			}

			if (projectItem != null)
			{
				try
				{
					// Compare the name of the renamed projectItem with the old name
					if (0 != string.Compare(projectItem.Name, oldName, true, System.Globalization.CultureInfo.InvariantCulture))
					{
						// The service receives the item under its new name along with the old
						// name, and works out the change from the two.
						projectService.RenameProjectFileInProject(projectItem, oldName);
					}
				}
				catch (Exception exc)
				{
					UnhandledExceptionManager.LogExceptionHandler(exc);
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler("TrackProjectDocumentsEventHandler.RenameProjectItem: projectItem == null");
			}

		} // RenameProjectItem



		///<summary>
		///rename project in the current open solution
		///ever called by
		///- OnAfterRenameFiles
		///</summary> 
		private void RenameProject(string oldName, string newName)
		{
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			// find the renamed project
			EnvDTE.Project project = ProjectService.FindProjectByFileName(newName);

			if (project != null)
			{
				try
				{
					// reflect current open solution
					ISolution reflectedSolution = projectService.CurrentOpenSolution;
					// With no reflected solution open, there is nothing to update and the rename
					// is dropped.
					if (reflectedSolution != null)
					{
						IProject reflectedProject = reflectedSolution.GetProjectByProjectFileName(oldName);
						string oldProjectName = reflectedProject == null ? string.Empty : reflectedProject.Name;

						// Passes the DTE project under its new name together with the old project
						// file name.
						reflectedSolution.RenameProject(project, oldName);
					}
				}
				catch (Exception e)
				{
					UnhandledExceptionManager.LogExceptionHandler(e);
				}
			}
		} // RenameProject



		///<summary>
		///rename solution !
		///ever called by
		///- OnAfterRenameFiles
		///</summary> 
		private void RenameSolution(string oldName, string newName)
		{
			try
			{
				IProjectService projectService =
					(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				// A null service throws here, and the exception is caught and logged below.
				ISolution reflectedSolution = projectService.CurrentOpenSolution;

				if (reflectedSolution != null)
				{
					string oldSolutionName = reflectedSolution.Name;
					string oldSolutionDir = GetSolutionDirectory(reflectedSolution);

					// Called without the names from the event, so the reflected solution works
					// only from its own state.
					reflectedSolution.RenameSolution();
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		} // RenameSolution



		/// <summary>Gets the directory of the solution</summary>
		internal static string GetSolutionDirectory(ISolution solution)
		{
			IHandledExceptionService handledExceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			string combined = string.Empty;

			try
			{
				// Falls back to the solution name when no location is known.
				if (solution.Location == null)
				{
					handledExceptionService.LogHandler("GetDirectoryName: location is Null, using Name instead");
					combined = solution.Name;
				}
				else
				{
					combined = solution.Location;
				}

				// Keeps only the directory part. For "C:\Work\App.sln" the result is "C:\Work", a
				// bare "App.sln" gives an empty string, and a null input gives null.
				return Path.GetDirectoryName(combined);
			}
			catch (Exception x)
			{
				// Path errors are logged together with the string that caused them, and the method
				// falls through to return null.
				handledExceptionService.LogExceptionHandler(x);
				handledExceptionService.LogHandler("GetDirectoryName exception '" + combined + "'");
			}
			return null;
		} // GetSolutionDirectory 



	}
}
