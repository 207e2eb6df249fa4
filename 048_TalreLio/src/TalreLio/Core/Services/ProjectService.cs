/*
 * Keeps the add-in's model of the open solution in step with the IDE. It opens a solution either
 * from the IDE's automation objects or from a file path, builds project objects through the static
 * CreateProject factories, and closes the model again. IDE events for added, removed and renamed
 * items and references arrive here; each finds the matching add-in project in _openSolution and
 * forwards the change, with a separate path for items of a project whose Kind equals
 * SharedProjectKind. Static helpers walk the IDE solution, descending into solution folders, to
 * find a project by file path or unique name. SolutionOpened is raised after _openSolution is set,
 * and SolutionClosed before the model is cleared, so handlers see a complete solution in both
 * cases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell.Interop;
using App.PropertyFiles;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// _openSolution is the state most members read. Most lookups below check it for null and
    /// return null or an empty collection when no solution is open.
    /// </summary>
    [Serializable]
    public class ProjectService : AbstractService, IProjectService, IDisposable
    {
        #region Extensions
        /// <summary>
        /// The extension constants are upper case, but every comparison against them is
        /// case-insensitive, either through OrdinalIgnoreCase or through the dictionaries'
        /// comparer, so '.csproj' and '.CsProj' both match.
        /// </summary>
        private const string SlnFileExtension = ".SLN";
        private const string CsprojFileExtension = ".CSPROJ";
        private const string VbprojFileExtension = ".VBPROJ";
        private const string VcprojFileExtension = ".VCPROJ";
        private const string VcxprojFileExtension = ".VCXPROJ";
        #endregion

        /// <summary>
        /// Compared against EnvDTE.Project.Kind with InvariantCultureIgnoreCase in the add and
        /// rename handlers. It selects the path taken for items whose containing IDE project has no
        /// add-in project of its own.
        /// </summary>
        private const string SharedProjectKind = "{d954291e-2a0b-460d-934e-dc6b0785db48}";
        /// <summary>
        /// Compared with Kind using plain, case-sensitive Equals in the find helpers. A project
        /// with this kind is treated as a folder, and its ProjectItems are searched recursively for
        /// sub-projects.
        /// </summary>
        private const string SolutionFolderKind = "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}";
        /// <summary>
        /// Item id passed to IVsHierarchy.GetProperty in EnumImportingProjects. CreateProject
        /// passes the same value as a literal.
        /// </summary>
        private const uint HierarchyRootItemId = 4294967294u;
        /// <summary>
        /// Property id read from the shared project's hierarchy in EnumImportingProjects. A
        /// non-zero HRESULT or a null value ends the enumeration with no projects.
        /// </summary>
        private const int SharedAssetsProjectPropertyId = -2153;

        /// <summary>
        /// Current solution model, null when nothing is open. It is protected so subclasses can
        /// reach it directly, and it is also exposed through CurrentOpenSolution.
        /// </summary>
        protected ISolution _openSolution = null;
        /// <summary>
        /// Path the solution was opened from, or the IDE project's name when a single miscellaneous
        /// document was opened. CloseSolution and Dispose reset it to null.
        /// </summary>
        private string _openSolutionFileName = null;
        /// <summary>
        /// General source extensions, each with a leading dot. The values are empty strings and
        /// only the keys matter for ContainsKey. The OrdinalIgnoreCase comparer makes '.cs' find
        /// the '.CS' key.
        /// </summary>
        private Hashtable _supportedExtensions = new Hashtable(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// ASP.NET markup extensions. They are exposed through AspNetSupportedExtensions and are
        /// also accepted by IsSupportedProjectFile.
        /// </summary>
        private Hashtable _aspnetSupportedExtensions = new Hashtable(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Script-bearing page extensions. They are exposed through JavascriptSupportedExtensions
        /// and are also accepted by IsSupportedProjectFile.
        /// </summary>
        private Hashtable _javascriptSupportedExtensions = new Hashtable(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Object constructor.
        /// </summary>
        public ProjectService()
        {
            #region supported file types
            // Keys must be unique within one table. A second Add of the same key, in any letter
            // case given the comparer, throws ArgumentException from the constructor.
            _supportedExtensions.Add(".CS", "");
            _supportedExtensions.Add(".VB", "");

            _aspnetSupportedExtensions.Add(".ASAX", "");
            _aspnetSupportedExtensions.Add(".ASHX", "");
            _aspnetSupportedExtensions.Add(".ASPX", "");
            _aspnetSupportedExtensions.Add(".ASMX", "");
            _aspnetSupportedExtensions.Add(".ASCX", "");
            _aspnetSupportedExtensions.Add(".MASTER", "");

            // XAML is grouped with the general source extensions, not with the ASP.NET markup
            // table.
            _supportedExtensions.Add(".XAML", "");

            // C and C++ source and header extensions. Under the comparer, '.C' and '.c' are the
            // same key, so lower-case C files match too.
            _supportedExtensions.Add(".CPP", "");
            _supportedExtensions.Add(".HPP", "");
            _supportedExtensions.Add(".C", "");
            _supportedExtensions.Add(".H", "");

            // '.ASP' is placed in this table, while the other ASP.NET page types are in the
            // ASP.NET table. Callers that read only one table see only its own entries.
            _javascriptSupportedExtensions.Add(".JS", "");
            _javascriptSupportedExtensions.Add(".ASP", "");
            _javascriptSupportedExtensions.Add(".HTM", "");
            _javascriptSupportedExtensions.Add(".HTML", "");
            _javascriptSupportedExtensions.Add(".CSHTML", "");
            #endregion
        }

        #region Properties
        /// <summary>
        /// True only when a solution is open, its Projects collection is non-null and holds at
        /// least one project. Every other case yields false.
        /// </summary>
        public virtual bool HasProjects
        {
            get
            {
                if (CurrentOpenSolution != null)
                {
                    if (CurrentOpenSolution.Projects != null)
                    {
                        return (CurrentOpenSolution.Projects.Count > 0);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the live table itself. Callers that add or remove keys change what
        /// IsSupportedProjectFile accepts.
        /// </summary>
        public Hashtable AspNetSupportedExtensions
        {
            get { return _aspnetSupportedExtensions; }
        }

        /// <summary>
        /// Returns the live table, with the same effect on IsSupportedProjectFile as the ASP.NET
        /// table.
        /// </summary>
        public Hashtable JavascriptSupportedExtensions
        {
            get { return _javascriptSupportedExtensions; }
        }

        /// <summary>
        /// Virtual so subclasses can override it. The setter replaces the model without closing the
        /// old one or raising events, unlike OpenSolution and CloseSolution.
        /// </summary>
        public virtual ISolution CurrentOpenSolution
        {
            get { return _openSolution; }
            set { _openSolution = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Writes one log line per file in the solution's flattened file list, for example
        /// 'ProjectFile: C:\a\b.cs, project: App'. A file with no owning project logs an empty
        /// project name. With no solution open, a single notice is logged instead.
        /// </summary>
        public void DumpSolutionProjectFiles()
        {
            if (CurrentOpenSolution != null)
            {
                ProjectFileListDictionary allProjectFiles = CurrentOpenSolution.GetAllProjectFiles();
                for (int i = 0; i < allProjectFiles.Count; i++)
                {
                    UnhandledExceptionManager.LogHandler(
                        "ProjectFile: " +
                            allProjectFiles[i].FullName + ", " +
                            "project: " +
                            (allProjectFiles[i].Project == null ?
                            "" :
                            allProjectFiles[i].Project.Name));
                }
            }
            else
            {
                UnhandledExceptionManager.LogHandler("DumpSolutionProjectFiles: solution is NULL");
            }
        }

        /// <summary>
        /// Looks the project up by name in _openSolution and returns its CompiledOutputName.
        /// Returns null when no project has that name.
        /// </summary>
        public string GetOutputAssemblyName(string projectName)
        {
            IProject project = _openSolution.GetProjectByProjectName(projectName);
            if (project != null)
            {
                return project.CompiledOutputName;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only the '.sln' extension counts, in any letter case. A name with no extension yields an
        /// empty extension and returns false.
        /// </summary>
        public bool IsSupportedSolution(string fileName)
        {
            string extension = Path.GetExtension(fileName);

            if (String.Compare(extension, SlnFileExtension, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts '.csproj', '.vbproj', '.vcxproj' and '.vcproj', then '.kproj' and '.xproj', all
        /// case-insensitively. For example, 'App.CsProj' returns true and 'App.sqlproj' returns
        /// false.
        /// </summary>
        public bool IsSupportedProject(string fileName)
        {
            string extension = Path.GetExtension(fileName);

            if (
                (String.Compare(extension, CsprojFileExtension, StringComparison.OrdinalIgnoreCase) == 0)
                ||
                (String.Compare(extension, VbprojFileExtension, StringComparison.OrdinalIgnoreCase) == 0)
                ||
                (String.Compare(extension, VcxprojFileExtension, StringComparison.OrdinalIgnoreCase) == 0)
                ||
                (String.Compare(extension, VcprojFileExtension, StringComparison.OrdinalIgnoreCase) == 0)
                )
            {
                return true;
            }
            else
            {
                // These two are tested with literals rather than constants. The path-based
                // CreateProject maps the same two extensions to WebProjectAdapter.
                if ((String.Compare(extension, ".KPROJ", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (String.Compare(extension, ".XPROJ", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the extension is a key in any of the three tables. Path.GetExtension may throw
        /// on a path with invalid characters, and Hashtable.ContainsKey throws for a null key,
        /// which is what GetExtension returns for a null name. Both cases end in the empty catch
        /// and return false.
        /// </summary>
        public bool IsSupportedProjectFile(string fileName)
        {
            string extension;
            
            try
            {
                extension = Path.GetExtension(fileName);
                return
                    _supportedExtensions.ContainsKey(extension) ||
                    _aspnetSupportedExtensions.ContainsKey(extension) ||
                    _javascriptSupportedExtensions.ContainsKey(extension)
                    ;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Wraps a loose file in a new project so it can be handled like a project member. The name
        /// is lower-cased first, so '.vb' files in any case get a VB project; every other
        /// extension, including none, gets a C# project.
        /// </summary>
        public IProjectFile CreateProjectFileWithEmptyProject(string fileName)
        {
            IProject project = null;

            if (Path.GetExtension(fileName.ToLower()) == ".vb")
            {
                project = CreateVBProject();
            }
            else
            {
                project = CreateCSharpProject();
            }

            // A GUID in 'N' format has 32 hex digits and no dashes. Each generated name is
            // therefore 'MiscFilesProject_' followed by 32 hex characters and differs from call to
            // call.
            project.Name = "MiscFilesProject_" + Guid.NewGuid().ToString("N");

            // The project file keeps the short name from Path.GetFileName together with the full
            // path. It is then keyed by the full path in the project's ProjectFiles.
            IProjectFile projectFile = CreateProjectFile(
                project,
                Path.GetFileName(fileName),
                fileName);
            project.ProjectFiles.Add(fileName, projectFile, false);

            return projectFile;
        }

        /// <summary>
        /// These three overloads are where this class constructs ProjectFile objects, and each call
        /// returns a new instance.
        /// </summary>
        public IProjectFile CreateProjectFile()
        {
            return new TalreLio.Core.Project.ProjectFile();
        }

        public IProjectFile CreateProjectFile(string fileName)
        {
            return new TalreLio.Core.Project.ProjectFile(fileName);
        }

        public IProjectFile CreateProjectFile(IProject project, string name, string fullName)
        {
            return new TalreLio.Core.Project.ProjectFile(project, name, fullName);
        }

        /// <summary>
        /// Creates a C# project with a null solution and a null name.
        /// CreateProjectFileWithEmptyProject assigns the name afterwards.
        /// </summary>
        public IProject CreateCSharpProject()
        {
            return new TalreLio.Core.LanguageBinding.CSharpAddInProject(null, null);
        }

        /// <summary>
        /// Creates a VB project with a null solution and a null name, in the same way as the C#
        /// variant.
        /// </summary>
        public IProject CreateVBProject()
        {
            return new TalreLio.Core.LanguageBinding.VBAddInProject(null, null);
        }

        /// <summary>
        /// Adds a file to the IDE project that matches project.FileName, through the ambience
        /// service. Returns the new EnvDTE.ProjectItem as object, or null when project is null or
        /// no IDE project matches. When isActive is true, the file is also opened in the active
        /// document.
        /// </summary>
        public object AddProjectItemFromFile(IProject project, string filePath, bool isActive)
        {
            EnvDTE.ProjectItem projectItem = null;
            if (project != null)
            {
                EnvDTE.Project dteProject = null;
                try
                {
                    dteProject = FindProjectByFileName(project.FileName);

                    if (dteProject != null)
                    {
                        IAmbienceAddInService st = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                        projectItem = st.AddProjectItemFromFile(dteProject, filePath);
                        // Processes pending Windows messages on this thread after the item is
                        // added and before the optional open runs.
                        System.Windows.Forms.Application.DoEvents();

                        if (isActive)
                        {
                            EnvDTE.Document document = st.OpenFileInActiveDocument(filePath);
                        }
                    }
                }
                finally
                {
                    // The IDE project object is released in finally, whether or not the add or the
                    // open threw. The returned projectItem is not released here.
                    MemoryUtil.ReleaseComObject(ref dteProject);
                }
            }

            return projectItem;
        }

        /// <summary>
        /// Mirrors an item the IDE added. It finds the add-in project whose file name matches the
        /// item's containing IDE project, adds the item, then marks each of the item's files as new
        /// for the parser. If no add-in project matches and the containing project's Kind is
        /// SharedProjectKind, a physical-file item is instead added to each importing project the
        /// solution knows by name, and each of its files is parsed.
        /// </summary>
        public virtual void AddProjectFileToProject(object projectItemObject)
        {
            EnvDTE.ProjectItem projectItem = (EnvDTE.ProjectItem)projectItemObject;

            EnvDTE.Project dteProject = null;
            // ContainingProject can raise COMException. It is swallowed, dteProject stays null,
            // and the method then does nothing further.
            try
            {
                dteProject = projectItem.ContainingProject;
            }
            catch (COMException)
            {
            }

            if (projectItem != null)
            {
                if (_openSolution != null)
                {
                    if (dteProject != null)
                    {
                        IParserService  parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                        IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                        string fileName = ambienceService.GetIDEProjectFileName(dteProject);
                        if (fileName != null)
                        {
                            Project.AbstractProjectAddIn project = _openSolution.GetProjectByProjectFileName(fileName) as TalreLio.Core.Project.AbstractProjectAddIn;
                            if (project != null)
                            {
                                project.AddProjectItem(projectItem);
                                short fileCount = projectItem.FileCount;
                                // FileNames is 1-based, so i runs from 1 to FileCount. An item
                                // with FileCount 2 reads FileNames[1] and FileNames[2].
                                for (short i = 1; i <= fileCount; ++i)
                                {
                                    string newFileName = projectItem.FileNames[i];
                                    // The file is looked up within this project only, by project
                                    // name and path, because the same path may belong to several
                                    // projects.
                                    IProjectFile projectFile = GetProjectFileByFileName(project.Name, newFileName);
                                    if (projectFile != null)
                                    {
                                        parserService.MarkProjectFileAsNew(projectFile);
                                    }
                                }
                            }
                            else
                            {
                                if (dteProject != null)
                                {
                                    // Only containing projects of this kind get the fan-out below.
                                    // Items of any other unmatched project are ignored.
                                    if (String.Compare(dteProject.Kind, SharedProjectKind, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        if (String.Compare(projectItem.Kind, EnvDTE.Constants.vsProjectItemKindPhysicalFile, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            // The shared project's IVsHierarchy is resolved by its
                                            // UniqueName. A null hierarchy skips the fan-out.
                                            IVsHierarchy hierarchy =
                                                NativeMethods.GetProjectHierarchy(dteProject.UniqueName);
                                            if (hierarchy != null)
                                            {
                                                System.Collections.Generic.IEnumerable<EnvDTE.Project> importingProjects =
                                                    ProjectService.EnumImportingProjects(hierarchy);

                                                // Importing IDE projects are matched to add-in
                                                // projects by name. Importing projects that the open
                                                // solution does not know are skipped.
                                                foreach (EnvDTE.Project importingProject in importingProjects)
                                                {
                                                    Project.AbstractProjectAddIn importingAddInProject = GetProjectByName(importingProject.Name) as Project.AbstractProjectAddIn;
                                                    if (importingAddInProject != null)
                                                    {
                                                        importingAddInProject.AddProjectItem(projectItem);
                                                        short fileCount = projectItem.FileCount;
                                                        for (short i = 1; i <= fileCount; ++i)
                                                        {
                                                            string newFileName = projectItem.FileNames[i];
                                                            IProjectFile projectFile = GetProjectFileByFileName(importingAddInProject.Name, newFileName);
                                                            if (projectFile != null)
                                                            {
                                                                // In this branch each file is parsed at once through
                                                                // ParseFile, rather than marked as new as in the
                                                                // direct case above.
                                                                IParseInformation invoker = parserService.ParseFile(projectFile);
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
            }
        }

        /// <summary>
        /// Removes the file from its own project when that project is an AbstractProjectAddIn.
        /// Nothing happens for a null file, when no solution is open, or when the owning project is
        /// another type.
        /// </summary>
        public virtual void RemoveProjectFileFromProject(IProjectFile projectFile)
        {
            if (projectFile != null)
            {
                if (_openSolution != null)
                {
                    Project.AbstractProjectAddIn project = projectFile.Project as TalreLio.Core.Project.AbstractProjectAddIn;
                    if (project != null)
                    {
                        project.RemoveProjectFile(projectFile);
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of AddProjectFileToProject for removal. The owning add-in project is found
        /// the same way, by the containing IDE project's file name, and is handed the item. Unlike
        /// adding, there is no shared-project path here.
        /// </summary>
        public void RemoveProjectItemFromProject(object projectItemObject)
        {
            EnvDTE.ProjectItem projectItem = (EnvDTE.ProjectItem)projectItemObject;

            EnvDTE.Project dteProject = null;
            try
            {
                // A COMException from ContainingProject leaves dteProject null, so nothing is
                // removed.
                dteProject = projectItem.ContainingProject;
            }
            catch (COMException)
            {
            }

            if (projectItem != null)
            {
                if (_openSolution != null)
                {
                    if (dteProject != null)
                    {
                        IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                        string fileName = ambienceService.GetIDEProjectFileName(dteProject);
                        if (fileName != null)
                        {
                            Project.AbstractProjectAddIn project = _openSolution.GetProjectByProjectFileName(fileName) as TalreLio.Core.Project.AbstractProjectAddIn;

                            if (project != null)
                            {
                                project.RemoveProjectItem(projectItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-keys every file of one project whose full path starts with oldDirName, compared
        /// case-insensitively, by swapping that prefix for newDirName. Example: with oldDirName
        /// 'C:\P\Old\' and newDirName 'C:\P\New', the file 'C:\P\Old\a.cs' keeps the 'a.cs' after
        /// the 9-character prefix and becomes 'C:\P\New\a.cs'.
        /// </summary>
        public virtual void RenameDirectoryInProject(string projectFullName, string oldDirName, string newDirName)
        {
            if (CurrentOpenSolution != null)
            {
                if (projectFullName != null)
                {
                    // This is a direct cast. A project that is not an AbstractProjectAddIn throws
                    // InvalidCastException here, while an unknown file name yields null and skips
                    // the work.
                    Project.AbstractProjectAddIn abstractProjectAddIn = (Project.AbstractProjectAddIn)
                        CurrentOpenSolution.GetProjectByProjectFileName(projectFullName);
                    if (abstractProjectAddIn != null)
                    {
                        #region Rename the project file
                        // The lower-cased copy is used only for the prefix test. The cut below
                        // uses oldDirName.Length.
                        string oldDirectoryName = oldDirName.ToLower();
                        string newDir = newDirName;
                        // Makes newDirName end with a separator. When oldDirName also ends with
                        // one, the joined path has a single separator where the two parts meet.
                        if (newDir.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
                        {
                            newDirName = newDirName + Path.DirectorySeparatorChar;
                        }

                        ProjectFileListDictionary projectFiles = abstractProjectAddIn.ProjectFiles;
                        // The count is read once before the loop, which then indexes the array
                        // taken from the dictionary.
                        int count = projectFiles.Count;
                        IProjectFile[] files = projectFiles.GetArray();
                        for (int i = 0; i < count; ++i)
                        {
                            IProjectFile projectFile = files[i];

                            string s = projectFile.FullName;
                            if (s.ToLower().StartsWith(oldDirectoryName))
                            {
                                string newFileName = newDirName + s.Substring(oldDirName.Length);

                                try
                                {
                                    // A failing rename is reported to the handled-exception
                                    // service, and the loop moves on to the next file.
                                    abstractProjectAddIn.RenameProjectFile(s, newFileName);
                                }
                                catch (Exception ex)
                                {
                                    IHandledExceptionService svcHandledException = (IHandledExceptionService)
                                        ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                    svcHandledException.HandledExceptionHandler(ex);
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Applies an IDE rename. The new path is read from the item through FileUtilityService,
        /// and the add-in project that owns the containing IDE project renames oldFullName to that
        /// path. For a physical file in a project whose Kind is SharedProjectKind and that has no
        /// add-in project of its own, the rename is sent to every AbstractProjectAddIn in the
        /// solution instead.
        /// </summary>
        public virtual void RenameProjectFileInProject(object projectItemObject, string oldFullName)
        {
            EnvDTE.ProjectItem projectItem = (EnvDTE.ProjectItem)projectItemObject;

            EnvDTE.Project dteProject = null;
            try
            {
                // A COMException here leaves dteProject null, and the rename is then not applied.
                dteProject = projectItem.ContainingProject;
            }
            catch (COMException)
            {
            }

            if (projectItem != null)
            {
                if (_openSolution != null)
                {
                    if (dteProject != null)
                    {
                        IParserService parserService = (IParserService)
                            ServiceManager.Services.GetService(typeof(IParserService));
                        IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                        string fileName = ambienceService.GetIDEProjectFileName(dteProject);
                        if (fileName != null)
                        {
                            Project.AbstractProjectAddIn abstractProjectAddIn = _openSolution.GetProjectByProjectFileName(fileName) as TalreLio.Core.Project.AbstractProjectAddIn;

                            if (abstractProjectAddIn != null)
                            {
                                // The new path comes from the item itself, so the caller must
                                // supply oldFullName from before the rename.
                                string newFileName = FileUtilityService.GetProjectItemFilePath(projectItem);
                                abstractProjectAddIn.RenameProjectFile(oldFullName, newFileName);
                            }
                            else
                            {
                                if (dteProject != null)
                                {
                                    if (String.Compare(dteProject.Kind, SharedProjectKind, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        if (String.Compare(projectItem.Kind, EnvDTE.Constants.vsProjectItemKindPhysicalFile, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            string newFileName = FileUtilityService.GetProjectItemFilePath(projectItem);

                                            // Every add-in project receives the rename call, not
                                            // only the importing ones. Each is given the old and
                                            // new paths whether or not it holds the file.
                                            ProjectListDictionary projects = this.CurrentOpenSolution.Projects;
                                            if (projects != null)
                                            {
                                                int projectsCount = projects.Count;
                                                for (int i = 0; i < projectsCount; ++i)
                                                {
                                                    TalreLio.Core.Project.AbstractProjectAddIn project = projects[i] as TalreLio.Core.Project.AbstractProjectAddIn;
                                                    if (project != null)
                                                    {
                                                        project.RenameProjectFile(oldFullName, newFileName);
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

        /// <summary>
        /// Null when no solution is open. Otherwise returns whatever the solution's name lookup
        /// returns.
        /// </summary>
        public virtual IProject GetProjectByName(string projectName)
        {
            if (CurrentOpenSolution != null)
            {
                return CurrentOpenSolution.GetProjectByProjectName(projectName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Collects the entry for fileName from every project that contains it, in the order of the
        /// solution's project list, because one path can belong to several projects.
        /// </summary>
        public virtual ProjectFileCollection GetProjectFilesByFileName(string fileName)
        {
            ProjectFileCollection returnValue = new ProjectFileCollection();

            if (_openSolution != null)
            {
                ProjectListDictionary projects = _openSolution.Projects;
                {
                    int count = projects.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        IProject project = projects[i];
                        if (project.ProjectFiles.Contains(fileName))
                        {
                            returnValue.Add(project.ProjectFiles[fileName]);
                        }
                    }
                }

                // The miscellaneous-files project's entry is appended only when that project holds
                // exactly one file. With zero or several files nothing is added.
                if (_openSolution.MiscFilesProject != null)
                {
                    if (_openSolution.MiscFilesProject.ProjectFiles.Count == 1)
                    {
                        returnValue.Add(_openSolution.MiscFilesProject.ProjectFiles[0]);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the file from the first project, in list order, whose name equals projectName
        /// and that contains fileName. A null projectName searches every project.
        /// </summary>
        public virtual IProjectFile GetProjectFileByFileName(string projectName, string fileName)
        {
            if (_openSolution != null)
            {
                ProjectListDictionary projects = _openSolution.Projects;
                {
                    int count = projects.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        IProject project = projects[i];
                        if (projectName != null)
                        {
                            // The length test rejects most names before the culture-sensitive
                            // comparison. For example, 'App' against 'AppTests' is skipped on
                            // length alone.
                            if (project.Name.Length != projectName.Length)
                            {
                                continue;
                            }

                            // This comparison is culture-aware and case-sensitive, so 'app' does
                            // not match 'App'.
                            if (String.Compare(project.Name, projectName, StringComparison.CurrentCulture) != 0)
                            {
                                continue;
                            }
                        }

                        if (project.ProjectFiles.Contains(fileName))
                        {
                            return project.ProjectFiles[fileName];
                        }
                    }
                }

                // Reached when no project matched. A miscellaneous-files project with exactly one
                // file supplies that file; otherwise null is returned.
                if (_openSolution.MiscFilesProject != null)
                {
                    if (_openSolution.MiscFilesProject.ProjectFiles.Count == 1)
                    {
                        return _openSolution.MiscFilesProject.ProjectFiles[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Clears the open solution's contents and detaches every SolutionOpened and SolutionClosed
        /// subscriber. _openSolution itself stays set until CloseSolution runs.
        /// </summary>
        public void Clear()
        {
            if (_openSolution != null)
            {
                _openSolution.Clear();
            }

            // Assigning null to an event from inside the class removes all of its handlers at
            // once.
            SolutionOpened = null;
            SolutionClosed = null;
        }

        /// <summary>
        /// The order matters. Threads run by the thread service are terminated before the model is
        /// touched, SolutionClosed is raised while the solution is still intact, and only then is
        /// the solution cleared and the fields reset.
        /// </summary>
        public void CloseSolution()
        {
            try
            {
                if (CurrentOpenSolution != null)
                {
                    InternalTerminateThreads();

                    // The local keeps the closing solution available for the event arguments and
                    // for Clear after the handlers have run.
                    ISolution closing = CurrentOpenSolution;

                    OnSolutionClosed(new SolutionEventArgs(closing));

                    closing.Clear();
                    CurrentOpenSolution = null;
                    _openSolutionFileName = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged rather than thrown. If it happens before the fields are
                // reset, they still hold the old solution.
                IHandledExceptionService svcHandledException = (IHandledExceptionService)
                    ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                svcHandledException.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Chooses between opening the full solution and opening a single miscellaneous document.
        /// The miscellaneous case is flagged when the active document's item has no containing
        /// project, or when the ambience service returns a null or empty project file name for it.
        /// Otherwise application.Solution is opened with parsing.
        /// </summary>
        public void OpenSolutionFromDTE(object app)
        {
            EnvDTE80.DTE2 application = (EnvDTE80.DTE2)app;

            bool isMiscProj = false;
            if (application != null)
            {
                EnvDTE.Document doc = null;
                try
                {
                    // Reading ActiveDocument can throw. Any exception leaves doc null, which leads
                    // to the full-solution path.
                    doc = application.ActiveDocument;
                }
                catch
                {
                }

                if (doc != null)
                {
                    if (doc.ProjectItem != null)
                    {
                        EnvDTE.Project selectedProject = doc.ProjectItem.ContainingProject;
                        if (selectedProject == null)
                        {
                            isMiscProj = true;
                        }

                        IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                        string fileName = ambienceService.GetIDEProjectFileName(selectedProject);
                        if (fileName == null || fileName.Length == 0)
                        {
                            isMiscProj = true;
                        }
                    }
                }

                if (isMiscProj)
                {
                    OpenMiscellaneousFile(doc, doc.ProjectItem.ContainingProject);
                }
                else
                {
                    OpenSolution(application.Solution);
                }
            }
        }

        /// <summary>
        /// Calls AfterProjectLoadComplete on each project in list order. Does nothing when no
        /// solution is open.
        /// </summary>
        public void AfterSolutionLoadComplete()
        {
            if (_openSolution != null)
            {
                ProjectListDictionary projects = _openSolution.Projects;
                {
                    int projectCount = projects.Count;
                    for (int j = 0; j < projectCount; j++)
                    {
                        IProject project = projects[j];
                        project.AfterProjectLoadComplete();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the model from an IDE solution, closing any open one first. A project-file name
        /// with a C#, VB or VC++ extension produces a SolutionAddIn that holds just that project;
        /// any other name goes through InternalOpenSolution. SolutionOpened is then raised, memory
        /// is collected, and parsing is queued on the thread service when parseSolution is true.
        /// </summary>
        public void OpenSolution(object solution, bool parseSolution)
        {
            EnvDTE.Solution sln = (EnvDTE.Solution)solution;
            if (_openSolution != null)
            {
                CloseSolution();
            }
            if (sln != null)
            {
                // _openSolutionFileName is set only when the path is non-empty and names an
                // existing file.
                string fileName = sln.FileName;
                if (fileName != null && fileName.Length > 0)
                {
                    if (FileUtilityService.IsExistingFile(fileName))
                    {
                        _openSolutionFileName = fileName;
                    }
                }
                
                try
                {
                    // When the solution has no file name and holds exactly one project, that
                    // project's file name is used instead. Projects.Item is 1-based, so Item(1) is
                    // that project.
                    if (fileName == null || fileName.Length == 0)
                    {
                        if (sln.Projects.Count == 1)
                        {
                            IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                            fileName = ambienceService.GetIDEProjectFileName(sln.Projects.Item(1));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in this step is logged, and fileName keeps its earlier value.
                    UnhandledExceptionManager.LogExceptionHandler("OpenSolution->Count: ", ex);
                }

                // With fileName null no model is built here, and the event below carries the
                // current _openSolution.
                if (fileName != null)
                {
                    // The name is lower-cased before and after GetExtension, so 'App.CSPROJ'
                    // yields '.csproj'.
                    string ext = Path.GetExtension(fileName.ToLower()).ToLower();
                    if (ext == ".csproj" || ext == ".vbproj" || ext == ".vcproj" || ext == ".vcxproj")
                    {
                        _openSolution = new TalreLio.Core.Project.SolutionAddIn();
                        // Item(1) is the first project in the IDE solution. If AddProject returns
                        // null, the partly built solution is closed and the method returns without
                        // raising SolutionOpened.
                        IProject startupProject = ((TalreLio.Core.Project.SolutionAddIn)_openSolution).AddProject(sln.Projects.Item(1));
                        if (startupProject == null)
                        {
                            CloseSolution();
                            return;
                        }

                        // The solution takes the project's name, and the project's file path
                        // becomes its Location.
                        _openSolution.Name = startupProject.Name;
                        _openSolution.Location = startupProject.FileName;
                    }
                    else
                    {
                        // Any other name, such as a '.sln' path, wraps the IDE solution through
                        // InternalOpenSolution.
                        InternalOpenSolution(sln);
                    }
                }

                OnSolutionOpened(new SolutionEventArgs(_openSolution));
                // MemoryUtil.CollectAll runs after the handlers finish and before parsing is
                // queued.
                MemoryUtil.CollectAll();

                if (parseSolution)
                {
                    InternalParseSolution();
                }
            }
        }

        /// <summary>
        /// Opens a model from a path without IDE objects. A project file becomes a ProjectSolution
        /// holding only that project with the given configuration; anything else becomes a
        /// ProjectSolution read from the file. Project references are updated before SolutionOpened
        /// is raised.
        /// </summary>
        public void OpenSolutionFromFileName(string fileName, string projectConfiguration)
        {
            // Processes pending Windows messages before any previously open solution is closed.
            System.Windows.Forms.Application.DoEvents();

            if (_openSolution != null) 
            {
                CloseSolution();
            }

            // A missing file throws ArgumentException with the path as the parameter name. Any
            // previously open solution has already been closed by then.
            if (FileUtilityService.IsExistingFile(fileName) == false)
            {
                throw new ArgumentException("The Project or Solution file not found.", fileName);
            }

            if (fileName != null && fileName.Length > 0)
            {
                if (FileUtilityService.IsExistingFile(fileName))
                {
                    _openSolutionFileName = fileName;
                }
            }

            string ext = Path.GetExtension(fileName.ToLower()).ToLower();
            // Same extension test as the IDE path. For example, 'x.VCXPROJ' lower-cases to
            // '.vcxproj' and takes the single-project branch.
            if (ext == ".csproj" || ext == ".vbproj" || ext == ".vcproj" || ext == ".vcxproj")
            {
                _openSolution = new ProjectSolution();
                IProject startupProject = ((ProjectSolution)_openSolution).AddProjectFromPath(fileName, "", projectConfiguration);
                // A null startup project closes the new ProjectSolution and returns without
                // loading references or raising the event.
                if (startupProject == null)
                {
                    CloseSolution();
                    return;
                }

                _openSolution.Name = startupProject.Name;
                _openSolution.Location = startupProject.FileName;
            }
            else
            {
                InternalOpenSolution(fileName, projectConfiguration);
            }
            // Runs after the model exists and before the event, so handlers see updated project
            // references.
            LoadProjectReferences();

            OnSolutionOpened(new SolutionEventArgs(_openSolution));

            MemoryUtil.CollectAll();
        }

        /// <summary>
        /// Convenience overload that always queues parsing after opening.
        /// </summary>
        public void OpenSolution(object solution)
        {
            this.OpenSolution(solution, true);
        }

        /// <summary>
        /// Returns the project for a document opened outside any project. When no solution is open
        /// yet, a bare SolutionAddIn named after the document's containing IDE project is created
        /// first. An existing solution is reused, but it must be a SolutionAddIn or the cast throws
        /// InvalidCastException.
        /// </summary>
        public IProject GetMiscFilesProject(object documentObject)
        {
            EnvDTE.Document document = documentObject as EnvDTE.Document;
            if (document != null)
            {
                EnvDTE.Project project = document.ProjectItem.ContainingProject;
                if (_openSolution == null)
                {
                    _openSolutionFileName = project.Name;
                    _openSolution = new TalreLio.Core.Project.SolutionAddIn();
                    _openSolution.Name = _openSolutionFileName;
                }

                IProject misc = ((TalreLio.Core.Project.SolutionAddIn)_openSolution).OpenDocumentProject(document, project);

                return misc;
            }
            return null;
        }

        /// <summary>
        /// Handles a website assembly reference added in the IDE. The reference is registered on
        /// the project, and then handed to the thread service's reference-load thread.
        /// </summary>
        public virtual void ReferenceEvents_AssemblyReferenceAdded(object referenceObject, IProject project)
        {
            VsWebSite.AssemblyReference reference = (VsWebSite.AssemblyReference)referenceObject;

            // Pending messages are processed first only when Constants.Version is exactly "10.0"
            // or "11.0". Other version strings skip this step.
            if (Constants.Version.Equals("10.0") || Constants.Version.Equals("11.0"))
            {
                System.Windows.Forms.Application.DoEvents();
            }

            IProjectReference projectReference = LoadAssemblyReference(reference, project);

            if (projectReference != null)
            {
                IThreadService threadService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
                threadService.RunReferenceLoadThread(projectReference);
            }
        }

        /// <summary>
        /// Removes a website reference from the project's model. A reference to another project is
        /// dropped from ReferencedProjects by name. An assembly reference is found by name in
        /// ReferencedAssemblies, removed, and then unloaded through the reference service using the
        /// status bar's progress monitor.
        /// </summary>
        public virtual void ReferenceEvents_AssemblyReferenceRemoved(object referenceObject, IProject project)
        {
            VsWebSite.AssemblyReference reference = (VsWebSite.AssemblyReference)referenceObject;

            if (Constants.Version.Equals("10.0") || Constants.Version.Equals("11.0"))
            {
                System.Windows.Forms.Application.DoEvents();
            }

            IProjectReference projectReference = null;
            string referenceName = reference.Name;

            EnvDTE.Project projectDTE = null;
            try
            {
                // A non-null ReferencedProject is what separates a project-to-project reference
                // from an assembly reference here.
                projectDTE = reference.ReferencedProject;
                if (projectDTE != null)
                {
                    if (project != null)
                    {
                        ProjectReferenceDictionary projectReferences = project.ReferencedProjects;
                        if (projectReferences != null)
                        {
                            projectReferences.Remove(referenceName);
                        }
                    }
                }
                else
                {
                    if (project != null)
                    {
                        ProjectReferencesArray assemblyReferences = project.ReferencedAssemblies;
                        if (assemblyReferences != null)
                        {
                            // IndexOf returns a negative value when the name is absent, and then
                            // nothing is removed or unloaded.
                            int referenceIndex = assemblyReferences.IndexOf(referenceName);
                            if (referenceIndex >= 0)
                            {
                                projectReference = (IProjectReference)assemblyReferences[referenceIndex];
                                assemblyReferences.Remove(referenceIndex);
                            }
                        }
                    }
                }
            }
            finally
            {
                // The IDE project is released in finally, so it is released even when removal
                // throws.
                MemoryUtil.ReleaseComObject(ref projectDTE);
            }

            // Only assembly references reach the unload step. Project references are just dropped
            // from the dictionary.
            if (projectReference != null)
            {
                IStatusBarService statusBar = (IStatusBarService)
                    ServiceManager.Services.GetService(typeof(IStatusBarService));

                IReferenceService referenceService = (IReferenceService)
                    ServiceManager.Services.GetService(typeof(IReferenceService));

                referenceService.UnloadReference(projectReference, statusBar.ProgressMonitor);
            }
        }

        /// <summary>
        /// Same flow as the website handler, but for a VSLangProj reference, which LoadReference
        /// splits into plain assemblies and the rest.
        /// </summary>
        public virtual void ReferenceEvents_ReferenceAdded(object referenceObject, IProject project)
        {
            VSLangProj.Reference reference = (VSLangProj.Reference)referenceObject;

            if (Constants.Version.Equals("10.0") || Constants.Version.Equals("11.0"))
            {
                System.Windows.Forms.Application.DoEvents();
            }

            IProjectReference projectReference = LoadReference(reference, project);

            if (projectReference != null)
            {
                IThreadService threadService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
                threadService.RunReferenceLoadThread(projectReference);
            }
        }

        /// <summary>
        /// Same removal rules as the website handler, except that a non-null SourceProject marks a
        /// project reference.
        /// </summary>
        public virtual void ReferenceEvents_ReferenceRemoved(object referenceObject, IProject project)
        {
            VSLangProj.Reference reference = (VSLangProj.Reference)referenceObject;

            if (Constants.Version.Equals("10.0") || Constants.Version.Equals("11.0"))
            {
                System.Windows.Forms.Application.DoEvents();
            }

            IProjectReference projectReference = null;
            string referenceName = reference.Name;

            EnvDTE.Project projectDTE = null;
            try
            {
                projectDTE = reference.SourceProject;
                if (projectDTE != null)
                {
                    if (project != null)
                    {
                        ProjectReferenceDictionary projectReferences = project.ReferencedProjects;
                        if (projectReferences != null)
                        {
                            projectReferences.Remove(referenceName);
                        }
                    }
                }
                else
                {
                    if (project != null)
                    {
                        ProjectReferencesArray assemblyReferences = project.ReferencedAssemblies;
                        if (assemblyReferences != null)
                        {
                            // A name that is not found gives a negative index and leaves the list
                            // untouched.
                            int referenceIndex = assemblyReferences.IndexOf(referenceName);
                            if (referenceIndex >= 0)
                            {
                                projectReference = (IProjectReference)assemblyReferences[referenceIndex];
                                assemblyReferences.Remove(referenceIndex);
                            }
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref projectDTE);
            }

            if (projectReference != null)
            {
                IStatusBarService statusBar = (IStatusBarService)
                    ServiceManager.Services.GetService(typeof(IStatusBarService));

                IReferenceService referenceService = (IReferenceService)
                    ServiceManager.Services.GetService(typeof(IReferenceService));

                referenceService.UnloadReference(projectReference, statusBar.ProgressMonitor);
            }
        }

        /// <summary>
        /// Builds a ProjectReference from a website reference and registers it through
        /// RegisterReference, which uses the reference's own ReferenceType to choose between
        /// ReferencedProjects and ReferencedAssemblies. The IDE project from ReferencedProject is
        /// released after registration, even on failure.
        /// </summary>
        public IProjectReference LoadAssemblyReference(object referenceObject, IProject project)
        {
            VsWebSite.AssemblyReference reference = (VsWebSite.AssemblyReference)referenceObject;

            IProjectReference projectReference = null;
            projectReference = new TalreLio.Core.Project.ProjectReference(project, reference);

            EnvDTE.Project projectDTE = null;
            try
            {
                projectDTE = reference.ReferencedProject;
                return RegisterReference(projectReference, project, projectDTE);
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref projectDTE);
            }
        }

        /// <summary>
        /// Plain assembly references go straight into ReferencedAssemblies without reading
        /// SourceProject. Other reference types, an assembly reference whose ProjectReference
        /// reports ReferenceType.Project, and a null project all continue to RegisterReference.
        /// </summary>
        public IProjectReference LoadReference(object referenceObject, IProject project)
        {
            IProjectReference projectReference = null;
            VSLangProj.Reference reference = (VSLangProj.Reference)referenceObject;
            // Only prjReferenceTypeAssembly takes the direct path. Other reference types, such as
            // ActiveX references, skip it.
            if (reference.Type == VSLangProj.prjReferenceType.prjReferenceTypeAssembly)
            {
                IProjectReference p = new TalreLio.Core.Project.ProjectReference(project, reference);
                if (project != null)
                {
                    if (p.ReferenceType != ReferenceType.Project)
                    {
                        ProjectReferencesArray assemblyReferences = project.ReferencedAssemblies;
                        if (assemblyReferences != null)
                        {
                            assemblyReferences.Add(p);
                        }

                        return p;
                    }
                }
            }

            // The remaining path builds its own ProjectReference before registering it.
            projectReference = new TalreLio.Core.Project.ProjectReference(project, reference);

            EnvDTE.Project projectDTE = null;
            try
            {
                projectDTE = reference.SourceProject;
                return RegisterReference(projectReference, project, projectDTE);
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref projectDTE);
            }
        }
        #endregion
        #region FindHierarchy
        /// <summary>
        /// Maps an add-in project name to the IDE's IVsHierarchy using the SVsSolution service and
        /// the project's FileName as its unique name. Returns null if the package service, its
        /// provider, the solution service, the open solution, the project or its FileName is
        /// missing.
        /// </summary>
        public object GetHierarchy(string projectName)
        {
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

            if (packageService != null)
            {
                if (packageService.ServiceProvider != null)
                {
                    IVsSolution solution = packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution)) as Microsoft.VisualStudio.Shell.Interop.IVsSolution;
                    if (solution != null)
                    {
                        if (CurrentOpenSolution != null)
                        {
                            IProject project = CurrentOpenSolution.GetProjectByProjectName(projectName);
                            if (project != null)
                            {
                                if (project.FileName != null)
                                {
                                    IVsHierarchy hierarchy = null;
                                    int hr = solution.GetProjectOfUniqueName(project.FileName, out hierarchy);

                                    return hierarchy;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
        #endregion
        #region Project references
        /// <summary>
        /// Project references go into ReferencedProjects keyed by the IDE project's Name, and a
        /// name already present keeps its existing entry. Other references are appended to
        /// ReferencedAssemblies without a duplicate check. The given reference is returned in both
        /// cases.
        /// </summary>
        private static IProjectReference RegisterReference(IProjectReference projectReference, IProject project, EnvDTE.Project projectDTE)
        {
            if (projectReference.ReferenceType == ReferenceType.Project)
            {
                if (project != null)
                {
                    ProjectReferenceDictionary projectReferences = project.ReferencedProjects;
                    if (projectReferences != null)
                    {
                        if (projectReferences.Contains(projectDTE.Name) == false)
                        {
                            projectReferences.Add(projectDTE.Name, projectReference);
                        }
                    }
                }
            }
            else
            {
                if (project != null)
                {
                    ProjectReferencesArray assemblyReferences = project.ReferencedAssemblies;
                    if (assemblyReferences != null)
                    {
                        assemblyReferences.Add(projectReference);
                    }
                }
            }
            return projectReference;
        }

        /// <summary>
        /// Find project by file name
        /// </summary>
        /// <param name="projectFilePath"></param>
        /// <returns></returns>
        public static EnvDTE.Project FindProjectByFileName(string projectFilePath)
        {
            // Walks the IDE solution's top-level projects and returns the first whose project file
            // name, from the ambience service, equals projectFilePath ignoring case. Solution
            // folders are searched recursively through GetProjectByFilePath. Returns null when the
            // service, its application object or the solution is missing, or when nothing matches.
            // The solution object is released in finally.
            IAmbienceAddInService svcAmbience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            if (svcAmbience != null)
            {
                if (svcAmbience.ApplicationObject != null)
                {
                    EnvDTE.Solution sln = null;
                    EnvDTE.Project returnProject = null;

                    try
                    {
                        sln = svcAmbience.ApplicationObject.Solution;
                        if (sln != null)
                        {
                            EnvDTE.Projects projects = sln.Projects;
                            int projectsCount = 0;
                            try
                            {
                                // Count may throw. A failure leaves the count at 0, and the walk
                                // is skipped.
                                projectsCount = projects.Count;
                            }
                            catch (Exception)
                            {
                            }

                            if (projects != null && projectsCount > 0)
                            {
                                IEnumerator enumerator = null;
                                try
                                {
                                    // Only a NullReferenceException is swallowed here. Any other
                                    // exception from GetEnumerator leaves the method after the
                                    // finally has released the solution.
                                    enumerator = projects.GetEnumerator();
                                }
                                catch (System.NullReferenceException)
                                {
                                }
                                if (enumerator != null)
                                {
                                    try
                                    {
                                        while (enumerator.MoveNext())
                                        {
                                            EnvDTE.Project p = enumerator.Current as EnvDTE.Project;
                                            if (p != null)
                                            {
                                                string uniqueName = string.Empty;
                                                try
                                                {
                                                    // The variable holds the project's Kind. A failed
                                                    // read leaves the empty string, which does not equal
                                                    // SolutionFolderKind, so the project is then tested
                                                    // by file name.
                                                    uniqueName = p.Kind;
                                                }
                                                catch (Exception)
                                                {
                                                }
                                                if (uniqueName.Equals(SolutionFolderKind))
                                                {
                                                    EnvDTE.Project iProject = GetProjectByFilePath(p, projectFilePath);
                                                    // A match inside a folder returns at once. A miss
                                                    // continues with the next top-level project.
                                                    if (iProject != null) return iProject;
                                                }
                                                else
                                                {
                                                    string fileName = svcAmbience.GetIDEProjectFileName(p);
                                                    if (fileName != null)
                                                    {
                                                        if (String.Compare(fileName, projectFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                                                        {
                                                            returnProject = p;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception during enumeration is reported and ends the
                                        // walk. Because returnProject is set only just before the
                                        // break, the method then returns null.
                                        IHandledExceptionService svcHandledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                        svcHandledException.HandledExceptionHandler(ex);
                                    }
                                }
                            }
                        }

                        return returnProject;
                    }
                    finally
                    {
                        // Releasing sln in finally covers every return inside the try, including
                        // the early return from a solution folder.
                        MemoryUtil.ReleaseComObject(ref sln);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Find project by unique name
        /// </summary>
        /// <param name="uniqueName"></param>
        /// <returns></returns>
        public static EnvDTE.Project FindProjectByUniqueName(string uniqueName)
        {
            // Same walk as FindProjectByFileName, but compares each project's UniqueName with
            // uniqueName ignoring case, instead of asking the ambience service for a file name.
            IAmbienceAddInService svcAmbience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            if (svcAmbience != null)
            {
                if (svcAmbience.ApplicationObject != null)
                {
                    EnvDTE.Solution sln = null;
                    EnvDTE.Project returnProject = null;

                    try
                    {
                        sln = svcAmbience.ApplicationObject.Solution;
                        if (sln != null)
                        {
                            EnvDTE.Projects projects = sln.Projects;
                            int projectsCount = 0;
                            try
                            {
                                projectsCount = projects.Count;
                            }
                            catch (Exception)
                            {
                            }

                            if (projects != null && projectsCount > 0)
                            {
                                IEnumerator enumerator = null;
                                try
                                {
                                    enumerator = projects.GetEnumerator();
                                }
                                catch (System.NullReferenceException)
                                {
                                }
                                if (enumerator != null)
                                {
                                    try
                                    {
                                        while (enumerator.MoveNext())
                                        {
                                            EnvDTE.Project p = enumerator.Current as EnvDTE.Project;
                                            if (p != null)
                                            {
                                                string kind = string.Empty;
                                                try
                                                {
                                                    kind = p.Kind;
                                                }
                                                catch (Exception)
                                                {
                                                }
                                                if (kind.Equals(SolutionFolderKind))
                                                {
                                                    EnvDTE.Project iProject = GetProjectByUniqueName(p, uniqueName);
                                                    if (iProject != null) return iProject;
                                                }
                                                else
                                                {
                                                    // UniqueName is read outside a try of its own, so a
                                                    // throw here reaches the enumeration handler below
                                                    // and ends the search.
                                                    string iUniqueName = p.UniqueName;
                                                    if (iUniqueName != null)
                                                    {
                                                        if (String.Compare(iUniqueName, uniqueName, StringComparison.OrdinalIgnoreCase) == 0)
                                                        {
                                                            returnProject = p;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        IHandledExceptionService svcHandledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                        svcHandledException.HandledExceptionHandler(ex);
                                    }
                                }
                            }
                        }

                        return returnProject;
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject(ref sln);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searches a solution folder's items, indexed from 1, for a sub-project with the given
        /// UniqueName. It descends into nested solution folders depth-first and returns the first
        /// match.
        /// </summary>
        private static EnvDTE.Project GetProjectByUniqueName(EnvDTE.Project project, string uniqueName)
        {
            EnvDTE.ProjectItems projectItems = project.ProjectItems;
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

                // Item indices start at 1, so with a count of 3 the loop reads Item(1), Item(2)
                // and Item(3). A failed Count read leaves 0, and no items are read.
                for (int i = 1; i <= count; i++)
                {
                    try
                    {
                        EnvDTE.ProjectItem item = null;
                        try
                        {
                            item = projectItems.Item(i);
                        }
                        catch (Exception ex)
                        {
                            // A failed Item read is logged, and item stays null, so that index is
                            // skipped.
                            UnhandledExceptionManager.LogExceptionHandler("FindProjectByUniqueName->Item: ", ex);
                        }

                        if (item != null)
                        {
                            EnvDTE.Project subProject = null;
                            try
                            {
                                subProject = item.SubProject;
                            }
                            catch (Exception ex)
                            {
                                UnhandledExceptionManager.LogExceptionHandler("FindProjectByUniqueName->SubProject: ", ex);
                            }

                            if (subProject != null)
                            {
                                string kind = string.Empty;
                                try
                                {
                                    kind = subProject.Kind;
                                }
                                catch (Exception)
                                {
                                }
                                if (kind.Equals(SolutionFolderKind))
                                {
                                    EnvDTE.Project p = GetProjectByUniqueName(subProject, uniqueName);
                                    if (p != null) return p;
                                }
                                else
                                {
                                    // A sub-project is compared only while the ambience service
                                    // and its application object are available. Otherwise that
                                    // item is passed over.
                                    IAmbienceAddInService svcAmbience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                                    if (svcAmbience != null)
                                    {
                                        if (svcAmbience.ApplicationObject != null)
                                        {
                                            string iUniqueName = subProject.UniqueName;
                                            if (iUniqueName != null)
                                            {
                                                if (String.Compare(iUniqueName, uniqueName, StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    return subProject;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure for one item is logged, and the loop moves to the next
                        // index, so one bad item does not stop the search.
                        IHandledExceptionService svcHandledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        svcHandledException.LogExceptionHandler(ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same folder walk as GetProjectByUniqueName, but matching on the ambience service's
        /// project file name, ignoring case, instead of UniqueName.
        /// </summary>
        private static EnvDTE.Project GetProjectByFilePath(EnvDTE.Project project, string projectFilePath)
        {
            EnvDTE.ProjectItems projectItems = project.ProjectItems;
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

                for (int i = 1; i <= count; i++)
                {
                    try
                    {
                        EnvDTE.ProjectItem item = null;
                        try
                        {
                            item = projectItems.Item(i);
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler("FindProjectByFileName->Item: ", ex);
                        }

                        if (item != null)
                        {
                            EnvDTE.Project subProject = null;
                            try
                            {
                                subProject = item.SubProject;
                            }
                            catch (Exception ex)
                            {
                                UnhandledExceptionManager.LogExceptionHandler("FindProjectByFileName->SubProject: ", ex);
                            }

                            if (subProject != null)
                            {
                                string kind = string.Empty;
                                try
                                {
                                    kind = subProject.Kind;
                                }
                                catch (Exception)
                                {
                                }
                                if (kind.Equals(SolutionFolderKind))
                                {
                                    EnvDTE.Project p = GetProjectByFilePath(subProject, projectFilePath);
                                    if (p != null) return p;
                                }
                                else
                                {
                                    IAmbienceAddInService svcAmbience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                                    if (svcAmbience != null)
                                    {
                                        if (svcAmbience.ApplicationObject != null)
                                        {
                                            // The project file name from the ambience service is
                                            // compared with projectFilePath ignoring case, so
                                            // 'C:\A\App.csproj' matches 'c:\a\app.CSPROJ'.
                                            string fileName = svcAmbience.GetIDEProjectFileName(subProject);
                                            if (fileName != null)
                                            {
                                                if (String.Compare(fileName, projectFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    return subProject;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService svcHandledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        svcHandledException.LogExceptionHandler(ex);
                    }
                }
            }

            return null;
        }
        #endregion
        #region Create project types
        /// <summary>
        /// Chooses the project adapter class from the project file's extension, for models built
        /// without IDE objects. Extensions not in the table fall through to the directory test at
        /// the end.
        /// </summary>
        internal static IProject CreateProject(ISolution solution, string name, string projectFile, bool isOpenedFromIDE)
        {
            #region Return correct IProject type
            // File Types
            string ext = Path.GetExtension(projectFile.ToLower()).ToLower();
            if (ext != null)
            {
                // The shared static table is filled by the first call that reaches this point and
                // is reused afterwards. The capacity of 6 matches its six entries.
                if (extensions == null)
                {
                    extensions = new Dictionary<string, int>(6, StringComparer.OrdinalIgnoreCase);
                    extensions.Add(TalreLio.Core.Services.ProjectService.CsprojFileExtension, CSharp);
                    extensions.Add(TalreLio.Core.Services.ProjectService.VbprojFileExtension, VBasic);
                    extensions.Add(TalreLio.Core.Services.ProjectService.VcxprojFileExtension, VPlusPlus);
                    extensions.Add(TalreLio.Core.Services.ProjectService.VcprojFileExtension, VCplusplus);
                    extensions.Add(".XPROJ", AspNetvNext5);
                    extensions.Add(".KPROJ", AspNet5);
                }

                if (extensions.ContainsKey(ext))
                {
                    // Maps the extension to a code. For example, '.vcxproj' gives VPlusPlus and
                    // '.vcproj' gives VCplusplus, and both build a VCProjectAdapter; '.xproj' and
                    // '.kproj' both build a WebProjectAdapter.
                    switch (extensions[ext])
                    {
                        case CSharp:
                            if (isOpenedFromIDE)
                            {
                                return new CSharpProjectAdapter(solution, name);
                            }
                            else
                            {
                                return new CSharpProjectAdapter(solution, name);
                            }
                        case VBasic:
                            if (isOpenedFromIDE)
                            {
                                return new VBProjectAdapter(solution, name);
                            }
                            else
                            {
                                return new VBProjectAdapter(solution, name);
                            }
                        case VPlusPlus:
                        case VCplusplus:
                            return new VCProjectAdapter(solution, name);
                        case AspNetvNext5:
                        case AspNet5:
                            return new WebProjectAdapter(solution, name);
                    }
                }
            }

            // Reached for any extension not in the table, including none. A path that is an
            // existing directory yields WebSiteAdapter, and anything else yields
            // UnknownProjectAdapter.
            if (Directory.Exists(projectFile))
            {
                return new WebSiteAdapter(solution, name);
            }
            else
            {
                return new UnknownProjectAdapter(solution, name);
            }
            #endregion
        }

        /// <summary>
        /// Chooses the add-in project class for an IDE project from the project type GUID its
        /// hierarchy reports. The hierarchy is found by UniqueName, or by FullName if reading
        /// UniqueName throws. A hierarchy that is an IVsProject is matched against the GUID arrays.
        /// One that is not, but is in the deferred state, is classified by file extension and
        /// flagged IsInDeferredState. Anything else returns null.
        /// </summary>
        internal static IProject CreateProject(ISolution solution, string name, EnvDTE.Project project, bool isOpenedFromIDE)
        {
            // GUID strings are written in lower case because the hierarchy's value is lower-cased
            // before Array.IndexOf, which compares exactly. New entries must use the same case and
            // format.
            string[] guids = new string[] {
                "fae04ec0-301f-11d3-bf4b-00c04f79efbc",
                "20d4826a-c6fa-45db-90f4-c717570b9f32",
                "4d628b5b-2fbc-4aa6-8c16-197242aeb884",
                "14822709-b5a1-4724-98ca-57a101d1b079",
                "593b0543-81f6-4436-ba1e-4747859caae2"
            };
            string[] wsaguids = new string[] {
                "f184b08f-c81c-45f6-a57f-5abd9991f28f",
                "cb4ce8c6-1bdb-4dc7-a4d3-65a1999772f8",
                "68b1623d-7fb9-47d8-8664-7ecea3297d4f",
                "d59be175-2ed0-4c54-be3d-cdaa9f3214c8",
                "ec05e597-79d4-47f3-ada0-324c4f7c7484"
            };
            string[] vcguids = new string[]
            {
                "8bc9ceb8-8b4a-11d0-8d11-00a0c91bc942"
            };
            string[] webguids = new string[] {
                "e24c65dc-7377-472b-9aba-bc803b73c61a",
                "349c5851-65df-11da-9384-00065b846f21",
            };
            string[] webvNext5 = new string[] {
                "8bb2217d-0f2d-49d1-97bc-3654ed321f3b"
            };
            string[] sqldbProject = new string[]
            {
                "00d1a9c2-b5f0-4af3-8072-f6c62b433612"
            };

            IHandledExceptionService svcHandledException = (IHandledExceptionService)
                ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            // Logs the project name, or 'null', together with the current root path before any
            // lookup.
            svcHandledException.LogHandler("Loading project: " + (name == null ? "null" : name) +
                " (" + FileUtilityService.RootPath + ")");

            if (project == null)
            {
                svcHandledException.LogHandler("ProjectService->CreateProject project == null");
            }

            string projUnqName = string.Empty;
            // If UniqueName throws, the exception is logged, and FullName is used for the
            // hierarchy lookup instead.
            try
            {
                projUnqName = project.UniqueName;
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("UniqueName: ", ex);
                projUnqName = project.FullName;
            }

            // A null hierarchy is logged, and the method then returns null because neither branch
            // below runs.
            IVsHierarchy projectHierarchy = NativeMethods.GetProjectHierarchy(projUnqName);
            if (projectHierarchy == null)
            {
                svcHandledException.LogHandler("ProjectService->CreateProject projectHierarchy == null," +
                    " project.UniqueName == " + projUnqName);
            }

            if (projectHierarchy != null)
            {
                IVsProject projV = projectHierarchy as IVsProject;
                if (projV != null)
                {
                    // This literal is the same value as HierarchyRootItemId.
                    string projectTypeGuid = NativeMethods.GetHierarchyGuidProperty(projectHierarchy,
                        4294967294u, __VSHPROPID.VSHPROPID_TypeGuid);
                    if (projectTypeGuid != null)
                    {
                        if (projectTypeGuid.Length > 0)
                        {
                            // Lower-casing first makes the exact Array.IndexOf tests behave
                            // case-insensitively against these lower-case tables.
                            projectTypeGuid = projectTypeGuid.ToLower();
                            // The tables are tested in order, for CSharpAddInProject,
                            // VBAddInProject, VCAddInProject, Web20AddInProject,
                            // WebvNextASPNET5AddInProject and DatabaseAddInProject. The first
                            // table that holds the GUID decides the class.
                            if (Array.IndexOf(guids, projectTypeGuid) >= 0)
                            {
                                return new TalreLio.Core.LanguageBinding.CSharpAddInProject(solution, name);
                            }
                            else if (Array.IndexOf(wsaguids, projectTypeGuid) >= 0)
                            {
                                return new TalreLio.Core.LanguageBinding.VBAddInProject(solution, name);
                            }
                            else if (Array.IndexOf(vcguids, projectTypeGuid) >= 0)
                            {
                                return new TalreLio.Core.LanguageBinding.VCAddInProject(solution, name);
                            }
                            else if (Array.IndexOf(webguids, projectTypeGuid) >= 0)
                            {
                                return new TalreLio.Core.LanguageBinding.Web20AddInProject(solution, name, project);
                            }
                            else if (Array.IndexOf(webvNext5, projectTypeGuid) >= 0)
                            {
                                return new TalreLio.Core.LanguageBinding.WebvNextASPNET5AddInProject(solution, name, project);
                            }
                            else if (Array.IndexOf(sqldbProject, projectTypeGuid) >= 0)
                            {
                                return new TalreLio.Core.LanguageBinding.DatabaseAddInProject(solution, name, project);
                            }

                            // A non-empty GUID found in no table is logged and falls back to
                            // MiscFilesProjectAddIn. A null or empty GUID instead falls through to
                            // the final return of null.
                            UnhandledExceptionManager.LogHandler("Created UnknownAddInProject with project type GUID: " + projectTypeGuid);
                            return new MiscFilesProjectAddIn(solution, name);
                        }
                    }
                }
                else
                {
                    // Only hierarchies that are not IVsProject reach this check. If LSLUtility
                    // reports them as not deferred, the method returns null.
                    if (LSLUtility.IsInDeferredState(projectHierarchy))
                    {
                        UnhandledExceptionManager.LogHandler("Created DeferredState project");

                        IProject returnProject = null;
                        // File Types
                        string ext = Path.GetExtension(projUnqName.ToLower()).ToLower();
                        if (ext != null)
                        {
                            // A separate table, built on first use, adds '.sqlproj' to the six
                            // extensions of the adapter table. The capacity of 7 matches its
                            // entries.
                            if (deferredExtensions == null)
                            {
                                deferredExtensions = new Dictionary<string, int>(7, StringComparer.OrdinalIgnoreCase);
                                deferredExtensions.Add(TalreLio.Core.Services.ProjectService.CsprojFileExtension, CSharp);
                                deferredExtensions.Add(TalreLio.Core.Services.ProjectService.VbprojFileExtension, VBasic);
                                deferredExtensions.Add(TalreLio.Core.Services.ProjectService.VcxprojFileExtension, VPlusPlus);
                                deferredExtensions.Add(TalreLio.Core.Services.ProjectService.VcprojFileExtension, VCplusplus);
                                deferredExtensions.Add(".XPROJ", AspNetvNext5);
                                deferredExtensions.Add(".KPROJ", AspNet5);
                                deferredExtensions.Add(".SQLPROJ", SqlDBProject);
                            }

                            if (deferredExtensions.ContainsKey(ext))
                            {
                                switch (deferredExtensions[ext])
                                {
                                    case CSharp:
                                        returnProject = new TalreLio.Core.LanguageBinding.CSharpAddInProject(solution, name);
                                        break;
                                    case VBasic:
                                        returnProject = new TalreLio.Core.LanguageBinding.VBAddInProject(solution, name);
                                        break;
                                    case VPlusPlus:
                                    case VCplusplus:
                                        returnProject = new TalreLio.Core.LanguageBinding.VCAddInProject(solution, name);
                                        break;
                                    case AspNetvNext5:
                                    case AspNet5:
                                        returnProject = new TalreLio.Core.LanguageBinding.WebvNextASPNET5AddInProject(solution, name, project);
                                        break;
                                    case SqlDBProject:
                                        returnProject = new TalreLio.Core.LanguageBinding.DatabaseAddInProject(solution, name, project);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }

                        // Without an extension match, an existing directory path becomes a
                        // Web20AddInProject and anything else becomes a MiscFilesProjectAddIn, so
                        // this deferred path does not return null.
                        if (returnProject == null)
                        {
                            if (Directory.Exists(projUnqName))
                            {
                                returnProject = new TalreLio.Core.LanguageBinding.Web20AddInProject(solution, name, project);
                            }
                            else
                            {
                                returnProject = new MiscFilesProjectAddIn(solution, name);
                            }
                        }

                        // Every project built on this deferred path is flagged, whichever class
                        // was chosen.
                        returnProject.IsInDeferredState = true;
                        return returnProject;
                    }
                }
            }

            return null;
        }
        #endregion
        /// <summary>
        /// Nothing is set up here; the extension tables are filled in the constructor.
        /// </summary>
        public override void InitializeService()
        {
        }

        /// <summary>
        /// Clear runs first and detaches the event handlers, so the CloseSolution that follows
        /// raises SolutionClosed to no subscribers.
        /// </summary>
        public override void UnloadService()
        {
            Clear();
            CloseSolution();
        }
        #region Private methods
        /// <summary>
        /// Codes used only as values in the static extension tables. Both CreateProject overloads
        /// switch on them.
        /// </summary>
        const int CSharp = 0;
        const int VBasic = 1;
        const int VPlusPlus = 2;
        const int VCplusplus = 3;
        const int AspNetvNext5 = 4;
        const int AspNet5 = 5;
        const int SqlDBProject = 6;
        /// <summary>
        /// Static caches shared by all instances and built on first use by the CreateProject
        /// overloads. They stay null until then.
        /// </summary>
        static Dictionary<string, int> extensions = null;
        static Dictionary<string, int> deferredExtensions = null;
        /// <summary>
        /// Opens a single document that has no real project. A new SolutionAddIn is created and
        /// given the document's IDE project, and takes that project's name. If project is null, or
        /// OpenDocumentProject returns null, the solution is closed. Otherwise SolutionOpened is
        /// raised and the status bar shows 'Ready'.
        /// </summary>
        private void OpenMiscellaneousFile(EnvDTE.Document document, EnvDTE.Project project)
        {
            IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
            statusBar.Message = "Opening files...";

            IProject firstProject = null;
            if (project != null)
            {
                _openSolutionFileName = project.Name;
                _openSolution = new TalreLio.Core.Project.SolutionAddIn();
                firstProject = ((TalreLio.Core.Project.SolutionAddIn)_openSolution).OpenDocumentProject(document, project);
            }

            if (firstProject == null)
            {
                CloseSolution();
            }
            else
            {
                _openSolution.Name = _openSolutionFileName;
                OnSolutionOpened(new SolutionEventArgs(_openSolution));

                statusBar.Message = "Ready";
            }
        }

        /// <summary>
        /// Queues parsing of the whole open solution on the thread service, for C#, Visual Basic
        /// and C++ together, with the languages combined as flags.
        /// </summary>
        private void InternalParseSolution()
        {
            IThreadService threadService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
            threadService.RunSolutionLoadThread(_openSolution, TalreLio.CodeObjectModel.Reflection.Languages.CSharp | TalreLio.CodeObjectModel.Reflection.Languages.VisualBasic | TalreLio.CodeObjectModel.Reflection.Languages.Cpp);
        }

        /// <summary>
        /// Terminates every thread the thread service runs. This is skipped when that service is
        /// not registered.
        /// </summary>
        private void InternalTerminateThreads()
        {
            IThreadService threadService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));

            if (threadService != null)
            {
                threadService.TerminateAllThreads();
            }
        }

        /// <summary>
        /// Asks each project reference of each project to update itself after all projects exist.
        /// OpenSolutionFromFileName calls it between building the model and raising SolutionOpened.
        /// </summary>
        private void LoadProjectReferences()
        {
            if (_openSolution != null)
            {
                ProjectListDictionary projects = _openSolution.Projects;
                {
                    int projectCount = projects.Count;
                    for (int j = 0; j < projectCount; j++)
                    {
                        IProject project = projects[j];
                        foreach (IProjectReference reference in project.ReferencedProjects.Values)
                        {
                            reference.UpdateProjectReference();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a ProjectSolution from a solution file and points the root path at the file's
        /// directory. A missing file returns early and leaves _openSolution as it was.
        /// </summary>
        private void InternalOpenSolution(string fileName, string projConfigName)
        {
            if (FileUtilityService.IsExistingFile(fileName) == false)
            {
                return;
            }

            _openSolutionFileName = fileName;
            // FileUtilityService.RootPath is static state that other code reads, for example the
            // log line in the IDE-based CreateProject.
            FileUtilityService.RootPath = Path.GetDirectoryName(fileName);

            _openSolution = new ProjectSolution(_openSolutionFileName, projConfigName);
            _openSolution.Location = _openSolutionFileName;
        }

        /// <summary>
        /// Wraps an IDE solution in a SolutionAddIn. RootPath changes only when the solution's file
        /// exists. Location takes _openSolutionFileName, which OpenSolution sets only for an
        /// existing file.
        /// </summary>
        private void InternalOpenSolution(EnvDTE.Solution solution)
        {
            if (solution == null)
            {
                return;
            }

            string solutionFileName = solution.FileName;
            if (solutionFileName != null)
            {
                if (solutionFileName.Length > 0)
                {
                    if (File.Exists(solutionFileName))
                    {
                        FileUtilityService.RootPath = Path.GetDirectoryName(solution.FileName);
                    }
                }
            }

            _openSolution = new TalreLio.Core.Project.SolutionAddIn(solution);
            _openSolution.Location = _openSolutionFileName;
        }

        /// <summary>
        /// Get all projects importing the shared project given in <paramref name="hierarchy"/>.
        /// </summary>
        public static IEnumerable<EnvDTE.Project> EnumImportingProjects(IVsHierarchy hierarchy)
        {
            // Lazily yields the IDE projects that import a shared project. It reads a property
            // from the shared project's hierarchy, calls its EnumImportingProjects and then
            // GetEnumerator by reflection, and maps each importing hierarchy to its EnvDTE.Project
            // through VSHPROPID_ExtObject. A failed step ends the sequence early or skips that
            // entry, and the reflection calls throw nothing to the caller.
            object hierarchyObject;
            int hr = hierarchy.GetProperty(HierarchyRootItemId, SharedAssetsProjectPropertyId, out hierarchyObject);
            if (hr != 0 || hierarchyObject == null)
            {
                yield break;
            }

            // C# forbids yield inside a try that has a catch, so the reflected objects are fetched
            // inside try blocks first and the yielding happens afterwards.
            object importingProjects = null;
            try
            {
                System.Type itype = hierarchyObject.GetType();
                if (itype != null)
                {
                    // Explicit interface implementations are private methods whose names carry the
                    // full interface name. That is why NonPublic is used together with the
                    // qualified member name.
                    importingProjects = itype.InvokeMember(
                        "Microsoft.VisualStudio.Shell.Interop.IVsSharedAssetsProject.EnumImportingProjects",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod,
                        null, hierarchyObject, null);
                }
            }
            catch (Exception)
            {
            }

            if (importingProjects == null)
            {
                yield break;
            }

            IEnumerator enumerator = null;
            try
            {
                System.Type itype = importingProjects.GetType();
                if (itype != null)
                {
                    enumerator = itype.InvokeMember(
                        "Microsoft.VisualStudio.Shell.Interop.IVsEnumHierarchies.GetEnumerator",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod,
                        null, importingProjects, null) as IEnumerator;
                }
            }
            catch (Exception)
            {
            }

            if (enumerator == null)
            {
                yield break;
            }

            // Because this is an iterator, the loop runs only as the caller enumerates, one
            // importing hierarchy at a time.
            while (enumerator.MoveNext())
            {
                IVsHierarchy importingProjectHierarchy = enumerator.Current as IVsHierarchy;
                if (importingProjectHierarchy == null)
                {
                    continue;
                }

                // hierarchyObject is reused to receive each importing project's automation object.
                // Entries that fail or are null are skipped.
                hr = importingProjectHierarchy.GetProperty(HierarchyRootItemId,
                    (int)__VSHPROPID.VSHPROPID_ExtObject, out hierarchyObject);
                if (hr != 0 || hierarchyObject == null)
                {
                    continue;
                }

                EnvDTE.Project importingProject = hierarchyObject as EnvDTE.Project;
                if (importingProject != null)
                {
                    yield return importingProject;
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Both events can be cleared together by Clear, which drops every subscriber.
        /// </summary>
        public event SolutionEventHandler SolutionOpened;
        public event SolutionEventHandler SolutionClosed;

        /// <summary>
        /// Project files are filtered by patterns only when at least one handler is attached and a
        /// solution is present, and after the handlers have run. With no subscribers, neither the
        /// event nor the filtering happens.
        /// </summary>
        protected virtual void OnSolutionOpened(SolutionEventArgs e)
        {
            if (SolutionOpened != null)
            {
                SolutionOpened(this, e);

                if (_openSolution != null)
                {
                    _openSolution.FilterProjectFilesByPatterns();
                }
            }
        }

        /// <summary>
        /// Raises SolutionClosed only when it has subscribers. CloseSolution calls this before the
        /// solution is cleared.
        /// </summary>
        protected virtual void OnSolutionClosed(SolutionEventArgs e)
        {
            if (SolutionClosed != null)
            {
                SolutionClosed(this, e);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Drops the references to the solution without clearing it or raising SolutionClosed.
        /// CloseSolution is the method that does both.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _openSolution = null;
                _openSolutionFileName = null;
                // GC.SuppressFinalize is called only on the disposing path, after both fields are
                // set to null.
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
