/*
 * Tracks Visual Studio solution and project events and mirrors them into the project service's
 * solution model. The single instance is registered through SubscribeToSolutionEvents, which
 * advises IVsSolution and creates two BackgroundWorkers. Both workers must exist before load
 * events arrive, because OpenSolutionInternal and OnAfterBackgroundSolutionLoadComplete use them
 * without a null check. Opening goes through OpenSolutionInternal: it scans the DTE projects for a
 * supported one, opens the solution in SolutionLoadService and, once the solution reports fully
 * loaded, starts reference loading on a worker. Project open/close events add or remove single
 * projects, solution close resets loadState and clears services, and isLoading is shared between
 * event handlers and worker threads.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Singletons
{
	/// <summary>
	/// Every interface method returns 0 (S_OK); handlers with no work do nothing else, so they
	/// never veto or cancel a shell operation.
	/// </summary>
	internal sealed class SolutionLoadWatcher : IVsSolutionEvents, IVsSolutionLoadEvents
	{
		/// <summary>
		/// Property ids passed to IVsSolution.GetProperty; DetermineLoadState reads the first,
		/// OpenSolutionInternal reads the second and casts the result to bool.
		/// </summary>
		private const int ProjectCountPropertyId = -8005;
		private const int SolutionFullyLoadedPropertyId = -8031;
		/// <summary>
		/// Compared against EnvDTE.Project.Kind; a project of this kind counts as supported when it
		/// has at least one project item.
		/// </summary>
		private const string SolutionFolderKind = "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}";

		/// <summary>
		/// True while OpenSolutionInternal or the background load worker runs;
		/// IsSolutionLoadPending reports it to callers.
		/// </summary>
		private bool isLoading;
		/// <summary>
		/// Reset to Compact when the solution closes and raised to Extended by OpenSolutionInternal
		/// or by DetermineLoadState.
		/// </summary>
		private ExportMode loadState;
		/// <summary>
		/// Zero means not advised; UnsubscribeFromSolutionEvents relies on this to skip the
		/// unadvise call.
		/// </summary>
		private uint solutionEventsCookie;
		private BackgroundWorker referencesWorker;
		private BackgroundWorker backgroundLoadWorker;

		private SolutionLoadWatcher()
		{
		}

		/// <summary>
		/// Created eagerly by the static initializer, so GetInstance never returns null and there
		/// is only one subscriber object.
		/// </summary>
		private static SolutionLoadWatcher instance = new SolutionLoadWatcher();

		/// <summary>
		/// Uses a direct cast, so a registered object of another type throws InvalidCastException
		/// instead of yielding null.
		/// </summary>
		private static T GetService<T>() where T : class
		{
			return (T)ServiceManager.Services.GetService(typeof(T));
		}

		/// <summary>
		/// Reports pending when loading, or when the project service exists but has no solution or
		/// a solution without a project list; with no project service and no load running it
		/// returns false.
		/// </summary>
		public bool IsSolutionLoadPending()
		{
			if (!isLoading)
			{
				IProjectService projectService = GetService<IProjectService>();
				if (projectService != null)
				{
					ISolution solution = projectService.CurrentOpenSolution;
					if (solution == null || solution.Projects == null)
					{
						return true;
					}
				}
			}
			return isLoading;
		}

		internal bool IsSolutionLoading()
		{
			return isLoading;
		}

		public static SolutionLoadWatcher GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Queries the shell only while loadState is Compact; once a non-empty solution directory
		/// is seen it switches to Extended and later calls return immediately until
		/// OnBeforeCloseSolution resets it. Each failing HRESULT is logged rather than thrown, so
		/// the next query still runs.
		/// </summary>
		public ExportMode DetermineLoadState(IVsSolution solution)
		{
			if (loadState == ExportMode.Compact)
			{
				object projectCount;
				int hr = solution.GetProperty(ProjectCountPropertyId, out projectCount);
				try
				{
					ErrorHandler.ThrowOnFailure(hr);
				}
				catch (Exception ex)
				{
					IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
					exceptionService.LogExceptionHandler(ex);
				}
				string solutionDirectory;
				string solutionFile;
				string userOptionsFile;
				hr = solution.GetSolutionInfo(out solutionDirectory, out solutionFile, out userOptionsFile);
				try
				{
					ErrorHandler.ThrowOnFailure(hr);
				}
				catch (Exception ex)
				{
					IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
					exceptionService.LogExceptionHandler(ex);
				}
				if (solutionDirectory.Length > 0)
				{
					loadState = ExportMode.Extended;
				}
			}
			return loadState;
		}

		/// <summary>
		/// Advises the shell and prepares both workers; the workers have no progress or
		/// cancellation support.
		/// </summary>
		public void SubscribeToSolutionEvents(IVsSolution solution)
		{
			UnhandledExceptionManager.LogHandler("SEH Subscribe started...");
			try
			{
				// Cleared first so the field stays zero if AdviseSolutionEvents throws before
				// assigning the cookie.
				solutionEventsCookie = 0u;
				int hr = solution.AdviseSolutionEvents(this, out solutionEventsCookie);
				referencesWorker = new BackgroundWorker();
				referencesWorker.WorkerSupportsCancellation = false;
				referencesWorker.WorkerReportsProgress = false;
				referencesWorker.DoWork += new DoWorkEventHandler(ReferencesWorker_DoWork);
				backgroundLoadWorker = new BackgroundWorker();
				backgroundLoadWorker.WorkerSupportsCancellation = false;
				backgroundLoadWorker.WorkerReportsProgress = false;
				backgroundLoadWorker.DoWork += new DoWorkEventHandler(BackgroundLoadWorker_DoWork);
				// Checked only after the workers are built, so a failed advise still leaves usable
				// workers; the failure goes to the generic handler.
				ErrorHandler.ThrowOnFailure(hr);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
			UnhandledExceptionManager.LogHandler("SEH Subscribe finish");
		}

		/// <summary>
		/// Does nothing unless a cookie is held; the cookie is cleared before the HRESULT is
		/// checked, so a second call is a no-op even after a failed unadvise.
		/// </summary>
		public void UnsubscribeFromSolutionEvents(IVsSolution solution)
		{
			try
			{
				if (solution != null)
				{
					if (solutionEventsCookie != 0u)
					{
						int hr = solution.UnadviseSolutionEvents(solutionEventsCookie);
						solutionEventsCookie = 0u;
						if (referencesWorker != null)
						{
							referencesWorker.DoWork -= new DoWorkEventHandler(ReferencesWorker_DoWork);
							referencesWorker = null;
						}
						if (backgroundLoadWorker != null)
						{
							backgroundLoadWorker.DoWork -= new DoWorkEventHandler(BackgroundLoadWorker_DoWork);
							backgroundLoadWorker = null;
						}
						ErrorHandler.ThrowOnFailure(hr);
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}

		public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
		{
			return 0;
		}

		/// <summary>
		/// Acts only when the project is being removed (fRemoved &gt; 0), not on an ordinary close.
		/// </summary>
		public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
		{
			object extObject;
			if (fRemoved > 0)
			{
				try
				{
					// A failed HRESULT is logged by message only; extObject is still tested below
					// and non-projects are ignored.
					int hr = pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);
					try
					{
						ErrorHandler.ThrowOnFailure(hr);
					}
					catch (Exception failure)
					{
						IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
						exceptionService.LogHandler(string.Concat("OnBeforeCloseProject exception: ", failure.Message));
					}
					EnvDTE.Project project = extObject as EnvDTE.Project;
					if (project != null)
					{
						IProjectService projectService = GetService<IProjectService>();
						if (projectService != null)
						{
							ISolution solution = projectService.CurrentOpenSolution;
							// FullName can throw NotImplementedException; the name then stays null
							// and no removal is scheduled.
							string projectFileName = null;
							try
							{
								projectFileName = project.FullName;
							}
							catch (NotImplementedException)
							{
							}
							if (solution != null && projectFileName != null)
							{
								// The delegate has its own try/catch so a failure in RemoveProject
								// is logged instead of escaping when it runs through
								// BeginInvokeFast.
								FastInvokeDelegate removal = () =>
								{
									try
									{
										RemoveProject(projectFileName);
									}
									catch (Exception removalFailure)
									{
										UnhandledExceptionManager.LogExceptionHandler(removalFailure);
									}
								};
								removal.BeginInvokeFast(null, null);
							}
							// Released whenever the project service exists, even when no removal
							// was scheduled.
							InstantReviewWorkersPool.GetInstance().ReleaseInstance();
						}
					}
				}
				catch (Exception ex)
				{
					IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
					exceptionService.HandledExceptionHandler(ex);
				}
			}
			return 0;
		}

		/// <summary>
		/// Each cleanup step sits in its own try block so a failure in one still lets the following
		/// steps run; loadState is reset first so DetermineLoadState re-queries for the next
		/// solution.
		/// </summary>
		public int OnBeforeCloseSolution(object pUnkReserved)
		{
			loadState = ExportMode.Compact;
			InstantReviewWorkersPool.GetInstance().ReleaseInstance();
			try
			{
				IProjectService projectService = GetService<IProjectService>();
				if (projectService != null)
				{
					projectService.CloseSolution();
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
				exceptionService.HandledExceptionHandler(ex);
			}
			try
			{
				IProjectService projectService = GetService<IProjectService>();
				if (projectService != null)
				{
					projectService.SolutionClosed -= new SolutionEventHandler(OnSolutionClosed);
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
				exceptionService.HandledExceptionHandler(ex);
			}
			try
			{
				OutputViewService outputView = GetService<OutputViewService>();
				outputView.Clear();
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
				exceptionService.HandledExceptionHandler(ex);
			}
			try
			{
				DocumentMarkerService markerService = GetService<DocumentMarkerService>();
				if (markerService != null)
				{
					markerService.Clear();
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
				exceptionService.HandledExceptionHandler(ex);
			}
			return 0;
		}

		public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
		{
			return 0;
		}

		public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
		{
			return 0;
		}

		/// <summary>
		/// Returns 0 on every path; a null hierarchy, a failing HRESULT or a missing project
		/// service simply skips the project.
		/// </summary>
		public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
		{
			object extObject;
			try
			{
				if (pHierarchy == null)
				{
					return 0;
				}
				int hr = pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);
				if (hr != 0)
				{
					return 0;
				}
				EnvDTE.Project project = extObject as EnvDTE.Project;
				if (project != null)
				{
					IProjectService projectService = GetService<IProjectService>();
					if (projectService == null)
					{
						return 0;
					}
					ISolution solution = projectService.CurrentOpenSolution;
					if (solution == null)
					{
						// With no solution model yet, a newly added project (fAdded == 1) triggers
						// the solution open path; the local solution variable is not re-read, so
						// this call adds no project itself.
						if (fAdded == 1)
						{
							OnAfterOpenSolution(null, 1);
						}
						else
						{
							return 0;
						}
					}
					if (solution != null)
					{
						bool isUnavailable = false;
						// For version string "15.0" the project name is probed first; an exception
						// marks the project unavailable and it is not added.
						if (TalreLio.Core.Constants.Version == "15.0")
						{
							try
							{
								string projectName = project.Name;
							}
							catch (Exception)
							{
								isUnavailable = true;
							}
						}
						if (!isUnavailable)
						{
							// Only projects the solution model accepts (non-null result) are
							// registered with ProjectFileTracker.
							IProject addedProject = solution.AddProject(project);
							if (addedProject != null)
							{
								ProjectFileTracker.RegisterProject(addedProject);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
				exceptionService.HandledExceptionHandler(ex);
			}
			return 0;
		}

		public int OnAfterCloseSolution(object pUnkReserved)
		{
			return 0;
		}

		public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
		{
			return 0;
		}

		/// <summary>
		/// For version string "15.0" opening is left to OnAfterBackgroundSolutionLoadComplete,
		/// which runs it on the background load worker; other versions open synchronously here.
		/// </summary>
		public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
		{
			if (TalreLio.Core.Constants.Version == "15.0")
			{
				return 0;
			}
			return OpenSolutionInternal();
		}

		public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
		{
			return 0;
		}

		/// <summary>
		/// Runs on the background worker. OpenSolutionInternal clears isLoading in its finally
		/// block, so the flag is set again here to cover AfterSolutionLoadComplete and reference
		/// loading, then cleared once more in finally.
		/// </summary>
		private void BackgroundLoadWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			UnhandledExceptionManager.LogHandler("SEH BackgroundSL: starting...");
			IStatusBarService statusBar = GetService<IStatusBarService>();
			if (statusBar != null)
			{
				statusBar.Message = string.Format("{0}: loading solution...", TalreLio.Core.Constants.ApplicationShortName);
			}
			try
			{
				OpenSolutionInternal();
				isLoading = true;
				IProjectService projectService = GetService<IProjectService>();
				projectService.AfterSolutionLoadComplete();
				// References are loaded inline on this worker thread instead of starting the
				// references worker; if that worker is already busy the step is skipped.
				if (!referencesWorker.IsBusy)
				{
					ReferencesWorker_DoWork(this, e);
				}
			}
			finally
			{
				if (statusBar != null)
				{
					statusBar.Message = string.Empty;
				}
				isLoading = false;
				UnhandledExceptionManager.LogHandler("SEH BackgroundSL: finished.");
			}
		}

		/// <summary>
		/// Loads references only when a solution is open, the parser has no system classes yet and
		/// the reference service is idle, so after the first successful load later runs skip it.
		/// </summary>
		private void ReferencesWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			UnhandledExceptionManager.LogHandler("SEH BackgroundWorker_DoWork: starting...");
			try
			{
				IProjectService projectService = GetService<IProjectService>();
				if (projectService.CurrentOpenSolution != null)
				{
					IParserService parserService = GetService<IParserService>();
					if (parserService.SystemClasses == null || parserService.SystemClasses.Count == 0)
					{
						IReferenceService referenceService = GetService<IReferenceService>();
						if (!referenceService.IsBusy)
						{
							referenceService.LoadSolutionReferences(projectService.CurrentOpenSolution, null, new StatusTickEventArgs((StatusTickEventArgs.ThreadState)2, 0));
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("SEH BackgroundWorker_DoWork: ", ex);
			}
			// Outside the try block, so the review state is refreshed even when reference loading
			// threw.
			RunningDocumentWatcher.GetInstance().RefreshReviewState(true);
			UnhandledExceptionManager.LogHandler("SEH BackgroundWorker_DoWork: finished.");
		}

		/// <summary>
		/// Looks the project up first to keep its name for the change notification; an unknown file
		/// name leaves the solution untouched.
		/// </summary>
		private static void RemoveProject(string projectFileName)
		{
			IProjectService projectService = GetService<IProjectService>();
			ISolution solution = projectService.CurrentOpenSolution;
			if (solution != null)
			{
				IProject project = solution.GetProjectByProjectFileName(projectFileName);
				if (project != null)
				{
					solution.RemoveProject(projectFileName);
					CodeReviewService reviewService = GetService<CodeReviewService>();
					if (reviewService != null)
					{
						reviewService.NotifyProjectChanged(project.Name, null, ProjectChangeKinds.Removed);
					}
				}
			}
		}

		/// <summary>
		/// Attached to SolutionLoadService.SolutionClosed by OpenSolutionInternal; the parser and
		/// compilation-unit caches are cleared independently so one failure does not block the
		/// other.
		/// </summary>
		private static void OnSolutionClosed(object sender, SolutionEventArgs e)
		{
			try
			{
				IParserService parserService = GetService<IParserService>();
				if (parserService != null)
				{
					parserService.Clear(true);
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
				exceptionService.HandledExceptionHandler(ex);
			}
			try
			{
				ICompilationUnitService compilationUnitService = GetService<ICompilationUnitService>();
				compilationUnitService.ClearCache();
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = GetService<IHandledExceptionService>();
				exceptionService.HandledExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Always returns 0. The early exit on an already open solution keeps a second caller from
		/// opening it twice, and the outer finally clears isLoading on every path, including the
		/// early returns below.
		/// </summary>
		internal int OpenSolutionInternal()
		{
			UnhandledExceptionManager.LogHandler("SEH OnAfterOpenSolutionInternal: starting...");
			SolutionLoadService loadService = GetService<SolutionLoadService>();
			if (loadService == null || loadService.CurrentOpenSolution != null)
			{
				UnhandledExceptionManager.LogHandler("SEH OnAfterOpenSolutionInternal: exit due to solution exists.");
				return 0;
			}
			isLoading = true;
			loadState = ExportMode.Extended;
			object isFullyLoaded;
			try
			{
				try
				{
					bool hasSupportedProjects = false;
					IAmbienceAddInService addInService = GetService<IAmbienceAddInService>();
					if (addInService == null)
					{
						return 0;
					}
					EnvDTE._DTE dte = addInService.ApplicationObject;
					EnvDTE.Solution solution = dte.Solution;
					if (solution != null)
					{
						if (solution.Projects != null)
						{
							// Count may throw; it then stays 0 and the project scan is skipped, so
							// the solution is not opened.
							int projectCount = 0;
							try
							{
								projectCount = solution.Projects.Count;
							}
							catch (Exception)
							{
							}
							if (projectCount > 0)
							{
								EnvDTE.Projects projects = solution.Projects;
								if (projects != null)
								{
									if (projects.Count > 0)
									{
										// If the enumerator cannot be obtained it stays null and
										// the scan is skipped.
										IEnumerator enumerator = null;
										try
										{
											enumerator = projects.GetEnumerator();
										}
										catch (NullReferenceException)
										{
										}
										catch (Exception ex)
										{
											UnhandledExceptionManager.LogExceptionHandler(ex);
										}
										if (enumerator != null)
										{
											try
											{
												while (enumerator.MoveNext())
												{
													EnvDTE.Project project = enumerator.Current as EnvDTE.Project;
													if (project != null)
													{
														// Deferred projects use UniqueName and skip the
														// file-existence test; non-deferred ones need a
														// readable project.Object.
														bool isDeferred = LSLUtility.IsInDeferredState(project);
														object projectObject = null;
														try
														{
															projectObject = project.Object;
														}
														catch (NotImplementedException)
														{
														}
														if (projectObject != null || isDeferred)
														{
															string fileName = null;
															try
															{
																fileName = isDeferred ? project.UniqueName : project.FullName;
																if (!string.IsNullOrEmpty(fileName))
																{
																	string extension = string.Empty;
																	try
																	{
																		extension = Path.GetExtension(fileName).ToUpper(CultureInfo.InvariantCulture);
																	}
																	catch (Exception)
																	{
																	}
																	// For a .SQLPROJ whose path does not exist,
																	// project.FileName is tried instead.
																	if (extension == ".SQLPROJ")
																	{
																		if (!File.Exists(fileName))
																		{
																			fileName = project.FileName;
																		}
																	}
																}
															}
															catch (NotImplementedException)
															{
															}
															if (fileName != null)
															{
																if (isDeferred || File.Exists(fileName))
																{
																	string extension = Path.GetExtension(fileName).ToUpper(CultureInfo.InvariantCulture);
																	// Example: "App.csproj" upper-cases to ".CSPROJ" and
																	// matches, ending the scan; "Lib.fsproj" gives
																	// ".FSPROJ", which falls through to the checks
																	// below.
																	if (extension.Equals(".VBPROJ") || extension.Equals(".CSPROJ") || extension.Equals(".SQLPROJ") || extension.Equals(".KPROJ") || extension.Equals(".XPROJ"))
																	{
																		hasSupportedProjects = true;
																		break;
																	}
																}
															}
															try
															{
																// A failure reading Kind is logged and the scan
																// moves on to the fallback checks.
																if (project.Kind == SolutionFolderKind)
																{
																	try
																	{
																		if (project.ProjectItems != null)
																		{
																			if (project.ProjectItems.Count > 0)
																			{
																				hasSupportedProjects = true;
																				break;
																			}
																		}
																	}
																	catch (Exception)
																	{
																	}
																}
															}
															catch (Exception ex)
															{
																UnhandledExceptionManager.LogExceptionHandler(ex);
															}
															// Fallbacks: a name that is an existing directory,
															// or that starts with an http, https or ftp scheme,
															// also counts; upper-case schemes match because the
															// name is lower-cased first.
															if (!hasSupportedProjects)
															{
																if (fileName != null)
																{
																	if (Directory.Exists(fileName))
																	{
																		hasSupportedProjects = true;
																		break;
																	}
																}
																if (fileName != null)
																{
																	string location = fileName.ToLower(CultureInfo.InvariantCulture);
																	if (location.StartsWith("http://") || location.StartsWith("https://") || location.StartsWith("ftp://"))
																	{
																		hasSupportedProjects = true;
																		break;
																	}
																}
															}
														}
													}
												}
											}
											catch (Exception ex)
											{
												UnhandledExceptionManager.GenericExceptionHandler(ex);
											}
										}
									}
								}
							}
						}
					}
					// No supported project means the solution is not opened; loadState stays
					// Extended while isLoading is reset by the finally block.
					if (!hasSupportedProjects)
					{
						return 0;
					}
					if (loadService.CurrentOpenSolution == null)
					{
						UnhandledExceptionManager.LogHandler(string.Concat("Opening solution - ", solution.FullName, ", projects = ", solution.Projects.Count.ToString()));
						loadService.OpenSolution(solution, false);
						if (loadService.CurrentOpenSolution != null)
						{
							ProjectFileTracker.RegisterSolution(loadService.CurrentOpenSolution);
						}
						if (loadService.CurrentOpenSolution != null)
						{
							if (loadService.CurrentOpenSolution.Projects != null)
							{
								string message = string.Concat(new string[]
								{
									"Solution opened - ",
									loadService.CurrentOpenSolution.Name,
									", projects = ",
									loadService.CurrentOpenSolution.Projects.Count.ToString(),
									", Size = ",
									loadService.CurrentOpenSolution.Size.ToString(),
									" bytes"
								});
								UnhandledExceptionManager.LogHandler(message);
							}
						}
						// Added each time this branch opens a solution.
						loadService.SolutionClosed += new SolutionEventHandler(OnSolutionClosed);
					}
					else
					{
						UnhandledExceptionManager.LogHandler("(projectService.CurrentOpenSolution != null");
					}
					// Version strings "8.0" and "9.0" count as loaded without asking the shell;
					// for others a false result or a failed query leaves reference loading to
					// OnAfterBackgroundSolutionLoadComplete.
					bool isLoaded = TalreLio.Core.Constants.Version == "8.0" || TalreLio.Core.Constants.Version == "9.0";
					if (!isLoaded)
					{
						IPackageService packageService = GetService<IPackageService>();
						if (packageService != null)
						{
							IVsSolution vsSolution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
							if (vsSolution != null)
							{
								try
								{
									int hr = vsSolution.GetProperty(SolutionFullyLoadedPropertyId, out isFullyLoaded);
									ErrorHandler.ThrowOnFailure(hr);
									// The unboxing cast throws if the property is not a bool; that
									// is caught and logged like a failed HRESULT.
									if ((bool)isFullyLoaded)
									{
										UnhandledExceptionManager.LogHandler("OnAfterOpenSolution: isSolutionLoaded: true");
										isLoaded = true;
									}
								}
								catch (Exception ex)
								{
									UnhandledExceptionManager.LogExceptionHandler("OnAfterOpenSolution: ", ex);
								}
							}
						}
					}
					if (isLoaded)
					{
						// RunWorkerAsync throws InvalidOperationException on a busy worker, so an
						// active load is left to finish instead.
						if (!referencesWorker.IsBusy)
						{
							UnhandledExceptionManager.LogHandler("OnAfterOpenSolution: loading solution references...");
							referencesWorker.RunWorkerAsync();
						}
					}
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.GenericExceptionHandler(ex);
				}
			}
			finally
			{
				isLoading = false;
			}
			return 0;
		}

		/// <summary>
		/// Version "15.0" opens the solution on the background load worker; versions "12.0" and
		/// "14.0" call AfterSolutionLoadComplete first; all versions other than "15.0" then start
		/// the references worker here.
		/// </summary>
		public int OnAfterBackgroundSolutionLoadComplete()
		{
			try
			{
				if (TalreLio.Core.Constants.Version == "15.0")
				{
					if (!backgroundLoadWorker.IsBusy)
					{
						backgroundLoadWorker.RunWorkerAsync();
					}
					return 0;
				}
				UnhandledExceptionManager.LogHandler("SEH OnAfterBackgroundSolutionLoadComplete: started...");
				if (TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0")
				{
					IProjectService projectService = GetService<IProjectService>();
					projectService.AfterSolutionLoadComplete();
				}
				if (!referencesWorker.IsBusy)
				{
					referencesWorker.RunWorkerAsync();
				}
				UnhandledExceptionManager.LogHandler("SEH OnAfterBackgroundSolutionLoadComplete: finished.");
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("OnAfterBackgroundSolutionLoadComplete ERROR:", ex);
			}
			return 0;
		}

		public int OnAfterLoadProjectBatch(bool fIsBackgroundIdleBatch)
		{
			return 0;
		}

		public int OnBeforeBackgroundSolutionLoadBegins()
		{
			return 0;
		}

		public int OnBeforeLoadProjectBatch(bool fIsBackgroundIdleBatch)
		{
			return 0;
		}

		public int OnBeforeOpenSolution(string pszSolutionFilename)
		{
			return 0;
		}

		public int OnQueryBackgroundLoadProjectBatch(out bool pfShouldDelayLoadToNextIdle)
		{
			// False means project batches are not postponed to the next idle period.
			pfShouldDelayLoadToNextIdle = false;
			return 0;
		}
	}
}
