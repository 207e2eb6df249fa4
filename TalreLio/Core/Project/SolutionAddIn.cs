/*
 * Builds and keeps up to date the add-in's model of the open Visual Studio solution from its
 * EnvDTE automation objects. The constructor records the solution's name and path and walks its
 * Projects collection. Items of the folder Kind are recursed into through
 * LoadProjectsFromSolutionFolder, and the remaining projects go to AddProject, which uses
 * CreateProject and LoadProject before the result enters the _projects cache through
 * AddProjectToCache. The first project accepted also fills a blank solution name, a blank location
 * and the shared FileUtilityService.RootPath. The rename and remove operations keep both the cache
 * and the parser service's namespace-to-project links in step.
 */
namespace TalreLio.Core.Project
{
    using EnvDTE;
    using EnvDTE80;
    using ErrorReporting;
    using Microsoft.VisualStudio.Shell.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.Core.Win32;
    using TalreLio.Core.Wrappers;
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// The solution name, location and project cache fields used here are inherited from
    /// AbstractSolution. DTE property reads are wrapped in try/catch throughout, so that one
    /// failing project or item does not stop the whole load.
    /// </summary>
    [Serializable]
    internal sealed class SolutionAddIn : AbstractSolution
    {
        /// <summary>
        /// Resolved once, when the instance is created; the as cast yields null if the service is
        /// missing or is of another type.
        /// </summary>
        private IStatusBarService _statusBarService = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;

        /// <summary>
        /// Creates an empty solution without loading any projects.
        /// </summary>
        public SolutionAddIn()
        {
        }

        /// <summary>
        /// A null solution produces the same empty instance as the parameterless constructor.
        /// </summary>
        public SolutionAddIn(Solution solution)
        {
            if (solution != null)
            {
                // GetFileNameWithoutExtension throws on invalid path characters, and the raw
                // FileName is then kept as the name. For example, C:\src\App.sln gives App.
                try
                {
                    this._name = Path.GetFileNameWithoutExtension(solution.FileName);
                }
                catch
                {
                    this._name = solution.FileName;
                }
                // _location must be set before loading so that CreateProject, which only fills an
                // empty location, does not replace it with the first project's file name.
                this._location = solution.FullName;
                this.LoadProjectsFromSolution(solution);
            }
        }

        /// <summary>
        /// Only EnvDTE Project objects are accepted; anything else returns null without touching
        /// the cache. The DTE project's own Name becomes the model's name.
        /// </summary>
        public override IProject AddProject(object projectIDEObject)
        {
            Project project = projectIDEObject as Project;
            if (project != null)
            {
                return this.CreateProject(project.Name, project);
            }
            return null;
        }

