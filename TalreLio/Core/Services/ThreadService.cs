using System.Timers;
using System.Collections;
using EnvDTE;

using TalreLio.Core.Threading;

using TalreLio.CodeObjectModel.Reflection;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;
using TalreLio.Core.Services;

using App.PropertyFiles;

namespace TalreLio.Core.Services
{
    #region ThreadService class
    /// <summary>
    /// Represents a service for long running operations
    /// </summary>
    public sealed class ThreadService : AbstractService , IThreadService
    {
        // The active threads
        private ArrayList _threads = new ArrayList();


        // Public constructors
        #region ThreadService()
        /// <summary>
        /// Initialize a new instance of the ThreadService class
        /// </summary>
        public ThreadService()
        {
        }
        #endregion // ThreadService()

        // Public properties
        #region Busy
        /// <summary>
        /// Gets a value indicating whether any threads are busy
        /// </summary>
        public bool Busy
        {
            // True while any tracked thread last reported either Running or Parsing, so it
            // combines the two state scans below.
            get { return (this.Caching || this.Parsing); }
        }
        #endregion // Busy

        #region Caching
        /// <summary>
        /// Gets a value indicating whether a thread is running that is caching the data
        /// </summary>
        public bool Caching
        {
            get 
            {
                // Locking the list keeps StatusSignal from removing an entry while the loop
                // indexes into it.
                lock (_threads)
                {
                    // The count is read once inside the lock; removals from StatusSignal also take
                    // this lock, so the count stays valid for the loop.
                    int cnt = _threads.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        // The list is untyped, so each entry is cast, and anything that is not a
                        // ThreadController is skipped.
                        ThreadController td = _threads[i] as ThreadController;

                        if (td != null)
                        {
                            // Only the Running state counts as caching here; a thread that last
                            // reported Parsing is counted by the Parsing property instead.
                            if(td.LastStatus.State == StatusTickEventArgs.ThreadState.Executing)
                            {
                                return true;
                            }
                        }
                    }
                }

                // An empty list, or one whose threads are all in other states, reports false.
                return false;
            }
        }
        #endregion // Caching

