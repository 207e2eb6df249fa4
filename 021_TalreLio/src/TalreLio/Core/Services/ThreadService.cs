/*
 * Starts background workers, each wrapped in a ThreadController, and keeps the live controllers in
 * a shared list so callers can ask whether any is running, wait for them or stop them. Each Run
 * method creates the worker, hooks OnThreadController_StatusTick, adds the controller under the
 * list lock and only then starts it; the tick handler unhooks and removes a controller once it
 * reports Finished. Solution loads first terminate every listed thread, project and reference
 * loads first block until none is executing, and the file parse, remove and mark workers start at
 * once alongside any others. UnloadService terminates everything and drops the list.
 */
using System.Collections;
using System.Diagnostics;
using EnvDTE;
using ErrorReporting;
using TalreLio.Core.Threading;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Win32;

namespace TalreLio.Core.Services
{
  public sealed class ThreadService : AbstractService, IThreadService
  {
    #region Private Fields
    /// <summary>
    /// Shared between caller threads and the status-tick handler, so reads, adds and removals take
    /// a lock on this list.
    /// </summary>
    private ArrayList threads = new ArrayList();
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ThreadService"/> class.
    /// </summary>
    public ThreadService()
    { }
    #endregion

    #region Public Properties
    /// <summary>
    /// Evaluates Caching, then Parsing only if Caching is false; both run the same test, so this is
    /// true exactly when some listed controller last reported Executing.
    /// </summary>
    public bool Busy
    {
      get
      {
        return (Caching ? true : Parsing);
      }
    }
    /// <summary>
    /// Scans under the lock for a controller whose LastStatus is Executing; null entries are
    /// skipped, and a controller that has not yet ticked or has reported Finished does not count.
    /// </summary>
    public bool Caching
    {
      get
      {
        lock (threads)
        {
          for (int i = 0, count = threads.Count; i < count; i++)
          {
            TalreLio.Core.Threading.ThreadController thread = (TalreLio.Core.Threading.ThreadController)threads[i];

            if (thread != null && thread.LastStatus.State == StatusTickEventArgs.ThreadState.Executing)
              return true;
          }
        }
        return false;
      }
    }
    /// <summary>
    /// Uses the same scan and test as Caching.
    /// </summary>
    public bool Parsing
    {
      get
      {
        lock (threads)
        {
          for (int i = 0, count = threads.Count; i < count; i++)
          {
            TalreLio.Core.Threading.ThreadController thread = (TalreLio.Core.Threading.ThreadController)threads[i];

            if (thread != null && thread.LastStatus.State == StatusTickEventArgs.ThreadState.Executing)
              return true;
          }
        }
        return false;
      }
    }
    #endregion

