/*
 * Keeps the add-in's model of the solution open in the IDE in step with the IDE itself. A solution
 * is opened either from the live DTE automation objects or from a .sln or project file on disk,
 * the resulting ISolution is held in _openSolution, and SolutionOpened and SolutionClosed are
 * raised around that state. Item, rename and reference events from the IDE arrive here, are mapped
 * to the matching AbstractProjectAddIn through the IDE project file name, and are applied to its
 * file and reference lists. Static helpers walk the DTE project tree, descending into solution
 * folders, to find a Project, and choose the concrete project class from the hierarchy's type GUID
 * or from the file extension. CloseSolution stops the thread service's threads and raises
 * SolutionClosed before the solution is cleared, and the Open methods close any earlier solution
 * before building a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VsWebSite;
using VSLangProj;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using Constants = TalreLio.Core.Constants;
using EnumLanguages = TalreLio.CodeObjectModel.Reflection.Languages;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.LanguageBinding;
using TalreLio.Core.Project;
using TalreLio.Core.Wrappers;
using TalreLio.Core.Win32;

using TalreLio.Core.Utils;

namespace TalreLio.Core.Services
{
    using Project = EnvDTE.Project;
    using Solution = EnvDTE.Solution;

    /// <summary>
    /// This is a service class that manages all interactions between the ParserService class (and all other supported
    /// add-in files) and the current open project in the IDE. If a document is being parsed that belongs to a project
    /// being managed by this service then this class wraps this document up in an AddInProject object that can be used
    /// to inspect the document in further parsing and code generation.
    /// </summary>
    [Serializable]
    public class ProjectService : AbstractService, IProjectService, IDisposable
    {
        /// <summary>
        /// Extensions are written upper-case because OpenSolution, OpenSolutionFromFileName and
        /// CreateProject upper-case the path before taking its extension and then compare ordinally
        /// or with Equals; IsSupportedProject ignores case instead. For example "app.csproj"
        /// upper-cases to ".CSPROJ" and matches.
        /// </summary>
        private const string SOLUTION_EXTENSION = ".SLN";
        private const string CSPROJ_EXTENSION = ".CSPROJ";
        private const string VBPROJ_EXTENSION = ".VBPROJ";
        private const string VCPROJ_EXTENSION = ".VCPROJ";
        private const string VCXPROJ_EXTENSION = ".VCXPROJ";
        /// <summary>
        /// Message of the FileNotFoundException that OpenSolutionFromFileName throws when the given
        /// path does not exist on disk.
        /// </summary>
        private const string SWB_EXCEPTION_MESSAGE = "The Project or Solution file not found.";

        /// <summary>
        /// Item id of the hierarchy root, 0xFFFFFFFE, which is -2 read as an unsigned value; the
        /// GetGuidProperty and GetProperty calls below pass it to ask the root node for
        /// project-wide values.
        /// </summary>
        private const uint VSITEMID_ROOT = 4294967294u;
        /// <summary>
        /// Hierarchy property id read at the root in EnumImportingProjects; a non-null value
        /// returned for it is used as the object that enumerates the importing projects.
        /// </summary>
        private const int SharedAssetsProjectPropertyId = -2153;

        /// <summary>
        /// The solution model that every lookup in this class works against, and null while nothing
        /// is open. The Open methods replace it with a new object, and CloseSolution clears it and
        /// then sets it to null.
        /// </summary>
        protected ISolution _openSolution = null;
        /// <summary>
        /// Holds the path of the opened solution or project file, set only when that file exists,
        /// or the DTE project name for solutions built around one document. OpenSln for a DTE
        /// solution uses it as the Location.
        /// </summary>
        private string _openSolutionFileName = null;

        /// <summary>
        /// Extension sets used only as key lookups, with empty strings as values. The
        /// OrdinalIgnoreCase comparer lets ".cs" or ".Cs" match the ".CS" key, so callers need not
        /// change the case of a path first.
        /// </summary>
        private Hashtable _supportedExtensions = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private Hashtable _aspnetSupportedExtensions = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private Hashtable _javascriptSupportedExtensions = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private Hashtable _typescriptSupportedExtensions = new Hashtable(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProjectService()
        {
            // Hashtable.Add throws on a key that is already present, so each extension may be
            // added to a given set once. C#, VB, XAML and C/C++ sources go to the general set, and
            // the other languages get their own sets.
            _supportedExtensions.Add(".CS", "");
            _supportedExtensions.Add(".VB", "");

            _aspnetSupportedExtensions.Add(".ASAX", "");
            _aspnetSupportedExtensions.Add(".ASHX", "");
            _aspnetSupportedExtensions.Add(".ASPX", "");
            _aspnetSupportedExtensions.Add(".ASMX", "");
            _aspnetSupportedExtensions.Add(".ASCX", "");
            _aspnetSupportedExtensions.Add(".MASTER", "");
            _supportedExtensions.Add(".XAML", "");

            _supportedExtensions.Add(".CPP", "");
            _supportedExtensions.Add(".HPP", "");
            _supportedExtensions.Add(".C", "");
            _supportedExtensions.Add(".H", "");

            // Plain HTML pages, classic .ASP pages and .CSHTML views are grouped with .JS here,
            // not in the ASP.NET set, so they are reported through JavascriptSupportedExtensions.
            _javascriptSupportedExtensions.Add(".JS", "");
            _javascriptSupportedExtensions.Add(".ASP", "");
            _javascriptSupportedExtensions.Add(".HTM", "");
            _javascriptSupportedExtensions.Add(".HTML", "");
            _javascriptSupportedExtensions.Add(".CSHTML", "");

            _typescriptSupportedExtensions.Add(".TS", "");
        }

        #region IProjectService Members
        #region Properties

        /// <summary>
        /// Indicates whether currently is a project open in the IDE.
        /// </summary>
        public virtual bool HasProjects
        {
            get
            {
                // Both the solution and its project list are checked, so an open solution with no
                // project list reports false instead of throwing; a list with zero projects also
                // reports false.
                if (CurrentOpenSolution != null && CurrentOpenSolution.Projects != null)
                {
                    return CurrentOpenSolution.Projects.Count > 0;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the AspNet supported extensions.
        /// </summary>
        public Hashtable AspNetSupportedExtensions
        {
            // Returns the live table, not a copy, so a caller that adds or removes keys also
            // changes what IsSupportedProjectFile accepts. The JavaScript and TypeScript
            // properties below behave the same way.
            get
            {
                return _aspnetSupportedExtensions;
            }
        }

        /// <summary>
        /// Gets the Javascript supported extensions.
        /// </summary>
        public Hashtable JavascriptSupportedExtensions
        {
            get
            {
                return _javascriptSupportedExtensions;
            }
        }

        /// <summary>
        /// Gets the TypeScript supported extensions.
        /// </summary>
        public Hashtable TypeScriptSupportedExtensions
        {
            get
            {
                return _typescriptSupportedExtensions;
            }
        }

        /// <summary>
        /// Gets or sets an object that represents the currently open solution.
        /// </summary>
        public virtual ISolution CurrentOpenSolution
        {
            get
            {
                return _openSolution;
            }
            // Assigning here neither closes the previous solution nor raises SolutionOpened or
            // SolutionClosed; CloseSolution uses this setter to drop the reference after the
            // solution has been cleared.
            set
            {
                _openSolution = value;
            }
        }
        #endregion

        /// <summary>
        /// Diagnostic helper that writes one log line per file returned by GetAllProjectFiles,
        /// giving the file's full name and its project's name, or an empty string when the file has
        /// no project.
        /// </summary>
        public void DumpSolutionProjectFiles()
        {
            if (CurrentOpenSolution != null)
            {
                ProjectFileListDictionary prjFiles = CurrentOpenSolution.GetAllProjectFiles();

                for (int i = 0; i < prjFiles.Count; i++)
                {
                    UnhandledExceptionManager.LogHandler("ProjectFile: " + prjFiles[i].FullName + ", project: "
                       + (prjFiles[i].Project == null ? "" : prjFiles[i].Project.Name));
                }
            }
            else
            {
                UnhandledExceptionManager.LogHandler("DumpSolutionProjectFiles: solution is NULL");
            }
        }

        /// <summary>
        /// Looks the project up by name in the open solution and returns its CompiledOutputName, or
        /// null when no project has that name. _openSolution is read without a null check, so a
        /// solution must be open before calling.
        /// </summary>
        public string GetOutputAssemblyName(string projectName)
        {
            IProject prj = _openSolution.GetProjectByProjectName(projectName);
            if (prj != null)
            {
                return prj.CompiledOutputName;
            }
            return null;
        }

        /// <summary>
        /// True only when the extension equals ".SLN" ignoring case; for example "Main.Sln" passes,
        /// while a name with no extension gives an empty extension and fails.
        /// </summary>
        public bool IsSupportedSolution(string fileName)
        {
            return String.Compare(Path.GetExtension(fileName), SOLUTION_EXTENSION, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Accepts the four classic project extensions and the two further ones tested below, all
        /// ignoring case; any other extension, or a name without one, returns false.
        /// </summary>
        public bool IsSupportedProject(string fileName)
        {
            string ext = Path.GetExtension(fileName);

            // if extension is supported directly (csproj, vbproj, vcxproj, vcproj) return true
            if (String.Compare(ext, CSPROJ_EXTENSION, StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(ext, VBPROJ_EXTENSION, StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(ext, VCXPROJ_EXTENSION, StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(ext, VCPROJ_EXTENSION, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            if (String.Compare(ext, ".KPROJ", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(ext, ".XPROJ", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A file counts as supported when any of the four extension sets knows its extension. A
        /// null name gives a null extension, which Hashtable.ContainsKey rejects with an exception,
        /// so that case also ends as false through the catch.
        /// </summary>
        public bool IsSupportedProjectFile(string fileName)
        {
            try
            {
                string fileExt = Path.GetExtension(fileName);

                return _supportedExtensions.ContainsKey(fileExt)
                    || _aspnetSupportedExtensions.ContainsKey(fileExt)
                    || _javascriptSupportedExtensions.ContainsKey(fileExt)
                    || _typescriptSupportedExtensions.ContainsKey(fileExt);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps a file that belongs to no IDE project in a project made just for it, then returns
        /// the file object created with that project as owner. The project has no solution and no
        /// project file name.
        /// </summary>
        public IProjectFile CreateProjectFileWithEmptyProject(string fileName)
        {
            IProject projClass = null;

            // The extension is lower-cased before the test, so "Form1.VB" also takes the VB
            // branch; every other extension, including an empty one, gets a C# project.
            if (Path.GetExtension(fileName).ToLowerInvariant().Equals(".vb"))
            {
                projClass = CreateVBProject();
            }
            else
            {
                projClass = CreateCSharpProject();
            }
            // Guid "N" format gives 32 hex digits without dashes, so each call yields a distinct
            // project name with the "MiscFilesProject_" prefix.
            projClass.Name = "MiscFilesProject_" + Guid.NewGuid().ToString("N");
            IProjectFile prjFile = CreateProjectFile(projClass, Path.GetFileName(fileName), fileName);
            // The file is registered under its full path, the same key form that
            // GetProjectFilesByFileName and GetProjectFileByFileName later pass to
            // ProjectFiles.Contains.
            projClass.ProjectFiles.Add(fileName, prjFile, false);
            return prjFile;
        }

        public IProjectFile CreateProjectFile()
        {
            return new ProjectFile();
        }

        public IProjectFile CreateProjectFile(string fileName)
        {
            return new ProjectFile(fileName);
        }

        public IProjectFile CreateProjectFile(IProject project, string name, string fullName)
        {
            return new ProjectFile(project, name, fullName);
        }

        public IProject CreateCSharpProject()
        {
            return new CSharpAddInProject(null, null);
        }

        public IProject CreateVBProject()
        {
            return new VBAddInProject(null, null);
        }

        /// <summary>
        /// Adds a new source file to the current project.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="filePath"></param>
        /// <param name="isActive"></param>
        /// <returns></returns>
        public object AddProjectItemFromFile(IProject project, string filePath, bool isActive)
        {
            // Returns the DTE ProjectItem made by the ambience service, or null when project is
            // null or no IDE project has the add-in project's file name.
            ProjectItem prjItem = null;
            // add the file to project

            if (project != null)
            {
                Project prj = null;
                try
                {
                    // The add-in project is mapped back to its DTE Project by comparing IDE
                    // project file names, ignoring case, across the whole IDE solution tree.
                    prj = FindProjectByFileName(project.FileName);

                    if (prj != null)
                    {
                        IAmbienceAddInService ambService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                        prjItem = ambService.AddProjectItemFromFile(prj, filePath);

                        // Pending window messages are processed between adding the file and
                        // opening it, and opening happens only when isActive is true.
                        Application.DoEvents();
                        if (isActive)
                        {
                            Document newDocument = ambService.OpenFileInActiveDocument(filePath);
                        }
                    }
                }
                finally
                {
                    // The DTE Project found by the search is released in finally, whether the add
                    // or the open succeeded or threw; the ProjectItem that is returned is not
                    // released here.
                    MemoryUtil.ReleaseComObject(ref prj);
                }
            }

            return prjItem;
        }

        /// <summary>
        /// Adds the project item to the appropriate project.
        /// </summary>
        /// <param name="projectItemObject"></param>
        public virtual void AddProjectFileToProject(object projectItemObject)
        {
            // The argument is cast to a DTE ProjectItem, so any other object type throws
            // InvalidCastException here.
            ProjectItem prjItem = (ProjectItem)projectItemObject;

            Project prj = null;

            // ContainingProject can raise COMException; it is swallowed and prj stays null, and
            // the null prj then skips all of the work below.
            try
            {
                prj = prjItem.ContainingProject;
            }
            catch (COMException)
            {
            }

            if (prjItem != null)
            {
                if (_openSolution != null && prj != null)
                {
                    // add the project item to the project's list of project items

                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                    IAmbienceAddInService ambServ = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    // The IDE project file name is the key used to find the matching add-in
                    // project in the open solution; a null name ends the method without changes.
                    string prjFileName = ambServ.GetIDEProjectFileName(prj);
                    if (prjFileName != null)
                    {
                        AbstractProjectAddIn projectAddIn = _openSolution.GetProjectByProjectFileName(prjFileName) as AbstractProjectAddIn;
                        if (projectAddIn != null)
                        {
                            // Usual case: the containing project is modelled, so that add-in
                            // project records the new item itself.
                            projectAddIn.AddProjectItem(prjItem);
                        }
                        else if (prj != null)
                        {
                            // When the containing project is not modelled but the project and the
                            // item have the two kind GUIDs compared here, the item is handed to
                            // the modelled projects that import this project, found through its
                            // IVsHierarchy.
                            if (string.Equals(prj.Kind, "{d954291e-2a0b-460d-934e-dc6b0785db48}", StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (string.Equals(prjItem.Kind, "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}", StringComparison.InvariantCultureIgnoreCase))
                                {

                                    IVsHierarchy hierarchy = NativeMethods.GetProjectHierarchy(prj.UniqueName);

                                    if (hierarchy != null)
                                    {
                                        // EnumImportingProjects is an iterator, so its enumerator
                                        // is walked by hand and disposed in finally; that also
                                        // ends the iterator when AddProjectItem throws part way
                                        // through.
                                        IEnumerator<Project> enumerator = EnumImportingProjects(hierarchy).GetEnumerator();

                                        try
                                        {
                                            while (enumerator.MoveNext())
                                            {
                                                Project project = enumerator.Current;
                                                // Importing projects are matched to add-in projects
                                                // by DTE project name; importing projects that are
                                                // not modelled are skipped.
                                                AbstractProjectAddIn addIn = GetProjectByName(project.Name) as AbstractProjectAddIn;
                                                if (addIn != null)
                                                {
                                                    addIn.AddProjectItem(prjItem);
                                                    short fileCount = prjItem.FileCount;

                                                    // FileNames is indexed from 1 up to FileCount
                                                    // inclusive; an item with FileCount zero skips the
                                                    // loop.
                                                    for (short i = 1; i <= fileCount; i++)
                                                    {
                                                        string projectFileName = prjItem.FileNames[i];

                                                        IProjectFile pjfile = GetProjectFileByFileName(addIn.Name, projectFileName);
                                                    }

                                                }
                                            }
                                        }
                                        finally
                                        {
                                            if (enumerator != null)
                                            {
                                                enumerator.Dispose();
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
        /// This method removes the specified IProjectFile object from the IDE project.
        /// </summary>
        /// <param name="projectFile"></param>
        public virtual void RemoveProjectFileFromProject(IProjectFile projectFile)
        {
            // Removal goes through the file's own Project link, so nothing changes when the file
            // is null, no solution is open, or the file's project is not an AbstractProjectAddIn.
            if (projectFile != null && _openSolution != null)
            {
                AbstractProjectAddIn addIn = projectFile.Project as AbstractProjectAddIn;

                if (addIn != null)
                {
                    addIn.RemoveProjectFile(projectFile);
                }
            }
        }

        /// <summary>
        /// This method removes the given ProjectItem object from the IDE project.
        /// </summary>
        /// <param name="projectItemObject"></param>
        public void RemoveProjectItemFromProject(object projectItemObject)
        {
            // Follows the same path as AddProjectFileToProject: DTE item, containing project, IDE
            // project file name, then the add-in project. There is no importing-project branch
            // here, so only the directly owning add-in project is updated.
            ProjectItem prjItem = (ProjectItem)projectItemObject;

            Project prj = null;
            try
            {
                prj = prjItem.ContainingProject;
            }
            catch (COMException)
            {

            }

            if (prjItem != null)
            {
                if (_openSolution != null && prj != null)
                {
                    IAmbienceAddInService ambServ = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    string prjFileName = ambServ.GetIDEProjectFileName(prj);

                    if (prjFileName != null)
                    {
                        AbstractProjectAddIn addIn = _openSolution.GetProjectByProjectFileName(prjFileName) as AbstractProjectAddIn;

                        if (addIn != null)
                        {
                            addIn.RemoveProjectItem(prjItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method calls a rename operation on a directory. This directory may also be a project.
        /// </summary>
        /// <param name="projectFullName"></param>
        /// <param name="oldDirName"></param>
        /// <param name="newDirName"></param>
        public virtual void RenameDirectoryInProject(string projectFullName, string oldDirName, string newDirName)
        {
            // The type test acts as a null check, because the property is already declared as
            // ISolution.
            if (CurrentOpenSolution is ISolution)
            {
                if (projectFullName != null)
                {
                    // projectFullName is matched against the project file names in the open
                    // solution; a null name or an unknown project changes nothing.
                    AbstractProjectAddIn addIn = (AbstractProjectAddIn)CurrentOpenSolution.GetProjectByProjectFileName(projectFullName);
                    if (addIn != null)
                    {
                        // Paths are matched on a lower-cased prefix, so "C:\Src" also matches
                        // files under "c:\src". The old name is given a trailing separator, so
                        // sibling folders such as "c:\src2" do not match.
                        if (!oldDirName.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            oldDirName = oldDirName + Path.DirectorySeparatorChar;
                        }
                        string oldComDirName = oldDirName.ToLowerInvariant();
                        // The new name also gets a trailing separator, because the remainder taken
                        // below starts just after the old name's separator; without it "c:\b"
                        // would join "x.cs" as "c:\bx.cs".
                        if (!newDirName.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            newDirName = newDirName + Path.DirectorySeparatorChar;
                        }
                        TalreLio.CodeObjectModel.Reflection.ProjectFileListDictionary projFiles = addIn.ProjectFiles;
                        int count = projFiles.Count;
                        // The loop walks an array and a count taken once before any rename, so
                        // changes that RenameProjectFile makes to ProjectFiles do not shift the
                        // indexes being visited.
                        IProjectFile[] files = projFiles.GetArray();
                        for (int i = 0; i < count; i++)
                        {
                            string oldFullName = files[i].FullName;
                            if (oldFullName.ToLowerInvariant().StartsWith(oldComDirName))
                            {
                                // The remainder is cut by the old name's length, so the old name
                                // must be exactly the matched prefix. For example "c:\a" to
                                // "c:\b\" turns "c:\a\x.cs" into "c:\b\x.cs".
                                string sybNewFullName = newDirName + oldFullName.Substring(oldDirName.Length);
                                // A failed rename is passed to the handled-exception service and
                                // the loop goes on with the next file, so one failing file does
                                // not stop the others from being renamed.
                                try
                                {
                                    addIn.RenameProjectFile(oldFullName, sybNewFullName);
                                }
                                catch (Exception e)
                                {
                                    ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(e);
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method calls a rename operation on a file belonging to a project. This file may also be a project.
        /// </summary>
        /// <param name="projectItemObject"></param>
        /// <param name="oldFullName"></param>
        public virtual void RenameProjectFileInProject(object projectItemObject, string oldFullName)
        {
            // Resolves the owning add-in project the same way AddProjectFileToProject does, then
            // renames from oldFullName to the path that FileUtilityService reads from the
            // ProjectItem after the IDE rename.
            ProjectItem prjItem = (ProjectItem)projectItemObject;

            Project prj = null;
            try
            {
                prj = prjItem.ContainingProject;
            }
            catch (COMException)
            {

            }

            if (prjItem != null)
            {
                if (_openSolution != null && prj != null)
                {
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                    IAmbienceAddInService ambServ = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                    string prjFileName = ambServ.GetIDEProjectFileName(prj);

                    if (prjFileName != null)
                    {
                        AbstractProjectAddIn projectAddIn = _openSolution.GetProjectByProjectFileName(prjFileName) as AbstractProjectAddIn;

                        if (projectAddIn != null)
                        {
                            string newFullName = FileUtilityService.GetProjectItemFilePath(prjItem);
                            projectAddIn.RenameProjectFile(oldFullName, newFullName);
                        }
                        else if (prj != null)
                        {
                            // For the same pair of project and item kinds as in
                            // AddProjectFileToProject, the rename is applied to every
                            // AbstractProjectAddIn in the solution, not only to importing
                            // projects; the new path is read once and reused for each of them.
                            if (string.Equals(prj.Kind, "{d954291e-2a0b-460d-934e-dc6b0785db48}", StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (string.Equals(prjItem.Kind, "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}", StringComparison.InvariantCultureIgnoreCase))
                                {

                                    string newFullName = FileUtilityService.GetProjectItemFilePath(prjItem);

                                    TalreLio.CodeObjectModel.Reflection.ProjectListDictionary projects = CurrentOpenSolution.Projects;

                                    if (projects != null)
                                    {
                                        int count = projects.Count;
                                        for (int i = 0; i < count; i++)
                                        {
                                            AbstractProjectAddIn addIn = projects[i] as AbstractProjectAddIn;
                                            if (addIn != null)
                                            {
                                                addIn.RenameProjectFile(oldFullName, newFullName);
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
        /// Returns AbstractProject for the project.
        /// </summary>
        /// <param name="projectName"></param>
        /// <returns></returns>
        public virtual IProject GetProjectByName(string projectName)
        {
            // Returns null when no solution is open; otherwise the solution's own name lookup
            // decides the result.
            if (CurrentOpenSolution != null)
            {
                return CurrentOpenSolution.GetProjectByProjectName(projectName);
            }
            return null;
        }

        /// <summary>
        /// Collects the file from every project whose ProjectFiles contains the name, so a file
        /// shared by three projects yields three entries. If the misc files project holds exactly
        /// one file, that file is added too, without comparing its name; with zero or several misc
        /// files none is added.
        /// </summary>
        public virtual ProjectFileCollection GetProjectFilesByFileName(string fileName)
        {
            ProjectFileCollection foundProjectFilesList = new ProjectFileCollection();
            if (_openSolution != null)
            {
                ProjectListDictionary projOpenList = _openSolution.Projects;
                int projectsCount = projOpenList.Count;
                for (int i = 0; i < projectsCount; i++)
                {
                    IProject proj = projOpenList[i];
                    if (proj.ProjectFiles.Contains(fileName))
                    {
                        int addedIndex = foundProjectFilesList.Add(proj.ProjectFiles[fileName]);
                    }
                }
                if (_openSolution.MiscFilesProject != null)
                {
                    if (_openSolution.MiscFilesProject.ProjectFiles.Count == 1)
                    {
                        int addedIndex = foundProjectFilesList.Add(_openSolution.MiscFilesProject.ProjectFiles[0]);
                    }
                }
            }
            return foundProjectFilesList;
        }

        /// <summary>
        /// With a null projectName every project is searched and the first one holding the file
        /// wins; otherwise only the project whose name equals projectName is tried.
        /// </summary>
        public virtual IProjectFile GetProjectFileByFileName(string projectName, string fileName)
        {
            if (_openSolution != null)
            {
                ProjectListDictionary projOpenList = _openSolution.Projects;
                int projectsCount = projOpenList.Count;
                for (int i = 0; i < projectsCount; i++)
                {
                    IProject proj = projOpenList[i];
                    if (projectName != null)
                    {
                        // The length test is a quick filter before the culture-sensitive compare;
                        // for example with projectName "App", a project named "App1" is skipped at
                        // the length test.
                        if (proj.Name.Length != projectName.Length)
                        {
                            continue;
                        }
                        if (string.Compare(proj.Name, projectName, StringComparison.CurrentCulture) != 0)
                        {
                            continue;
                        }
                    }
                    if (proj.ProjectFiles.Contains(fileName))
                    {
                        return proj.ProjectFiles[fileName];
                    }
                }
                // When no project matches, a misc files project holding exactly one file returns
                // that file, whatever fileName was given; otherwise the result is null.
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
        /// This method closes the solution and destroys all projects belonging to it.
        /// </summary>
        public void Clear()
        {
            // Clears the open solution's contents but keeps the reference, and removes the
            // subscribers of both events; unlike CloseSolution it stops no threads and raises no
            // event.
            if (_openSolution != null)
            {
                _openSolution.Clear();
            }
            // Setting the events to null detaches every handler, so later opens and closes notify
            // no one until handlers subscribe again.
            SolutionOpened = null;
            SolutionClosed = null;
        }

        public void CloseSolution()
        {
            // Steps run in order: threads are stopped, SolutionClosed handlers run while the
            // solution still holds its projects, then the solution is cleared and both fields are
            // reset. An exception is logged and swallowed, and if it happens before the reset the
            // old solution stays set.
            try
            {
                if (CurrentOpenSolution != null)
                {
                    TerminateAllThreads();

                    // A local copy is taken so that the event args and the Clear call refer to the
                    // same object even if a handler reassigns CurrentOpenSolution.
                    ISolution solution = _openSolution;

                    OnSolutionClosed(new SolutionEventArgs(solution));

                    solution.Clear();

                    CurrentOpenSolution = null;
                    _openSolutionFileName = null;
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// app must be a DTE2. When the active document's project is null or has no IDE project
        /// file name, only that document is loaded as a one-project solution; otherwise, including
        /// when no document is active, the whole DTE solution is opened and parsed.
        /// </summary>
        public void OpenSolutionFromDTE(object app)
        {
            DTE2 dte = (DTE2)app;
            bool projectsMissing = false;
            if (dte != null)
            {
                Document document = null;
                // A failure while reading the active document is ignored and handled as if no
                // document were active.
                try
                {
                    document = DTEWrapper.GetActiveDocument(dte);
                }
                catch
                {
                }
                
                if (document != null)
                {
                    if (document.ProjectItem != null)
                    {
                        Project prj = document.ProjectItem.ContainingProject;
                        if (prj == null)
                        {
                            projectsMissing = true;
                        }
                        string projectName = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).GetIDEProjectFileName(prj);
                        if (projectName == null || projectName.Length == 0)
                        {
                            projectsMissing = true;
                        }
                    }
                }

                // projectsMissing can only become true after a document with a ProjectItem was
                // found, so document.ProjectItem is not null on this branch.
                if (projectsMissing)
                {
                    SetMiscFilesSolution(document, document.ProjectItem.ContainingProject);
                }
                else
                {
                    OpenSolution(DTEWrapper.GetSolution(dte));
                }
            }
        }

        /// <summary>
        /// Lets each loaded project finish its setup after the whole solution has loaded; does
        /// nothing when no solution is open.
        /// </summary>
        public void AfterSolutionLoadComplete()
        {
            if (_openSolution != null)
            {
                TalreLio.CodeObjectModel.Reflection.ProjectListDictionary projList = _openSolution.Projects;
                int projCount = projList.Count;
                for (int i = 0; i < projCount; i++)
                {
                    projList[i].AfterProjectLoadComplete();
                }
            }
        }

        /// <summary>
        /// Opens a DTE Solution into the model after closing any earlier one. A project-file name
        /// builds a one-project SolutionAddIn, and any other name is opened as a .sln through
        /// OpenSln. Afterwards SolutionOpened is raised, memory is collected, and the background
        /// parse starts when parseSolution is true.
        /// </summary>
        public void OpenSolution(object solution, bool parseSolution)
        {
            EnvDTE.Solution _Solution = (EnvDTE.Solution)solution;

            if (_openSolution != null)
            {
                CloseSolution();
            }

            if (_Solution != null)
            {
                string solutionFileName = _Solution.FullName;

                // _openSolutionFileName is set only from a path that exists, so an unsaved
                // solution leaves it null, and OpenSln later copies that null into Location.
                if (solutionFileName.Length > 0)
                {
                    if (FileUtilityService.IsExistingFile(solutionFileName))
                    {
                        _openSolutionFileName = solutionFileName;
                    }
                }

                try
                {
                    // An unsaved solution with a single project is treated as that project: its
                    // IDE project file name replaces the empty name, so the extension test below
                    // takes the single-project branch. Item(1) is the first entry because DTE
                    // collections count from 1.
                    if (solutionFileName.Length == 0)
                    {
                        if (_Solution.Projects.Count == 1)
                        {
                            solutionFileName = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).GetIDEProjectFileName(_Solution.Projects.Item(1));
                        }
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("OpenSolution->Count: ", ex);
                }

                // open the solution
                if (solutionFileName != null)
                {
                    // The name is upper-cased before taking the extension so the ordinal compares
                    // match the constants; for example "app.csproj" gives ".CSPROJ". An empty name
                    // gives an empty extension and goes to OpenSln.
                    string fileExtension = Path.GetExtension(solutionFileName.ToUpper());

                    if (String.Compare(fileExtension, CSPROJ_EXTENSION, StringComparison.Ordinal) == 0
                        || String.Compare(fileExtension, VBPROJ_EXTENSION, StringComparison.Ordinal) == 0
                        || String.Compare(fileExtension, VCXPROJ_EXTENSION, StringComparison.Ordinal) == 0
                        || String.Compare(fileExtension, VCPROJ_EXTENSION, StringComparison.Ordinal) == 0)
                    {
                        _openSolution = new SolutionAddIn();
                        IProject proj = ((SolutionAddIn)_openSolution).AddProject(_Solution.Projects.Item(1));
                        // If the project cannot be added, the half-built solution is closed and
                        // the method returns without raising SolutionOpened or starting a parse.
                        if (proj == null)
                        {
                            this.CloseSolution();
                            return;
                        }
                        // A one-project solution takes the project's name and file path as its own
                        // name and location.
                        _openSolution.Name = proj.Name;
                        _openSolution.Location = proj.FileName;
                    }
                    else // sln file
                    {
                        // An unsaved solution with zero or several projects also reaches this
                        // branch, and OpenSln builds the SolutionAddIn from the DTE solution
                        // object itself.
                        OpenSln(_Solution);
                    }
                }

                OnSolutionOpened(new SolutionEventArgs(_openSolution));
                // Memory is collected after SolutionOpened handlers have run and before the parse
                // thread is started.
                MemoryUtil.CollectAll();
                // With parseSolution false the model is opened without starting the solution-load
                // thread; the one-argument overload passes true.
                if (parseSolution == true)
                {
                    OpenSolutionThread();
                }
            }
        }

        /// <summary>
        /// Shorter overload: no MSBuild folder and no console output.
        /// </summary>
        public void OpenSolutionFromFileName(string fileName, string projectConfiguration)
        {
            OpenSolutionFromFileName(fileName, projectConfiguration, null, false);
        }

        /// <summary>
        /// Loads from disk rather than from the IDE: closes any open solution, throws
        /// FileNotFoundException for a missing file, builds a VisualStudioSolution from a project
        /// file or a .sln, then updates project references and raises SolutionOpened. Unlike
        /// OpenSolution it starts no parse thread.
        /// </summary>
        public void OpenSolutionFromFileName(string fileName, string projectConfiguration, string msBuildFolder, bool consoleDetailed)
        {
            // Pending window messages are processed before the earlier solution is closed.
            Application.DoEvents();

            if (_openSolution != null)
            {
                CloseSolution();
            }

            if (!FileUtilityService.IsExistingFile(fileName))
            {
                throw new FileNotFoundException(SWB_EXCEPTION_MESSAGE, fileName);
            }

            if (fileName.Length > 0)
            {
                if (FileUtilityService.IsExistingFile(fileName))
                {
                    _openSolutionFileName = fileName;
                }
            }

            string fileExtension = Path.GetExtension(fileName.ToUpper());

            if (String.Compare(fileExtension, CSPROJ_EXTENSION, StringComparison.Ordinal) == 0
                || String.Compare(fileExtension, VBPROJ_EXTENSION, StringComparison.Ordinal) == 0
                || String.Compare(fileExtension, VCXPROJ_EXTENSION, StringComparison.Ordinal) == 0
                || String.Compare(fileExtension, VCPROJ_EXTENSION, StringComparison.Ordinal) == 0)
            {

                // A project file is loaded into a new VisualStudioSolution as its only project,
                // with the given configuration and MSBuild folder.
                _openSolution = new ErrorReporting.VisualStudioSolution();

                IProject proj = ((ErrorReporting.VisualStudioSolution)_openSolution).LoadProject(fileName, "", projectConfiguration, msBuildFolder);
                // consoleDetailed only controls this console line; a null project still closes the
                // solution and returns before references are updated or SolutionOpened is raised.
                if (consoleDetailed && proj != null)
                {
                    Console.WriteLine(String.Format("Loaded project \"{0}\"", proj.Name));
                }
                if (proj == null)
                {
                    this.CloseSolution();
                    return;
                }
                _openSolution.Name = proj.Name;
                _openSolution.Location = proj.FileName;
            }
            else // sln file
            {
                // The .sln branch hands the configuration, MSBuild folder and console flag to the
                // solution's constructor in OpenSln.
                OpenSln(fileName, projectConfiguration, msBuildFolder, consoleDetailed);
            }

            // Project references are updated after the projects are loaded and before
            // SolutionOpened, so handlers already see the updated references.
            CompleteReferenceLoad();

            OnSolutionOpened(new SolutionEventArgs(_openSolution));
            MemoryUtil.CollectAll();
        }

        /// <summary>
        /// Opens the DTE solution and starts the background parse.
        /// </summary>
        public void OpenSolution(object solution)
        {
            OpenSolution(solution, true);
        }

        /// <summary>
        /// Loads the project of one document into the open solution, creating a SolutionAddIn named
        /// after that DTE project when none is open. The cast requires an already open solution to
        /// be a SolutionAddIn; an argument that is not a Document returns null.
        /// </summary>
        public IProject GetMiscFilesProject(object documentObject)
        {
            Document document = documentObject as Document;

            if (document != null)
            {
                Project prj = document.ProjectItem.ContainingProject;

                if (_openSolution == null)
                {
                    _openSolutionFileName = prj.Name;
                    _openSolution = new SolutionAddIn();
                    _openSolution.Name = _openSolutionFileName;
                }

                return ((SolutionAddIn)_openSolution).LoadDocumentProject(document, prj);
            }
            return null;
        }

        /// <summary>
        /// Handles a web-site assembly reference being added: the object must be a
        /// VsWebSite.AssemblyReference, and it is recorded on project through
        /// LoadAssemblyReference. When Constants.Version is one of the two values tested, pending
        /// window messages are processed first.
        /// </summary>
        public virtual void ReferenceEvents_AssemblyReferenceAdded(object referenceObject, IProject project)
        {
            VsWebSite.AssemblyReference objReference = (VsWebSite.AssemblyReference)referenceObject;
            if (Constants.Version.Equals("10.0") || Constants.Version.Equals("11.0"))
            {
                Application.DoEvents();
            }
            IProjectReference _Reference = LoadAssemblyReference(objReference, project);
        }

        /// <summary>
        /// Removal is keyed by the reference's Name. A reference with a referenced project is
        /// removed from ReferencedProjects; otherwise the first ReferencedAssemblies entry with
        /// that name is removed, and an unknown name, where IndexOf is below zero, changes nothing.
        /// </summary>
        public virtual void ReferenceEvents_AssemblyReferenceRemoved(object referenceObject, IProject project)
        {
            VsWebSite.AssemblyReference objReference = (VsWebSite.AssemblyReference)referenceObject;
            if (Constants.Version.Equals("10.0") || Constants.Version.Equals("11.0"))
            {
                Application.DoEvents();
            }
            string removeName = objReference.Name;
            Project prj = null;
            try
            {
                prj = objReference.ReferencedProject;

                if (prj != null)
                {
                    if (project != null)
                    {
                        TalreLio.CodeObjectModel.Reflection.ProjectReferenceDictionary projRef = project.ReferencedProjects;
                        if (projRef != null)
                        {
                            projRef.Remove(removeName);
                        }
                    }
                }
                else
                {
                    if (project != null)
                    {
                        TalreLio.CodeObjectModel.Reflection.ProjectReferencesArray assRef = project.ReferencedAssemblies;
                        if (assRef != null)
                        {
                            int indexAss = assRef.IndexOf(removeName);
                            if (indexAss >= 0)
                            {
                                IProjectReference reference = assRef[indexAss];
                                assRef.Remove(indexAss);
                            }
                        }
                    }
                }
            }
            finally
            {
                // The referenced DTE project is released in finally, also when it is null or when
                // removal threw.
                MemoryUtil.ReleaseComObject(ref prj);
            }
        }

        /// <summary>
        /// Same as the web-site handler but for VSLangProj references, which are recorded through
        /// LoadReference.
        /// </summary>
        public virtual void ReferenceEvents_ReferenceAdded(object referenceObject, IProject project)
        {
            VSLangProj.Reference objReference = (VSLangProj.Reference)referenceObject;
            if (Constants.Version.Equals("10.0") || Constants.Version.Equals("11.0"))
            {
                Application.DoEvents();
            }

            IProjectReference _Reference = LoadReference(objReference, project);
        }

        /// <summary>
        /// Same as ReferenceEvents_AssemblyReferenceRemoved, but SourceProject tells project
        /// references apart from assembly references.
        /// </summary>
        public virtual void ReferenceEvents_ReferenceRemoved(object referenceObject, IProject project)
        {
            VSLangProj.Reference reference = (VSLangProj.Reference)referenceObject;
            if (Constants.Version.Equals("10.0") || Constants.Version.Equals("11.0"))
            {
                Application.DoEvents();
            }
            string removeName = reference.Name;
            Project prj = null;
            try
            {
                prj = reference.SourceProject;

                if (prj != null)
                {
                    if (project != null)
                    {
                        TalreLio.CodeObjectModel.Reflection.ProjectReferenceDictionary projRef = project.ReferencedProjects;
                        if (projRef != null)
                        {
                            projRef.Remove(removeName);
                        }
                    }
                }
                else
                {
                    if (project != null)
                    {
                        TalreLio.CodeObjectModel.Reflection.ProjectReferencesArray assRef = project.ReferencedAssemblies;
                        if (assRef != null)
                        {
                            int indexAss = assRef.IndexOf(removeName);
                            if (indexAss >= 0)
                            {
                                IProjectReference reference1 = assRef[indexAss];
                                assRef.Remove(indexAss);
                            }
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref prj);
            }
        }


        /// <summary>
        /// Builds a ProjectReference from the web-site reference and files it through
        /// LoadReference_Common, which picks the project or assembly list from its ReferenceType.
        /// The referenced project's name is read there before the project is released in finally,
        /// and the release also runs when filing throws.
        /// </summary>
        public IProjectReference LoadAssemblyReference(object referenceObject, IProject project)
        {
            VsWebSite.AssemblyReference reference = (VsWebSite.AssemblyReference)referenceObject;
            IProjectReference projectReference = null;

            projectReference = new ProjectReference(project, reference);

            Project refProject = null;
            try
            {
                refProject = reference.ReferencedProject;
                return LoadReference_Common(projectReference, project, refProject);
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref refProject);
            }
        }

        public IProjectReference LoadReference(object referenceObject, IProject project)
        {
            IProjectReference projectReference = null;
            VSLangProj.Reference VSReference = (VSLangProj.Reference)referenceObject;

            // An assembly-type reference whose ProjectReference is not classed as a project
            // reference is added to ReferencedAssemblies directly, without reading SourceProject.
            // Every other case, including an assembly reference with a null project, falls through
            // to the common path below.
            if (VSReference.Type == prjReferenceType.prjReferenceTypeAssembly)
            {
                projectReference = new ProjectReference(project, VSReference);

                if (project != null)
                {
                    if (!projectReference.ReferenceType.Equals(ReferenceType.Project))
                    {
                        TalreLio.CodeObjectModel.Reflection.ProjectReferencesArray refAss = project.ReferencedAssemblies;
                        if (refAss != null)
                        {
                            refAss.Add(projectReference);
                        }
                        return projectReference;
                    }
                }
            }

            // A new ProjectReference is built here even when one was built above, so the
            // fall-through cases start from a fresh object.
            projectReference = new ProjectReference(project, VSReference);
            Project refProject = null;
            try
            {
                refProject = VSReference.SourceProject;
                return LoadReference_Common(projectReference, project, refProject);
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref refProject);
            }
        }


        /// <summary>
        /// Gets the project hierarchy for the project name and style.
        /// </summary>
        /// <param name="projectName"></param>
        /// <returns></returns>
        public object GetHierarchy(string projectName)
        {
            // Returns the IVsHierarchy for the add-in project's FileName as found by the IDE
            // solution service, or null when the package service, its provider, the solution
            // service, the open solution, the project or its FileName is missing. FileName is
            // passed as the unique name, and the hierarchy returned is whatever the call writes to
            // its out argument.
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

            if (packageService != null)
            {
                if (packageService.ServiceProvider != null)
                {
                    IVsSolution solution = packageService.GetService(typeof(SVsSolution)) as Microsoft.VisualStudio.Shell.Interop.IVsSolution;
                    if (solution != null)
                    {
                        if (_openSolution != null)
                        {
                            TalreLio.CodeObjectModel.Reflection.IProject project = _openSolution.GetProjectByProjectName(projectName);
                            if (project != null)
                            {
                                if (project.FileName != null)
                                {
                                    IVsHierarchy hierarchy;

                                    solution.GetProjectOfUniqueName(project.FileName, out hierarchy);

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


        /// <summary>
        /// Files a reference by type: project references go into ReferencedProjects keyed by the
        /// referenced DTE project's name, and a name already present is not added again; all other
        /// references are appended to ReferencedAssemblies without a duplicate check. A null
        /// project leaves both lists untouched and the reference is still returned.
        /// </summary>
        private static IProjectReference LoadReference_Common(IProjectReference projectReference, IProject project, Project refProject)
        {
            if (projectReference.ReferenceType.Equals(ReferenceType.Project))
            {
                if (project != null)
                {
                    TalreLio.CodeObjectModel.Reflection.ProjectReferenceDictionary projRef = project.ReferencedProjects;
                    if (projRef != null)
                    {
                        string name = refProject.Name;
                        if (!projRef.Contains(name))
                        {
                            projRef.Add(name, projectReference);
                        }
                    }
                }
            }
            else
            {
                if (project != null)
                {
                    TalreLio.CodeObjectModel.Reflection.ProjectReferencesArray assRef = project.ReferencedAssemblies;
                    if (assRef != null)
                    {
                        assRef.Add(projectReference);
                    }
                }
            }
            return projectReference;
        }

        /// <summary>
        /// Searches the IDE's current solution for the DTE Project whose IDE project file name
        /// equals projectFilePath, ignoring case. Top-level solution folders are searched
        /// recursively and the first hit is returned; null comes back when the ambience service,
        /// its application object or a match is missing.
        /// </summary>
        public static Project FindProjectByFileName(string projectFilePath)
        {
            IAmbienceAddInService ambServ = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            if (ambServ != null)
            {
                if (ambServ.ApplicationObject != null)
                {
                    Solution solution = null;
                    Project prj = null;

                    try
                    {
                        solution = DTEWrapper.GetSolution(ambServ.ApplicationObject);

                        if (solution != null)
                        {
                            Projects projects = solution.Projects;

                            int projCount = 0;
                            // A Count that throws is treated as zero, which skips the search and
                            // returns null.
                            try
                            {
                                projCount = projects.Count;
                            }
                            catch (Exception)
                            {
                            }

                            if (projects != null && projCount > 0)
                            {
                                IEnumerator enumerator = null;
                                try
                                {
                                    // Only a NullReferenceException from GetEnumerator is caught;
                                    // a null enumerator skips the search.
                                    enumerator = projects.GetEnumerator();
                                }
                                catch (NullReferenceException)
                                {
                                }
                                if (enumerator != null)
                                {
                                    try
                                    {
                                        // An exception during the walk is passed to the
                                        // handled-exception service and the method returns null,
                                        // because prj is set only just before the loop breaks.
                                        while (enumerator.MoveNext())
                                        {
                                            Project proj = enumerator.Current as Project;

                                            if (proj != null)
                                            {
                                                // Kind defaults to empty, so a project whose Kind
                                                // throws is still compared by file name below.
                                                string pkind = string.Empty;

                                                try
                                                {
                                                    pkind = proj.Kind;
                                                }
                                                catch (Exception)
                                                {
                                                }

                                                // A solution folder that holds no match is skipped
                                                // with continue, so the folder itself is never
                                                // compared by file name.
                                                if (pkind.Equals("{66A26720-8FB5-11D2-AA7E-00C04F688DDE}"))//SolutionFolderKind
                                                {
                                                    Project result = FindProjectByFileName(proj, projectFilePath);
                                                    if (result == null)
                                                    {
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        return result;
                                                    }
                                                }

                                                string ideName = ambServ.GetIDEProjectFileName(proj);
                                                if (ideName != null)
                                                {
                                                    if (String.Compare(ideName, projectFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                                                    {
                                                        prj = proj;
                                                        break;
                                                    }
                                                }
                                            }

                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
                                    }

                                }
                            }

                        }
                        return prj;
                    }
                    finally
                    {
                        // Only the Solution object is released here; the found Project goes back
                        // to the caller, which releases it as AddProjectItemFromFile does.
                        MemoryUtil.ReleaseComObject(ref solution);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same walk as FindProjectByFileName, but each project's DTE UniqueName is compared with
        /// uniqueName, ignoring case, instead of asking the ambience service for the file name.
        /// </summary>
        public static Project FindProjectByUniqueName(string uniqueName)
        {
            IAmbienceAddInService ambServ = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            if (ambServ != null)
            {
                if (ambServ.ApplicationObject != null)
                {
                    Solution solution = null;
                    Project prj = null;

                    try
                    {
                        solution = DTEWrapper.GetSolution(ambServ.ApplicationObject);

                        if (solution != null)
                        {
                            Projects projects = solution.Projects;

                            int projCount = 0;
                            try
                            {
                                projCount = projects.Count;
                            }
                            catch (Exception)
                            {
                            }

                            if (projects != null && projCount > 0)
                            {
                                IEnumerator enumerator = null;
                                try
                                {
                                    enumerator = projects.GetEnumerator();
                                }
                                catch (NullReferenceException)
                                {
                                }
                                if (enumerator != null)
                                {
                                    try
                                    {
                                        while (enumerator.MoveNext())
                                        {
                                            Project proj = enumerator.Current as Project;

                                            if (proj != null)
                                            {
                                                string pkind = string.Empty;

                                                try
                                                {
                                                    pkind = proj.Kind;
                                                }
                                                catch (Exception)
                                                {
                                                }

                                                if (pkind.Equals("{66A26720-8FB5-11D2-AA7E-00C04F688DDE}"))//SolutionFolderKind
                                                {
                                                    Project result = FindProjectByUniqueName(proj, uniqueName);
                                                    if (result == null)
                                                    {
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        return result;
                                                    }
                                                }

                                                string ideName = proj.UniqueName;
                                                if (ideName != null)
                                                {
                                                    if (String.Compare(ideName, uniqueName, StringComparison.OrdinalIgnoreCase) == 0)
                                                    {
                                                        prj = proj;
                                                        break;
                                                    }
                                                }
                                            }

                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
                                    }

                                }
                            }

                        }
                        return prj;
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject(ref solution);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive step for solution folders: walks the folder's items, takes each item's
        /// SubProject, descends into nested solution folders and returns the first project whose
        /// UniqueName matches. A failure reading one item or its SubProject is logged and that item
        /// is skipped, so one broken entry does not end the search.
        /// </summary>
        private static Project FindProjectByUniqueName(Project rootItem, string uniqueName)
        {
            ProjectItems prjItems = rootItem.ProjectItems;
            if (prjItems != null)
            {
                int prjCount = 0;
                try
                {
                    prjCount = prjItems.Count;
                }
                catch (Exception)
                {
                }

                // DTE collections count from 1, so indexes run from 1 to Count inclusive; a Count
                // that threw leaves prjCount at 0 and the loop does nothing.
                for (int i = 1; i <= prjCount; i++)
                {
                    try
                    {
                        ProjectItem prjItem = null;

                        try
                        {
                            prjItem = prjItems.Item(i);
                        }
                        catch (Exception e)
                        {
                            UnhandledExceptionManager.LogExceptionHandler("FindProjectByUniqueName->Item: ", e);
                        }

                        if (prjItem != null)
                        {
                            Project subProject = null;

                            try
                            {
                                subProject = prjItem.SubProject;
                            }
                            catch (Exception e)
                            {
                                UnhandledExceptionManager.LogExceptionHandler("FindProjectByUniqueName->SubProject: ", e);
                            }

                            if (subProject != null)
                            {
                                string pkind = string.Empty;

                                try
                                {
                                    pkind = subProject.Kind;
                                }
                                catch (Exception)
                                {
                                }

                                if (pkind.Equals("{66A26720-8FB5-11D2-AA7E-00C04F688DDE}"))//SolutionFolderKind
                                {
                                    Project result = FindProjectByUniqueName(subProject, uniqueName);
                                    if (result == null)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        return result;
                                    }
                                }

                                // The ambience service and its application object are only checked
                                // for presence here; the match itself uses UniqueName.
                                IAmbienceAddInService ambServ = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                                if (ambServ != null)
                                {
                                    if (ambServ.ApplicationObject != null)
                                    {
                                        string ideItemName = subProject.UniqueName;

                                        if (ideItemName != null)
                                        {
                                            if (String.Compare(ideItemName, uniqueName, StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                return subProject;
                                            }
                                        }
                                    }
                                }

                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Recursive step of FindProjectByFileName for solution folders; nested projects are
        /// matched by IDE project file name, and a failure on one item is logged and skipped, as in
        /// FindProjectByUniqueName.
        /// </summary>
        private static Project FindProjectByFileName(Project rootItem, string projectFilePath)
        {
            ProjectItems prjItems = rootItem.ProjectItems;
            if (prjItems != null)
            {
                int prjCount = 0;
                try
                {
                    prjCount = prjItems.Count;
                }
                catch (Exception)
                {
                }

                for (int i = 1; i <= prjCount; i++)
                {
                    try
                    {
                        ProjectItem prjItem = null;

                        try
                        {
                            prjItem = prjItems.Item(i);
                        }
                        catch (Exception e)
                        {
                            UnhandledExceptionManager.LogExceptionHandler("FindProjectByFileName->Item: ", e);
                        }

                        if (prjItem != null)
                        {
                            Project subProject = null;

                            try
                            {
                                subProject = prjItem.SubProject;
                            }
                            catch (Exception e)
                            {
                                UnhandledExceptionManager.LogExceptionHandler("FindProjectByFileName->SubProject: ", e);
                            }

                            if (subProject != null)
                            {
                                string pkind = string.Empty;

                                try
                                {
                                    pkind = subProject.Kind;
                                }
                                catch (Exception)
                                {
                                }

                                if (pkind.Equals("{66A26720-8FB5-11D2-AA7E-00C04F688DDE}"))//SolutionFolderKind
                                {
                                    Project result = FindProjectByFileName(subProject, projectFilePath);
                                    if (result == null)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        return result;
                                    }
                                }

                                IAmbienceAddInService ambServ = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                                if (ambServ != null)
                                {
                                    if (ambServ.ApplicationObject != null)
                                    {
                                        string ideItemName = ambServ.GetIDEProjectFileName(subProject);

                                        if (ideItemName != null)
                                        {
                                            if (String.Compare(ideItemName, projectFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                return subProject;
                                            }
                                        }
                                    }
                                }

                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                    }

                }
            }

            return null;
        }

        internal static IProject CreateProject(ISolution solution, string projectName, string projectFilePath, bool deferLoad)
        {
            // Chooses a stub project class from the upper-cased extension alone: .csproj and
            // .vbproj get language stubs, .vcxproj and .vcproj the native class, .xproj and .kproj
            // a class with settable language. Extensions are tested before the directory check, so
            // an existing folder named "C:\Site" with no extension gets the mutable-language
            // class, and anything else gets the unknown-language class.
            string fileExtension = Path.GetExtension(projectFilePath.ToUpper());

            if (fileExtension.Equals(CSPROJ_EXTENSION))
            {
                return new ErrorReporting.CSharpStubAddInProject(solution, projectName);
            }
            else if (fileExtension.Equals(VBPROJ_EXTENSION))
            {
                return new ErrorReporting.VisualBasicStubAddInProject(solution, projectName);
            }
            else if (fileExtension.Equals(VCXPROJ_EXTENSION) || fileExtension.Equals(VCPROJ_EXTENSION))
            {
                return new ErrorReporting.NativeAddInProject(solution, projectName);
            }
            else if (fileExtension.Equals(".XPROJ") || fileExtension.Equals(".KPROJ"))
            {
                return new ErrorReporting.SettableLanguageAddInProject(solution, projectName);
            }
            else if (Directory.Exists(projectFilePath))
            {
                return new ErrorReporting.MutableLanguageAddInProject(solution, projectName);
            }
            return new ErrorReporting.UnknownLanguageAddInProject(solution, projectName);
        }

        /// <summary>
        /// This method creates a project.
        /// To achieve this, it reads the project type guid from the project hierarchy
        /// and creates the matching project.
        /// </summary>
        /// <param name="solution"></param>
        /// <param name="projectFilePath"></param>
        /// <param name="project"></param>
        /// <param name="deferLoad"></param>
        /// <returns></returns>
        internal static IProject CreateProjectFromDteProject(ISolution solution, string projectFilePath, Project project, bool deferLoad)
        {
            // Project type GUIDs, written lower-case and without braces, grouped by the add-in
            // project class each group maps to; the hierarchy's type GUID is lower-cased before
            // the lookups below.
            string[] cSharpProject = new string[] { "fae04ec0-301f-11d3-bf4b-00c04f79efbc", "20d4826a-c6fa-45db-90f4-c717570b9f32", "4d628b5b-2fbc-4aa6-8c16-197242aeb884", "14822709-b5a1-4724-98ca-57a101d1b079", "593b0543-81f6-4436-ba1e-4747859caae2" };
            string[] visualBasicProject = new string[] { "f184b08f-c81c-45f6-a57f-5abd9991f28f", "cb4ce8c6-1bdb-4dc7-a4d3-65a1999772f8", "68b1623d-7fb9-47d8-8664-7ecea3297d4f", "d59be175-2ed0-4c54-be3d-cdaa9f3214c8", "ec05e597-79d4-47f3-ada0-324c4f7c7484" };
            string[] cppProject = new string[] { "8bc9ceb8-8b4a-11d0-8d11-00a0c91bc942" };
            string[] webSiteProject = new string[] { "e24c65dc-7377-472b-9aba-bc803b73c61a", "349c5851-65df-11da-9384-00065b846f21" };
            string[] webv2nextProject = new string[] { "8bb2217d-0f2d-49d1-97bc-3654ed321f3b" };
            string[] databaseProject = new string[] { "00d1a9c2-b5f0-4af3-8072-f6c62b433612" };

            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // The project path and the current FileUtilityService.RootPath are logged before any
            // classification takes place.
            handledExceptionService.LogHandler("Loading project: " + (projectFilePath == null ? "null" : projectFilePath) + " (" + FileUtilityService.RootPath + ")");

            if (project == null)
            {
                handledExceptionService.LogHandler("ProjectService->CreateProject project == null");
            }

            // UniqueName is used for the hierarchy lookup; if reading it throws, the project's
            // FullName is used instead.
            string uniqueName = string.Empty;
            try
            {
                uniqueName = project.UniqueName;
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler("UniqueName: ", e);
                uniqueName = project.FullName;
            }
            IVsHierarchy projectHierarchy = NativeMethods.GetProjectHierarchy(uniqueName);

            if (projectHierarchy == null)
            {
                handledExceptionService.LogHandler("ProjectService->CreateProject projectHierarchy == null, project.UniqueName == " + uniqueName);
            }
            else
            {
                // A hierarchy that is an IVsProject is classified by the type GUID read from its
                // root item, and a GUID in none of the lists is logged and gives a language-less
                // project. A null or empty GUID leaves the if block and the method returns null.
                if (projectHierarchy is IVsProject)
                {
                    string grosz = NativeMethods.GetGuidProperty(projectHierarchy, VSITEMID_ROOT, __VSHPROPID.VSHPROPID_TypeGuid);
                    if (grosz != null && grosz.Length > 0)
                    {
                        string guid = grosz.ToLowerInvariant();

                        if (Array.IndexOf(cSharpProject, guid) >= 0)
                        {
                            return new CSharpAddInProject(solution, projectFilePath);
                        }
                        else if (Array.IndexOf(visualBasicProject, guid) >= 0)
                        {
                            return new VBAddInProject(solution, projectFilePath);
                        }
                        else if (Array.IndexOf(cppProject, guid) >= 0)
                        {
                            return new VCAddInProject(solution, projectFilePath);
                        }
                        else if (Array.IndexOf(webSiteProject, guid) >= 0)
                        {
                            return new Web20AddInProject(solution, projectFilePath, project);
                        }
                        else if (Array.IndexOf(webv2nextProject, guid) >= 0)
                        {
                            return new WebvNextASPNET5AddInProject(solution, projectFilePath, project);
                        }
                        else if (Array.IndexOf(databaseProject, guid) >= 0)
                        {
                            return new DatabaseAddInProject(solution, projectFilePath, project);
                        }
                        UnhandledExceptionManager.LogHandler("Created UnknownAddInProject with project type GUID: " + guid);
                        return new ErrorReporting.NoneLanguageAddInProject(solution, projectFilePath);
                    }
                }
                else if (LSLUtility.IsInDeferredState(projectHierarchy))
                {
                    UnhandledExceptionManager.LogHandler("Created DeferredState project");

                    IProject newProject = null;

                    string fileExtension = Path.GetExtension(uniqueName.ToUpper());

                    switch (fileExtension)
                    {
                        case CSPROJ_EXTENSION:
                            newProject = new CSharpAddInProject(solution, projectFilePath);
                            break;
                        case VBPROJ_EXTENSION:
                            newProject = new VBAddInProject(solution, projectFilePath);
                            break;
                        case VCXPROJ_EXTENSION:
                        case VCPROJ_EXTENSION:
                            newProject = new VCAddInProject(solution, projectFilePath);
                            break;
                        case ".XPROJ":
                        case ".KPROJ":
                            newProject = new WebvNextASPNET5AddInProject(solution, projectFilePath, project);
                            break;
                        case ".SQLPROJ":
                            newProject = new DatabaseAddInProject(solution, projectFilePath, project);
                            break;
                        default:
                            // A unique name that is an existing directory gives a web site
                            // project; any other unlisted extension gives a language-less project.
                            if (Directory.Exists(uniqueName))
                            {
                                newProject = new Web20AddInProject(solution, projectFilePath, project);
                            }
                            else
                            {
                                newProject = new ErrorReporting.NoneLanguageAddInProject(solution, projectFilePath);
                            }
                            break;
                    }
                    newProject.IsInDeferredState = true;

                    return newProject;
                }
            }
            // Null comes back when no hierarchy is found, when an IVsProject has no type GUID, or
            // when the hierarchy is neither an IVsProject nor in the deferred state.
            return null;
        }
        /// <summary>
        /// Nothing to set up here; the extension tables are filled in the constructor.
        /// </summary>
        public override void InitializeService()
        {
        }

        public override void UnloadService()
        {
            // Clear runs first, emptying the solution and detaching the event handlers, so the
            // CloseSolution that follows stops threads and resets the fields without notifying any
            // SolutionClosed subscriber.
            this.Clear();
            this.CloseSolution();
        }

        /// <summary>
        /// Builds a solution holding only the given document's project, named after that DTE
        /// project, and reports progress on the status bar. If prj is null or the project cannot be
        /// loaded, CloseSolution runs and the status bar keeps "Opening files...". No earlier
        /// solution is closed first and no parse thread is started.
        /// </summary>
        private void SetMiscFilesSolution(Document document, Project prj)
        {
            IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
            statusBar.Message = "Opening files...";

            IProject project = null;
            if (prj != null)
            {
                _openSolutionFileName = prj.Name;

                _openSolution = new SolutionAddIn();

                project = ((SolutionAddIn)_openSolution).LoadDocumentProject(document, prj);
            }

            if (project == null)
            {
                CloseSolution();
                return;
            }
            _openSolution.Name = _openSolutionFileName;

            OnSolutionOpened(new SolutionEventArgs(_openSolution));

            statusBar.Message = "Ready";
        }

        /// <summary>
        /// Passes the open solution to the thread service's solution-load thread, covering all
        /// languages.
        /// </summary>
        private void OpenSolutionThread()
        {
            IThreadService services = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));

            services.RunSolutionLoadThread(_openSolution, EnumLanguages.All);
        }

        /// <summary>
        /// Stops the thread service's threads when that service is registered; CloseSolution calls
        /// this before raising SolutionClosed.
        /// </summary>
        private void TerminateAllThreads()
        {
            IThreadService threadService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));

            if (threadService != null)
            {
                threadService.TerminateAllThreads();
            }
        }

        private void CompleteReferenceLoad()
        {
            // Patch up the projects that reference other projects.
            if (_openSolution != null)
            {
                // Each project's ReferencedProjects is walked, so every project must have a
                // non-null collection there; a project without project references costs only an
                // empty inner loop.
                TalreLio.CodeObjectModel.Reflection.ProjectListDictionary projList = _openSolution.Projects;
                int projCount = projList.Count;
                for (int i = 0; i < projCount; i++)
                {
                    foreach (IProjectReference reference in projList[i].ReferencedProjects.Values)
                    {
                        reference.UpdateProjectReference();
                    }
                }
            }
        }

        /// <summary>
        /// RootPath is set to the solution's directory before the VisualStudioSolution is built
        /// with the configuration, MSBuild folder and console flag; for example "C:\Src\App.sln"
        /// sets it to "C:\Src". A missing file returns without building a solution.
        /// </summary>
        private void OpenSln(string fileName, string projectConfiguration, string msBuildFolder, bool consoleDetailed)
        {
            if (!FileUtilityService.IsExistingFile(fileName))
            {
                return;
            }
            _openSolutionFileName = fileName;
            FileUtilityService.RootPath = Path.GetDirectoryName(fileName);

            _openSolution = new ErrorReporting.VisualStudioSolution(_openSolutionFileName, projectConfiguration, msBuildFolder, consoleDetailed);

            _openSolution.Location = _openSolutionFileName;

        }

        /// <summary>
        /// RootPath is updated only when the solution file exists on disk. Location is taken from
        /// _openSolutionFileName, which OpenSolution sets only for an existing file, so an unsaved
        /// solution gets a null Location.
        /// </summary>
        private void OpenSln(EnvDTE.Solution solution)
        {
            if (solution == null)
            {
                return;
            }

            string fileName = solution.FullName;
            if (fileName.Length > 0)
            {
                if (File.Exists(fileName))
                {
                    FileUtilityService.RootPath = Path.GetDirectoryName(solution.FullName);
                }
            }

            _openSolution = new SolutionAddIn(solution);
            _openSolution.Location = _openSolutionFileName;
        }

        /// <summary>
        /// Lazily yields the DTE Project of each hierarchy that imports the given one; nothing runs
        /// until the caller starts enumerating. The shared-assets object at the root is asked for
        /// its importing projects, and both that call and the enumerator call go through reflection
        /// on explicit interface method names, so a failure in either yields nothing.
        /// </summary>
        public static IEnumerable<Project> EnumImportingProjects(IVsHierarchy hierarchy)
        {
            object property;
            Type type;
            IEnumerator hierarchies;

            int result = hierarchy.GetProperty(VSITEMID_ROOT, SharedAssetsProjectPropertyId, out property);
            if (result == 0 && property != null)
            {
                object importingProjects = null;
                try
                {
                    type = property.GetType();
                    if (type != null)
                    {
                        importingProjects = type.InvokeMember("Microsoft.VisualStudio.Shell.Interop.IVsSharedAssetsProject.EnumImportingProjects", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, property, null);
                    }
                }
                catch (Exception)
                {
                }

                if (importingProjects != null)
                {
                    hierarchies = null;
                    try
                    {
                        type = importingProjects.GetType();
                        if (type != null)
                        {
                            hierarchies = type.InvokeMember("Microsoft.VisualStudio.Shell.Interop.IVsEnumHierarchies.GetEnumerator", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, importingProjects, null) as IEnumerator;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (hierarchies != null)
                    {
                        while (hierarchies.MoveNext())
                        {
                            IVsHierarchy project = hierarchies.Current as IVsHierarchy;
                            if (project != null)
                            {
                                object extObject;
                                // A result of 0 is S_OK; a failed GetProperty, a null
                                // extensibility object or one that is not a DTE Project skips that
                                // hierarchy.
                                result = project.GetProperty(VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);
                                if (result == 0 && extObject != null)
                                {
                                    Project prj = extObject as Project;
                                    if (prj != null)
                                    {
                                        yield return prj;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected virtual void OnSolutionOpened(SolutionEventArgs e)
        {
            // FilterProjectFilesByPatterns runs only when at least one handler is subscribed, and
            // only after all handlers have run; with no subscribers the files are left unfiltered.
            if (SolutionOpened != null)
            {
                SolutionOpened(this, e);

                if (_openSolution != null)
                {
                    _openSolution.FilterProjectFilesByPatterns();
                }
            }
        }

        protected virtual void OnSolutionClosed(SolutionEventArgs e)
        {
            // CloseSolution raises this before the solution is cleared, so handlers still see its
            // projects.
            if (SolutionClosed != null)
            {
                SolutionClosed(this, e);
            }
        }

        public event SolutionEventHandler SolutionOpened;

        public event SolutionEventHandler SolutionClosed;

        #region IDisposable Members

        public void Dispose()
        {
            // Dropping the references does not close the solution or stop threads; UnloadService
            // is the path that does both.
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _openSolution = null;
                _openSolutionFileName = null;

                GC.SuppressFinalize(this);
            }
        }        

        #endregion
	}
}
