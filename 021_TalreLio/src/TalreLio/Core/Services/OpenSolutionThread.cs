/*
 * Wraps the given solution in an OpenSolutionWorker and starts it on a new ThreadController; the
 * controller is not kept, so nothing here can wait for it or stop it.
 */
using EnvDTE;
using EnvDTE80;
using ErrorReporting;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Threading;
using TalreLio.Core.Win32;

namespace TalreLio.Core.Services
{
  public sealed class OpenSolutionThread
  {
    private OpenSolutionThread()
    { }

    public static void Start(Solution solutionObject)
    {
      ThreadController thread = new ThreadController(new OpenSolutionWorker(solutionObject));

      thread.Start();
    }
  }
}