    #region ISolutionParsingService
    /// <summary>
    /// Running loads are abandoned rather than waited for: TerminateAllThreads stops unfinished
    /// controllers and empties the list before the new controller is added.
    /// </summary>
    public void RunSolutionLoadThread(ISolution solution, Languages languages)
    {
      TerminateAllThreads();

      // The status bar's progress monitor is handed to the worker for progress reporting; if the
      // lookup returns null, reading ProgressMonitor throws before any thread starts.
      IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

      // load projects in separate thread
      TalreLio.Core.Threading.ThreadController thread = new TalreLio.Core.Threading.ThreadController(
        new ParseSolutionThread(solution, languages, statusBar.ProgressMonitor));

      thread.EventStatusTick += new StatusTickEventHandler(OnThreadController_StatusTick);
      // The add happens before Start and under the lock, so Ended cannot fire before the
      // controller is listed.
      lock (threads)
      { threads.Add(thread); }
      thread.Start();
    }
    public void RunProjectsLoadThread(System.Collections.ObjectModel.Collection<IProject> projects, Languages languages)
    {
      // Blocks the calling thread, polling every 200 ms, until no listed controller is Executing,
      // so this load queues behind earlier ones instead of cancelling them.
      WaitForThreadsFinished();

      IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

      TalreLio.Core.Threading.ThreadController thread = new TalreLio.Core.Threading.ThreadController(
        new ProjectsLoadWorker(projects, languages, statusBar.ProgressMonitor));

      thread.EventStatusTick += new StatusTickEventHandler(OnThreadController_StatusTick);
      lock (threads)
      { threads.Add(thread); }
      thread.Start();
    }
    public void RunProjectLoadThread(IProject project, Languages languages)
    {
      // Same queueing as RunProjectsLoadThread: the call returns only after earlier executing
      // controllers have moved on.
      WaitForThreadsFinished();

      IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

      TalreLio.Core.Threading.ThreadController thread = new TalreLio.Core.Threading.ThreadController(
        new ParseProjectThread(project, languages, statusBar.ProgressMonitor));

      thread.EventStatusTick += new StatusTickEventHandler(OnThreadController_StatusTick);
      lock (threads)
      { threads.Add(thread); }
      thread.Start();
    }
    public void RunReferenceLoadThread(IProjectReference reference)
    {
      WaitForThreadsFinished();

      IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

      TalreLio.Core.Threading.ThreadController thread = new TalreLio.Core.Threading.ThreadController(
        new ParseReferenceThread(reference, statusBar.ProgressMonitor));

      thread.EventStatusTick += new StatusTickEventHandler(OnThreadController_StatusTick);
      lock (threads)
      { threads.Add(thread); }
      thread.Start();
    }
    /// <summary>
    /// Starts with no wait or termination, so a file parse can run at the same time as project or
    /// solution loads.
    /// </summary>
    public void RunProjectFileParseThread(string fileName)
    {
      TalreLio.Core.Threading.ThreadController thread = new TalreLio.Core.Threading.ThreadController(
        new ParseFileWorker(fileName));

      thread.EventStatusTick += new StatusTickEventHandler(OnThreadController_StatusTick);
      lock (threads)
      { threads.Add(thread); }
      thread.Start();
    }
    public void RunRemoveProjectFileParseInformationThread(IProjectFile projectFile)
    {
      TalreLio.Core.Threading.ThreadController thread = new TalreLio.Core.Threading.ThreadController(
        new RemoveProjectFileThread(projectFile));

      thread.EventStatusTick += new StatusTickEventHandler(OnThreadController_StatusTick);
      lock (threads)
      { threads.Add(thread); }
      thread.Start();
    }
    /// <summary>
    /// A windowObject that is not an EnvDTE Window becomes null through the as cast, and the worker
    /// receives null.
    /// </summary>
    public void RunMarkProjectFileThread(object windowObject)
    {
      TalreLio.Core.Threading.ThreadController thread = new TalreLio.Core.Threading.ThreadController(
        new MarkProjectFileWorker(windowObject as Window));

      thread.EventStatusTick += new StatusTickEventHandler(OnThreadController_StatusTick);
      lock (threads)
      { threads.Add(thread); }
      thread.Start();
    }
    public void RunCollectParseInformationThread()
    { }
    /// <summary>
    /// Only a Finished tick detaches the controller; Executing ticks need no handling here because
    /// Caching and Parsing read LastStatus directly. Unsubscribing with a new delegate instance
    /// works because delegates compare equal by target and method.
    /// </summary>
    private void OnThreadController_StatusTick(object sender, StatusTickEventArgs e)
    {
      if (e.State == StatusTickEventArgs.ThreadState.Finished)
      {
        TalreLio.Core.Threading.ThreadController thread = (TalreLio.Core.Threading.ThreadController)sender;
        thread.EventStatusTick -= new StatusTickEventHandler(OnThreadController_StatusTick);

        lock (threads)
        { threads.Remove(thread); }
      }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Each unfinished controller gets a 1000 ms terminate timeout and is then disposed; finished
    /// ones are left as they are. The list is cleared afterwards, so a controller that reports
    /// Finished later finds nothing to remove. The null check covers calls made after UnloadService
    /// has dropped the list.
    /// </summary>
    public void TerminateAllThreads()
    {
      if (threads == null)
        return;

      lock (threads)
      {
        for (int i = 0, count = threads.Count; i < count; i++)
        {
          TalreLio.Core.Threading.ThreadController thread = (TalreLio.Core.Threading.ThreadController)threads[i];

          if (thread != null)
          {
            if (thread.LastStatus.State != StatusTickEventArgs.ThreadState.Finished)
            {
              // Terminate reports whether the thread stopped within 1000 ms; the result is only
              // logged, and the controller is disposed either way.
              bool terminated = thread.Terminate(1000);

              Debug.WriteLine("Thread " + thread.Name + " terminated = " + terminated.ToString());

              thread.Dispose();
            }
          }
          thread = null;
        }

        threads.Clear();
      }
    }
    /// <summary>
    /// Polls with 200 ms sleeps; if a controller never reports a state other than Executing, this
    /// loop does not end.
    /// </summary>
    public void WaitForThreadsFinished()
    {
      while (Parsing || Caching)
        System.Threading.Thread.Sleep(200);
    }
    /// <summary>
    /// Any exception during shutdown is swallowed. Afterwards the list is null, so the Run methods,
    /// which lock on it, must not be called once the service is unloaded.
    /// </summary>
    public override void UnloadService()
    {
      try
      {
        TerminateAllThreads();

        if (threads != null)
        {
          threads.Clear();
          threads = null;
        }
      }
      catch
      {
      }
    }
    #endregion
  }
}
