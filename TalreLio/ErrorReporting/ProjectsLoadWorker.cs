/*
 * Background worker that parses a set of projects and then loads their references, reporting
 * through a two-level progress monitor. A static mutex shared by every instance serialises Run, so
 * two project-set loads never overlap even if started together. Run parses every project first,
 * then walks the projects again to load references, advancing the total progress once per project.
 * Its finally block forces a collection, closes the progress monitor, clears the reference service
 * and releases the mutex, and Finished is reported on normal completion or on a stop request.
 */
using System.Collections.ObjectModel;
using TalreLio.Core.Services;
using TalreLio.Core.Threading;
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
  internal sealed class ProjectsLoadWorker : ThreadBase
  {
    #region Private Fields
    private Collection<IProject> projects;
    private Languages languages;
    private IDoubleProgressMonitor progressMonitor;
	private IParserService parserService;
	private IReferenceService referenceService;
    /// <summary>
    /// Static, so all instances share it; a Mutex is owned by the thread that acquired it, so
    /// WaitOne and ReleaseMutex must run on the same thread, as they do within Run.
    /// </summary>
    readonly static System.Threading.Mutex parsing = new System.Threading.Mutex();
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectsLoadWorker"/> class.
    /// </summary>
    /// <param name="projects">The projects.</param>
    /// <param name="languages">Programming language(s).</param>
    /// <param name="progressMonitor">The progress monitor.</param>
    public ProjectsLoadWorker(Collection<IProject> projects, Languages languages, IDoubleProgressMonitor progressMonitor)
    {
      this.projects = projects;
      this.languages = languages;
      this.progressMonitor = progressMonitor;

      parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

      referenceService = (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Methode called by the ThreadManager on startup of the thread.
    /// </summary>
    public override void Run()
    {
      IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
      OutputViewService outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
      // Read once per run, with false passed as the fallback value, and handed to every
      // ParseProject call.
      bool placeText = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("PlaceMessagesToOutputWindow", false);

      try
      {
        // Waits without a timeout for any other instance to leave Run; the wait sits inside the
        // try so the finally's ReleaseMutex pairs with it.
        parsing.WaitOne();

        // A null collection skips both passes but still reports Finished and runs the cleanup.
        if (projects != null)
        {
          FireStatusTick(StatusTickEventArgs.ThreadState.Executing);

          foreach (IProject project in projects)
          { parserService.ParseProject(project, languages, progressMonitor, placeText); }

          // A second Executing tick at the start of the reference pass; the state value itself is
          // unchanged.
          FireStatusTick(StatusTickEventArgs.ThreadState.Executing);

          foreach (var project in projects)
          {
            // The worker's own LastStatus is handed to the reference service together with the
            // progress monitor.
            referenceService.LoadProjectReferences(project, progressMonitor, LastStatus);

            // One outer progress step per project, taken after that project's references have
            // loaded.
            progressMonitor.TotalWorked();
          }
        }

        // after the thread ended without exceptions, fire terminated
        FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
      }
      catch (StopRequestException)
      {
        FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
      }
      finally
      {
        // Cleanup runs on every exit path, including exceptions other than StopRequestException,
        // which still propagate after it.
        TalreLio.Core.Win32.MemoryUtil.CollectAll();

        if (progressMonitor != null)
          progressMonitor.Done();

        // Clears the reference service once both passes are over, including on failure.
        referenceService.Clear();

        parsing.ReleaseMutex();
      }

      // Reached only when Run completed or stopped through StopRequestException; the status-bar
      // lookup happened before the mutex wait.
      statusBar.Message = "Ready";
    }

	#region Private Methods
	/// <summary>
	/// Begins the total progress with the project count, one step per project, matching the single
	/// TotalWorked call per project in Run's reference pass. It also tallies referenced assemblies
	/// of non-null projects into a local count; a null projects collection makes it throw.
	/// </summary>
	private void ProgressBegin()
    {
      int work = 0;
      int count = projects.Count;

      for (int i = 0; i < count; i++)
      {
        IProject project = projects[i];

        if (project != null)
        {
          ProjectReferencesArray references = project.ReferencedAssemblies;

          if (references != null)
            work += references.Count;
        }
      }
      progressMonitor.TotalBeginProgress(count);
    }
	#endregion
	#endregion
  }
}
