#region Using Directives

using System.Threading;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Threading;

#endregion

namespace ErrorReporting
{
  #region ParseSolutionThread

  /// <summary>
  /// Parses the application.
  /// </summary>
  internal sealed class ParseSolutionThread : ThreadBase
  {
    #region Fields

    /// <summary>
    /// Solution to parse.
    /// </summary>
    private readonly ISolution solution;
    /// <summary>
    /// Programming language of source files.
    /// </summary>
    private readonly Languages fallbackLanguage;
    /// <summary>
    /// Monitor to update progress.
    /// </summary>
    private readonly IDoubleProgressMonitor progressMonitor;
    /// <summary>
    /// ParserService security wrapper.
    /// </summary>
    private readonly IParserService parserService
      = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
    /// <summary>
    /// ReferenceService security wrapper.
    /// </summary>
    private readonly IReferenceService referenceService
      = (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));

    #endregion

    #region ParseSolutionThread(ISolution, Languages, IDoubleProgressMonitor)

    /// <summary>
    /// Constructs and initializes a new instance of ParseSolutionThread class.
    /// </summary>
    /// <param name="parseThis">Solution to parse.</param>
    /// <param name="fallbackLanguage">Programming language of source files.</param>
    /// <param name="progressMonitor">Monitor to update progress.</param>
    public ParseSolutionThread(ISolution parseThis, Languages fallbackLanguage, IDoubleProgressMonitor progressMonitor)
    {
      this.solution = parseThis;
      this.fallbackLanguage = fallbackLanguage;
      this.progressMonitor = progressMonitor;
    }

    #endregion

    #region Functions/Methods

    // Only one parse thread should run. Using a mutex because is accross
    // Process and application domains.
    private static Mutex parseThreadMutex = new Mutex(false, "org.example.ParseThread");

    #region Run()

    /// <summary>
    /// Performs the parsing.
    /// </summary>
    public override void Run()
    {
      IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
      _ = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
      IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
      bool showMessage = propertyService.GetProperty("PlaceMessagesToOutputWindow", false);
      try
      { 
        // Waits with no timeout for any other parse job holding the same named mutex.
        bool wasMutexRequestOwned = parseThreadMutex.WaitOne();
        if (this.solution != null)
        {
          this.FireStatusTick(StatusTickEventArgs.ThreadState.Started);
          // Unlike the project job, no reference phase follows; the result is not used.
          bool result = this.parserService.ParseSolution(
            this.solution, this.fallbackLanguage, progressMonitor, showMessage);
          this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopping);
        }
        this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopped);
      }
      catch (StopRequestException)
      {
        this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopped);
      }
      finally
      {
        // Cleanup runs whether parsing finished, was stopped or failed, and releases the mutex
        // last.
        TalreLio.Core.Win32.MemoryUtil.CollectAll();
        if (this.progressMonitor != null)
        {
          // Only the inner progress is closed, since no total progress was started here.
          this.progressMonitor.Done();
        }
        this.referenceService.Clear();
        // If cleanup above throws, this line is skipped and the mutex stays held.
        parseThreadMutex.ReleaseMutex();
      }
      statusBarService.Message = "Ready";
    }

    #endregion

    private void SetProgressMonitorTotalWork()
    {
      int ReferenceCount = 0;

      // Example: three projects with 4, 0 and 6 references give a reference count of 10, while the
      // total work is set to 3, one per project.
      ProjectListDictionary plist = this.solution.Projects;
      int j = plist.Count;
      for (int i = 0; i < j; ++i)
      {
        IProject p = plist[i];
        if (p != null)
        {
          ProjectReferencesArray references = p.ReferencedAssemblies;
          if (references != null)
          {
            ReferenceCount += references.Count;
          }
        }
      }
      this.progressMonitor.TotalBeginProgress(j);
    }

    #endregion
  }

  #endregion
}
