/*
 * Background worker that passes a Visual Studio solution to the project service's OpenSolution,
 * with the service looked up at construction. It fires no status ticks, and Run swallows every
 * exception, so a failed open leaves no trace here.
 */
using TalreLio.Core.Threading;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

namespace ErrorReporting
{
  internal sealed class OpenSolutionWorker : ThreadBase
  {
    #region Private Fields
    private Solution solutionObject;
    private IProjectService projectService;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="OpenSolutionWorker"/> class.
    /// </summary>
    /// <param name="solutionObject">The Visual Studio solution object.</param>
    public OpenSolutionWorker(Solution solutionObject)
    {
      this.solutionObject = solutionObject;
      // Resolved on the constructing thread, before the controller starts Run.
      this.projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
    }
    #endregion

    #region Public Methods
    public override void Run()
    {
      try
      {
        projectService.OpenSolution(solutionObject);
      }
      catch
      {
      }
    }
    #endregion
  }
}
