/*
 * Registers project files and assembly references with SolutionParserService as PendingChange
 * entries. File entries use the file's Key, and reference entries use a "ref:project.identity"
 * key. Each entry point picks a JobState: Queued or Running for files, and Suspended or Finished
 * for references. Every registering method fetches the parser service from ServiceManager and does
 * nothing if it is absent. The class also reports whether a file's Visual Studio document can be
 * edited, and it maps a running-document-table cookie to its project files.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

namespace Analysis;

internal sealed class ProjectEntryRegistrar
{
    /// <summary>
    /// Formatted with the invariant culture; for example, project "App" with reference identity
    /// "System.Xml" gives the key "ref:App.System.Xml".
    /// </summary>
    private const string ReferenceKeyFormat = "ref:{0}.{1}";

    private ProjectEntryRegistrar()
    {
    }

    public static void RegisterProjectFile(IProjectFile projectFile)
    {
        SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
        if (parserService != null)
        {
            parserService.AddEntry(projectFile.Key, new PendingChange(projectFile, JobState.Queued));
        }
    }

    /// <summary>
    /// One open document can belong to several projects, so each matching project file is queued
    /// under its own key.
    /// </summary>
    public static void RegisterProjectFile(uint documentCookie)
    {
        SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
        if (parserService != null)
        {
            string documentName;
            ProjectFileCollection projectFiles = FindProjectFilesByDocumentCookie(documentCookie, out documentName);
            if (projectFiles != null)
            {
                int count = projectFiles.Count;
                for (int i = 0; i < count; i++)
                {
                    IProjectFile projectFile = projectFiles[i];
                    // Null entries in the collection are skipped.
                    if (projectFile != null)
                    {
                        parserService.AddEntry(projectFile.Key, new PendingChange(projectFile, JobState.Queued));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike RegisterProjectFile, this enters the file in the Running state rather than Queued.
    /// </summary>
    public static void RegisterAddedProjectFile(IProjectFile projectFile)
    {
        SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
        if (parserService != null)
        {
            parserService.AddEntry(projectFile.Key, new PendingChange(projectFile, JobState.Running));
        }
    }

    public static void RegisterProject(IProject project)
    {
        RegisterProject(project, watchReferences: true);
    }

    /// <summary>
    /// Every project file is queued first; reference entries are added as Suspended only when
    /// watchReferences is true.
    /// </summary>
    public static void RegisterProject(IProject project, bool watchReferences)
    {
        SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
        if (parserService != null)
        {
            ProjectFileListDictionary projectFiles = project.ProjectFiles;
            if (projectFiles != null)
            {
                int count = projectFiles.Count;
                for (int i = 0; i < count; i++)
                {
                    IProjectFile projectFile = projectFiles[i];
                    parserService.AddEntry(projectFile.Key, new PendingChange(projectFile, JobState.Queued));
                }
            }
            if (!watchReferences)
            {
                return;
            }
            ProjectReferencesArray referencedAssemblies = project.ReferencedAssemblies;
            if (referencedAssemblies == null)
            {
                return;
            }
            int referenceCount = referencedAssemblies.Count;
            for (int i = 0; i < referenceCount; i++)
            {
                IProjectReference projectReference = referencedAssemblies[i];
                // The reference key joins the project name and reference identity, so the same
                // assembly referenced by two projects gets two separate entries.
                parserService.AddEntry(string.Format(CultureInfo.InvariantCulture, ReferenceKeyFormat, new object[2] { project.Name, projectReference.Identity }), new PendingChange(projectReference, JobState.Suspended));
            }
        }
    }

    public static void RegisterSolution(ISolution solution)
    {
        RegisterSolution(solution, watchReferences: true);
    }

    public static void RegisterSolution(ISolution solution, bool watchReferences)
    {
        // A null solution is ignored; each project is registered in turn with the same
        // watchReferences setting.
        if (solution == null)
        {
            return;
        }
        ProjectListDictionary projects = solution.Projects;
        if (projects != null)
        {
            int num = projects.Count;
            for (int i = 0; i < num; i++)
            {
                RegisterProject(projects[i], watchReferences);
            }
        }
    }

    /// <summary>
    /// Enters the project's files as Running, and enters as Finished only those references that
    /// have no error and are not used by another project.
    /// </summary>
    public static void RegisterProjectContents(IProject project)
    {
        SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
        if (parserService == null)
        {
            return;
        }
        ProjectFileListDictionary projectFiles = project.ProjectFiles;
        int num;
        int i;
        if (projectFiles != null)
        {
            num = projectFiles.Count;
            for (i = 0; i < num; i++)
            {
                IProjectFile projectFile = projectFiles[i];
                parserService.AddEntry(projectFile.Key, new PendingChange(projectFile, JobState.Running));
            }
        }
        ProjectReferencesArray referencedAssemblies = project.ReferencedAssemblies;
        if (referencedAssemblies == null)
        {
            return;
        }
        int count = referencedAssemblies.Count;
        for (int num2 = 0; num2 < count; num2++)
        {
            IProjectReference projectReference = referencedAssemblies[num2];
            // Null references, references with an error, and references shared with another
            // project are skipped.
            if (projectReference == null || projectReference.Error || projectReference.UsedInOtherProjects())
            {
                continue;
            }
            parserService.AddEntry(string.Format(CultureInfo.InvariantCulture, ReferenceKeyFormat, new object[2] { project.Name, projectReference.Identity }), new PendingChange(projectReference, JobState.Finished));
        }
    }

    public static void RegisterReference(IProject project, IProjectReference projectReference)
    {
        SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
        // A reference marked with an error is not registered.
        if (parserService != null && !projectReference.Error)
        {
            parserService.AddEntry(string.Format(CultureInfo.InvariantCulture, ReferenceKeyFormat, new object[2] { project.Name, projectReference.Identity }), new PendingChange(projectReference, JobState.Suspended));
        }
    }

    public static void RegisterUnusedReference(IProject project, IProjectReference projectReference)
    {
        SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
        if (parserService == null)
        {
            return;
        }
        // A reference is entered as Finished only when it is non-null, has no error and is not
        // used by another project; in any other case nothing is added.
        if (projectReference != null && !projectReference.Error && !projectReference.UsedInOtherProjects())
        {
            parserService.AddEntry(string.Format(CultureInfo.InvariantCulture, ReferenceKeyFormat, new object[2] { project.Name, projectReference.Identity }), new PendingChange(projectReference, JobState.Finished));
        }
    }

    /// <summary>
    /// Returns true only when the DTE solution finds a project item for the file's full path and
    /// that item has an open document that is not read-only; every other case returns false.
    /// </summary>
    public static bool IsFileEditable(IProjectFile projectFile)
    {
        Solution solution = null;
        ProjectItem projectItem = null;
        Document document = null;
        try
        {
            try
            {
                IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambienceAddInService != null && ambienceAddInService.ApplicationObject != null)
                {
                    solution = ambienceAddInService.ApplicationObject.Solution;
                    try
                    {
                        // A failed lookup is logged and treated as "item not found", so the method
                        // falls through and returns false.
                        projectItem = solution.FindProjectItem(projectFile.FullName);
                    }
                    catch (Exception exception)
                    {
                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
                    }
                    if (projectItem != null)
                    {
                        try
                        {
                            // Reading Document can throw NotImplementedException for some project
                            // items; that case is swallowed and the result is false.
                            document = projectItem.Document;
                            if (document != null)
                            {
                                return !document.ReadOnly;
                            }
                        }
                        catch (NotImplementedException)
                        {
                        }
                    }
                }
            }
            catch (COMException)
            {
            }
        }
        finally
        {
            // The COM references are released in reverse order of acquisition; this runs on every
            // path, including the early return.
            MemoryUtil.ReleaseComObject(ref document);
            MemoryUtil.ReleaseComObject(ref projectItem);
            MemoryUtil.ReleaseComObject(ref solution);
        }
        return false;
    }

    /// <summary>
    /// documentName stays null unless the running document table is reached.
    /// </summary>
    internal static ProjectFileCollection FindProjectFilesByDocumentCookie(uint documentCookie, out string documentName)
    {
        documentName = null;
        IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
        if (packageService != null)
        {
            IVsRunningDocumentTable vsRunningDocumentTable = (IVsRunningDocumentTable)packageService.GetService(typeof(SVsRunningDocumentTable));
            if (vsRunningDocumentTable != null)
            {
                // Only the document's moniker, its full name, is kept from the running-document
                // info.
                vsRunningDocumentTable.GetDocumentInfo(documentCookie, out _, out _, out _, out documentName, out _, out _, out _);
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                if (projectService != null)
                {
                    // The returned collection can hold several project files when the same file
                    // name appears in more than one project.
                    return projectService.GetProjectFilesByFileName(documentName);
                }
            }
        }
        return null;
    }
}
