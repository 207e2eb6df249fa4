/*
 * Listens to text-buffer edits for one open document and turns them into line ranges that are
 * queued for review. Attach subscribes this object to the buffer's IVsTextLinesEvents connection
 * point and creates a debounce timer. Each OnChangeLineText call appends its change batch to a
 * locked list and restarts that timer. When the timer fires, the batches are drained into regions,
 * nearby regions are merged, markers are refreshed and the merged set is handed to
 * InstantReviewWorkersPool. Detach unadvises, raises OnChange with the view and unhooks the timer,
 * and ChangedCode relies on the timer that Attach creates.
 */
namespace Singletons {
    using System;
    using System.Collections.Generic;
    using System.Timers;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;

    /// <summary>
    /// Receives buffer callbacks on the editor side, while its timer's Elapsed handler runs on a
    /// thread-pool thread, so both shared buffers are touched only under locks.
    /// </summary>
    sealed class TextLinesListener : IVsTextLinesEvents {
        IProjectFile projectFile;
        string fileName;
        IVsTextView view;
        /// <summary>
        /// Zero means not advised; Detach skips unadvising while it is zero.
        /// </summary>
        uint connectionCookie = 0;
        DocumentMarkerService regionService;
        IPropertyService propertyService;
        IParserService parserService;

        /// <summary>
        /// Debounce timer: each edit restarts it, and a review pass runs only after a quiet
        /// interval.
        /// </summary>
        Timer changedCodeTimer;

        /// <summary>
        /// Holds 1-based regions built from edits, merged with their neighbours, and cleared once
        /// they are handed to the review pool.
        /// </summary>
        RegionCollection changedRegionsCollectionBuffer;

        /// <summary>
        /// Raw change batches, one array per OnChangeLineText call, waiting to be turned into
        /// regions on the timer thread.
        /// </summary>
        LinkedList<TextLineChange[]> changedCodesBuffer;
        /// <summary>
        /// Changed only through AddLinesChanged and RemoveLinesChanged, and raised by Detach with
        /// the view being detached.
        /// </summary>
        event TextViewCreatedHandler OnChange;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="fileName"></param>
        public TextLinesListener(string fileName) {
            changedRegionsCollectionBuffer = new RegionCollection(50);
            changedCodesBuffer = new LinkedList<TextLineChange[]>();
            this.fileName = fileName;
            // Keeps the first project file matching the name; projectFile stays null if the
            // service is missing or nothing matches.
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService != null) {
                ProjectFileCollection pfc = projectService.GetProjectFilesByFileName(this.fileName);
                if (pfc != null) {
                    if (pfc.Count > 0) {
                        this.projectFile = pfc[0];
                    }
                }
            }
        }

        ///
        /// subscribe OnChange event
        ///
        public void AddLinesChanged(TextViewCreatedHandler value) {
            TextViewCreatedHandler oldHandler;
            TextViewCreatedHandler newHandler;
            // Lock-free update: if another thread replaced the delegate between the read and the
            // swap, CompareExchange returns a different value and the loop recombines from the new
            // one.
            do {
                oldHandler = this.OnChange;
                newHandler = (TextViewCreatedHandler)System.Delegate.Combine(oldHandler, value);
            } while (System.Threading.Interlocked.CompareExchange(ref this.OnChange, newHandler, oldHandler) != oldHandler);
        }

        ///
        /// unsubscribe OnChange event
        ///
        public void RemoveLinesChanged(TextViewCreatedHandler value) {
            TextViewCreatedHandler oldHandler;
            TextViewCreatedHandler newHandler;
            do {
                oldHandler = this.OnChange;
                // Delegate.Remove drops the last occurrence of value and yields null when it was
                // the only handler; the same retry loop guards against concurrent changes.
                newHandler = (TextViewCreatedHandler)System.Delegate.Remove(oldHandler, value);
            } while (System.Threading.Interlocked.CompareExchange(ref this.OnChange, newHandler, oldHandler) != oldHandler);
        }

        public string FileName {
            get {
                return fileName;
            }
        }

        public IPropertyService PropertyService {
            get {
                // Lazy lookup that is cached only when non-null, so a missing service is looked up
                // again on the next access.
                if (this.propertyService == null) {
                    this.propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                }
                return propertyService;
            }
        }