        #region Parsing
        /// <summary>
        /// Gets a value indicating whether a thread is running that is parsing the definitions from the code
        /// </summary>
        public bool Parsing
        {
            // Same scan as Caching, but it matches the Parsing state, which the jobs fire before
            // calling into the parser service.
            get 
            {
                // Same lock as Caching and StatusSignal, so the scan never sees a half-removed
                // entry.
                lock (_threads)
                {
                    int cnt = _threads.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        ThreadController td = _threads[i] as ThreadController;

                        if (td != null)
                        {
                            // A thread moves out of this state once it fires Running or
                            // JoiningWithMainThread, or when RunOuter overwrites its status.
                            if(td.LastStatus.State == StatusTickEventArgs.ThreadState.Parsing)
                            {
                                return true;
                            }
                        }
                    }
                }

                // False when no tracked thread last reported Parsing, including when the list is
                // empty.
                return false;
            }
        }
        #endregion // Parsing

        // Public Methods
        #region RunSolutionLoadThread(ISolution solution, Languages languages)
        /// <summary>
        /// Run a new thread to load a solution.
        /// </summary>
        /// <param name="solution">The ISolution to load</param>
        /// <param name="languages">The languages to use</param>
        public void RunSolutionLoadThread(ISolution solution, Languages languages)
        {
            // Loading a solution replaces all earlier work, so every tracked thread is stopped and
            // the list is cleared first, instead of waiting as the project and reference loads do.
            TerminateAllThreads();

            // The job reports progress through the status bar's monitor.
            IStatusBarService statusService = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;
            SolutionParseJob thread = new SolutionParseJob(solution, languages, statusService.ProgressMonitor);
            StartTracked(thread);
        }
        #endregion // RunSolutionLoadThread(ISolution solution, Languages languages)

        #region RunProjectsLoadThread(Collection<IProject> projects, Languages languages)
        /// <summary>
        /// Run a new thread to load projects.
        /// </summary>
        /// <param name="projects">A collection of Project to load</param>
        /// <param name="languages">The languages to use</param>
        public void RunProjectsLoadThread(System.Collections.ObjectModel.Collection<IProject> projects, Languages languages)
        {
            // wait for all other threads to finish
            this.WaitForThreadsFinished();

            // Runs only after WaitForThreadsFinished, so this job does not overlap a parse or
            // cache thread that is still running.
            IStatusBarService statusService = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;
            ProjectsParseJob thread = new ProjectsParseJob(projects, languages, statusService.ProgressMonitor);

            // Same start pattern as the solution load: subscribe, start, then track.
            StartTracked(thread);
        }
        #endregion // RunProjectsLoadThread(Collection<IProject> projects, Languages languages)

        #region RunProjectLoadThread(IProject project, Languages languages)
        /// <summary>
        /// Run a new thread to load a project.
        /// </summary>
        /// <param name="project">The IProject to load</param>
        /// <param name="languages">The languages to use</param>
        public void RunProjectLoadThread(IProject project, Languages languages)
        {
            // wait for all other threads to finish
            this.WaitForThreadsFinished();

            // Waits first like the other project loads, then reports through the shared status bar
            // progress monitor.
            IStatusBarService statusService = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;
            ProjectLoadThread thread = new ProjectLoadThread(project, languages, statusService.ProgressMonitor);
            
            // The subscription lets StatusSignal drop this controller once the job reports
            // JoiningWithMainThread.
            StartTracked(thread);
        }
        #endregion // RunProjectLoadThread(IProject project, Languages languages)

        #region RunReferenceLoadThread(IProjectReference reference)
        /// <summary>
        /// Run a new thread to load a IProjectReference.
        /// </summary>
        /// <param name="reference">The IProjectReference to load</param>
        public void RunReferenceLoadThread(IProjectReference reference)
        {
            // wait for all other threads to finish
            this.WaitForThreadsFinished();

            // Reference loads also wait for running parse and cache threads, then report through
            // the same progress monitor.
            IStatusBarService statusService = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;
            ProjectReferenceLoadJob thread = new ProjectReferenceLoadJob(reference, statusService.ProgressMonitor);
            
            // Tracked like the other jobs so Busy and TerminateAllThreads can see it.
            StartTracked(thread);
        }
        #endregion // RunReferenceLoadThread(IProjectReference reference)

        #region RunProjectFileParseThread(string fileName)
        /// <summary>
        /// Run a new thread to load parse information on a file
        /// </summary>
        /// <param name="fileName">The name of the file to parse</param>
        public void RunProjectFileParseThread(string fileName)
        {
            // Single file parses do not wait for other threads, so they can run alongside a
            // project or solution load.
            ParseFileThread thread = new ParseFileThread(fileName);
            
            // Subscribe before Start so the final tick reaches StatusSignal.
            StartTracked(thread);
        }
        #endregion // RunProjectFileParseThread(string fileName)

        #region RunRemoveProjectFileParseInformationThread(IProjectFile projectFile)
        /// <summary>
        /// Run a new thread to remove parse information of an removed file
        /// </summary>
        /// <param name="projectFile">The IProjectFile of which to remove all file information</param>
        public void RunRemoveProjectFileParseInformationThread(IProjectFile projectFile)
        {
            // Removal jobs start at once, without waiting for other threads.
            ProjectFileRemoveJob thread = new ProjectFileRemoveJob(projectFile);

            // Tracked and untracked through StatusSignal in the same way as the parse jobs.
            StartTracked(thread);
        }
        #endregion // RunRemoveProjectFileParseInformationThread(IProjectFile projectFile)

        #region RunMarkProjectFileThread(object windowObject)
        /// <summary>
        /// Run a new thread to start marking a project file as new (if it changed in comparision to the project file)
        /// </summary>
        /// <param name="windowObject">The currently active window object</param>
        public void RunMarkProjectFileThread(object windowObject)
        {
            // A non-Window argument gives null here, and the job's Run then reads Document from
            // that null window.
            Window window = windowObject as EnvDTE.Window;
                
            // The job only marks the file; it does not wait for or replace other tracked threads.
            MarkProjectFileThread thread = new MarkProjectFileThread(window);

            // Started without waiting, like the single file parse.
            StartTracked(thread);
        }
        #endregion // RunMarkProjectFileThread

        #region RunCollectParseInformationThread()
        /// <summary>
        /// Run a new thread to collect parse information when threads are finished parsing and caching
        /// </summary>
        public void RunCollectParseInformationThread()
        {
        }
        #endregion // RunCollectParseInformationThread()

        #region StartTracked(ThreadBase job)
        /// <summary>
        /// Runs a job on its own controller and tracks it until it reports JoiningWithMainThread.
        /// </summary>
        /// <param name="job">The job to run</param>
        private void StartTracked(ThreadBase job)
        {
            ThreadController threadController = new ThreadController(job);
            // The handler is attached before Start so the final JoiningWithMainThread tick, which
            // removes the controller from the list, cannot be missed.
            threadController.EventStatusTick += this.StatusSignal;
            threadController.Start();
            // The controller is added after Start, so it becomes visible to Busy and
            // WaitForThreadsFinished only from this point on.
            lock (_threads)
            {
                _threads.Add(threadController);
            }
        }
        #endregion // StartTracked(ThreadBase job)

        #region StatusSignal(object sender, StatusTickEventArgs e)
        /// <summary>
        /// Receive status update events from the threads.
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">The parameter describing the new status</param>
        private void StatusSignal(object sender, StatusTickEventArgs e)
        {
            // Only the final tick matters here; earlier ticks leave the controller in the list.
            if (e.State == StatusTickEventArgs.ThreadState.JoiningWithMainThread)
            {
                // Unsubscribing before removal means no later tick from this controller reaches
                // the service.
                ThreadController td = (ThreadController)sender;
                td.EventStatusTick -= this.StatusSignal;

                // Same lock as the scans in Caching, Parsing and TerminateAllThreads.
                lock (_threads)
                {
                    _threads.Remove(td);
                }
            }
        }
        #endregion // StatusSignal(object sender, StatusTickEventArgs e)

        #region TerminateAllThreads()
        /// <summary>
        /// Terminate all threads that are not joining with the main thread.
        /// </summary>
        public void TerminateAllThreads()
        {
            // After UnloadService the list is null, so a later call returns here instead of
            // throwing.
            if (_threads == null)
            {
                return;
            }

            // Holds the lock for the whole termination pass, so StatusSignal removals wait until
            // Clear has run.
            lock (_threads)
            {
                // Threads that already reported JoiningWithMainThread are left alone and are only
                // dropped by Clear below.
                int cnt = _threads.Count;
                for (int i = 0; i < cnt; i++) 
                {
                    ThreadController td = _threads[i] as ThreadController;

                    if (td != null)
                    {
                        // check if thread is running
                        if (td.LastStatus.State != StatusTickEventArgs.ThreadState.JoiningWithMainThread)
                        {
                            // terminate it
                            bool terminated = td.Terminate(1000);

                            // dispose it
                            td.Dispose();
                        }
                    }
                    // Clearing the local has no effect on the list; Clear below releases all
                    // entries, including ones that were not terminated.
                    td = null;
                }
                // Emptying the list means Busy reports false right after this call.
                _threads.Clear();
            }
        }
        #endregion // TerminateAllThreads()

        #region WaitForThreadsFinished()
        /// <summary>
        /// Wait for all threads to finish.
        /// </summary>
        public void WaitForThreadsFinished()
        {
            // Busy waiting: it yields the time slice and polls until no tracked thread last
            // reported Parsing or Running.
            while (this.Parsing || this.Caching)
            {
                // Thread.Yield gives up only the rest of the time slice to a ready thread on the
                // same processor, so this loop keeps using processor time.
                System.Threading.Thread.Yield();
            }
        }
        #endregion // WaitForThreadsFinished()

        // Public overridden Methods
        #region UnloadService()
        /// <summary>
        /// Called, when the service is unloaded
        /// </summary>
        public override void UnloadService()
        {
            // Any exception during shutdown is swallowed, so unloading always completes.
            try
            {
                // kill all threads
                this.TerminateAllThreads();

                // remove running threads cache
                if (_threads != null)
                {
                    // Setting the list to null is what makes the null check in TerminateAllThreads
                    // necessary.
                    _threads.Clear();
                    _threads = null;
                }
            }
            catch 
            {
            }
        }
        #endregion // UnloadService()
    }
    #endregion // ThreadService class
}
