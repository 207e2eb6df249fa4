/*
 * Runs on-the-fly code review for documents open in Visual Studio by listening to Running Document
 * Table events and turning them into review requests for InstantReviewWorkersPool. Subscribe
 * registers the single shared instance with the table, reads timer settings and prepares a
 * background worker that loads exclusion data. StartReview is the entry point for a review pass:
 * it runs that worker when the violation data is not yet loaded, then queues the active document
 * and every processed document through SetTimer. SetTimer either queues a file at once on the UI
 * thread or arms a one-shot PathTimer per file, while a shared timer repeatedly asks the pool to
 * process its queue. Per-file timers live in a dictionary that both the caller's thread and timer
 * threads touch, so every access to it is under a lock on that dictionary.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;

using TalreLio.Core.ExceptionHandling;

namespace Analysis
{
    internal sealed class RunningDocumentMonitor : IVsRunningDocTableEvents
    {
        private const int NoError = 0;
        private const uint NoLock = 0;
        /// <summary>
        /// Cookie returned by AdviseRunningDocTableEvents; zero means no active subscription, and
        /// Unsubscribe only detaches when it is nonzero.
        /// </summary>
        private uint docTableCookie;
        /// <summary>
        /// One-shot timer (AutoReset is false) that OnTimerElapsed restarts itself, so queue
        /// processing repeats but never overlaps with itself.
        /// </summary>
        private Timer codeChangeTimer;
        /// <summary>
        /// Created in Subscribe and released in Unsubscribe; StartReview and IsDocumentLoading rely
        /// on it existing.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Milliseconds. Starts at 2000 and is replaced in Subscribe by the
        /// InstantReviewCodeChangeTimerInterval property when a property service is registered.
        /// </summary>
        internal int codeChangeInterval = 2000;
        /// <summary>
        /// Milliseconds for the shared queue timer. Starts at 1000 and is replaced in Subscribe by
        /// the InstantReviewTimerInterval property when a property service is registered.
        /// </summary>
        private int reviewInterval = 1000;

        /// <summary>
        /// One pending PathTimer per file path. Keys compare case-insensitively under the current
        /// culture, so "C:\A.cs" and "c:\a.cs" share one timer. It is guarded by lock(fileTimers)
        /// because System.Timers.Timer raises Elapsed on thread-pool threads.
        /// </summary>
        private Dictionary<string, PathTimer> fileTimers =
            new Dictionary<string, PathTimer>(
                StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Paths of documents that were open but not active when CollectOpenDocuments ran. Each
        /// path gets one review the next time its window is shown; the value always equals the key.
        /// </summary>
        private Dictionary<string, string> reviewedFiles = new Dictionary<string, string>(
                StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// The private constructor and the eagerly created static instance make this a process-wide
        /// singleton, so event handlers, timers and the worker all share one state.
        /// </summary>
        private RunningDocumentMonitor()
        {
        }

        private static RunningDocumentMonitor instance = new RunningDocumentMonitor();

        public static RunningDocumentMonitor GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Subscribes to the events of the Running Document Table (RDT).
        /// </summary>
        /// <param name="pRdt">The Running Document Table.</param>
        public void Subscribe(IVsRunningDocumentTable pRdt)
        {
            try
            {
                docTableCookie = 0;

                // The out parameter overwrites the cookie; it stays zero if advising yields none,
                // which keeps Unsubscribe from calling Unadvise.
                int hr = pRdt.AdviseRunningDocTableEvents(this, out docTableCookie);
                try
                {
                    // A failing HRESULT becomes an exception here. It is only logged, so the timer
                    // and worker below are still created even if the table subscription failed.
                    int err = NativeMethods.ThrowIfFailed(hr, new int[0]);
                }
                catch (Exception ex)
                {
                    TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
                        (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                        TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(
                            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

                    handledExceptionService.LogExceptionHandler(ex);
                }

                codeChangeTimer = new Timer();
                codeChangeTimer.AutoReset = false;
                // The interval comes from reviewInterval as it stands before the property service
                // is read below, so on a first call it is 1000.
                codeChangeTimer.Interval = reviewInterval;
                codeChangeTimer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);

                TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
                if (propertyService != null)
                {
                    codeChangeInterval = propertyService.GetProperty("InstantReviewCodeChangeTimerInterval", 2000);
                    reviewInterval = propertyService.GetProperty("InstantReviewTimerInterval", 1000);
                }

                backgroundWorker = new BackgroundWorker();
                backgroundWorker.WorkerReportsProgress = false;
                backgroundWorker.WorkerSupportsCancellation = false;
                // DoWork loads exclusions off the calling thread; RunWorkerCompleted then queues
                // documents and re-enables the shared timer.
                backgroundWorker.DoWork += OnDoWork;
                backgroundWorker.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(OnRunWorkerCompleted);
            }
            catch (Exception ex)
            {
                // Any other failure during setup is routed to the generic handler instead of
                // escaping to the shell.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Unsubscribes from the events of the Running Document Table (RDT).
        /// </summary>
        /// <param name="pRdt">The Running Document Table.</param>
        public void Unsubscribe(IVsRunningDocumentTable pRdt)
        {
            try
            {
                if (pRdt != null)
                {
                    // A zero cookie means there is nothing to detach, so a second Unsubscribe
                    // call, or one after a failed Subscribe, does nothing.
                    if (docTableCookie != 0)
                    {
                        int hr = pRdt.UnadviseRunningDocTableEvents(docTableCookie);
                        // The cookie is cleared before the HRESULT is checked, so a failed
                        // Unadvise is not retried by a later call.
                        docTableCookie = 0;
                        try
                        {
                            int err = NativeMethods.ThrowIfFailed(hr, new int[0]);
                        }
                        catch (Exception ex)
                        {
                            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService =
                                (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(
                                    TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

                            handledExceptionService.LogExceptionHandler(ex);
                        }

                        // Stops and discards all per-file timers, stops the shared timer, clears
                        // review markers and shuts down the worker pool before the timers are torn
                        // down.
                        StopTimers(true);

                        if (codeChangeTimer != null)
                        {
                            try
                            {
                                try
                                {
                                    // Each teardown step has its own empty catch, so a failure
                                    // while detaching still lets the Dispose and the null
                                    // assignment run.
                                    codeChangeTimer.Elapsed -= OnTimerElapsed;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            finally
                            {
                                try
                                {
                                    codeChangeTimer.Dispose();
                                }
                                catch (Exception)
                                {
                                }
                                codeChangeTimer = null;
                            }
                        }

                        if (backgroundWorker != null)
                        {
                            backgroundWorker.DoWork -= OnDoWork;
                            // Removing a new delegate instance works because delegate equality
                            // compares target and method, so this detaches the handler added in
                            // Subscribe.
                            backgroundWorker.RunWorkerCompleted -=
                                new RunWorkerCompletedEventHandler(OnRunWorkerCompleted);

                            backgroundWorker = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Returns S_OK in every case; exceptions are handed to the handled-exception service so
        /// they never reach the shell.
        /// </summary>
        int IVsRunningDocTableEvents.OnAfterAttributeChange(uint itemid, uint grfAttribs)
        {
            try
            {
                // Either flag is enough: a document that became dirty or was reloaded from disk is
                // re-registered with ProjectEntryRegistrar.
                if ((grfAttribs & ((uint)__VSRDTATTRIB.RDTA_DocDataIsDirty)) == ((uint)__VSRDTATTRIB.RDTA_DocDataIsDirty)
                    || (grfAttribs & ((uint)__VSRDTATTRIB.RDTA_DocDataReloaded)) == ((uint)__VSRDTATTRIB.RDTA_DocDataReloaded))
                {
                    ProjectEntryRegistrar.RegisterProjectFile(itemid);
                }
            }
            catch (Exception ex)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);
            }

            return VSConstants.S_OK;
        }

        int IVsRunningDocTableEvents.OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
        {
            return VSConstants.S_OK;
        }

        int IVsRunningDocTableEvents.OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// After every save the document is re-registered, with the same logging and S_OK result as
        /// the attribute-change handler.
        /// </summary>
        int IVsRunningDocTableEvents.OnAfterSave(uint docCookie)
        {
            try
            {
                ProjectEntryRegistrar.RegisterProjectFile(docCookie);
            }
            catch (Exception ex)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);
            }

            return VSConstants.S_OK;
        }

        // Summary:
        //     When a window is about to be shown, this method is called.
        //
        // Parameters:
        //   docCookie:
        //     The document cookie.
        //
        //   fFirstShow:
        //     When TRUE, the window is about to be created.
        //
        //   pFrame:
        //     Interface for the window frame.
        int IVsRunningDocTableEvents.OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
        {
            // The method has two independent parts: review scheduling, which needs instant review
            // enabled, and StyleCop edit-point creation, which only needs a first show outside the
            // debugger.
            if (IsInstantReviewEnabled())
            {
                if (!DebuggerModeListener.GetInstance().IsDebugging() && docCookie > 0)
                {
                    bool run = false;

                    // A first show always triggers a review; a later show only does so for paths
                    // that CollectOpenDocuments recorded.
                    if (fFirstShow > 0)
                    {
                        run = true;
                    }

                    string projectFolder = null;

                    try
                    {
                        // Only the projectFolder out value is used. If the lookup throws, the
                        // exception is logged and projectFolder stays null.
                        TalreLio.CodeObjectModel.Reflection.ProjectFileCollection sourceFiles = ProjectEntryRegistrar.FindProjectFilesByDocumentCookie(docCookie, out projectFolder);
                    }
                    catch (Exception ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                    }


                    if (projectFolder == null)
                    {
                        // This early return also skips the StyleCop part below for the same call.
                        return VSConstants.S_OK;
                    }

                    if (!run)
                    {
                        if (reviewedFiles.ContainsKey(projectFolder))
                        {
                            // The entry is removed so each recorded document is reviewed once, on
                            // its first show after CollectOpenDocuments, rather than on every
                            // activation.
                            reviewedFiles.Remove(projectFolder);
                            run = true;
                        }
                    }

                    if (run)
                    {
                        try
                        {
                            // Interval 0 queues the review immediately on the UI thread instead of
                            // arming a delayed PathTimer.
                            SetTimer(projectFolder, 0);
                        }
                        catch (Exception ex)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }
                }
            }

            if (!DebuggerModeListener.GetInstance().IsDebugging() && docCookie > 0)
            {
                if (fFirstShow > 0)
                {
                    try
                    {
                        TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
                        // RunStyleCopPlugin defaults to false, so edit points are only created
                        // when the setting is explicitly on.
                        bool complianceCheck = propertyService.GetProperty("RunStyleCopPlugin", false);

                        var pluginService = (TalreLio.CodeItRight.Services.PluginService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.Services.PluginService));

                        if (complianceCheck)
                        {
                            if (pluginService.IsStyleCopPathAvailable)
                            {
                                ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                                if (gridService != null)
                                {
                                    string projectFolder = null;
                                    // The project folder is looked up again here because the
                                    // lookup in the first part is scoped to its own block and may
                                    // not have run.
                                    TalreLio.CodeObjectModel.Reflection.ProjectFileCollection sourceFiles = ProjectEntryRegistrar.FindProjectFilesByDocumentCookie(docCookie, out projectFolder);
                                    if (projectFolder != null)
                                    {
                                        gridService.CreateEditPoints(projectFolder);
                                    }

                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                    }
                }
            }

            return VSConstants.S_OK;
        }

        int IVsRunningDocTableEvents.OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            // Acts only when an edit lock is being released and no edit locks remain, that is when
            // the last editing view of the document goes away.
            if ((dwRDTLockType & ((uint)_VSRDTFLAGS.RDT_EditLock)) == ((uint)_VSRDTFLAGS.RDT_EditLock))
            {
                if (dwEditLocksRemaining == 0)
                {
                    try
                    {
                        IVsWindowFrame windowFrame = VsWindowHelper.OpenDocumentFrame(docCookie);

                        if (windowFrame != null)
                        {
                            IVsTextView textView = VsWindowHelper.GetTextViewFromFrame(windowFrame);

                            if (textView != null)
                            {
                                InstantReviewMarkerService markerService = (InstantReviewMarkerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
                                if (markerService != null)
                                {
                                    // Detaches the marker service from this text view so it stops
                                    // tracking a document that is closing.
                                    markerService.UnsubscribeDocument(textView);
                                }
                            }

                            // This cleanup only runs when a window frame was found for the cookie,
                            // because it sits inside the frame check.
                            string projectFolder;
                            var sourceFiles = ProjectEntryRegistrar.FindProjectFilesByDocumentCookie(docCookie, out projectFolder);
                            if (sourceFiles != null)
                            {
                                // i holds the count taken once before the loop, so the loop visits
                                // indexes 0 to Count-1 of the collection returned for this cookie.
                                for (int i = sourceFiles.Count, fileCounter = 0; fileCounter < i; fileCounter++)
                                {
                                    // Dropping each file's hash from the pool means that, if the
                                    // file is reopened, it is not treated as one the pool has
                                    // already processed.
                                    InstantReviewWorkersPool.Instance.RemoveFileHash(sourceFiles[fileCounter]);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                        handledExceptionService.LogExceptionHandler(ex);
                    }
                }
            }
            
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Runs on a BackgroundWorker thread started by StartReview. It loads exclusions for the
        /// solution data file only when a violation grid service exists; failures are logged with a
        /// prefix naming this handler.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));

                if (gridService != null)
                {
                    PageCacheLoader cacheLoader = (PageCacheLoader)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(PageCacheLoader));

                    cacheLoader.LoadExcludes(gridService.SolutionDataFile());
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("RDT BackgroundWorker_DoWork: ", ex);
            }

        }

        /// <summary>
        /// Called either when the worker finishes or directly from StartReview when no load is
        /// needed. It queues the active document first, then every other document the marker
        /// service has processed.
        /// </summary>
        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                try
                {
                    TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambienceService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
                    if (ambienceService != null)
                    {
                        EnvDTE._DTE dte = ambienceService.ApplicationObject;
                        
                        if (dte != null)
                        {
                            try
                            {
                                if (dte.ActiveDocument != null)
                                {
                                    // Interval 0 makes SetTimer hand the file straight to the pool
                                    // rather than waiting on a timer.
                                    SetTimer(dte.ActiveDocument.FullName, 0);
                                }
                            }
                            catch (Exception ex)
                            {
                                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                            }

                            InstantReviewMarkerService markerService = (InstantReviewMarkerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
                            if (markerService != null)
                            {
                                // The values are copied into an array so the loop walks a
                                // snapshot, not the live collection, while SetTimer runs for each
                                // entry.
                                TextLinesEventHandler[] rdArray = new TextLinesEventHandler[markerService.GetProcessedDocuments().Values.Count];
                                markerService.GetProcessedDocuments().Values.CopyTo(rdArray, 0);

                                if (rdArray != null && rdArray.Length > 0)
                                {
                                    foreach (var doc in rdArray)
                                    {
                                        try
                                        {
                                            string docPath = doc.FileName;
                                            if (docPath != null)
                                            {
                                                if (dte.ActiveDocument != null)
                                                {
                                                    // A document matching the active one, ignoring case,
                                                    // is skipped because it was already queued above.
                                                    // For example, "C:\Src\A.cs" and "c:\src\a.cs" both
                                                    // match and are queued once.
                                                    if (docPath.ToLower() == dte.ActiveDocument.FullName.ToLower()) 
                                                    {
                                                        if (String.Compare(docPath,
                                                                dte.ActiveDocument.FullName,
                                                                StringComparison.CurrentCultureIgnoreCase) == 0)
                                                        {
                                                            continue;
                                                        }
                                                    }
                                                }
                                                SetTimer(docPath, 0);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("BackgroundWorker_RunWorkerCompleted: ", ex);
                }
                finally
                {
                    // The shared queue timer is re-enabled whatever happened above, so pool
                    // processing resumes after every review start.
                    codeChangeTimer.Enabled = true;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Only the shared queue timer is paused; per-file timers and already queued work are left
        /// as they are.
        /// </summary>
        public void DisableTimer()
        {
            if (codeChangeTimer != null)
            {
                if (codeChangeTimer.Enabled)
                {
                    codeChangeTimer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Applies the same gates as StartReview but only resumes the shared timer. A
        /// FileNotFoundException from the connection check silently blocks it, while other
        /// exceptions propagate to the caller.
        /// </summary>
        public void EnableTimer()
        {
            try
            {
                ConfigurationCache.CanConnect();
            }
            catch (System.IO.FileNotFoundException)
            {
                return;
            }

            if (!CanReview())
            {
                return;
            }

            if (!IsInstantReviewEnabled())
            {
                return;
            }

            if (DebuggerModeListener.GetInstance().IsDebugging())
            {
                return;
            }

            if (codeChangeTimer != null)
            {
                if (!codeChangeTimer.Enabled)
                {
                    codeChangeTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Stopping everything first means each call starts from an empty timer set, cleared
        /// markers and a shut-down pool, even when one of the later checks returns early.
        /// </summary>
        public void StartReview(bool checkConnection)
        {
            StopTimers(false);

            // The connection check can be skipped by callers; when it runs, only
            // FileNotFoundException aborts, and other exceptions propagate.
            if (checkConnection)
            {
                try
                {
                    ConfigurationCache.CanConnect();
                }
                catch (System.IO.FileNotFoundException)
                {
                    return;
                }
            }

            if (!CanReview())
            {
                return;
            }

            if (!IsInstantReviewEnabled())
            {
                return;
            }

            if (DebuggerModeListener.GetInstance().IsDebugging())
            {
                return;
            }

            // If the worker is still busy, the call does nothing, since its completion handler
            // will queue documents anyway.
            if (backgroundWorker.IsBusy == false)
            {
                ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    PageCacheLoader cacheLoader = (PageCacheLoader)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(PageCacheLoader));
                    {
                        // The exclusion load runs only when grid data is missing and the cache
                        // loader is not already loading; RunWorkerCompleted then continues the
                        // work.
                        if (!gridService.IsDataLoaded())
                        {
                            if (!cacheLoader.IsLoading)
                            {
                                backgroundWorker.RunWorkerAsync();
                                return;
                            }
                        }
                        // Data is already loaded or being loaded elsewhere, so the completion step
                        // runs synchronously on this thread with empty result arguments.
                        this.OnRunWorkerCompleted(this, new RunWorkerCompletedEventArgs(null, null, false));
                    }
                }
            }
        }

        /// <summary>
        /// Clearing first means that only documents open at this moment are recorded; any earlier
        /// entries that were never shown are dropped.
        /// </summary>
        public void CollectOpenDocuments()
        {
            this.reviewedFiles.Clear();

            try
            {
                TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambienceService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
                if (ambienceService != null)
                {
                    EnvDTE._DTE dte = ambienceService.ApplicationObject;
                    if (dte != null)
                    {
                        foreach (EnvDTE.Document doc in dte.Documents)
                        {
                            try
                            {
                                // The active document is left out because it is expected to be
                                // reviewed directly, and recording it would review it a second
                                // time when it is next shown.
                                if (doc != dte.ActiveDocument)
                                {
                                    if (!reviewedFiles.ContainsKey(doc.FullName))
                                    {
                                        reviewedFiles.Add(doc.FullName, doc.FullName);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// The marker service is attached only when the file has a text view in the Running
        /// Document Table; otherwise nothing happens.
        /// </summary>
        private void SubscribeToDocument(string fileName)
        {
            InstantReviewMarkerService markerService = (InstantReviewMarkerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
            if (markerService != null)
            {
                if (fileName != null)
                {
                    var textView = FindTextView(fileName);
                    if (textView != null)
                    {
                        markerService.SubscribeDocument(fileName, textView);
                    }
                }
            }
        }

        /// <summary>
        /// Schedules a review of fileName: interval 0 queues it at once on the UI thread, while a
        /// positive interval arms a one-shot PathTimer that later adds the file to the pool from
        /// OnFileTimerElapsed.
        /// </summary>
        internal void SetTimer(string fileName, int interval)
        {
            if (DebuggerModeListener.GetInstance().IsDebugging())
            {
                return;
            }

            if (!IsInstantReviewEnabled())
            {
                // When instant review has been switched off, any pending timers and markers are
                // torn down instead of merely skipping this file.
                StopTimers(true);
                return;
            }

            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            if (projectService != null)
            {
                // Unsupported files are filtered only when a project service exists; without one,
                // every path passes this check.
                if (!projectService.IsSupportedProjectFile(fileName))
                {
                    return;
                }
            }

            // Subscription happens before the CanReview and data-loaded checks, so markers attach
            // even when the review itself is blocked.
            SubscribeToDocument(fileName);

            if (!CanReview())
            {
                return;
            }

            ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null)
            {
                // Nothing is scheduled until violation data is loaded; StartReview handles loading
                // first and then calls back here.
                if (!gridService.IsDataLoaded())
                {
                    return;
                }
            }

            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
            if (handledExceptionService != null)
            {
                handledExceptionService.LogHandler(String.Format("SetTimer: Start Timer for '{0}' file...", fileName));
            }

            PathTimer existingTimer = null;
            lock (fileTimers)
            {
                // An existing timer is stopped and reused with its original interval. For example,
                // SetTimer("a.cs", 500) then SetTimer("a.cs", 300) before it fires restarts the
                // 500 ms countdown.
                if (fileTimers.ContainsKey(fileName))
                {
                    existingTimer = fileTimers[fileName];
                    existingTimer.Stop();
                }
                else if (interval > 0)
                {
                    existingTimer = new PathTimer(fileName);
                    existingTimer.Interval = interval;
                    existingTimer.Elapsed += new ElapsedEventHandler(OnFileTimerElapsed);
                    fileTimers.Add(fileName, existingTimer);
                }
            }

            // An interval of 0 leaves any existing timer for the file stopped and not restarted,
            // because the file is queued directly instead.
            if (interval == 0)
            {
                TalreLio.Core.Services.UserInterfaceInvokerService invokerService = (TalreLio.Core.Services.UserInterfaceInvokerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.UserInterfaceInvokerService));
                Action action = delegate()
                {
                    invokerService.InvokeOnUserInterface(new TalreLio.Core.Services.UserInvocationHandler(delegate()
                    {
                        try
                        {
                            InstantReviewWorkersPool.Instance.AddFile(fileName, false);
                            InstantReviewWorkersPool.Instance.ProcessQueue();
                        }
                        catch (Exception ex)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }));
                };

                // BeginInvoke runs the delegate on a thread-pool thread, which then marshals
                // AddFile and ProcessQueue onto the UI thread, so this method returns without
                // waiting.
                IAsyncResult iar = action.BeginInvoke(null, null);
            }
            else if (existingTimer != null)
            {
                existingTimer.Start();
            }

            if (handledExceptionService != null)
            {
                handledExceptionService.LogHandler("SetTimer: finished.");
            }
        }

        /// <summary>
        /// Tears down every per-file timer, stops the shared timer, clears review markers and shuts
        /// down the worker pool. Subscribe, SetTimer and StartReview all rely on this to reset
        /// state.
        /// </summary>
        internal void StopTimers(bool force)
        {
            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
            if (handledExceptionService != null)
            {
                handledExceptionService.LogHandler("StopTimer: Stop Timers...");
            }

            if (fileTimers != null)
            {
                lock (fileTimers)
                {
                    // The timers are stopped, detached and disposed inside the lock, so
                    // OnFileTimerElapsed cannot remove entries while Values is being enumerated.
                    if (fileTimers != null)
                    {
                        foreach (PathTimer timer in fileTimers.Values)
                        {
                            timer.Stop();
                            try
                            {
                                try
                                {
                                    timer.Elapsed -= OnFileTimerElapsed;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            finally
                            {
                                    try
                                    {
                                        timer.Dispose();
                                    }
                                    catch (Exception)
                                    {
                                    }
                            }
                        }

                        // Clearing after the loop, not during it, keeps the enumeration valid.
                        fileTimers.Clear();
                    }
                }
            }

            if (codeChangeTimer != null)
            {
                lock (codeChangeTimer)
                {
                    try
                    {
                        if (codeChangeTimer != null)
                        {
                            // The shared timer is only stopped here, not disposed, so EnableTimer
                            // or OnRunWorkerCompleted can start it again.
                            codeChangeTimer.Stop();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            InstantReviewMarkerService markerService = (InstantReviewMarkerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
            if (markerService != null)
            {
                markerService.ClearInstantReviewTextMarkers();
            }

            InstantReviewWorkersPool.Instance.Shutdown();

            if (handledExceptionService != null)
            {
                handledExceptionService.LogHandler("StopTimer: finished.");
            }
        }

        /// <summary>
        /// Stops the timer while the pool processes its queue and restarts it in finally, so with
        /// AutoReset false ticks are spaced one interval apart after each run finishes, even when
        /// processing fails.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (codeChangeTimer != null)
                {
                    codeChangeTimer.Stop();
                }

                InstantReviewWorkersPool.Instance.ProcessQueue();
            }
            catch (Exception ex)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                if (handledExceptionService != null)
                {
                    handledExceptionService.LogExceptionHandler(ex);
                }
            }
            finally
            {
                if (codeChangeTimer != null)
                {
                    codeChangeTimer.Start();
                }
            }
        }

        /// <summary>
        /// Each PathTimer fires once: it is stopped, its file is added to the pool if review is
        /// still allowed, and in finally it is removed from the dictionary and disposed.
        /// </summary>
        private void OnFileTimerElapsed(object sender, ElapsedEventArgs e)
        {
            PathTimer timer = sender as PathTimer;

            try
            {
                if (timer != null)
                {
                    timer.Stop();
                }

                // When review is blocked, the file is dropped rather than retried, because the
                // finally block still discards its timer.
                if (!CanReview())
                {
                    return;
                }

                if (DebuggerModeListener.GetInstance().IsDebugging())
                {
                    return;
                }

                if (!IsInstantReviewEnabled())
                {
                    StopTimers(true);
                    return;
                }

                // The true argument distinguishes timer-driven additions from the direct queueing
                // in SetTimer, which passes false; queue processing is left to the shared timer.
                InstantReviewWorkersPool.Instance.AddFile(timer.FilePath, true);
            }
            catch (Exception ex)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                if (handledExceptionService != null)
                {
                    handledExceptionService.LogExceptionHandler(ex);
                }
            }
            finally
            {
                if (timer != null)
                {
                    lock (fileTimers)
                    {
                        if (timer != null)
                        {
                            // The entry is removed under the lock, matching SetTimer and
                            // StopTimers, so a later SetTimer for this path creates a fresh timer.
                            if (fileTimers.ContainsKey(timer.FilePath))
                            {
                                bool b = fileTimers.Remove(timer.FilePath);
                            }
                        }
                    }
                    timer.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the InstantReview setting, which defaults to true. It returns false when no
        /// property service is registered.
        /// </summary>
        /// <summary>
        /// True while the background worker loads the solution's exclusions.
        /// </summary>
        internal static bool IsDocumentLoading()
        {
            // Reads the singleton's worker, so it reports false before Subscribe creates it and
            // after Unsubscribe releases it.
            return instance.backgroundWorker != null && instance.backgroundWorker.IsBusy;
        }

        /// <summary>
        /// Reads the InstantReview setting, which defaults to true, and returns false when no
        /// property service is registered.
        /// </summary>
        internal static bool IsInstantReviewEnabled()
        {
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = 
                (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services
                .ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
            if (propertyService != null)
            {
                return propertyService.GetProperty("InstantReview", true);
            }
            return false;
        }

        /// <summary>
        /// Blocks review while a whole-solution analysis or correct-all command is running or the
        /// analyze service is busy; a missing project or command registry service also blocks it.
        /// </summary>
        internal static bool CanReview()
        {
            var projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services
                .GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            if (projectService == null)
            {
                return false;
            }

            CommandRegistryService shellService = (CommandRegistryService)TalreLio.Core.Services
                .ServiceManager
                .Services
                .GetService(typeof(CommandRegistryService));

            if (shellService == null)
            {
                return false;
            }

            uint debugMode = 8707;
            // The command found under this id only blocks review when it is an
            // AnalyzeSolutionCommand that is currently running.
            AnalyzeSolutionCommand debugResult = shellService.FindCommand(debugMode) as AnalyzeSolutionCommand;
            if (debugResult!= null)
            {
                if (debugResult.IsRunning)
                {
                    return false;
                }
            }

            debugMode = 8738;
            // The command found under this id only blocks review when it is a CorrectAllCommand
            // that is currently correcting.
            CorrectAllCommand runDesignerResult = shellService.FindCommand(debugMode) as CorrectAllCommand;
            if (runDesignerResult != null)
            {
                if (runDesignerResult.IsCorrecting())
                {
                    return false;
                }
            }

            AnalyzeService buildService = (AnalyzeService)TalreLio.Core.Services
                .ServiceManager
                .Services
                .GetService(typeof(AnalyzeService));
            if (buildService != null)
            {
                if (buildService.IsAnalyzing)
                {
                    return false;
                }
            }

            return true;
        }

        internal static Microsoft.VisualStudio.TextManager.Interop.IVsTextView FindTextView(string path)
        {
            TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services
                .GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));

            IVsRunningDocumentTable dt = (IVsRunningDocumentTable)packageService.GetService(typeof(SVsRunningDocumentTable));
            
            IVsHierarchy hier;
            uint itemid;
            IntPtr docData;
            uint docCookie;
            // RDT_NoLock looks the document up without adding a lock, so the caller never has to
            // release one.
            int result = dt.FindAndLockDocument(
                    (uint)_VSRDTFLAGS.RDT_NoLock, path, out hier, out itemid, out docData, out docCookie);

            // The returned HRESULT is not inspected; a nonzero item id is taken as the sign that
            // the path is open.
            if (itemid > 0)
            {
                Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame windowFrame = VsWindowHelper.OpenDocumentFrame(docCookie);
                if (windowFrame != null)
                {
                    // Null is returned when the path is not in the table, has no window frame, or
                    // its frame has no text view.
                    return VsWindowHelper.GetTextViewFromFrame(windowFrame);
                }
            }
            return null;
        }
    }
}
