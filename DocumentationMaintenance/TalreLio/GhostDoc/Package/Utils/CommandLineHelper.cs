namespace TalreLio.GhostDoc.Package.Utils
{
  using System;
  using TalreLio.GhostDoc.Package;
  using TalreLio.Core.Services;
  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.Core.ExceptionHandling;
  using global::DocumentationMaintenance;

  /// <summary>
  /// A helper class for command line operations.
  /// </summary>
  public class CommandLineHelper
	{
    /// <summary>
    /// Initializes a new instance of the <see cref="CommandLineHelper"/> class.
    /// </summary>
    public CommandLineHelper() {}

    /// <summary>
    /// Initializes the environment.
    /// </summary>
    /// <param name="solutionFileName">Name of the solution file.</param>
    /// <param name="projectConfiguration">The project configuration.</param>
    /// <param name="msBuildFolder">The full path of the MSBuild toolset folder.</param>
    /// <param name="consoleDetailed">Indicates whether the console logging will be
    /// detailed or not.</param>
    public void Initialize(string solutionFileName, string projectConfiguration, string msBuildFolder, bool consoleDetailed)
    {
      try
      {
        // Registration has to run first, because the IProjectService lookup below reads from the
        // same ServiceManager registry.
        new ServiceRegistrar(null).Initialize(true);
      }
      catch (Exception e)
      {
        UnhandledExceptionManager.LogExceptionHandler(e);
        // A failed registration is only logged; the solution is then left unopened and the caller
        // gets no signal.
        return;
      }

      IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof (IProjectService));
      // When registration succeeded, opening the solution here is the whole effect of Initialize.
      projectService.OpenSolutionFromFileName(solutionFileName, projectConfiguration,msBuildFolder, consoleDetailed);
    }

    /// <summary>
    /// Generates all documentation files.
    /// </summary>
    /// <param name="applicationObj">The application obj.</param>
    /// <param name="memberObj">The member obj.</param>
    /// <param name="solution">The solution.</param>
    /// <param name="selectedProjects">The selected projects.</param>
    /// <param name="helpFileFolder">The help file folder.</param>
    /// <param name="helpFileName">Name of the help file.</param>
    /// <param name="pm">A double progress monitor; it is not passed on.</param>
    /// <param name="isEval">Indicates whether this is an evaluation run.</param>
    /// <param name="consoleDetailed">Indicates whether the console logging will be
    /// detailed or not.</param>
    /// <returns>The result of the help generation.</returns>
    public string GenerateSolutionHelp(object applicationObj, object memberObj, ISolution solution, string[] selectedProjects,
      string helpFileFolder, string helpFileName, IDoubleProgressMonitor pm, bool isEval, bool consoleDetailed)
    {
      // The builder comes from the service registry, so Initialize has to have registered services
      // before this call.
      HelpDocumentationBuilder generateAllDocumentationCommand =
        (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof (HelpDocumentationBuilder));

      return generateAllDocumentationCommand.ShowCommentPreview(null, null, solution,
                                                                selectedProjects, helpFileFolder, helpFileName, null, isEval, consoleDetailed, null);
    }
	}
}
