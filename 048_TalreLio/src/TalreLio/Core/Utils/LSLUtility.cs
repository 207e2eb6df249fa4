/*
 * Helpers for Visual Studio's deferred solution and project load report whether the solution or a
 * project is still deferred, and force deferred projects to load. The
 * EnsureProjectsAreLoadedHelper overloads feed into one another: an IProject list becomes a DTE
 * Project list, which becomes an IVsHierarchy list, and only that last overload calls the
 * solution's EnsureProjectsAreLoaded. Most paths turn a project into a hierarchy through
 * NativeMethods.GetProjectHierarchy. The single-IProject path asks IVsSolution directly by unique
 * name instead. Each public method first requires Constants.Version to compare at or above "15.0"
 * with StrCmp, and otherwise returns false or does nothing.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Utils
{
	public static class LSLUtility
	{
		/// <summary>
		/// Item id passed to GetProperty and GetGuidProperty, so that each query is made on the
		/// hierarchy's root node.
		/// </summary>
		private const uint RootItemId = 4294967294u;
		/// <summary>
		/// Hierarchy property id read by IsInDeferredState(IVsHierarchy); its value is unboxed as a
		/// bool.
		/// </summary>
		private const int IsDeferredLoadPropertyId = -2175;

		/// <summary>
		/// Returns false if the package service, its ServiceProvider, the IVsSolution or the
		/// IVsSolution7 cast is missing; only when all are present does it ask the solution.
		/// </summary>
		public static bool IsSolutionLoadDeferred()
		{
			if (StringType.StrCmp(Constants.Version, "15.0", false) >= 0)
			{
				IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				if (packageService != null)
				{
					if (packageService.ServiceProvider != null)
					{
						IVsSolution theSolution = (packageService.GetService(typeof(SVsSolution)) as IVsSolution);
						if (theSolution != null)
						{
							IVsSolution7 sln7 = theSolution as IVsSolution7;
							if ((sln7 != null))
							{
								return sln7.IsSolutionLoadDeferred();
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Indicates whether project is in deferred state.
		/// </summary>
		/// <param name="project">Reference project.</param>
		/// <returns>True - project is in deferred state, otherwise - false.</returns>
		/// <remarks>http://go.microsoft.com/fwlink/?LinkId=2496731</remarks>
		/// <remarks>http://blogs.msdn.com/b/cdndevs/archive/2015/05/15/new-solution-load-model-for-visual-studio-2015.aspx</remarks>
		public static bool IsInDeferredState(Project project)
		{
			if (StringType.StrCmp(Constants.Version, "15.0", false) >= 0)
			{
				string projectUniqueName = string.Empty;
				// If reading UniqueName throws, the exception is logged and FullName is used as
				// the lookup key instead.
				try
				{
					projectUniqueName = project.UniqueName;
				}
				catch (Exception ex1)
				{
					UnhandledExceptionManager.LogExceptionHandler("IsInDeferredState: ", ex1);
					projectUniqueName = project.FullName;
				}
				IVsHierarchy vsHierarchy = NativeMethods.GetProjectHierarchy(projectUniqueName);
				// A name with no matching hierarchy falls through to false.
				if ((vsHierarchy != null))
				{
					return IsInDeferredState(vsHierarchy);
				}
			}
			return false;
		}

		/// <summary>
		/// Indicates whether project is in deferred state.
		/// </summary>
		/// <remarks>http://go.microsoft.com/fwlink/?LinkId=2496731</remarks>
		public static bool IsInDeferredState(IVsHierarchy vsHierarchy)
		{
			object isDeferredLoadInDesignMode = default(object);

			if (StringType.StrCmp(Constants.Version, "15.0", false) >= 0)
			{
				// The HRESULT is not checked, so the answer rests only on the out value. A null
				// result, including one left by a failed call, yields false.
				int hr = vsHierarchy.GetProperty(RootItemId, IsDeferredLoadPropertyId, out isDeferredLoadInDesignMode);
				if (isDeferredLoadInDesignMode != null)
				{
					return (bool)isDeferredLoadInDesignMode;
				}
			}
			return false;
		}

		/// <summary>
		/// Acts only when the IProject reports itself deferred. It resolves the hierarchy by unique
		/// name through IVsSolution and hands it to the IVsHierarchy overload. A null project or an
		/// unknown name does nothing.
		/// </summary>
		public static void EnsureProjectIsLoadedHelper(IProject project)
		{
			if (project != null)
			{
				if (project.IsInDeferredState)
				{
					IVsHierarchy vsHierarchy = FindProjectHierarchyByUniqueName(project.UniqueName);
					if ((vsHierarchy != null))
					{
						EnsureProjectIsLoadedHelper(vsHierarchy);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same UniqueName-to-FullName fallback as IsInDeferredState(Project), but does
		/// not check the deferred state before asking for the load.
		/// </summary>
		public static void EnsureProjectIsLoadedHelper(Project project)
		{
			if (StringType.StrCmp(Constants.Version, "15.0", false) >= 0)
			{
				string projectUniqueName = string.Empty;
				try
				{
					projectUniqueName = project.UniqueName;
				}
				catch (Exception ex1)
				{
					UnhandledExceptionManager.LogExceptionHandler("EnsureProjectIsLoadedHelper: ", ex1);
					projectUniqueName = project.FullName;
				}
				IVsHierarchy vsHierarchy = NativeMethods.GetProjectHierarchy(projectUniqueName);
				if ((vsHierarchy != null))
				{
					EnsureProjectIsLoadedHelper(vsHierarchy);
				}
			}
		}

		/// <summary>
		/// Ensures project is loaded.
		/// </summary>
		/// <param name="projectToLoad">Project to load.</param>
		public static void EnsureProjectIsLoadedHelper(IVsHierarchy projectToLoad)
		{
			if (StringType.StrCmp(Constants.Version, "15.0", false) >= 0)
			{
				// Wraps the single hierarchy in a one-element list so that the batch overload does
				// the work.
				List<IVsHierarchy> projectsToLoad = new List<IVsHierarchy>();
				projectsToLoad.Add(projectToLoad);
				EnsureProjectsAreLoadedHelper(projectsToLoad);
			}
		}

		public static void EnsureProjectsAreLoadedHelper(List<IProject> projects)
		{
			if (StringType.StrCmp(Constants.Version, "15.0", false) >= 0)
			{
				// Null or empty input returns at once.
				if (projects != null)
				{
					if (projects.Count > 0)
					{
						List<Project> output = new List<Project>();
						foreach (IProject project in projects)
						{
							// Each IProject's FileName is passed as the unique name. Projects with
							// no match are dropped, and the call goes on only if at least one
							// matched.
							var dteProject = ProjectService.FindProjectByUniqueName(project.FileName);
							if ((dteProject != null))
							{
								output.Add(dteProject);
							}
						}
						if (output.Count > 0)
						{
							EnsureProjectsAreLoadedHelper(output);
						}
					}
				}
			}
		}

		public static void EnsureProjectsAreLoadedHelper(List<Project> projects)
		{
			if (StringType.StrCmp(Constants.Version, "15.0", false) >= 0)
			{
				List<IVsHierarchy> projectsToLoad = new List<IVsHierarchy>();
				// projects must not be null, or the foreach throws. Unlike the single-project
				// overloads, a failed UniqueName read here is not logged.
				foreach (Project project in projects)
				{
					string projectUniqueName = string.Empty;
					try
					{
						projectUniqueName = project.UniqueName;
					}
					catch (Exception)
					{
						projectUniqueName = project.FullName;
					}
					IVsHierarchy vsHierarchy = NativeMethods.GetProjectHierarchy(projectUniqueName);
					if ((vsHierarchy != null))
					{
						// Hierarchies that are not found are skipped; the batch overload returns
						// early if none remain.
						projectsToLoad.Add(vsHierarchy);
					}
				}
				EnsureProjectsAreLoadedHelper(projectsToLoad);
			}
		}

		public static void EnsureProjectsAreLoadedHelper(List<IVsHierarchy> projectsToLoad)
		{
			if (StringType.StrCmp(Constants.Version, "15.0", false) >= 0)
			{
				IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				if (packageService != null)
				{
					if (packageService.ServiceProvider != null)
					{
						IVsSolution theSolution = (packageService.GetService(typeof(SVsSolution)) as IVsSolution);
						if (theSolution != null)
						{
							// The null or empty check comes only after the services are resolved,
							// so a missing service also ends the call silently.
							if ((projectsToLoad == null) || projectsToLoad.Count == 0)
							{
								return;
							}
							List<Guid> guidsForProjectsToLoad = new List<Guid>(projectsToLoad.Count);
							List<IVsHierarchy> deferredProjects = new List<IVsHierarchy>(projectsToLoad.Count);
							foreach (IVsHierarchy proj in projectsToLoad)
							{
								Guid projGuid = default(Guid);
								// The project GUID is read from each root node; the HRESULT is not
								// checked.
								int hr = proj.GetGuidProperty(RootItemId, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out projGuid);
								guidsForProjectsToLoad.Add(projGuid);
							}
							// All GUIDs go to the solution in one call with no flags, in the same
							// order as projectsToLoad.
							int hr2 = ((IVsSolution4)theSolution).EnsureProjectsAreLoaded((uint)guidsForProjectsToLoad.Count, guidsForProjectsToLoad.ToArray(), 0);
							foreach (Guid projGuid in guidsForProjectsToLoad)
							{
								IVsHierarchy vsHierarchy = null;
								Guid guid = projGuid;
								int hr3 = theSolution.GetProjectOfGuid(ref guid, out vsHierarchy);
								deferredProjects.Add(vsHierarchy);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets hierarchy presented by project.
		/// </summary>
		/// <param name="projectUniqueName">Unique name of project.</param>
		/// <returns>Hierarchy of desired project.</returns>
		private static IVsHierarchy FindProjectHierarchyByUniqueName(string projectUniqueName)
		{
			IVsHierarchy projectHierarchy = null;
			// The package service is used without a null check. If no IVsSolution is obtained, the
			// method returns null.
			IPackageService objIPackageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			IVsSolution vsSln = (IVsSolution)objIPackageService.GetService(typeof(SVsSolution));
			if ((vsSln != null))
			{
				int hr2 = vsSln.GetProjectOfUniqueName(projectUniqueName, out projectHierarchy);
			}
			return projectHierarchy;
		}
	}
}