        public IParserService ParserService {
            get {
                if (this.parserService == null) {
                    this.parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                }
                return parserService;
            }
        }

        public DocumentMarkerService RegionService {
            get {
                if (this.regionService == null) {
                    this.regionService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
                }
                return regionService;
            }
        }

        /// <summary>
        /// whether a text view is attached.
        /// </summary>
        public bool IsViewAttached {
            get {
                return view != null;
            }
        }

        /// <summary>
        /// Attach
        /// </summary>
        /// <param name="textView"></param>
        public void Attach(IVsTextView textView) {
            IVsTextLines buffer = null;
            if (textView != null) {
                // Nothing is attached unless the view has a text buffer.
                textView.GetBuffer(out buffer);
                if (buffer != null) {
                    this.view = textView;
                    try {
                        // Reset before Advise so that a failed Advise leaves the cookie at zero
                        // and Detach does nothing.
                        connectionCookie = 0;

                        IConnectionPointContainer container = (IConnectionPointContainer)buffer;
                        Guid id = typeof(IVsTextLinesEvents).GUID;
                        IConnectionPoint cpoint;
                        container.FindConnectionPoint(ref id, out cpoint);

                        if (cpoint != null) {
                            // The returned cookie is the only handle Unadvise accepts, so it is
                            // kept for Detach.
                            cpoint.Advise(this, out connectionCookie);

                            // create timer for merging modified regions
                            changedCodeTimer = new System.Timers.Timer();
                            changedCodeTimer.Enabled = false;   //set timer start after source file modified.
                            // The debounce quiet period comes from the shared
                            // RunningDocumentWatcher setting.
                            changedCodeTimer.Interval = RunningDocumentWatcher.GetInstance().CodeChangeIntervalMs;
                            changedCodeTimer.Elapsed += new ElapsedEventHandler(ChangedCodeTimer_Elapsed);
                        }
                    } catch (Exception ex) {
                        UnhandledExceptionManager.GenericExceptionHandler(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Detach
        /// </summary>
        /// <param name="buffer"></param>
        public void Detach(IVsTextLines buffer) {
            try {
                if (view != null) {
                    // The caller must pass the same buffer that was advised in Attach, because the
                    // cookie belongs to that buffer's connection point.
                    if (connectionCookie != 0 && buffer != null) {
                        IConnectionPointContainer container = (IConnectionPointContainer)buffer;
                        Guid id = typeof(IVsTextLinesEvents).GUID;
                        IConnectionPoint cpoint;
                        container.FindConnectionPoint(ref id, out cpoint);

                        if (cpoint != null) {
                            cpoint.Unadvise(connectionCookie);
                            // Subscribers receive the view before the field is cleared.
                            if (OnChange != null) {
                                OnChange(this, view);
                            }
                        }
                        //stop timer
                        if (changedCodeTimer != null) {
                            // Locks the same timer instance that ChangedCodeTimer_Elapsed locks
                            // while stopping it.
                            lock (changedCodeTimer) {
                                changedCodeTimer.Elapsed -= new ElapsedEventHandler(ChangedCodeTimer_Elapsed);
                            }
                            // Clearing the field makes the Elapsed handler's null checks skip its
                            // work.
                            changedCodeTimer = null;
                        }

                        //init field
                        connectionCookie = 0;
                        view = null;
                    }
                }
            } catch (Exception ex) {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        /// <summary>
        /// OnChangeLineAttributes
        /// </summary>
        /// <param name="iFirstLine"></param>
        /// <param name="iLastLine"></param>
        public void OnChangeLineAttributes(int iFirstLine, int iLastLine) {
        }

        /// <summary>
        /// OnChangeLineText
        /// </summary>
        /// <param name="pTextLineChange"></param>
        /// <param name="fLast"></param>
        public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast) {
            if (pTextLineChange != null) {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                if (propertyService != null) {
                    // With InstantReview off (the default is on), the change is dropped entirely
                    // and not buffered.
                    if (!propertyService.GetProperty("InstantReview", true)) {
                        return;
                    }
                }
                lock (this.changedCodesBuffer) {
                    this.changedCodesBuffer.AddLast(pTextLineChange);
                }
                // Restarts the debounce countdown for this edit.
                ChangedCode();
            }
        }

        /// <summary>
        /// Log last modify code
        /// </summary>
        void LogLastModifyCode() {
            if (this.changedCodesBuffer != null) {
                // Snapshots and clears the list under the lock, so edits that arrive during
                // processing wait for the next pass.
                TextLineChange[][] codes = null;
                lock (this.changedCodesBuffer) {
                    codes = new TextLineChange[this.changedCodesBuffer.Count][];
                    this.changedCodesBuffer.CopyTo(codes, 0);
                    this.changedCodesBuffer.Clear();
                }

                foreach (TextLineChange[] items in codes) {
                    // Only the first entry of each batch is used.
                    TextLineChange change = items[0];
                    try {
                        if (IsCodeAdded(change)) {
                            if (this.ParserService != null) {
                                this.MergeRegions(this.ParserService.CreateRegion(change.iStartLine + 1, change.iStartIndex + 1, -1, change.iNewEndLine + 1, change.iNewEndIndex + 1, -1));
                            }
                        } else {
                            if (this.ParserService != null) {
                                this.MergeRegions(this.ParserService.CreateRegion(change.iStartLine + 1, change.iStartIndex + 1, -1, change.iOldEndLine + 1, change.iOldEndIndex + 1, -1));
                            }
                        }
                    } catch (Exception ex) {
                        // A failure on one batch is logged, and the remaining batches are still
                        // processed.
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Merge same regions
        /// </summary>
        /// <param name="region"></param>
        void MergeRegions(IRegion region) {
            string message = "MergeRegions: ({0},{1}) - ({2},{3})";
            UnhandledExceptionManager.LogHandler(string.Format(message, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn));
            // Each new region is compared only with the most recently added one.
            if (this.changedRegionsCollectionBuffer.Count == 0) {
                this.changedRegionsCollectionBuffer.Add(region);
            } else {
                IRegion pr = this.changedRegionsCollectionBuffer[this.changedRegionsCollectionBuffer.Count - 1];
                // Merges when the starts or the ends are within three lines; e.g. last
                // (10,1)-(12,5) and new (14,2)-(15,8) differ by 4 at the start but 3 at the end,
                // so the last becomes (10,1)-(15,8).
                if (Math.Abs(pr.StartLine - region.StartLine) <= 3 || Math.Abs(pr.EndLine - region.EndLine) <= 3) {
                    // An earlier start takes both line and column; on the same start line, the
                    // smaller column wins.
                    if (pr.StartLine > region.StartLine) {
                        pr.StartLine = region.StartLine;
                        pr.StartColumn = region.StartColumn;
                    } else {
                        if (pr.StartLine == region.StartLine) {
                            pr.StartColumn = Math.Min(pr.StartColumn, region.StartColumn);
                        }
                    }

                    // A later end takes both line and column; on the same end line, the larger
                    // column wins.
                    if (region.EndLine > pr.EndLine) {
                        pr.EndLine = region.EndLine;
                        pr.EndColumn = region.EndColumn;
                    } else {
                        if (pr.EndLine == region.EndLine) {
                            pr.EndColumn = Math.Max(pr.EndColumn, region.EndColumn);
                        }
                    }
                } else {
                    // Far-apart regions are appended, so the list follows edit order and is not
                    // sorted.
                    this.changedRegionsCollectionBuffer.Add(region);
                }
            }
            UnhandledExceptionManager.LogHandler("MergeRegions: finished");
        }

        /// <summary>
        /// at changedCodeTimer_Elapsed event, refresh the changed regions and queue them for review.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ChangedCodeTimer_Elapsed(object sender, ElapsedEventArgs e) {
            try {
                //don't run while a review is in progress
                if (InstantReviewWorkersPool.GetInstance().IsProcessing()) {
                    return;
                }

                if (this.changedCodeTimer != null) {
                    lock (this.changedCodeTimer) {
                        // Re-checked inside the lock because Detach may clear the field from
                        // another thread.
                        if (this.changedCodeTimer != null) {
                            // Stopped so one quiet period yields one pass; the next edit starts it
                            // again.
                            this.changedCodeTimer.Stop();
                        }
                    }

                    if (this.PropertyService != null) {
                        if (!this.PropertyService.GetProperty("InstantReview", true)) {
                            // Turning InstantReview off also stops the shared watcher's timer.
                            RunningDocumentWatcher.GetInstance().StopTimer(true);
                            return;
                        } else {
                            // When review is not allowed, buffered changes stay in
                            // changedCodesBuffer until a later pass.
                            if (!RunningDocumentWatcher.CanReview()) {
                                return;
                            }
                        }
                    }
                    // Drains pending change batches into merged regions before they are used.
                    this.LogLastModifyCode();   //process latest changed

                    if (this.changedRegionsCollectionBuffer != null) {
                        lock (this.changedRegionsCollectionBuffer) {
                            //merge file code regions
                            if (this.changedRegionsCollectionBuffer != null) {
                                if (this.RegionService != null) {
                                    // Markers are refreshed only when the pool is not currently
                                    // working on this file.
                                    if (!InstantReviewWorkersPool.GetInstance().IsFileCurrent(this.fileName)) {
                                        for (int i = 0, n = this.changedRegionsCollectionBuffer.Count; i < n; i++) {
                                            IRegion region = this.changedRegionsCollectionBuffer[i];
                                            UnhandledExceptionManager.LogHandler(string.Format("TextLinesEventHandler: AddFileRegion ({0},{1}) - ({2},{3})", region.StartLine, region.StartColumn, region.EndLine, region.EndColumn));
                                            // Regions are 1-based here, while the marker service
                                            // takes 0-based positions, hence the subtractions.
                                            this.RegionService.RefreshRegion(this.fileName
                                                , this.view
                                                , region.StartLine - 1
                                                , region.StartColumn - 1
                                                , region.EndLine - 1
                                                , region.EndColumn - 1);
                                        }
                                    }
                                }

                                // Regions are queued only when the pool is idle; otherwise they
                                // stay buffered and keep merging with later edits.
                                if (!InstantReviewWorkersPool.GetInstance().IsProcessing()) {
                                    if (this.changedRegionsCollectionBuffer != null) {
                                        if (this.changedRegionsCollectionBuffer.Count > 0) {
                                            UnhandledExceptionManager.LogHandler("TextLinesEventHandler: AddFileRegion and start...");
                                            InstantReviewWorkersPool.GetInstance().QueueRegion(this.fileName, this.changedRegionsCollectionBuffer);
                                            InstantReviewWorkersPool.GetInstance().ProcessQueue();
                                            // Clearing starts a fresh round of merging for
                                            // subsequent edits.
                                            this.changedRegionsCollectionBuffer.Clear();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception exc) {
                // Failures here are logged through the handled-exception service, or ignored if
                // that service is unavailable.
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                if (exceptionService != null) {
                    exceptionService.LogExceptionHandler(exc);
                }
            }
            UnhandledExceptionManager.LogHandler("TextLinesEventHandler: ChangedCodeTimer_Elapsed finished.");
        }

        /// <summary>
        /// NewChangedCode, reset timer
        /// </summary>
        void ChangedCode() {
            try {
                // Each edit marks the marker status as active.
                MarkerStore.Instance.OnTypeChanged(StatusKind.Active);
                // Stopping and then starting resets the countdown; e.g. with 1000 ms and edits at
                // 0, 400 and 900 ms, the timer fires at 1900 ms.
                if (this.changedCodeTimer.Enabled) {
                    this.changedCodeTimer.Stop();
                    this.changedCodeTimer.Start();
                } else {
                    this.changedCodeTimer.Start();
                }
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// check text change is add new code and then report result.
        /// </summary>
        /// <param name="lineChanged"></param>
        /// <returns></returns>
        bool IsCodeAdded(TextLineChange lineChanged) {
            // A change whose new end equals its start inserted no text, as with a pure deletion,
            // so it counts as not added; replacements count as added.
            if (lineChanged.iNewEndLine == lineChanged.iStartLine) {
                if (lineChanged.iNewEndIndex == lineChanged.iStartIndex) {
                    return false;
                }
            }
            return true;
        }
    }
}
