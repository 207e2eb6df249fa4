/*
 * Gathers the files behind the current Solution Explorer selection and runs them through the
 * analysis service. CommandStatus and ProcessMessage both call GetSelectedProjectFiles. That
 * method walks the selected items, recurses into directories through GetFolderFiles, and maps each
 * path to its project-file entries. RunAnalysis checks that the solution is available and the
 * required components are present, marks the solution command as running, suspends the violation
 * view and clears the output view. It then runs the analysis synchronously and refreshes the
 * solution view through RunCompleted. SkipProjectLoading on the analysis service and IsRunning on
 * the solution command are shared state that is set for the run and reset in finally blocks.
 */
namespace Analysis
{
	using System;
	using System.Collections;
	using System.IO;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.CodeItRight.Services;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Collections;
	using Infragistics.Win.UltraWinGrid;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	/// <summary>
	/// Runs the selected file(s) through the CodeItRight engine.
	/// </summary>
	internal class AnalyzeFileCommand2 : GridRuleHandlerBase
	{
		/// <summary>
		/// Command menu 
		/// </summary>
		protected const string AnalyzeFileText = "Analyze &File";

		/// <summary>
		/// Command menu plural 
		/// </summary>
		private const string CommandTextPlural = "Analyze &Files";

		/// <summary>
		/// Command menu folder
		/// </summary>
		private const string CommandTextFolder = "Analyze &Folder";

		/// <summary>
		/// Initializes a new instance of the <see cref="AnalyzeFileCommand2"/> class.
		/// </summary>
		public AnalyzeFileCommand2() : base()
		{
			// Sets the inherited windowHandleValue to this command's fixed value before any status
			// or message call.
			this.windowHandleValue = 8768;
		}
		/// <summary>
		/// Gets the status of the command.
		/// </summary>
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandStatus()
		{
			// Returns 0 when the package service is missing. Each deeper check narrows the result,
			// and the menu text is set on objectHandleValue through NativeMethods before most
			// returns.
			IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

			if (packageService != null)
			{
				Microsoft.VisualStudio.Shell.Interop.IVsSolution vsSolution = (Microsoft.VisualStudio.Shell.Interop.IVsSolution)packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsSolution));

				// If the bool property check fails, or the int property is zero or less, control
				// falls to the SUPPORTED|INVISIBLE return below, which hides the command.
				if (SolutionPropertyReader.GetSolutionBoolProperty(vsSolution))
				{
					if (SolutionPropertyReader.GetSolutionIntProperty(vsSolution) > 0)
					{
						IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
						// With the int property positive but no projects loaded, the status is 0.
						if (projectService.HasProjects == true)
						{
							IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

							if (ambienceService != null)
							{
								bool isProject = false;
								// isProject is passed by ref and cleared inside the call. It comes
								// back true when any selected item has the first kind GUID checked
								// there.
								IProjectFile[] projectFiles = this.GetSelectedProjectFiles(ambienceService.ApplicationObject, ref isProject);

								if (projectFiles != null)
								{
									// A directory in the selection wins over the count, so a
									// selection with a directory reads "Analyze &Folder".
									// Otherwise one file gives the singular text and two or more
									// give the plural.
									if (isProject)
									{
										NativeMethods.SetCommandText(this.objectHandleValue, AnalyzeFileCommand2.CommandTextFolder);
									}
									else if (projectFiles.Length == 1)
									{
										NativeMethods.SetCommandText(this.objectHandleValue, AnalyzeFileCommand2.AnalyzeFileText);
									}
									else if (projectFiles.Length > 1)
									{
										NativeMethods.SetCommandText(this.objectHandleValue, AnalyzeFileCommand2.CommandTextPlural);
									}
									else
									{
										NativeMethods.SetCommandText(this.objectHandleValue, AnalyzeFileCommand2.AnalyzeFileText);
										return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED; //Visual Studio handle selection - let it
									}

									// When IsAnalysisAllowed returns false, meaning no solution
									// run, correction or analysis is in progress, the command is
									// enabled. When it returns true, control falls through and the
									// command ends up supported but not enabled.
									if (!this.IsAnalysisAllowed())
									{
										return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
									}
								}

								// Reached when the selection maps to no files, or when work is in
								// progress. The text is reset and only SUPPORTED is returned, so
								// the item shows but is disabled.
								if (isProject)
								{
									NativeMethods.SetCommandText(this.objectHandleValue, AnalyzeFileCommand2.CommandTextFolder);
								}
								else
								{
									NativeMethods.SetCommandText(this.objectHandleValue, AnalyzeFileCommand2.AnalyzeFileText);
								}

								return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
							}
							else
							{
								return 0;
							}
						}
						else
						{
							return 0;
						}
					}
				}

