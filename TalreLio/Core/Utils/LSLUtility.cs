namespace TalreLio.Core.Utils
{
    using System.Collections.Generic;
    using EnvDTE;
    using Microsoft.VisualStudio.Shell.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using Constants = TalreLio.Core.Constants;

    /// <summary>
    /// Utility class for LSL-related tasks.
    /// </summary>
    public static class LSLUtility
    {
        /// <summary>
        /// Item id that addresses the hierarchy's root node, the project itself, rather than any
        /// file or folder inside it. Both property reads below pass it.
        /// </summary>
        private const uint RootItemId = 0xFFFFFFFE;

        /// <summary>
        /// Hierarchy property id queried on the root to learn whether the project is still
        /// deferred. The value it yields is cast straight to bool.
        /// </summary>
        private const int IsDeferredPropertyId = -2175;

        /// <summary>
        /// Determines whether solution load defer option is enabled.
        /// </summary>
        /// <returns>True if enabled; otherwise, false.</returns>
        public static bool IsSolutionLoadDeferred()
        {
            // Deferred loading is only checked when the major version number is 15 or higher; on
            // older hosts this method always returns false.
            if (Constants.VersionAsInt >= 15)
            {
                var packageService =
                    (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null && packageService.ServiceProvider != null)
                {
                    var solution = packageService.GetService(typeof(SVsSolution)) as IVsSolution;
                    if (solution != null)
                    {
                        // The deferred-load query exists only on IVsSolution7, so a solution
                        // object that does not implement it is treated as not deferred.
                        var solution7 = solution as IVsSolution7;
                        if (solution7 != null)
                        {
                            return solution7.IsSolutionLoadDeferred();
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets project status using the EDTE project model.
        /// </summary>
        /// <param name="project">
        /// A System.__ComObject wrapper for the EDTE project.
        /// </param>
        /// <returns>True if in deferred state; otherwise, false.</returns>
        public static bool IsInDeferredState(Project project)
        {
            if (Constants.VersionAsInt >= 15)
            {
                // UniqueName is tried first and FullName is only the fallback, so the name handed
                // to the hierarchy lookup may be either form.
                var uniqueName = string.Empty;

                try
                {
                    uniqueName = project.UniqueName;
                }
                catch (System.Exception ex)
                {
                    // A failure reading UniqueName is logged and then recovered from, but an
                    // exception from FullName is not caught and escapes to the caller.
                    UnhandledExceptionManager.LogExceptionHandler("IsInDeferredState: ", ex);
                    uniqueName = project.FullName;
                }

                var hierarchy = NativeMethods.GetProjectHierarchy(uniqueName);
                if (hierarchy != null)
                {
                    return IsInDeferredState(hierarchy);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets project status, using the Microsoft.VisualStudio.Shell.Interop
        /// project model.
        /// </summary>
        /// <param name="vsHierarchy">
        /// A Microsoft.VisualStudio.Shell.Interop.IVsHierarchy object that
        /// represents the LSL project loaded in the current Visual Studio
        /// instance.
        /// </param>
        /// <returns>True if in deferred state; otherwise, false.</returns>
        public static bool IsInDeferredState(IVsHierarchy vsHierarchy)
        {
            // Stays null when the property is not reported, which leads to the false result below.
            object projectLoadRequired = null;

            if (Constants.VersionAsInt >= 15)
            {
                // The HRESULT is ignored; only a non-null out value is trusted. A value that is
                // not a boxed bool would make the cast throw.
                vsHierarchy.GetProperty(
                    RootItemId,
                    IsDeferredPropertyId,
                    out projectLoadRequired);

                if (projectLoadRequired != null)
                {
                    return (bool)projectLoadRequired;
                }
            }

            return false;
        }

        /// <summary>
        /// If the given project is in a deferred load state, initiate loading
        /// it.
        /// </summary>
        /// <param name="project">
        /// An TalreLio.CodeObjectModel.Reflection.IProject instance that you
        /// want to load.
        /// </param>
        public static void EnsureProjectIsLoadedHelper(IProject project)
        {
            if (project != null)
            {
                // Asking IsInDeferredState first skips the hierarchy lookup and load request for
                // projects that are already loaded.
                if (project.IsInDeferredState)
                {
                    // The unique name is resolved through the solution's GetProjectOfUniqueName,
                    // not through NativeMethods as the EnvDTE overloads do.
                    var hierarchy = GetHierarchy(project.UniqueName);
                    if (hierarchy != null)
                    {
                        EnsureProjectIsLoadedHelper(hierarchy);
                    }
                }
            }
        }

        /// <summary>
        /// If the given project is in a deferred load state, initiate loading
        /// it.
        /// </summary>
        /// <param name="project">
        /// An EDTE project (System.__ComObject) that you want to load.
        /// </param>
        public static void EnsureProjectIsLoadedHelper(Project project)
        {
            if (Constants.VersionAsInt >= 15)
            {
                var uniqueName = string.Empty;

                try
                {
                    uniqueName = project.UniqueName;
                }
                catch (System.Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(
                        "EnsureProjectIsLoadedHelper: ", ex);
                    uniqueName = project.FullName;
                }

                var hierarchy = NativeMethods.GetProjectHierarchy(uniqueName);
                if (hierarchy != null)
                {
                    EnsureProjectIsLoadedHelper(hierarchy);
                }
            }
        }

        /// <summary>
        /// If the given project is in a deferred load state, initiate loading
        /// it.
        /// </summary>
        /// <param name="projectToLoad">
        /// A Microsoft.VisualStudio.Shell.Interop.IVsHierarchy object that
        /// represents the LSL project loaded in the current Visual Studio
        /// instance.
        /// </param>
        public static void EnsureProjectIsLoadedHelper(IVsHierarchy projectToLoad)
        {
            if (Constants.VersionAsInt >= 15)
            {
                // A single project is wrapped in a one-item list so that all load requests go
                // through the batch overload.
                var projects = new List<IVsHierarchy>();
                projects.Add(projectToLoad);

                EnsureProjectsAreLoadedHelper(projects);
            }
        }

        /// <summary>
        /// If the given projects are in a deferred load state, initiate
        /// loading them.
        /// </summary>
        /// <param name="projects">
        /// A list of TalreLio.CodeObjectModel.Reflection.IProject instances
        /// that you want to load.
        /// </param>
        public static void EnsureProjectsAreLoadedHelper(List<IProject> projects)
        {
            if (Constants.VersionAsInt >= 15)
            {
                if (projects != null)
                {
                    if (projects.Count > 0)
                    {
                        var nextProjects = new List<Project>();

                        foreach (var proj in projects)
                        {
                            // FileName is passed as the unique name to look up. Projects that are
                            // not found are dropped silently instead of causing a failure.
                            var edteProject = ProjectService.FindProjectByUniqueName(proj.FileName);
                            if (edteProject != null)
                            {
                                nextProjects.Add(edteProject);
                            }
                        }

                        // An empty result skips the EnvDTE overload altogether, so no load request
                        // is made.
                        if (nextProjects.Count > 0)
                        {
                            EnsureProjectsAreLoadedHelper(nextProjects);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the given projects are in a deferred load state, initiate
        /// loading them.
        /// </summary>
        /// <param name="projects">
        /// A list of EDTE projects (System.__ComObject) that you want to
        /// load.
        /// </param>
        public static void EnsureProjectsAreLoadedHelper(List<Project> projects)
        {
            if (Constants.VersionAsInt >= 15)
            {
                var hierarchies = new List<IVsHierarchy>();

                // Unlike the other overloads, a null list here throws once the version check
                // passes.
                foreach (var p in projects)
                {
                    var uniqueName = string.Empty;

                    try
                    {
                        uniqueName = p.UniqueName;
                    }
                    catch (System.Exception)
                    {
                        // The UniqueName failure is swallowed without logging here, unlike the
                        // single-project overload.
                        uniqueName = p.FullName;
                    }

                    var hierarchy = NativeMethods.GetProjectHierarchy(uniqueName);
                    if (hierarchy != null)
                    {
                        hierarchies.Add(hierarchy);
                    }
                }

                EnsureProjectsAreLoadedHelper(hierarchies);
            }
        }

        /// <summary>
        /// If the given projects are in a deferred load state, initiate
        /// loading them.
        /// </summary>
        /// <param name="projectsToLoad">
        /// A list of Microsoft.VisualStudio.Shell.Interop.IVsHierarchy
        /// objects that represent the LSL projects loaded in the current
        /// Visual Studio instance.
        /// </param>
        public static void EnsureProjectsAreLoadedHelper(List<IVsHierarchy> projectsToLoad)
        {
            if (Constants.VersionAsInt >= 15)
            {
                var packageService =
                    (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null && packageService.ServiceProvider != null)
                {
                    var solution =
                        packageService.GetService(typeof(SVsSolution)) as IVsSolution;
                    if (solution != null)
                    {
                        // A null or empty list makes no call to EnsureProjectsAreLoaded.
                        if (projectsToLoad != null && projectsToLoad.Count > 0)
                        {
                            var loadProjects = new List<System.Guid>(projectsToLoad.Count);
                            var beforeHierarchies =
                                new List<IVsHierarchy>(projectsToLoad.Count);

                            foreach (var proj in projectsToLoad)
                            {
                                System.Guid hierarchyGuid;
                                // The HRESULT is not checked. On failure hierarchyGuid keeps
                                // whatever the call wrote, possibly Guid.Empty, and is still added
                                // to the batch.
                                int hr = proj.GetGuidProperty(
                                    RootItemId,
                                    (int)__VSHPROPID.VSHPROPID_ProjectIDGuid,
                                    out hierarchyGuid
                                );

                                loadProjects.Add(hierarchyGuid);
                            }

                            // Every GUID goes out in one EnsureProjectsAreLoaded call with no
                            // flags. The cast assumes the solution implements IVsSolution4, and an
                            // InvalidCastException escapes if it does not.
                            int ensureProjectHr = ((IVsSolution4)solution).EnsureProjectsAreLoaded(
                                (uint)loadProjects.Count,
                                loadProjects.ToArray(),
                                (uint)__VSBSLFLAGS.VSBSLFLAGS_None
                            );

                            // After loading, each GUID is mapped back to its current hierarchy.
                            // The results are gathered into a list that is never returned to the
                            // caller.
                            foreach (var id in loadProjects)
                            {
                                IVsHierarchy h = null;
                                var projectGuid = id;
                                int hr = solution.GetProjectOfGuid(ref projectGuid, out h);

                                beforeHierarchies.Add(h);
                            }
                        }
                    }
                }
            }
        }

        private static IVsHierarchy GetHierarchy(string projectFullName)
        {
            IVsHierarchy hierarchy = null;

            var packageService =
                (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            // Unlike the public helpers, a missing package service is not checked here. The direct
            // cast also throws if the service is not an IVsSolution.
            var solution = (IVsSolution)packageService.GetService(typeof(SVsSolution));

            if (solution != null)
            {
                // The HRESULT is ignored, so a failed lookup returns whatever hierarchy the out
                // parameter holds, normally null.
                int hr = solution.GetProjectOfUniqueName(projectFullName, out hierarchy);
            }

            return hierarchy;
        }
    }
}
