using EnvDTE;

using TalreLio.Core.Threading;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using App.PropertyFiles;

namespace TalreLio.Core.Services
{
    #region OpenSolutionThread class
    /// <summary>
    /// Represents a service for opening a solution when the IDE loaded finished
    /// </summary>
    public sealed class OpenSolutionThread
    {
        #region OpenSolutionThread()
        /// <summary>
        /// Initialize a new instance of the OpenSolutionThread class
        /// </summary>
        private OpenSolutionThread()
        {
        }
        #endregion // OpenSolutionThread()

        // Public Methods
        #region Start(Solution solutionObject)
        /// <summary>
        /// Start opening of the solution
        /// </summary>
        /// <param name="solutionObject">The solution to open</param>
        public static void Start(Solution solutionObject)
        {
            // This controller is not tracked by ThreadService and gets no status handler, so Busy
            // and TerminateAllThreads never see it.
            ThreadController thread = new ThreadController(new SolutionOpenThread(solutionObject));
            // Start returns without waiting, so the solution opens in the background.
            thread.Start();
        }
        #endregion // Start(Solution solutionObject)
    }
    #endregion // OpenSolutionThread class
}

namespace App.PropertyFiles
{
    #region SolutionOpenThread
    /// <summary>
    /// Represents a thread that opens the solution
    /// </summary>
    internal sealed class SolutionOpenThread : ThreadBase
    {
        // Variables
        #region Variables
        // Member variables
        private Solution _solutionObject;
        // Services
        private IProjectService _projectService;
        #endregion Variables

        // Public constructors
        #region SolutionOpenThread(Solution solutionObject)
        /// <summary>
        /// Initializes a new instance of the SolutionOpenThread class
        /// </summary>
        /// <param name="solutionObject">The EnvDTE.Solution object to open</param>
        public SolutionOpenThread(Solution solutionObject) : base()
        {
            // Services are looked up when the job is created; Run then uses only the stored
            // project service.
            _solutionObject = solutionObject;
            _projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
        }
        #endregion // SolutionOpenThread(Solution solutionObject)
    
        // Public overridden methods
        #region Run()
        /// <summary>
        /// The entry point of the thread, violates the thread entry signature.
        /// </summary>
        public override void Run()
        {
            // This job fires no status ticks, so its state moves only through RunOuter.
            try
            {
                // All exceptions, including StopRequestException, are swallowed here, so RunOuter
                // always sees Run return normally.
                _projectService.OpenSolution(_solutionObject);
            }
            catch 
            {
            }
        }
        #endregion // Run()
    }
    #endregion // SolutionOpenThread
}