				// Reached when either solution property check fails: the command stays supported
				// but invisible.
				return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
					Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_INVISIBLE;
			}

			return 0;
		}

		/// <summary>
		/// The delegate for the method AsyncRun.
		/// </summary>
		/// <param name="projectFiles">The project files.</param>
		/// <param name="showProgress">The show progress.</param>
		private delegate void RunFilesDelegate(IProjectFile[] projectFiles, bool showProgress);

		/// <summary>
		/// Invokes the specified active document.
		/// </summary>
		/// <param name="activeDocument">The active document.</param>
		/// <param name="selection">The selection.</param>
		public override void ProcessMessage(IntPtr activeDocument, IntPtr selection)
		{
			// Does nothing when the ambience service is missing or the selection yields no files.
			// isProject becomes RunAnalysis's showProgress argument, so progress is shown only
			// when a directory was selected.
			IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

			if (ambienceService != null)
			{
				bool isProject = false;
				IProjectFile[] projectFiles = this.GetSelectedProjectFiles(ambienceService.ApplicationObject, ref isProject);

				if (projectFiles != null)
				{
					this.RunAnalysis(projectFiles, isProject);
				}
			}
		}

		/// <summary>
		/// Runs the analysis of the specified project files.
		/// </summary>
		/// <param name="projectFiles">The project files.</param>
		/// <param name="showProgress">The show progress.</param>
		public void RunAnalysis(IProjectFile[] projectFiles, bool showProgress)
		{
			// Bails out with a warning while the solution is still loading, before any shared flag
			// is set, so the finally blocks below never run in this case.
			if (SolutionEventsListener.GetInstance().IsSolutionUnavailable())
			{
				UnhandledExceptionManager.LogHandler("AnalyzeFileCommand->Run: solution loading...");
				MessageService MsgSrv = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
				MsgSrv.ShowGrowlWarning("The action cannot be performed at this time - Visual Studio still loading the project.");
				return;
			}

			IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));


			// CheckRequiredComponents shows a dialog or reports the exception itself before
			// returning false, so this method only has to stop.
			if (!CheckRequiredComponents())
			{
				return;
			}

			CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
			uint iPane = 8707;
			// The command registered under 8707 is cast to AnalyzeSolutionCommand and its
			// IsRunning is set to true. IsAnalysisAllowed reads the same flag, so CommandStatus
			// disables this command until the outer finally clears it.
			var solutionCommand = commandRegistry.FindCommand(iPane) as AnalyzeSolutionCommand;
			solutionCommand.IsRunning = true;

			ViolationViewGridService violationViewGridService =
				(ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

			if (violationViewGridService == null)
			{
				handledExceptionService.LogHandler("AnalyzeFileCommand->Run violationViewGridService == null");
			}

			AnalyzeService analyzeService =
				(AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

			if (analyzeService == null)
			{
				handledExceptionService.LogHandler("AnalyzeFileCommand->Run analyzeService == null");
			}

			try
			{
				var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

				if (propertyService == null)
				{
					handledExceptionService.LogHandler("AnalyzeFileCommand->Run propertyService == null");
				}

				bool ischekedit = propertyService.GetProperty("RunUnitTesting", false);

				try
				{
					// SkipProjectLoading stays true for the whole run. The catch below and the
					// outer finally both reset it to false.
					analyzeService.SkipProjectLoading = true;

					// BeginUpdate suspends the current violation view only when violations are to
					// be shown. The matching EndUpdate in the finally runs whenever a current view
					// exists, and errors from either call are only logged.
					if (analyzeService.ShouldShowViolations() && violationViewGridService != null)
					{
						if (violationViewGridService.CurrentView() != null)
						{
							try
							{
								violationViewGridService.CurrentView().BeginUpdate();
							}
							catch (Exception ex)
							{
								handledExceptionService.LogExceptionHandler(ex);
							}
						}
					}

					OutputViewService outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
					if (outputViewService == null)
					{
						handledExceptionService.LogHandler("AnalyzeFileCommand->Run outputViewService == null");
					}
					// Clears and activates the output view before the analysis starts.
					outputViewService.Clear();
					outputViewService.Activate();

					if (analyzeService.ShouldShowViolations())
					{
						// The same iPane variable is reused to fetch the command under 8758. If
						// that command is a ShowAnalysisWindowCommand, its ProcessMessage is
						// invoked directly with zero pointers.
						iPane = 8758;

						var ip = commandRegistry.FindCommand(iPane) as ShowAnalysisWindowCommand;
						if (ip != null)
						{
							ip.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
						}
					}

					if (violationViewGridService != null)
					{
						if (violationViewGridService.SolutionView() != null)
						{
							// The solution view's summary message is hidden before the run starts.
							violationViewGridService.SolutionView().UpdateSummary(null, false);
						}
					}

					// Invoke runs AsyncRun synchronously on this thread, so RunCompleted and
					// Application.DoEvents only run after the analysis has returned.
					RunFilesDelegate del = new RunFilesDelegate(this.AsyncRun);
					// AsyncRun handles its own non-memory exceptions, so RunCompleted still runs
					// when the analysis itself throws, for example an InvalidOperationException.
					del.Invoke(projectFiles, showProgress);
					this.RunCompleted();
					Application.DoEvents();
				}
				catch (InsufficientMemoryException)
				{
					// Memory exceptions are rethrown to the caller. The finally blocks still end
					// the view update and reset both flags.
					throw;
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch (Exception ex)
				{
					// Any other failure in the view setup or run is passed to the handled
					// exception service instead of propagating.
					analyzeService.SkipProjectLoading = false;
					handledExceptionService.HandledExceptionHandler(ex);
				}
				finally
				{
					if (violationViewGridService.CurrentView() != null)
					{
						try
						{
							violationViewGridService.CurrentView().EndUpdate();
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
				// These resets run on every exit after the solution flag was set, including
				// rethrown memory exceptions.
				analyzeService.SkipProjectLoading = false;
				solutionCommand.IsRunning = false;
			}
		}

		/// <summary>
		/// Asyncs the run callback.
		/// </summary>
		/// <param name="result">The result.</param>
		private void AsyncRunCallback(IAsyncResult result)
		{
			// Expects the delegate itself as the async state. EndInvoke rethrows any exception
			// from the call, and the solution view is then refreshed. The finally resets
			// SkipProjectLoading even when result is null or ending fails.
			try
			{
				if (result != null)
				{
					RunFilesDelegate del = (RunFilesDelegate)result.AsyncState;
					del.EndInvoke(result);
					this.RunCompleted();
				}
			}
			finally
			{
				AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
				analyzeService.SkipProjectLoading = false;
			}
		}

		/// <summary>
		/// Asyncs the run.
		/// </summary>
		/// <param name="projectFiles">The project files.</param>
		/// <param name="showProgress">if set to <c>true</c> [show progress].</param>
		private void AsyncRun(IProjectFile[] projectFiles, bool showProgress)
		{
			// Runs the analysis service on the given files. The returned collection is not read
			// here; RunCompleted refreshes the solution view afterward.
			try
			{
				var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
				RulesCollection violationList = analyzeService.Analyze(projectFiles, showProgress);
			}
			catch (InsufficientMemoryException)
			{
				// Memory exceptions propagate to RunAnalysis. All other exceptions are reported
				// here and swallowed.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}
		}

		private void RunCompleted()
		{
			// Refreshes the solution view. Any exception from the lookup or refresh is swallowed,
			// so completion never fails the caller.
			try
			{
				ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (violationViewGridService != null)
				{
					violationViewGridService.UpdateSolutionView();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Determines whether the AddIn is ready for execution.</summary>
		/// <returns>true if [is add in ready for execution]; otherwise, false.</returns>
		internal bool CheckRequiredComponents()
		{
			// HasAccess is called only for its exceptions. A FileNotFoundException shows the
			// license dialog, owned by the application window wrapper, and returns false. Any
			// other exception is reported and also returns false.
			try
			{
				HostBridge.HasAccess();
			}
			catch (FileNotFoundException)
			{
				using (var dialog = new LicenseDialog())
				{
					var result = dialog.ShowDialog(this.ApplicationWrapper());
				}
				return false;
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
				return false;
			}
			return true;
		}

		/// <summary>Gets the selected file(s) to analyze.</summary>
		/// <param name="application">The application.</param>
		/// <param name="isProject">if set to <c>true</c> [is project].</param>
		/// <returns>IProjectFile[].</returns>
		protected IProjectFile[] GetSelectedProjectFiles(EnvDTE80.DTE2 application, ref bool isProject)
		{
			// Cleared first so a value passed in by the caller never leaks through.
			isProject = false;
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			ArrayList list = new ArrayList();
			try
			{
				// Reads the Solution Explorer hierarchy from the DTE. Any failure during the walk
				// is logged by the catch below, and whatever files were collected before it are
				// still returned.
				var solExs = (EnvDTE.UIHierarchy)application.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object;
				if (solExs != null)
				{
					foreach (EnvDTE.UIHierarchyItem item in (IEnumerable)solExs.SelectedItems)
					{
						if (item != null)
						{
							// A selected item that is not a project item, or whose Object is null,
							// makes the whole call return null, even if earlier items already
							// added files.
							if (!(item.Object is EnvDTE.ProjectItem projectItem) || projectItem.Object == null)
							{
								return null;
							}

							string projItemKind = string.Empty;
							try
							{
								// Kind is read in its own try block, so an item that throws is
								// treated as having an empty kind and adds nothing.
								projItemKind = projectItem.Kind;
							}
							catch (Exception) { }

							// The first kind GUID marks the item as a directory selection.
							// isProject is set even if the path is null or missing, and an
							// existing directory is walked recursively.
							if (projItemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
							{
								isProject = true;
								string path = FileUtilityService.GetProjectItemFilePath(projectItem);
								if (path != null && Directory.Exists(path))
								{
									this.GetFolderFiles(path, list);
								}
							}
							else if (projItemKind == "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}" ||
								projItemKind == "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}")
							{
								// project file
								string path = FileUtilityService.GetProjectItemFilePath(projectItem);
								// The second kind GUID is matched in upper and lower case. For an
								// existing file, every non-null project file registered under that
								// path is added, so a file shared by two projects adds two
								// entries.
								if (path != null && File.Exists(path))
								{
									ProjectFileCollection projectFiles = projectService.GetProjectFilesByFileName(path);
									if (projectFiles != null)
									{
										for (int i = 0, cou = projectFiles.Count; i < cou; i++)
										{
											if (projectFiles[i] != null)
											{
												_ = list.Add(projectFiles[i]);
											}
										}
									}
								}
							}
						}
					}
				}
			} // try
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(ex);
			}

			// Only a non-empty list becomes an array. Zero files gives null, which both callers
			// treat as nothing to run.
			if (list != null)
			{
				if (list.Count > 0)
				{
					IProjectFile[] projectFiles = new IProjectFile[list.Count];
					list.CopyTo(projectFiles);
					return projectFiles;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the folder files.
		/// </summary>
		/// <param name="folderName">Name of the folder.</param>
		/// <param name="list">The list.</param>
		private void GetFolderFiles(string folderName, ArrayList list)
		{
			// Depth-first walk. Files directly in folderName are matched to project files first,
			// and then each subdirectory is recursed into with the same list. Files with no
			// project entry add nothing. Exceptions from Directory.GetFiles reach the catch in
			// GetSelectedProjectFiles.
			var proj = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			// get the files...
			string[] files = Directory.GetFiles(folderName);
			if (files != null)
			{
				for (int i = 0, cou = files.Length; i < cou; i++)
				{
					ProjectFileCollection projCol = proj.GetProjectFilesByFileName(files[i]);
					if (projCol != null)
					{
						for (int i2 = 0, cou2 = projCol.Count; i2 < cou2; i2++)
						{
							if (projCol[i2] != null)
							{
								_ = list.Add(projCol[i2]);
							}
						}
					}

				}
			}

			// go through subdirs...
			string[] dirs = FileUtilityService.DirectoryGetDirectories(folderName);
			if (dirs != null)
			{
				for (int i = 0, cou = dirs.Length; i < cou; i++)
				{
					this.GetFolderFiles(dirs[i], list);
				}
			}
		}


		/// <summary>
		/// Determines whether an analysis or a correction is currently running.
		/// </summary>
		protected bool IsAnalysisAllowed()
		{
			// Returns true when any work is in progress: the solution command's IsRunning flag is
			// set, a CorrectAllCommand under 8738 reports IsCorrecting, or the analysis service
			// reports IsAnalyzing. Otherwise it returns false, and only then does CommandStatus
			// enable the command.
			CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
			uint iPane = 8707;

			var solutionCommand = commandRegistry.FindCommand(iPane) as AnalyzeSolutionCommand;
			if (solutionCommand.IsRunning)
			{
				return true;
			}

			iPane = 8738;
			if (commandRegistry.FindCommand(iPane) is CorrectAllCommand correctAllCommand && correctAllCommand.IsCorrecting())
				return true;

			AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
			if (analyzeService != null)
			{
				if (analyzeService.IsAnalyzing)
				{
					return true;
				}
			}

			return false;
		}
	}
}