        /// <summary>
        /// Resolves the project's file name, then chooses one of three loading branches by its
        /// form. A null file name, or one that fits no branch, returns null and nothing is cached.
        /// Only Visual Basic, C# and F# projects are cached, but a loaded project of another
        /// language is still returned to the caller.
        /// </summary>
        internal IProject CreateProject(string projectName, Project project)
        {
            IProject project2;
            IAmbienceAddInService service = ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
            // A project in deferred state is not asked for its file name through the ambience
            // service; its UniqueName is used instead.
            string str = LSLUtility.IsInDeferredState(project) ? project.UniqueName : service.GetIDEProjectFileName(project);
            if (str == null)
            {
                return null;
            }
            // For example, App.csproj has the extension .csproj, which upper-cases to .CSPROJ and
            // ends with PROJ. So .vbproj and .fsproj files also take this branch, whether or not
            // the file exists on disk.
            if (Path.GetExtension(str).ToUpper(CultureInfo.InvariantCulture).EndsWith("PROJ"))
            {
                project2 = this.LoadProject(projectName, project);
                if ((project2 != null) && (((project2.Language == ProjectLanguage.VisualBasic) || (project2.Language == ProjectLanguage.CSharp)) || (project2.Language == ProjectLanguage.FSharp)))
                {
                    // Only the first project cached may fill in solution-level defaults, and only
                    // where they are still null or empty. This covers a solution created by the
                    // parameterless constructor.
                    if (this._projects.Count == 0)
                    {
                        if ((this._name == null) || (this._name.Length == 0))
                        {
                            this._name = project2.Name;
                        }
                        if ((this._location == null) || (this._location.Length == 0))
                        {
                            this._location = project2.FileName;
                        }
                        if ((FileUtilityService.RootPath == null) || (FileUtilityService.RootPath.Length == 0))
                        {
                            // RootPath is shared through FileUtilityService; the first project's
                            // directory becomes it only if nothing has set it before.
                            FileUtilityService.RootPath = Path.GetDirectoryName(project2.FileName);
                        }
                    }
                    this.AddProjectToCache(project2);
                }
                return project2;
            }
            // Second branch: a file name that does not end in PROJ but exists on disk.
            if (File.Exists(str))
            {
                project2 = this.LoadProject(projectName, project);
                if ((project2 != null) && (((project2.Language == ProjectLanguage.VisualBasic) || (project2.Language == ProjectLanguage.CSharp)) || (project2.Language == ProjectLanguage.FSharp)))
                {
                    if (this._projects.Count == 0)
                    {
                        if ((this._name == null) || (this._name.Length == 0))
                        {
                            this._name = project2.Name;
                        }
                        // In this branch RootPath is set to the resolved file name itself, not its
                        // directory, whenever the cache is empty.
                        FileUtilityService.RootPath = str;
                    }
                    this.AddProjectToCache(project2);
                }
                return project2;
            }
            // Third branch: a file name that is an http, https or ftp URL, compared without regard
            // to case.
            if ((str.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || str.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) || str.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
            {
                project2 = this.LoadProject(projectName, project);
                if ((project2 != null) && (((project2.Language == ProjectLanguage.VisualBasic) || (project2.Language == ProjectLanguage.CSharp)) || (project2.Language == ProjectLanguage.FSharp)))
                {
                    if (this._projects.Count == 0)
                    {
                        if ((this._name == null) || (this._name.Length == 0))
                        {
                            this._name = project2.Name;
                        }
                        // RootPath is filled here only when it is null, not when it is empty, and
                        // only from a BaseDirectory for which File.Exists returns true.
                        if (FileUtilityService.RootPath == null)
                        {
                            string baseDirectory = project2.BaseDirectory;
                            if (baseDirectory != null)
                            {
                                if (File.Exists(baseDirectory))
                                {
                                    FileUtilityService.RootPath = project2.BaseDirectory;
                                }
                            }
                        }
                    }
                    this.AddProjectToCache(project2);
                }
                return project2;
            }
            // Any other file name, such as a local path that neither ends in PROJ nor exists,
            // yields null.
            return null;
        }

        /// <summary>
        /// Wraps a loose document in a misc-files project named after the DTE project. If RootPath
        /// is still unset, the document's directory becomes RootPath. The result is stored as
        /// _miscFilesProject by CreateMiscFilesProject rather than added to _projects.
        /// </summary>
        internal IProject LoadDocumentProject(Document document, Project project)
        {
            string str = project.Name;
            IProject project2 = this.CreateMiscFilesProject(str, document, project);
            if ((FileUtilityService.RootPath == null) || (FileUtilityService.RootPath.Length == 0))
            {
                FileUtilityService.RootPath = Path.GetDirectoryName(document.FullName);
            }
            return project2;
        }

        /// <summary>
        /// Looks the project up by the key given, clears its data and drops it from the cache. It
        /// then detaches the project's name from every parser namespace that lists it. If the
        /// lookup returns null, nothing happens.
        /// </summary>
        public override void RemoveProject(string projectFileName)
        {
            IProject project = this._projects[projectFileName];
            if (project != null)
            {
                // The name is read before Clear and removal, so that it is still available for the
                // namespace pass.
                string name = project.Name;
                project.Clear();
                this._projects.Remove(projectFileName);
                NamespaceListDictionary namespaces = (ServiceManager.Services.GetService(typeof(IParserService)) as IParserService).Namespaces;
                if (namespaces != null)
                {
                    // The count is read once; the loop only removes entries from each namespace's
                    // Projects, never the namespaces themselves, so the count stays valid.
                    int num = namespaces.Count;
                    for (int i = 0; i < num; i++)
                    {
                        INamespace namespace2 = namespaces[i];
                        if (namespace2.Projects != null)
                        {
                            if (namespace2.Projects.Contains(name))
                            {
                                namespace2.Projects.Remove(name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the name and full path from the current DTE Solution, using the same fallback
        /// for the name as the constructor. The project cache is left untouched.
        /// </summary>
        public override void RenameSolution()
        {
            Solution solution = null;
            IAmbienceAddInService service = ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
            try
            {
                solution = DTEWrapper.GetSolution(service.ApplicationObject);
                try
                {
                    this._name = Path.GetFileNameWithoutExtension(solution.FileName);
                }
                catch
                {
                    this._name = solution.FileName;
                }
                this._location = solution.FullName;
            }
            finally
            {
                // The COM reference is released in finally, so it is freed even when reading
                // FileName throws; solution may still be null here if GetSolution failed.
                MemoryUtil.ReleaseComObject<Solution>(ref solution);
            }
        }

        /// <summary>
        /// oldName is used as the cache key. The cached entry is renamed in place, removed under
        /// the old key and re-added, and every namespace listing the old name is relinked under the
        /// new one. Nothing changes when oldName is null or empty, when no entry matches, or when
        /// the service returns no file name.
        /// </summary>
        public override void RenameProject(object projectIDEObject, string oldName)
        {
            Project project = projectIDEObject as Project;
            if (project != null)
            {
                string iDEProjectFileName = (ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService).GetIDEProjectFileName(project);
                if (oldName != null)
                {
                    if (oldName.Length > 0)
                    {
                        IProject project2 = this._projects[oldName];
                        if ((project2 != null) && (iDEProjectFileName != null))
                        {
                            // The old name must be captured before Name is overwritten, because it
                            // is the key searched for in each namespace.
                            string name = project2.Name;
                            project2.Name = project.Name;
                            project2.FileName = iDEProjectFileName;
                            this._projects.Remove(oldName);
                            // Re-adding through AddProjectToCache lets a deferred entry with the
                            // same UniqueName be evicted first.
                            this.AddProjectToCache(project2);
                            NamespaceListDictionary namespaces = (ServiceManager.Services.GetService(typeof(IParserService)) as IParserService).Namespaces;
                            if (namespaces != null)
                            {
                                int num = namespaces.Count;
                                for (int i = 0; i < num; i++)
                                {
                                    INamespace namespace2 = namespaces[i];
                                    if (namespace2.Projects != null)
                                    {
                                        if (namespace2.Projects.Contains(name))
                                        {
                                            namespace2.Projects.Remove(name);
                                            // For example, after renaming Lib to Lib2, a namespace
                                            // that listed the project under Lib lists the same
                                            // object under Lib2.
                                            namespace2.Projects.Add(project2.Name, project2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a project around the document's full path through ProjectService and loads it as
        /// misc files through AbstractProjectAddIn. The new project replaces any previous
        /// _miscFilesProject. A null document returns null and leaves the field unchanged.
        /// </summary>
        internal IProject CreateMiscFilesProject(string projectName, Document document, Project project)
        {
            if (document != null)
            {
                IProject project2 = ProjectService.CreateProject(this, projectName, document.FullName, true);
                (project2 as AbstractProjectAddIn).LoadMiscFilesProject(document, project);
                this._miscFilesProject = project2;
                return project2;
            }
            return null;
        }

        /// <summary>
        /// Resets _size and walks the top-level Projects collection. A Count that throws is treated
        /// as zero, so an unreadable collection loads nothing.
        /// </summary>
        private void LoadProjectsFromSolution(Solution solution)
        {
            this._size = 0L;
            IProgressMonitor progressMonitor = null;
            Projects projects = null;
            if (solution != null)
            {
                projects = solution.Projects;
                int count = 0;
                try
                {
                    count = projects.Count;
                }
                catch (Exception)
                {
                }
                if ((projects != null) && (count > 0))
                {
                    this.LoadProjectsFromSolutionFolders(projects, progressMonitor);
                }
            }
        }

        /// <summary>
        /// Recursively walks the items of one folder-kind project. Each item's SubProject is either
        /// another folder, which is recursed into, or a project passed to AddProject. Failures are
        /// logged per item, so one bad entry does not end the loop.
        /// </summary>
        private void LoadProjectsFromSolutionFolder(Project solutionFolder)
        {
            try
            {
                ProjectItems projectItems = solutionFolder.ProjectItems;
                if (projectItems != null)
                {
                    int count = 0;
                    try
                    {
                        count = projectItems.Count;
                    }
                    catch (Exception)
                    {
                    }
                    // DTE collections are 1-based, so the loop runs from 1 to Count inclusive; a
                    // Count that threw stays 0 and the loop is skipped.
                    for (int num = 1; num <= count; num++)
                    {
                        try
                        {
                            ProjectItem item = null;
                            try
                            {
                                item = projectItems.Item(num);
                            }
                            catch (Exception exception)
                            {
                                UnhandledExceptionManager.LogExceptionHandler("LoadProjectsFromSolutionFolder->Item: ", exception);
                            }
                            if (item != null)
                            {
                                Project subProject = null;
                                try
                                {
                                    subProject = item.SubProject;
                                }
                                catch (Exception exception2)
                                {
                                    UnhandledExceptionManager.LogExceptionHandler("LoadProjectsFromSolutionFolder->SubProject: ", exception2);
                                }
                                if (subProject != null)
                                {
                                    string getKind = string.Empty;
                                    try
                                    {
                                        getKind = subProject.Kind;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // The same Kind GUID as in LoadProjectsFromSolutionFolders
                                    // marks a nested folder, which is recursed into and never
                                    // added itself. A Kind that cannot be read stays empty and
                                    // falls through to the project path.
                                    if (string.Equals(getKind, "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}"))
                                    {
                                        this.LoadProjectsFromSolutionFolder(subProject);
                                        continue;
                                    }
                                    // Reading FullName is only a probe: a sub-project whose
                                    // FullName throws is skipped rather than added.
                                    try
                                    {
                                        string fullName = subProject.FullName;
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                    this.AddProject(subProject);
                                }
                                else
                                {
                                    // Items without a sub-project are only logged; reading
                                    // item.Name is guarded as well, since it is another DTE call.
                                    try
                                    {
                                        UnhandledExceptionManager.LogHandler("LoadProjectsFromSolutionFolder->SubProject is null for ProjectItem: " + item.Name);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        catch (Exception exception3)
                        {
                            (ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService).LogExceptionHandler(exception3);
                        }
                    }
                }
            }
            catch (Exception exception4)
            {
                (ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService).LogExceptionHandler(exception4);
            }
        }

        /// <summary>
        /// Walks the top-level projects, recursing into folder-kind entries and adding the rest.
        /// Deferred projects that are not folders skip both the second Kind filter and the FullName
        /// probe, so they reach AddProject. Non-deferred projects of the second Kind GUID, or whose
        /// FullName throws, are skipped. The cache is sorted after the walk.
        /// </summary>
        private void LoadProjectsFromSolutionFolders(Projects projectGallery, IProgressMonitor progressMonitor)
        {
            int num = 1;
            int count = 0;
            try
            {
                count = projectGallery.Count;
            }
            catch (Exception)
            {
            }
            if ((progressMonitor != null) && (count > 0))
            {
                progressMonitor.BeginProgress(string.Empty, count);
            }
            if (count > 0)
            {
                // DTE collections use 1-based indexing.
                for (int i = 1; i <= count; i++)
                {
                    Project item = null;
                    try
                    {
                        item = projectGallery.Item(i);
                        if (item != null)
                        {
                            bool isInDeferredState = false;
                            // Checked before any other property read, so that a deferred project
                            // is not probed through FullName.
                            isInDeferredState = LSLUtility.IsInDeferredState(item);
                            if (progressMonitor != null)
                            {
                                // Worked receives a running step count that starts at 1 and
                                // advances for every non-null item, folders included.
                                progressMonitor.Worked(num++);
                            }
                            string getKind = string.Empty;
                            try
                            {
                                getKind = item.Kind;
                            }
                            catch (Exception)
                            {
                            }
                            if (string.Equals(getKind, "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}"))
                            {
                                this.LoadProjectsFromSolutionFolder(item);
                                continue;
                            }
                            try
                            {
                                if (!isInDeferredState)
                                {
                                    if (getKind != "{67294A52-A4F0-11D2-AA88-00C04F688DDE}")
                                    {
                                        string fullName = item.FullName;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                            this.AddProject(item);
                        }
                    }
                    catch (Exception exception)
                    {
                        (ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService).LogExceptionHandler(exception);
                    }
                    finally
                    {
                        // Each Project COM reference is released in finally, including on the
                        // continue paths, after AddProject has already built the cache entry from
                        // it.
                        MemoryUtil.ReleaseComObject<Project>(ref item);
                    }
                }
                // Sorting runs only when Count was greater than zero.
                if (this._projects != null)
                {
                    this._projects.Sort();
                }
            }
        }

        /// <summary>
        /// Creates the project model from the DTE project. Unless the result is a
        /// NoneLanguageAddInProject, its content is then loaded; a NoneLanguageAddInProject is
        /// returned without loading. The status bar message is cleared in finally, so it is reset
        /// even if loading throws, and the exception still reaches CreateProject.
        /// </summary>
        private IProject LoadProject(string projectName, Project project)
        {
            IProject project2 = ProjectService.CreateProjectFromDteProject(this, projectName, project, true);
            if (project2 != null)
            {
                if (!(project2 is NoneLanguageAddInProject))
                {
                    IStatusBarService service = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;
                    try
                    {
                        (project2 as AbstractProjectAddIn).LoadProject(project);
                    }
                    finally
                    {
                        if (service != null)
                        {
                            service.Message = string.Empty;
                        }
                    }
                }
            }
            return project2;
        }

        /// <summary>
        /// Before adding, a cached project with the same UniqueName is removed only if it is still
        /// in deferred state, so a loaded project replaces its deferred entry. Removal goes through
        /// RemoveProject by file name, which also clears its namespace links. A non-deferred
        /// duplicate is left, and the new project is added alongside it.
        /// </summary>
        private void AddProjectToCache(IProject project)
        {
            IProject projectByProjectUniqueName = this.GetProjectByProjectUniqueName(project.UniqueName);
            if (projectByProjectUniqueName != null)
            {
                if (projectByProjectUniqueName.IsInDeferredState)
                {
                    this.RemoveProject(projectByProjectUniqueName.FileName);
                }
            }
            this._projects.Add(project);
        }
    }
}
