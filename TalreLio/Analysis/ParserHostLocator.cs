using System.Collections.Generic;
using System.Collections.ObjectModel;

using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

namespace Analysis
{
	/// <summary>
	/// Queues a project and its unparsed referenced projects by name, then parses them together in
	/// one pass.
	/// </summary>
	internal sealed class ParserHostLocator
	{
		private static ParserHostLocator instance;
		private ProjectDictionary projectsToParse = new ProjectDictionary();

		public ParserHostLocator()
		{
		}

		public static ParserHostLocator GetInstance()
		{
			if (instance == null)
			{
				instance = new ParserHostLocator();
			}
			return instance;
		}

		public void AddProjects(IProject project)
		{
			Collection<IProject> projects = GetUnparsedProjects(project);
			if (projects != null)
			{
				foreach (IProject item in projects)
				{
					string name = item.Name;
					// The queue is keyed by name, so a project that is already queued is not added
					// again.
					if (!projectsToParse.Contains(name))
					{
						lock (projectsToParse)
						{
							projectsToParse.Add(name, item);
						}
					}
				}
			}
		}

		public void ParseUnparsedProjects()
		{
			bool parsed = false;
			if (projectsToParse != null && projectsToParse.Count > 0)
			{
				// The lock is held for the whole parse, so AddProjects waits at its lock until the
				// queue has been cleared.
				lock (projectsToParse)
				{
					Collection<IProject> projects = null;
					IProject[] array = projectsToParse.GetArray();
					if (array != null)
					{
						projects = new Collection<IProject>(projectsToParse.GetArray());
					}
					else
					{
						projects = new Collection<IProject>();
					}

					IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
					bool placeMessagesToOutput = propertyService.GetProperty("PlaceMessagesToOutputWindow", false);
					IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
					IDoubleProgressMonitor progressMonitor = statusBarService.ProgressMonitor;
					try
					{
						// With no profile service, parsing uses the default Languages value.
						Languages languages = default(Languages);
						IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
						if (profileService != null)
						{
							languages = profileService.GetProfileLanguages(profileService.CurrentIRProfile);
						}
						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						foreach (IProject project in projects)
						{
							// Projects parsed since they were queued are skipped. The parsed flag
							// limits the document refresh to runs that did work.
							if (!project.WasParsed)
							{
								parsed = true;
								parserService.ParseProject(project, languages, progressMonitor, placeMessagesToOutput);
							}
						}
					}
					finally
					{
						// Even if parsing throws, the progress display is closed, the status text
						// is reset and the queue is emptied.
						MemoryUtil.CollectAll();
						if (progressMonitor != null)
						{
							progressMonitor.TotalDone();
							progressMonitor.Done();
						}
						statusBarService.Message = "Ready";
						projectsToParse.Clear();
					}
				}
				// The refresh runs after the lock has been released.
				if (parsed)
				{
					RunningDocumentMonitor.GetInstance().StartReview(false);
				}
			}
		}

		private Collection<IProject> GetUnparsedProjects(IProject project)
		{
			Collection<IProject> projects = new Collection<IProject>();
			// The starting project is always included. Referenced projects are included only if
			// they are unparsed.
			projects.Add(project);
			IDictionary<string, IProject> referencedProjects = new Dictionary<string, IProject>();
			CollectReferencedProjects(referencedProjects, project.ReferencedProjects, project.Solution);
			if (referencedProjects.Values != null)
			{
				foreach (IProject referencedProject in referencedProjects.Values)
				{
					if (!referencedProject.WasParsed)
					{
						projects.Add(referencedProject);
					}
				}
			}
			return projects;
		}

		/// <summary>
		/// Walks references depth-first through the solution and does not descend into projects
		/// that are parsed or cannot be resolved.
		/// </summary>
		private void CollectReferencedProjects(IDictionary<string, IProject> projects, ProjectReferenceDictionary references, ISolution solution)
		{
			if (solution != null && references != null)
			{
				foreach (IProjectReference reference in references.Values)
				{
					string name = reference.Name;
					IProject referencedProject = solution.GetProjectByProjectName(name);
					if (referencedProject != null && !referencedProject.WasParsed)
					{
						if (!projects.ContainsKey(name))
						{
							projects.Add(name, referencedProject);
							CollectReferencedProjects(projects, referencedProject.ReferencedProjects, solution);
						}
					}
				}
			}
		}
	}
}
