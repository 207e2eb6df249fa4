/*
 * Reads the IDE text editor's font family and size, falling back to defaults, and holds a zoom
 * level in a single shared settings object. TextLinesWatcher subscribes to a text buffer's
 * line-change events through a COM connection point and queues each batch of changes. A one-shot
 * timer is restarted on every change, so the queue is only processed after editing pauses. When
 * the timer fires, each change is turned into a 1-based region and merged into a list, markers
 * inside those regions are cleared, and a separate collection of them is handed to the code model
 * facade. AttachToTextView must run first, because it creates the timer and registers the event
 * sink.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Singleton-style holder; the static instance is created once when the type is first used, and
    /// GetInstance returns that same object on every call.
    /// </summary>
    class EditorSettings
    {
        /// <summary>
        /// Unit is as the caller supplies it; the value is only stored and returned, never scaled
        /// here.
        /// </summary>
        private const double DefaultZoomLevel = 100;
        private double zoomLevel;

        private static EditorSettings instance = new EditorSettings();

        public static EditorSettings GetInstance()
        {
            return instance;
        }

        public double GetZoomLevel()
        {
            return zoomLevel;
        }

        /// <summary>
        /// Returns "Consolas" unless the FontsAndColors/TextEditor property page yields a
        /// FontFamily; any exception along the way is logged and the default is kept.
        /// </summary>
        public string GetEditorFontFamily()
        {
            string text = "Consolas";
            try
            {
                IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambienceService != null)
                {
                    EnvDTE._DTE applicationObject = ambienceService.ApplicationObject;
                    EnvDTE.Properties properties = null;
                    // IDE major versions below 17 use the typed get_Properties call; version 17
                    // and above look up the "Properties" member by name through ReflectionUtility
                    // with the same two arguments.
                    if (Constants.VersionAsInt < 17)
                    {
                        properties = applicationObject.get_Properties("FontsAndColors", "TextEditor");
                    }
                    else
                    {
                        properties = ReflectionUtility.GetProperty("Properties", applicationObject, new object[]
			{
				"FontsAndColors",
				"TextEditor"
			}) as EnvDTE.Properties;
                    }
                    // If the lookup returned null, this dereference throws and the catch below
                    // keeps the default text.
                    text = properties.Item("FontFamily").Value.ToString();
                }
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler("EditorFontFamily->", e);
            }
            return text;
        }

        /// <summary>
        /// Same lookup path as GetEditorFontFamily, but reads FontSize and converts it with
        /// Convert.ToInt32, returning 10 on any failure or when the ambience service is absent.
        /// </summary>
        public int GetEditorFontSize()
        {
            int num = 10;
            try
            {
                IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambienceService != null)
                {
                    EnvDTE._DTE applicationObject = ambienceService.ApplicationObject;
                    EnvDTE.Properties properties = null;
                    if (Constants.VersionAsInt < 17)
                    {
                        properties = applicationObject.get_Properties("FontsAndColors", "TextEditor");
                    }
                    else
                    {
                        properties = (ReflectionUtility.GetProperty("Properties", applicationObject, new object[]
			{
				"FontsAndColors",
				"TextEditor"
			}) as EnvDTE.Properties);
                    }
                    num = Convert.ToInt32(properties.Item("FontSize").Value);
                }
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler("EditorFontSize->", e);
            }
            return num;
        }

        /// <summary>
        /// Stores the value, then notifies through the shared instance rather than this object.
        /// </summary>
        public void SetZoomLevel(double zoom)
        {
            zoomLevel = zoom;
            EditorSettings.GetInstance().OnZoomChanged();
        }

        public void OnZoomChanged()
        {
        }
    }

    /// <summary>
    /// Sink for IVsTextLinesEvents on one file's buffer. Edits arrive on the editor thread and are
    /// processed on a timer thread; changedLines and regions are the state the two threads share,
    /// each guarded by a Monitor lock on the collection itself.
    /// </summary>
    class TextLinesWatcher : IVsTextLinesEvents
    {
        /// <summary>
        /// A cookie of zero means no connection-point subscription is active; DetachFromTextLines
        /// uses this to skip unsubscribing.
        /// </summary>
        private const uint EmptyCookie = 0u;
        private IProjectFile projectFile;
        private string fileName;
        private IWpfTextView wpfTextView;
        private IVsTextView textView;
        private uint cookie;
        private SpellingMarkerService editorService;
        private IPropertyService propertyService;
        private IParserService parserService;
        private System.Timers.Timer changedCodeTimer;
        /// <summary>
        /// Pending merged regions; the 50 is only an initial capacity.
        /// </summary>
        private RegionCollection regions;
        private System.Collections.Generic.LinkedList<TextLineChange[]> changedLines;
        private TextViewEventHandler linesChanged;

        /// <summary>
        /// Resolves the project file for this name; when the project service is absent or no file
        /// matches, projectFile stays null and is passed as null to ClearRegionMarkers later.
        /// </summary>
        public TextLinesWatcher(string fileName)
        {
            regions = new RegionCollection(50);
            changedLines = new System.Collections.Generic.LinkedList<TextLineChange[]>();
            this.fileName = fileName;
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService != null)
            {
                ProjectFileCollection projectFiles = projectService.GetProjectFilesByFileName(this.fileName);
                if (projectFiles != null)
                {
                    if (projectFiles.Count > 0)
                    {
                        // With several matches, only the first is used.
                        projectFile = projectFiles[0];
                    }
                }
            }
        }

        /// <summary>
        /// Lock-free subscribe: builds a combined delegate from the value last read and swaps it in
        /// only if the field still holds that value. If another thread changed the field in
        /// between, CompareExchange returns the newer delegate and the loop retries with it, so no
        /// concurrent subscription is lost.
        /// </summary>
        public void AddLinesChanged(TextViewEventHandler handler)
        {
            TextViewEventHandler current = this.linesChanged;
            TextViewEventHandler original;
            do
            {
                original = current;
                TextViewEventHandler combined = (TextViewEventHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref this.linesChanged, combined, original);
            }
            while (current != original);
        }

        /// <summary>
        /// Same compare-and-swap loop as AddLinesChanged, using Delegate.Remove; removing a handler
        /// that is not subscribed leaves the delegate unchanged.
        /// </summary>
        public void RemoveLinesChanged(TextViewEventHandler handler)
        {
            TextViewEventHandler current = this.linesChanged;
            TextViewEventHandler original;
            do
            {
                original = current;
                TextViewEventHandler remaining = (TextViewEventHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref this.linesChanged, remaining, original);
            }
            while (current != original);
        }

        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// Lazily fetches and caches the service; while the lookup returns null it is retried on
        /// every call.
        /// </summary>
        public IPropertyService GetPropertyService()
        {
            if (this.propertyService == null)
            {
                propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            }
            return propertyService;
        }

        public IParserService GetParserService()
        {
            if (this.parserService == null)
            {
                parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            }
            return parserService;
        }

        public SpellingMarkerService GetEditorService()
        {
            if (editorService == null)
            {
                editorService = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));
            }
            return editorService;
        }

        public bool HasTextView()
        {
            return textView != null;
        }

        /// <summary>
        /// Only a view with a non-null buffer is accepted; the text view fields are set before
        /// subscribing, so they remain set even when the buffer offers no connection point.
        /// </summary>
        public void AttachToTextView(IVsTextView view)
        {
            IVsTextLines textLines = null;
            if (view != null)
            {
                view.GetBuffer(out textLines);
                if (textLines != null)
                {
                    this.textView = view;
                    this.wpfTextView = TextViewUtilities.GetTextView(this.textView);
                    try
                    {
                        // Reset before Advise so a failed subscription leaves the "not subscribed"
                        // marker in place.
                        this.cookie = 0u;
                        Microsoft.VisualStudio.OLE.Interop.IConnectionPointContainer container = textLines as Microsoft.VisualStudio.OLE.Interop.IConnectionPointContainer;
                        if (container == null)
                        {
                            return;
                        }
                        Guid eventsGuid = typeof(IVsTextLinesEvents).GUID;
                        Microsoft.VisualStudio.OLE.Interop.IConnectionPoint connectionPoint;
                        container.FindConnectionPoint(ref eventsGuid, out connectionPoint);
                        if (connectionPoint != null)
                        {
                            // Advise registers this object for IVsTextLinesEvents and returns the
                            // cookie needed later by Unadvise.
                            connectionPoint.Advise(this, out this.cookie);
                            this.changedCodeTimer = new System.Timers.Timer();
                            // One-shot timer: each elapse fires once, and only a new call to
                            // RestartTimer arms it again.
                            this.changedCodeTimer.AutoReset = false;
                            // Timers.Timer intervals are in milliseconds.
                            this.changedCodeTimer.Interval = RunningDocumentTablesEventHandler.Instance.codeChangeInterval;
                            this.changedCodeTimer.Elapsed += new ElapsedEventHandler(this.ChangedCodeTimer_Elapsed);
                        }
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.GenericExceptionHandler(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless a view is attached and a non-zero cookie exists. After unsubscribing
        /// it raises linesChanged with the detached view, then drops the timer handler and clears
        /// the cookie and view so a second call is a no-op.
        /// </summary>
        public void DetachFromTextLines(IVsTextLines textLines)
        {
            try
            {
                if (this.textView != null)
                {
                    if (this.cookie != 0u && textLines != null)
                    {
                        this.wpfTextView = null;
                        Microsoft.VisualStudio.OLE.Interop.IConnectionPointContainer container = textLines as Microsoft.VisualStudio.OLE.Interop.IConnectionPointContainer;
                        if (container == null)
                        {
                            return;
                        }
                        Guid eventsGuid = typeof(IVsTextLinesEvents).GUID;
                        Microsoft.VisualStudio.OLE.Interop.IConnectionPoint connectionPoint;
                        container.FindConnectionPoint(ref eventsGuid, out connectionPoint);
                        if (connectionPoint != null)
                        {
                            connectionPoint.Unadvise(this.cookie);
                            if (this.linesChanged != null)
                            {
                                this.linesChanged(this, this.textView);
                            }
                        }
                        if (this.changedCodeTimer != null)
                        {
                            lock (this.changedCodeTimer)
                            {
                                if (this.changedCodeTimer != null)
                                {
                                    this.changedCodeTimer.Elapsed -= new ElapsedEventHandler(this.ChangedCodeTimer_Elapsed);
                                }
                            }
                            this.changedCodeTimer = null;
                        }
                        this.cookie = 0u;
                        this.textView = null;
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
        {
        }

        /// <summary>
        /// Called by the buffer for each edit. Changes are queued only while
        /// CodeModelFacade.CanRedo is true; otherwise the edit is ignored and the timer is not
        /// restarted.
        /// </summary>
        public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
        {
            if (pTextLineChange != null)
            {
                if (!CodeModelFacade.GetInstance().CanRedo())
                {
                    return;
                }
                // TryEnter does not wait: if the timer thread holds the queue, this batch is not
                // queued and only a log line is written, although the timer is still restarted
                // below.
                if (Monitor.TryEnter(changedLines))
                {
                    try
                    {
                        LinkedListNode<TextLineChange[]> node = this.changedLines.AddLast(pTextLineChange);
                    }
                    finally
                    {
                        Monitor.Exit(changedLines);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("OnChangeLineText->_changedLines lock failed.");
                }
                // Restarting on each edit pushes processing back until no edit has arrived for one
                // full interval.
                this.RestartTimer();
            }
        }

        /// <summary>
        /// Takes a snapshot of the queue under the lock and empties it, so new edits can be queued
        /// while the snapshot is converted to regions outside the lock.
        /// </summary>
        private void ProcessChangedLines()
        {
            if (changedLines != null)
            {
                TextLineChange[][] array = null;
                Monitor.Enter(changedLines);
                try
                {
                    array = new TextLineChange[changedLines.Count][];
                    changedLines.CopyTo(array, 0);
                    changedLines.Clear();
                }
                finally
                {
                    Monitor.Exit(changedLines);
                }
                foreach (TextLineChange[] changes in array)
                {
                    // Only the first TextLineChange of each queued batch is turned into a region.
                    TextLineChange change = changes[0];
                    try
                    {
                        if (this.HasNewText(change))
                        {
                            if (this.GetParserService() != null)
                            {
                                this.MergeRegions(this.GetParserService().CreateRegion(change.iStartLine + 1, change.iStartIndex + 1, -1, change.iNewEndLine + 1, change.iNewEndIndex + 1, -1));
                            }
                        }
                        else if (this.GetParserService() != null)
                        {
                            this.MergeRegions(this.GetParserService().CreateRegion(change.iStartLine + 1, change.iStartIndex + 1, -1, change.iOldEndLine + 1, change.iOldEndIndex + 1, -1));
                        }
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the new region only with the last region in the list. If their start lines or
        /// end lines are within 3 of each other, the last region is widened to cover both;
        /// otherwise the new region is appended. Example: last 10–12, new 13–14 gives |10−13| = 3,
        /// so last becomes 10–14 with the new end column; a following 20–21 differs by 6 and 7 and
        /// is appended.
        /// </summary>
        private void MergeRegions(IRegion region)
        {
            UnhandledExceptionManager.LogHandler(string.Format("MergeRegions: ({0},{1}) - ({2},{3})", new object[]
		{
			region.StartLine,
			region.StartColumn,
			region.EndLine,
			region.EndColumn
		}));
            if (regions.Count == 0)
            {
                regions.Add(region);
            }
            else
            {
                IRegion last = regions[regions.Count - 1];
                if (Math.Abs(last.StartLine - region.StartLine) <= 3 || Math.Abs(last.EndLine - region.EndLine) <= 3)
                {
                    // On equal start lines the smaller column wins; on equal end lines, below, the
                    // larger column wins.
                    if (last.StartLine > region.StartLine)
                    {
                        last.StartLine = region.StartLine;
                        last.StartColumn = region.StartColumn;
                    }
                    else if (last.StartLine == region.StartLine)
                    {
                        last.StartColumn = Math.Min(last.StartColumn, region.StartColumn);
                    }
                    if (region.EndLine > last.EndLine)
                    {
                        last.EndLine = region.EndLine;
                        last.EndColumn = region.EndColumn;
                    }
                    else if (last.EndLine == region.EndLine)
                    {
                        last.EndColumn = Math.Max(last.EndColumn, region.EndColumn);
                    }
                }
                else
                {
                    regions.Add(region);
                }
            }
            UnhandledExceptionManager.LogHandler("MergeRegions: finished");
        }

        /// <summary>
        /// Runs on a timer thread. If the code model is busy it returns at once, and because the
        /// timer does not auto-reset, queued changes wait until a later edit restarts it.
        /// </summary>
        private void ChangedCodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (CodeModelFacade.GetInstance().IsBusy())
                {
                    return;
                }
                if (this.changedCodeTimer != null)
                {
                    // Stop is done under a lock on the timer object, the same lock the detach path
                    // takes before unhooking this handler.
                    lock (this.changedCodeTimer)
                    {
                        if (this.changedCodeTimer != null)
                        {
                            this.changedCodeTimer.Stop();
                        }
                    }
                    // With a property service present, processing continues only when CanRedo is
                    // true and at least one of spell checking, documentation maintenance or XML
                    // comment services is available; when CanRedo is false the shared timers are
                    // cleared first. Without a property service none of these checks apply.
                    if (this.GetPropertyService() != null)
                    {
                        if (!CodeModelFacade.GetInstance().CanRedo())
                        {
                            RunningDocumentTablesEventHandler.Instance.ClearTimers();
                            return;
                        }
                        if (!SpellCheckerService.CanSpellCheck())
                        {
                            if (!DocumentationMaintenanceService.CanRunMaintenance())
                            {
                                if (!XmlCommentService.AreServicesAvailable())
                                {
                                    return;
                                }
                            }
                        }
                    }
                    this.ProcessChangedLines();
                    if (this.regions != null)
                    {
                        // If the regions lock is held elsewhere, this pass clears nothing and the
                        // pending regions stay for the next elapse.
                        if (Monitor.TryEnter(this.regions))
                        {
                            try
                            {
                                if (this.regions != null)
                                {
                                    if (this.GetEditorService() != null)
                                    {
                                        int count = this.regions.Count;
                                        for (int index = 0; index < count; index++)
                                        {
                                            IRegion region = this.regions[index];
                                            UnhandledExceptionManager.LogHandler(string.Format("TextLinesEventHandler: AddFileRegion ({0},{1}) - ({2},{3})", new object[]
						{
							region.StartLine,
							region.StartColumn,
							region.EndLine,
							region.EndColumn
						}));
                                            // Regions are 1-based, so one is subtracted from each
                                            // coordinate to clear spelling markers in the 0-based
                                            // span; region markers take the region as is.
                                            this.GetEditorService().ClearSpanSpellingMarkers(this.fileName, region.StartLine - 1, region.StartColumn - 1, region.EndLine - 1, region.EndColumn - 1);
                                            this.GetEditorService().ClearRegionMarkers(this.fileName, this.projectFile, region);
                                        }
                                    }
                                    // Busy is checked again because the earlier check may be stale
                                    // after the marker clearing; if busy now, the regions are kept
                                    // rather than lost.
                                    if (!CodeModelFacade.GetInstance().IsBusy() && this.regions != null)
                                    {
                                        if (this.regions.Count > 0)
                                        {
                                            UnhandledExceptionManager.LogHandler("TextLinesEventHandler: AddFileRegion and start...");
                                            // The facade receives its own collection, so clearing
                                            // this watcher's list on the next lines does not empty
                                            // what was just handed over.
                                            RegionCollection regionsCopy = new RegionCollection(this.regions.Count);
                                            regionsCopy.AddRange(this.regions);
                                            CodeModelFacade.GetInstance().SetRegions(this.fileName, regionsCopy);
                                            // Reset is called after SetRegions so the facade has
                                            // the new regions when it is reset.
                                            CodeModelFacade.GetInstance().Reset();
                                            this.regions.Clear();
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                Monitor.Exit(this.regions);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here go to the handled-exception service when it is registered and are
                // otherwise dropped; the finishing log line below is written either way.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                if (handledExceptionService != null)
                {
                    handledExceptionService.LogExceptionHandler(ex);
                }
            }
            UnhandledExceptionManager.LogHandler("TextLinesEventHandler: ChangedCodeTimer_Elapsed finished.");
        }

        /// <summary>
        /// Stop then Start on a running timer begins a fresh full interval rather than keeping the
        /// remaining time. If attaching never created a timer, the call throws and the exception is
        /// only logged.
        /// </summary>
        private void RestartTimer()
        {
            try
            {
                if (this.changedCodeTimer.Enabled)
                {
                    this.changedCodeTimer.Stop();
                    this.changedCodeTimer.Start();
                }
                else
                {
                    this.changedCodeTimer.Start();
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// True when the change leaves text between its start and its new end. Example: start (4,2)
        /// with new end (4,2) means nothing was inserted, so the deletion's old end is used
        /// instead.
        /// </summary>
        private bool HasNewText(TextLineChange change)
        {
            return change.iNewEndLine != change.iStartLine || change.iNewEndIndex != change.iStartIndex;
        }
    }
}
