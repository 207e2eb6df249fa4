/*
 * Puts a context command on a selected project. The status check enables it only when no solution
 * analysis, correct all or analysis run is active and the current selection resolves to a project
 * of the open solution. Running the command passes that project's position in the solution's
 * project list to the command registered as AnalyzeProjectCommand. CommandStatus and
 * ProcessMessage both walk the same chain of service lookups and solution checks before calling
 * GetCurrentProject, which reads the selected items of a DTE window hierarchy. Services are
 * fetched from ServiceManager on every call, so nothing is kept between a status query and an
 * execution.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace Analysis
{
	/// <summary>
	/// This class handles analyze project context command.
	/// </summary>
	internal sealed class AnalyzeProjectContextCommand : GridRuleHandlerBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AnalyzeProjectContextCommand"/> class.
		/// </summary>
		public AnalyzeProjectContextCommand()
		{
			base.windowHandleValue = 8771u;
		}

		#region Overrides

		#region Command Methods

		/// <summary>
		/// This method checks if this command can be executed and returns the command status.
		/// </summary>
		/// <returns>The command OLECMDF status.</returns>
		public override OLECMDF CommandStatus()
		{
			// While any run reported by IsAnalysisRunning is active, the command stays visible but
			// disabled, and none of the solution checks below are evaluated.
			if (this.IsAnalysisRunning()) return OLECMDF.OLECMDF_SUPPORTED;

			IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			if (packageService != null)
			{
				Microsoft.VisualStudio.Shell.Interop.IVsSolution vsSolution =
					(Microsoft.VisualStudio.Shell.Interop.IVsSolution)packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsSolution));
				// Both solution properties must pass: the boolean must be true and the integer
				// must be above zero. If either fails, the method falls through to the disabled
				// result at the end.
				if (SolutionPropertyReader.GetSolutionBoolProperty(vsSolution) && SolutionPropertyReader.GetSolutionIntProperty(vsSolution) > 0)
				{
					IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
					if (projectService.CurrentOpenSolution != null)
					{
						if (projectService.CurrentOpenSolution.Projects != null)
						{
							if (projectService.CurrentOpenSolution.Projects.Count > 0)
							{
								IAmbienceAddInService ambienceAddIn =
									(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
								if (ambienceAddIn != null)
								{
									// The command is enabled only when the hierarchy selection
									// maps to a project. Every failed check on the way here lands
									// on the final OLECMDF_SUPPORTED return, which shows the
									// command greyed out.
									if (this.GetCurrentProject(ambienceAddIn.ApplicationObject) != null)
									{
										return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
									}
								}
							}
						}
					}
				}
			}
			
			return OLECMDF.OLECMDF_SUPPORTED;
		}

		/// <summary>
		/// This method is called to execute the command.
		/// </summary>
		/// <param name="inputArg">The input argument.</param>
		/// <param name="outputArg">The output argument.</param>
		public override void ProcessMessage(IntPtr inputArg, IntPtr outputArg)
		{
			// This is checked before anything else. While the solution is unavailable, the request
			// is logged, the user only sees a warning notification, and no analysis starts.
			if (SolutionEventsListener.GetInstance().IsSolutionUnavailable())
			{
				UnhandledExceptionManager.LogHandler("AnalyzeProjectContextCommand->Run: solution loading...");
				MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
				messageService.ShowGrowlWarning("The action cannot be performed at this time - Visual Studio still loading the project.");
				return;
			}

			IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			if (packageService != null)
			{
				Microsoft.VisualStudio.Shell.Interop.IVsSolution vsSolution =
					(Microsoft.VisualStudio.Shell.Interop.IVsSolution)packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsSolution));
				// These are the same checks made in CommandStatus. Here, though, any failing check
				// ends the method without a message to the user.
				if (SolutionPropertyReader.GetSolutionBoolProperty(vsSolution) && SolutionPropertyReader.GetSolutionIntProperty(vsSolution) > 0)
				{
					IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
					if (projectService.CurrentOpenSolution != null)
					{
						if (projectService.CurrentOpenSolution.Projects != null)
						{
							if (projectService.CurrentOpenSolution.Projects.Count > 0)
							{
								IAmbienceAddInService ambienceAddIn =
									(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
								if (ambienceAddIn != null)
								{
									IProject currentProject = this.GetCurrentProject(ambienceAddIn.ApplicationObject);
									if (currentProject != null)
									{
										ProjectListDictionary projects = projectService.CurrentOpenSolution.Projects;
										if (projects != null)
										{
											// Count is read once into i. The position j is what
											// RunProjectAnalysis receives: for projects A, B, C
											// with B selected, j is 1.
											for (int i = projects.Count, j = 0; j < i; j++)
											{
												// == on an interface type compares references, so a
												// match needs the same IProject instance that
												// GetCurrentProject got from this solution's lookup
												// by name.
												if (projects[j] == currentProject)
												{
													CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
													uint analyzeProjectCommandId = 8708u;
													AnalyzeProjectCommand analyzeProjectCommand = commandRegistry.FindCommand(analyzeProjectCommandId) as AnalyzeProjectCommand;
													if (analyzeProjectCommand != null)
													{
														// The method returns after the first match that
														// runs. If the AnalyzeProjectCommand cast yields
														// null, the loop goes on and the method ends without
														// running anything.
														analyzeProjectCommand.RunProjectAnalysis(j);
														return;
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
			}
		}

		#endregion

		#endregion

		#region Protected Methods

		/// <summary>
		/// This method finds the project that is in context.
		/// </summary>
		/// <param name="dte2">The dte2 instance.</param>
		/// <returns>The IProject instance or null otherwise.</returns>
		protected IProject GetCurrentProject(EnvDTE80.DTE2 dte2)
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			try
			{
				// A failure anywhere in this block, the window lookup included, is caught by the
				// outer handler, which logs it through IHandledExceptionService and lets the
				// method return null.
				EnvDTE.UIHierarchy projectsHierarchy = (EnvDTE.UIHierarchy)dte2.Windows.Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}").Object;
				if (projectService.CurrentOpenSolution != null)
				{
					if (projectsHierarchy != null)
					{
						// Returns on the first selected item that resolves to a project, so with
						// several selected the earliest one wins.
						foreach (EnvDTE.UIHierarchyItem item in (System.Collections.IEnumerable)projectsHierarchy.SelectedItems)
						{
							if (item != null)
							{
								EnvDTE.Project project = item.Object as EnvDTE.Project;
								if (project != null)
								{
									// The name lookup result is returned as is, even when null, so
									// later selected items are not tried once one of them is a
									// project.
									return projectService.CurrentOpenSolution.GetProjectByProjectName(project.Name);
								}
								EnvDTE.ProjectItem projectItem = item.Object as EnvDTE.ProjectItem;
								try
								{
									if (projectItem != null)
									{
										// A project item resolves to a project only when it has
										// this Kind and a SubProject; the lookup then uses the
										// subproject's name. Other items are skipped.
										if (String.Equals(projectItem.Kind, "{66A26722-8FB5-11D2-AA7E-00C04F688DDE}"))
										{
											if (projectItem.SubProject != null)
											{
												return projectService.CurrentOpenSolution.GetProjectByProjectName(projectItem.SubProject.Name);
											}
										}
									}
								}
								catch (Exception exc)
								{
									// An error on one item is logged here, and the loop moves on
									// to the next selected item.
									UnhandledExceptionManager.LogExceptionHandler(exc);
								}
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exc);
			}
			return null;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This method checks if a solution analysis, a correction or an analysis is running.
		/// </summary>
		/// <returns>
		/// True if one of them is running, false otherwise.
		/// </returns>
		private bool IsAnalysisRunning()
		{
			CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
			uint commandId = 8707u;
			AnalyzeSolutionCommand analyzeSolutionCommand = commandRegistry.FindCommand(commandId) as AnalyzeSolutionCommand;
			// Three sources are checked in order: the solution analysis command, the correct all
			// command, then AnalyzeService. The first one found active returns true.
			if (analyzeSolutionCommand.IsRunning)
				return true;

			commandId = 8738u;
			CorrectAllCommand correctAllCommand = commandRegistry.FindCommand(commandId) as CorrectAllCommand;
			if (correctAllCommand != null)
				if (correctAllCommand.IsCorrecting())
					return true;

			AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
			if (analyzeService != null)
				if (analyzeService.IsAnalyzing)
					return true;

			return false;
		}

		#endregion
	}
}
