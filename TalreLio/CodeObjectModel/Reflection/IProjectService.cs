/*
 * Manages the open solution and its projects. It opens solutions from several sources, declares
 * SolutionOpened and SolutionClosed events, finds projects and project files by name, and adds,
 * removes and renames project items. It also creates standalone projects and project files,
 * reports which solution, project and file names are supported, loads project and assembly
 * references, and exposes three Hashtables of supported extensions.
 */
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IProjectService
  {
    bool HasProjects { get; }

    ISolution CurrentOpenSolution { get; set; }

    Hashtable AspNetSupportedExtensions { get; }
    Hashtable JavascriptSupportedExtensions { get; }
    Hashtable TypeScriptSupportedExtensions { get; }

    void Clear();

    string GetOutputAssemblyName(string projectName);

    void CloseSolution();

    void OpenSolutionFromDTE(object app);

    void OpenSolution(object solution);

    /// <summary>
    /// OpenSolution takes the solution as an untyped object; this overload adds a parseSolution
    /// flag.
    /// </summary>
    void OpenSolution(object solution, bool parseSolution);

    /// <summary>
    /// This overload works from a file path and a configuration string instead of an object.
    /// </summary>
    void OpenSolutionFromFileName(string fileName, string projectConfiguration);

    /// <summary>
    /// The same, with the MSBuild folder to load projects with and console output of each loaded project.
    /// </summary>
    void OpenSolutionFromFileName(string fileName, string projectConfiguration, string msBuildFolder, bool consoleDetailed);

    /// <summary>
    /// AfterSolutionLoadComplete is a separate call from the open methods; IProject has a matching
    /// AfterProjectLoadComplete.
    /// </summary>
    void AfterSolutionLoadComplete();

    IProject GetProjectByName(string projectName);

    IProjectFile GetProjectFileByFileName(string projectName, string fileName);
    /// <summary>
    /// GetProjectFileByFileName needs a project name and returns one file, while this method takes
    /// only a file name and returns a collection.
    /// </summary>
    ProjectFileCollection GetProjectFilesByFileName(string fileName);

    void AddProjectFileToProject(object projectItemObject);

    /// <summary>
    /// Removal works either from an untyped project item object or from an IProjectFile already in
    /// the model.
    /// </summary>
    void RemoveProjectItemFromProject(object projectItemObject);
    void RemoveProjectFileFromProject(IProjectFile projectFile);

    void RenameProjectFileInProject(object projectItemObject, string oldName);
    void RenameDirectoryInProject(string projectFullName, string oldDirName, string newDirName);

    IProject GetMiscFilesProject(object documentObject);

    object AddProjectItemFromFile(IProject project, string filePath, bool isActive);

    /// <summary>
    /// CreateProjectFile has a no-argument form and one that takes a project, a name and a full
    /// name.
    /// </summary>
    IProjectFile CreateProjectFile();
    IProjectFile CreateProjectFile(IProject project, string name, string fullName);

    bool IsSupportedSolution(string fileName);
    bool IsSupportedProject(string fileName);
    bool IsSupportedProjectFile(string fileName);

    // File parser operations
    IProject CreateCSharpProject();
    IProject CreateVBProject();
    IProjectFile CreateProjectFileWithEmptyProject(string fileName);

    /// <summary>
    /// Handlers attached to these events receive a SolutionEventHandler call.
    /// </summary>
    event SolutionEventHandler SolutionOpened;
    event SolutionEventHandler SolutionClosed;

    /// <summary>
    /// Reference handlers come in project and assembly pairs, each taking an untyped reference
    /// object and an IProject, and LoadReference and LoadAssemblyReference return an
    /// IProjectReference.
    /// </summary>
    void ReferenceEvents_ReferenceAdded(object referenceObject, IProject project);
    void ReferenceEvents_ReferenceRemoved(object referenceObject, IProject project);
    IProjectReference LoadReference(object referenceObject, IProject project);
    void ReferenceEvents_AssemblyReferenceAdded(object referenceObject, IProject project);
    void ReferenceEvents_AssemblyReferenceRemoved(object referenceObject, IProject project);
    IProjectReference LoadAssemblyReference(object referenceObject, IProject project);
    object GetHierarchy(string projectName);

    void DumpSolutionProjectFiles();
  }
}
