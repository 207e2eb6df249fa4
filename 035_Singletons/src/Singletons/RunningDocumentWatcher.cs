/*
 * Watches the Visual Studio running document table and turns document events into instant code
 * reviews queued on InstantReviewWorkersPool. A single eagerly created instance is used;
 * Initialize registers it for table events and builds the shared one-shot change timer and
 * background worker, and Uninitialize undoes that registration. Saves, dirty or reloaded
 * attributes and window shows lead, directly or through ProjectFileTracker, to SetTimer, which
 * either queues a file at once on the UI thread or arms a per-file timer that queues it later.
 * RefreshReviewState loads exclusions on the worker when needed, then queues the active and marked
 * documents and starts the change timer, whose handler keeps processing the queue. Per-file timers
 * live in eventListeners, guarded by a Monitor on that dictionary because timer callbacks run on
 * pool threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;
using EnvDTE;
using TalreLio.CodeItRight.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using IOPath = System.IO.Path;

namespace Singletons
{
  /// <summary>
  /// Receives running document table callbacks once Initialize has advised it; every callback
  /// returns 0 so the shell sees success even when handling failed.
  /// </summary>
  sealed class RunningDocumentWatcher : IVsRunningDocTableEvents
  {
    #region Internal Consts
    /// <summary>
    /// Cookie value meaning "not advised"; Uninitialize skips all teardown while the saved cookie
    /// still equals it.
    /// </summary>
    const uint VSCOOKIE_NIL = 0;
    #endregion

    #region Private Variables
    /// <summary>
    /// Cookie returned by AdviseRunningDocTableEvents; it must be kept for
    /// UnadviseRunningDocTableEvents and is reset to 0 afterwards so teardown runs once.
    /// </summary>
    uint savedDocTableEventsCookie;
    /// <summary>
    /// One-shot timer (AutoReset false) that drives ProcessQueue; Timer_Elapsed restarts it after
    /// each run, which makes it tick periodically.
    /// </summary>
    Timer changeCodeTimer;
    #endregion

    #region Public Variables
    /// <summary>
    /// Read from the "InstantReviewCodeChangeTimerInterval" property in Initialize, keeping 2000 ms
    /// when the property service is missing.
    /// </summary>
    internal int CodeChangeIntervalMs = 2000;
    #endregion

    #region Private Variables

    /// <summary>
    /// Interval of the change timer in milliseconds; a configured value of 0 or less leaves the
    /// timer at its previous interval.
    /// </summary>
    int timerInterval = 1000;
    /// <summary>
    /// Per-file timers keyed by full path; keys compare case-insensitively, so "C:\A.cs" and
    /// "c:\a.cs" share one entry. All access goes through Monitor on this dictionary.
    /// </summary>
    Dictionary<string, NamedTimer> eventListeners = new Dictionary<string, NamedTimer>(StringComparer.CurrentCultureIgnoreCase);
    /// <summary>
    /// Used as a set of paths (value equals key) of open documents that were not active when
    /// PruneDocumentPaths ran; each entry triggers one review at its next window show.
    /// </summary>
    Dictionary<string, string> changedDocuments = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
    /// <summary>
    /// Loads exclusions off the UI thread; its completion handler continues the refresh that
    /// RefreshReviewState started.
    /// </summary>
    BackgroundWorker backgroundWorker;

    #endregion

    #region Contructors
    /// <summary>
    /// Private so the static field below holds the only instance.
    /// </summary>
    RunningDocumentWatcher()
    {
    }

    /// <summary>
    /// Created when the class is first used, before Initialize runs, so callers must call
    /// Initialize before relying on timers or the worker.
    /// </summary>
    static RunningDocumentWatcher instance = new RunningDocumentWatcher();
    public static RunningDocumentWatcher GetInstance()
    {
      return instance;
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// An advise failure is logged but does not stop setup, so the timer and worker are still
    /// created. Any other failure goes to the generic handler and can leave changeCodeTimer or
    /// backgroundWorker null.
    /// </summary>
    public void Initialize(IVsRunningDocumentTable runningDocumentTable)
    {
      try
      {
        savedDocTableEventsCookie = 0;
        // The cookie is written even on failure, so Uninitialize later decides by its value alone.
        int r = runningDocumentTable.AdviseRunningDocTableEvents(this, out savedDocTableEventsCookie);
        try
        {
          ErrorHandler.ThrowOnFailure(r);
        }
        catch (Exception ex)
        {
          var exSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
          exSvc.LogExceptionHandler(ex);
        }

        changeCodeTimer = new Timer();
        changeCodeTimer.AutoReset = false;
        // Set before the properties are read so the timer has a usable interval when no property
        // service exists.
        changeCodeTimer.Interval = timerInterval;
        changeCodeTimer.Elapsed += Timer_Elapsed;

        IPropertyService prop = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
        if (prop != null)
        {
          CodeChangeIntervalMs = prop.GetProperty("InstantReviewCodeChangeTimerInterval", 2000); // 2000 milliseconds;
          // Example: a stored value of 0 sets timerInterval to 0, the check below fails, and the
          // timer keeps the interval set above.
          timerInterval = prop.GetProperty("InstantReviewTimerInterval", 1000); // 1000 milliseconds;
          if (timerInterval > 0)
            changeCodeTimer.Interval = timerInterval;
        }

        backgroundWorker = new BackgroundWorker();
        backgroundWorker.WorkerReportsProgress = false;
        backgroundWorker.WorkerSupportsCancellation = false;
        backgroundWorker.DoWork += BackgroundWorker_DoWork;
        backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.GenericExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Runs only when a cookie was saved: unadvises first so no more table callbacks arrive, then
    /// stops all timers, disables margins and clears markers via StopTimer(true), and drops the
    /// change timer and worker handlers.
    /// </summary>
    public void Uninitialize(IVsRunningDocumentTable runningDocumentTable)
    {
      try
      {
        if (runningDocumentTable != null)
        {
          if (savedDocTableEventsCookie != VSCOOKIE_NIL)
          {
            int r = runningDocumentTable.UnadviseRunningDocTableEvents(savedDocTableEventsCookie);
            // Cleared before the result is checked, so a failed unadvise is not retried on a
            // second call.
            savedDocTableEventsCookie = 0;
            try
            {
              ErrorHandler.ThrowOnFailure(r);
            }
            catch (Exception ex)
            {
              var exSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
              exSvc.LogExceptionHandler(ex);
            }
            // Runs before the change timer is disposed, because StopTimer locks and stops that
            // timer.
            StopTimer(true);

            if (changeCodeTimer != null)
            {
              try
              {
                changeCodeTimer.Elapsed -= Timer_Elapsed;
              }
              catch (Exception)
              {
                // Ignore error
              }
              finally
              {
                try
                {
                  changeCodeTimer.Dispose();
                }
                catch (Exception)
                {
                  // Ignore error
                }
                changeCodeTimer = null;
              }
            }

            if (backgroundWorker != null)
            {
              backgroundWorker.DoWork -= BackgroundWorker_DoWork;
              backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
              backgroundWorker = null;
            }
          }
        }
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.GenericExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Runs on a pool thread; loads exclusion data for the current code project so it is ready
    /// before documents are queued.
    /// </summary>
    void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        CodeReviewService reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
        if (reviewService != null)
        {
          ExcludeLoader excludeLoader = (ExcludeLoader)ServiceManager.Services.GetService(typeof(ExcludeLoader));
          excludeLoader.Load(reviewService.GetCodeProject());
        }
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler("RDT BackgroundWorker_DoWork: ", ex);
      }
    }

    /// <summary>
    /// Also called directly by RefreshReviewState when no loading is needed. Queues the active
    /// document first, then every document that has a marker listener, and finally restarts the
    /// change timer.
    /// </summary>
    void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      try
      {
        try
        {
          IAmbienceAddInService addIn = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
          if (addIn != null)
          {
            _DTE dte = addIn.ApplicationObject;
            if (dte != null)
            {
              try
              {
                if (dte.ActiveDocument != null)
                {
                  // Interval 0 makes SetTimer queue the file immediately rather than arm a
                  // per-file timer.
                  SetTimer(dte.ActiveDocument.FullName, 0);
                }
              }
              catch (Exception ex)
              {
                UnhandledExceptionManager.LogExceptionHandler(ex);
              }

              var markerService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
              if (markerService != null)
              {
                var listeners = new TextLinesListener[markerService.DocumentMarkers().Values.Count];
                // Copies the values into an array before looping, since SetTimer may subscribe
                // documents in the marker service during iteration.
                markerService.DocumentMarkers().Values.CopyTo(listeners, 0);
                if (listeners != null && listeners.Length > 0)
                {
                  foreach (var listener in listeners)
                  {
                    try
                    {
                      var docName = listener.FileName();
                      if (docName != null)
                      {
                        if (dte.ActiveDocument != null)
                        {
                          // The cheap file-name comparison runs first; only when names match is
                          // the full path compared ignoring case, so the active document is not
                          // queued twice.
                          if (IOPath.GetFileName(docName) == IOPath.GetFileName(dte.ActiveDocument.FullName))
                          {
                            if (string.Compare(docName, dte.ActiveDocument.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                              continue;
                            }
                          }
                        }
                        SetTimer(docName, 0);
                      }
                    }
                    catch (Exception ex)
                    {
                      UnhandledExceptionManager.LogExceptionHandler(ex);
                    }
                  }
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          UnhandledExceptionManager.LogExceptionHandler("BackgroundWorker_RunWorkerCompleted: ", ex);
        }
        finally
        {
          // Starts the change timer whether or not queueing failed; the outer catch swallows a
          // failure here, such as when the timer was cleared by Uninitialize.
          changeCodeTimer.Start();
        }
      }
      catch (Exception)
      {
        // Ignore error
      }
    }

    /// <summary>
    /// Only stops the change timer when it is running; nothing here starts it again, which is left
    /// to Timer_Elapsed, HandleSolutionOpened or the worker completion.
    /// </summary>
    public void RestartReviewTimer()
    {
      if (changeCodeTimer != null)
      {
        if (changeCodeTimer.Enabled)
        {
          changeCodeTimer.Stop();
        }
      }
    }

    /// <summary>
    /// Stops the one-shot timer so a slow ProcessQueue cannot overlap another tick, then restarts
    /// it in finally so the loop survives exceptions.
    /// </summary>
    void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      try
      {
        if (changeCodeTimer != null)
        {
          changeCodeTimer.Stop();
        }
        InstantReviewWorkersPool.GetInstance().ProcessQueue();
      }
      catch (Exception ex)
      {
        IHandledExceptionService exSvc = ((IHandledExceptionService)ServiceManager.Services.GetService
          (typeof(IHandledExceptionService)));
        if (exSvc != null)
          exSvc.LogExceptionHandler(ex);
      }
      finally
      {
        if (changeCodeTimer != null)
          changeCodeTimer.Start();
      }
    }

    /// <summary>
    /// A missing settings file ends the call silently; otherwise the change timer is started only
    /// when reviewing is possible, enabled and the debugger is not in debug mode.
    /// </summary>
    public void HandleSolutionOpened()
    {
      try
      {
        SettingsLoader.Load();
      }
      catch (System.IO.FileNotFoundException)
      {
        return;
      }

      if (!CanReview())
        return;

      if (!IsInstantReviewEnabled())
        return;

      if (DebuggerModeListener.Instance().IsInDebugMode())
        return;

      if (changeCodeTimer != null)
      {
        if (!changeCodeTimer.Enabled)
        {
          changeCodeTimer.Start();
        }
      }
    }

    /// <summary>
    /// Stops all timers without disabling margins, optionally reloads settings, and after the same
    /// gates as HandleSolutionOpened restarts review of open documents.
    /// </summary>
    public void RefreshReviewState(bool raiseAtStart)
    {
      StopTimer(false);

      if (raiseAtStart)
      {
        try
        {
          SettingsLoader.Load();
        }
        catch (System.IO.FileNotFoundException)
        {
          return;
        }
      }

      if (!CanReview())
        return;

      if (!IsInstantReviewEnabled())
        return;

      if (DebuggerModeListener.Instance().IsInDebugMode())
        return;

      ViolationMarkMarginFactory.SetMarginsEnabled(true);

      // While the worker is busy nothing more is done here; its own completion handler performs
      // the queueing.
      if (!backgroundWorker.IsBusy)
      {
        CodeReviewService reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
        if (reviewService != null)
        {
          ExcludeLoader excludeLoader = (ExcludeLoader)ServiceManager.Services.GetService(typeof(ExcludeLoader));
          if (!reviewService.IsActive())
          {
            // Exclusions load in the background only when the review service is inactive and they
            // are not yet loaded; the completion handler then continues. In all other cases the
            // handler runs synchronously on this thread.
            if (!excludeLoader.IsLoaded())
            {
              backgroundWorker.RunWorkerAsync();
              return;
            }
          }
          BackgroundWorker_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(null, null, false));
        }
      }
    }

    /// <summary>
    /// Elapsed handler for a per-file timer: it queues that file once, then removes its timer from
    /// eventListeners and disposes it, so each timer fires at most once.
    /// </summary>
    void ReloadAssemblyOnRdtEvents(object sender, ElapsedEventArgs e)
    {
      NamedTimer timer = sender as NamedTimer;
      try
      {
        if (timer != null)
          timer.Stop();

        if (!CanReview())
          return;

        if (DebuggerModeListener.Instance().IsInDebugMode())
          return;

        if (!IsInstantReviewEnabled())
        {
          // Disabling instant review mid-run tears down every per-file timer and the margins.
          StopTimer(true);
          return;
        }

        InstantReviewWorkersPool.GetInstance().QueueFile(timer.Key(), true);
      }
      catch (Exception ex)
      {
        var exSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        if (exSvc != null)
          exSvc.LogExceptionHandler(ex);
      }
      finally
      {
        if (timer != null)
        {
          bool lockTaken = false;
          // Enter and Exit use the same local reference, so the lock is released on the object it
          // was taken on.
          Dictionary<string, NamedTimer> localDict = eventListeners;
          try
          {
            System.Threading.Monitor.Enter(localDict, ref lockTaken);
            if (eventListeners.ContainsKey(timer.Key()))
              eventListeners.Remove(timer.Key());
          }
          finally
          {
            if (lockTaken)
              System.Threading.Monitor.Exit(localDict);
          }
          timer.Dispose();
        }
      }
    }

    /// <summary>
    /// Rebuilds changedDocuments from all open documents except the active one; each listed
    /// document is reviewed the next time its window is shown.
    /// </summary>
    public void PruneDocumentPaths()
    {
      changedDocuments.Clear();

      try
      {
        IAmbienceAddInService addIn = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        if (addIn != null)
        {
          _DTE dte = addIn.ApplicationObject;
          if (dte != null)
          {
            foreach (Document doc in dte.Documents)
            {
              try
              {
                if (doc != dte.ActiveDocument)
                {
                  if (!changedDocuments.ContainsKey(doc.FullName))
                    changedDocuments.Add(doc.FullName, doc.FullName);
                }
              }
              catch (Exception ex)
              {
                UnhandledExceptionManager.LogExceptionHandler(ex);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Subscribes the file's open text view in the marker service so review markers can be shown;
    /// files with no text view are skipped.
    /// </summary>
    void OpenDocument(string fileName)
    {
      DocumentMarkerService markerService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
      if (markerService != null)
      {
        if (fileName != null)
        {
          IVsTextView textView = FindTextView(fileName);
          if (textView != null)
          {
            markerService.SubscribeDocument(fileName, textView);
          }
        }
      }
    }

    /// <summary>
    /// Interval 0 queues the file at once and processes the queue on the UI thread. A positive
    /// interval arms or re-arms the file's timer, so repeated calls delay the review: with 2000 ms,
    /// calls at 0 and 1500 ms fire once at about 3500 ms. With interval 0 an existing timer is
    /// stopped and left in the dictionary.
    /// </summary>
    internal void SetTimer(string fileName, int interval)
    {
      if (DebuggerModeListener.Instance().IsInDebugMode())
        return;

      if (!IsInstantReviewEnabled())
      {
        StopTimer(true);
        return;
      }

      var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
      if (projectService != null)
      {
        // Unsupported files return before OpenDocument, so they are never subscribed for markers.
        if (!projectService.IsSupportedProjectFile(fileName))
          return;
      }

      // Runs before the CanReview and review-service checks, so a supported document gets its
      // markers subscribed even when no review is queued.
      OpenDocument(fileName);

      if (!CanReview())
        return;

      var reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
      if (reviewService != null)
      {
        if (!reviewService.IsActive())
        {
          return;
        }
      }

      var exSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
      if (exSvc != null)
        exSvc.LogHandler(String.Format("SetTimer: Start Timer for '{0}' file...", fileName));

      NamedTimer timer = null;
      bool listenerEntryLocked = false;
      Dictionary<string, NamedTimer> localDictionary = null;
      try
      {
        localDictionary = eventListeners;
        System.Threading.Monitor.Enter(localDictionary, ref listenerEntryLocked);

        // An existing timer is stopped here and started again below, which restarts its countdown
        // rather than adding a second timer.
        if (eventListeners.ContainsKey(fileName))
        {
          timer = eventListeners[fileName];
          timer.Stop();
        }
        else
        {
          if (interval > 0)
          {
            timer = new NamedTimer(fileName);
            timer.Interval = interval;
            timer.Elapsed += ReloadAssemblyOnRdtEvents;
            eventListeners.Add(fileName, timer);
          }
        }
      }
      finally
      {
        if (listenerEntryLocked)
          System.Threading.Monitor.Exit(localDictionary);
      }

      if (interval == 0)
      {
        var uiInvoker = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
        // The delegate runs on a pool thread through BeginInvoke and marshals the queueing onto
        // the UI thread, so SetTimer returns without waiting for the review.
        VoidCallback a = () =>
        {
          uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(() =>
          {
            try
            {
              InstantReviewWorkersPool.GetInstance().QueueFile(fileName, false);
              InstantReviewWorkersPool.GetInstance().ProcessQueue();
            }
            catch (Exception ex)
            {
              UnhandledExceptionManager.LogExceptionHandler(ex);
            }
          }));
        };
        a.BeginInvoke(null, null);
      }
      else
      {
        if (timer != null)
          timer.Start();
      }

      if (exSvc != null)
        exSvc.LogHandler("SetTimer: finished.");
    }

    /// <summary>
    /// Stops and disposes every per-file timer and clears the dictionary, stops the change timer,
    /// clears instant review markers and releases the worker pool instance. loadAssembly true also
    /// disables violation margins.
    /// </summary>
    internal void StopTimer(bool loadAssembly)
    {
      var exSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
      if (exSvc != null)
        exSvc.LogHandler("StopTimer: Stop Timers...");

      if (eventListeners != null)
      {
        bool lockTaken = false;
        Dictionary<string, NamedTimer> localDict = eventListeners;
        try
        {
          System.Threading.Monitor.Enter(localDict, ref lockTaken);
          if (eventListeners != null)
          {
            foreach (NamedTimer t in eventListeners.Values)
            {
              t.Stop();
              try
              {
                t.Elapsed -= ReloadAssemblyOnRdtEvents;
              }
              catch (Exception)
              {
                // Ignore error
              }
              finally
              {
                try
                {
                  t.Dispose();
                }
                catch (Exception)
                {
                  // Ignore error
                }
              }
            }
            eventListeners.Clear();
          }
        }
        finally
        {
          if (lockTaken)
            System.Threading.Monitor.Exit(localDict);
        }
      }

      if (changeCodeTimer != null)
      {
        bool lockTaken = false;
        Timer localTimer = changeCodeTimer;
        try
        {
          // Locks the timer object so a concurrent stop from another caller does not interleave
          // with this one.
          System.Threading.Monitor.Enter(localTimer, ref lockTaken);
          try
          {
            if (changeCodeTimer != null)
            {
              changeCodeTimer.Stop();
            }
          }
          catch (Exception)
          {
            // Ignore error
          }
        }
        finally
        {
          if (lockTaken)
            System.Threading.Monitor.Exit(localTimer);
        }
      }

      if (loadAssembly)
      {
        ViolationMarkMarginFactory.SetMarginsEnabled(false);
      }

      var markerService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
      if (markerService != null)
      {
        markerService.ClearInstantReviewMarkers();
      }

      // Called on every stop, so the next queue request goes to whatever
      // InstantReviewWorkersPool.GetInstance returns afterwards.
      InstantReviewWorkersPool.GetInstance().ReleaseInstance();

      if (exSvc != null)
        exSvc.LogHandler("StopTimer: finished.");
    }

    /// <summary>
    /// Without a property service instant review counts as disabled; otherwise the "InstantReview"
    /// property decides and defaults to true.
    /// </summary>
    internal static bool IsInstantReviewEnabled()
    {
      var ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
      if (ps != null)
      {
        return ps.GetProperty("InstantReview", true);
      }
      return false;
    }

    /// <summary>
    /// Reviewing is blocked when the project or command host service is missing, when either
    /// analyze command reports it is analyzing, or when the solution analyzer reports dirty state.
    /// </summary>
    internal static bool CanReview()
    {
      var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
      if (projectService == null)
        return false;

      var commandHost = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
      if (commandHost == null)
        return false;

      uint commandId = 8707;
      var analyzeSolutionCommand = commandHost.GetCommand(commandId) as AnalyzeSolutionCommand;
      if (analyzeSolutionCommand.IsAnalyzing)
        return false;

      commandId = 8738;
      var analyzeCommand = commandHost.GetCommand(commandId) as AnalyzeCommand;
      if (analyzeCommand != null)
      {
        if (analyzeCommand.IsAnalyzing)
          return false;
      }

      var solutionAnalyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
      if (solutionAnalyzer != null)
      {
        if (solutionAnalyzer.GetIsDirty())
          return false;
      }
      return true;
    }

    #endregion

    #region  IVsRunningDocTableEvents Members

    /// <summary>
    /// Reacts only when the dirty or reloaded attribute bits are set; other attribute changes are
    /// ignored.
    /// </summary>
    int IVsRunningDocTableEvents.OnAfterAttributeChange(uint docCookie, uint grfAttribs)
    {
      try
      {
        if (((grfAttribs & (uint)(__VSRDTATTRIB.RDTA_DocDataIsDirty | __VSRDTATTRIB.RDTA_DocDataReloaded)) != 0))
        {
          ProjectFileTracker.SetTimerOnDocument(docCookie);
        }
      }
      catch (Exception exception)
      {
        var exSvc = (IHandledExceptionService)ServiceManager.Services.GetService
          (typeof(IHandledExceptionService));
        exSvc.HandledExceptionHandler(exception);
      }

      return 0;
    }

    int IVsRunningDocTableEvents.OnAfterDocumentWindowHide(uint docCookie,
        IVsWindowFrame pFrame)
    {
      return 0;
    }

    int IVsRunningDocTableEvents.OnAfterFirstDocumentLock(uint docCookie,
        uint dwRdtLockType,
        uint dwReadLocksRemaining,
        uint dwEditLocksRemaining)
    {
      return 0;
    }

    /// <summary>
    /// Every save hands the document cookie to ProjectFileTracker.SetTimerOnDocument, the same path
    /// as a dirty or reloaded change.
    /// </summary>
    int IVsRunningDocTableEvents.OnAfterSave(uint docCookie)
    {
      try
      {
        ProjectFileTracker.SetTimerOnDocument(docCookie);
      }
      catch (Exception exception)
      {
        var exSvc = (IHandledExceptionService)ServiceManager.Services.GetService
          (typeof(IHandledExceptionService));
        exSvc.HandledExceptionHandler(exception);
      }
      return 0;
    }

    /// <summary>
    /// With instant review enabled and outside debug mode, a document is reviewed on its first
    /// show, or on a later show if it is listed in changedDocuments. Independently, a first show
    /// can also send an open-document request when the StyleCop plugin is enabled.
    /// </summary>
    int IVsRunningDocTableEvents.OnBeforeDocumentWindowShow(uint docCookie, int isFirstShow,
        IVsWindowFrame pFrame)
    {
      if (IsInstantReviewEnabled())
      {
        if (!DebuggerModeListener.Instance().IsInDebugMode() && docCookie > 0)
        {
          bool isValidTest = false;

          if (isFirstShow > 0)
          {
            isValidTest = true;
          }

          string fileName = null;
          try
          {
            // Only the file name output is used; the returned collection is ignored.
            ProjectFileCollection projectFiles = ProjectFileTracker.ConvertDocCookiesToUriCollection(docCookie, out fileName);
          }
          catch (Exception ex)
          {
            UnhandledExceptionManager.LogExceptionHandler(ex);
          }
          if (fileName == null)
            return 0;

          if (!isValidTest)
          {
            if (changedDocuments.ContainsKey(fileName))
            {
              // Removing the entry makes the later-show trigger fire only once per
              // PruneDocumentPaths call.
              bool result = changedDocuments.Remove(fileName);
              isValidTest = true;
            }
          }

          if (isValidTest)
          {
            try
            {
              SetTimer(fileName, 0);
            }
            catch (Exception ex)
            {
              UnhandledExceptionManager.LogExceptionHandler(ex);
            }
          }
        }
      }

      // This block does not check IsInstantReviewEnabled, so it also runs when instant review is
      // switched off.
      if (!DebuggerModeListener.Instance().IsInDebugMode() && docCookie > 0 && isFirstShow > 0)
      {
        try
        {
          IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
          bool runStyleCopPlugin = ps.GetProperty("RunStyleCopPlugin", false);
          PluginService plugins = (PluginService)ServiceManager.Services.GetService(typeof(PluginService));
          if (runStyleCopPlugin)
          {
            if (plugins.IsStyleCopPathAvailable)
            {
              CodeReviewService reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
              if (reviewService != null)
              {
                string fileName = null;
                ProjectFileCollection projectFiles = ProjectFileTracker.ConvertDocCookiesToUriCollection(docCookie, out fileName);
                if (fileName != null)
                  reviewService.AddOpenDocumentRequest(fileName);
              }
            }
          }
        }
        catch (Exception ex)
        {
          UnhandledExceptionManager.LogExceptionHandler(ex);
        }
      }
      return 0;

    }

    /// <summary>
    /// Acts only when the last edit lock is released: detaches the marker listener from the
    /// document's text view and refreshes every project file linked to the cookie in the worker
    /// pool.
    /// </summary>
    int IVsRunningDocTableEvents.OnBeforeLastDocumentUnlock(uint docCookie, uint dwRdtLockType,
        uint dwReadLocksRemaining, uint dwEditLocksRemaining)
    {
      if ((dwRdtLockType & (uint)_VSRDTFLAGS.RDT_EditLock) == (uint)_VSRDTFLAGS.RDT_EditLock)
      {
        if (dwEditLocksRemaining == 0)
        {
          try
          {
            IVsWindowFrame windowFrame = DocumentWindowResolver.DocCookieToWindowFrame(docCookie);
            if (windowFrame != null)
            {
              IVsTextView textView = DocumentWindowResolver.WindowFrameToTextView(windowFrame);
              if (textView != null)
              {
                var svc = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
                if (svc != null)
                  svc.UnsubscribeDocument(textView);
              }

              string fileName;
              ProjectFileCollection projectFiles = ProjectFileTracker.ConvertDocCookiesToUriCollection(docCookie, out fileName);
              if (projectFiles != null)
              {
                int count = projectFiles.Count;
                for (int i = 0; i < count; i++)
                {
                  InstantReviewWorkersPool.GetInstance().RefreshFile(projectFiles[i]);
                }
              }
            }
          }
          catch (Exception ex)
          {
            var exSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            exSvc.LogExceptionHandler(ex);
          }
        }
      }
      return 0;
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Looks the file up without taking a lock, so nothing needs releasing; it returns null when
    /// the file is not in the table or has no window frame.
    /// </summary>
    static IVsTextView FindTextView(string fileName)
    {
      var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
      var runningDocumentTable = (IVsRunningDocumentTable)packageService.GetService(typeof(SVsRunningDocumentTable));
      IVsHierarchy hierarchy;
      uint itemId;
      IntPtr docData;
      uint docCookie;
      runningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, fileName, out hierarchy, out itemId, out docData, out docCookie);
      // An itemId of 0 is treated as "not found" and no window frame is resolved.
      if (itemId > 0)
      {
        IVsWindowFrame windowFrame = DocumentWindowResolver.DocCookieToWindowFrame(docCookie);
        if (windowFrame != null)
        {
          return DocumentWindowResolver.WindowFrameToTextView(windowFrame);
        }
      }
      return null;
    }

    #endregion
  }
}
