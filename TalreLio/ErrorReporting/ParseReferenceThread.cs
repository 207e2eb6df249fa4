#region Using Directives

using System.Threading;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Threading;

#endregion

namespace ErrorReporting
{
  #region ParseReferenceThread

  /// <summary>
  /// Parses the specified project reference.
  /// </summary>
  internal sealed class ParseReferenceThread : ThreadBase
  {
    #region Fields

    /// <summary>
    /// Reference to parse.
    /// </summary>
    private readonly IProjectReference reference;
    /// <summary>
    /// Monitor to update progress.
    /// </summary>
    private readonly IDoubleProgressMonitor progressMonitor;
    /// <summary>
    /// ParserService security wrapper.
    /// </summary>
    private readonly IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
    /// <summary>
    /// ReferenceService security wrapper.
    /// </summary>
    private readonly IReferenceService referenceService = (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));

    #endregion

    #region ParseReferenceThread(IProjectReference, IDoubleProgressMonitor)

    /// <summary>
    /// Constructs and initializes a new instance of ParseReferenceThread class.
    /// </summary>
    /// <param name="reference">Reference to parse.</param>
    /// <param name="progressMonitor">Monitor to update progress.</param>
    public ParseReferenceThread(IProjectReference reference, IDoubleProgressMonitor progressMonitor)
    {
      this.reference = reference;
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
      OutputViewService outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
      IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
      bool showMessage = propertyService.GetProperty("PlaceMessagesToOutputWindow", false);
      try
      {
        // The named mutex is shared with the solution parse job, so the two never run at the same
        // time, even across processes.
        bool wasMutexRequestOwned = parseThreadMutex.WaitOne();
        if (this.reference != null)
        {
          // No source files are parsed here, so the job goes straight to the Stopping state used
          // for the reference phase.
          this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopping);
          if (showMessage)
          {
            outputService.AddRow("\n  Parsing references...");
          }
          this.SetProgressMonitorTotalWork();
          this.referenceService.LoadReference(this.reference, this.progressMonitor, this.LastStatus);
        }
        this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopped);
      }
      catch (StopRequestException)
      {
        this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopped);
      }
      finally
      {
        // The inner try ensures the mutex is released even if cleanup throws.
        try
        {
          TalreLio.Core.Win32.MemoryUtil.CollectAll();
          if (this.progressMonitor != null)
          {
            this.progressMonitor.TotalDone();
            this.progressMonitor.Done();
          }
          this.referenceService.Clear();
        }
        finally
        {
          // ReleaseMutex must run on the thread that called WaitOne; if the wait itself threw,
          // releasing here throws as well.
          parseThreadMutex.ReleaseMutex();
        }
      }
      statusBarService.Message = "Ready";
    }

    #endregion

    #region SetProgressMonitorTotalWork()
    private void SetProgressMonitorTotalWork()
    {
      // A single reference is one unit of work.
      this.progressMonitor.TotalBeginProgress(1);
    }

    #endregion

    #endregion
  }

  #endregion
}
