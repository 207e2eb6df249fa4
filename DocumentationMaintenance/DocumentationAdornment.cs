/*
 * Draws documentation-marker adornments into an editor view's adornment layer and keeps them
 * aligned as the view lays out again. Markers live per file path in the AdornmentManager
 * singleton. Its Changed event leads to ScheduleUpdate, which runs UpdateAdornments on the UI
 * thread to add a MisspellingAdornment for each marker not yet shown. ForceLayout then asks the
 * view to redisplay its top line, so LayoutChanged fires and every existing adornment re-renders
 * at the new line positions. Closing the view detaches all handlers, disposes the adornments,
 * clears the file's markers and raises the context-modified event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

using EnvDTE;

using EnvDTE80;

using Microsoft.VisualStudio.OLE.Interop;

using Microsoft.VisualStudio.Shell.Interop;

using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Tagging;

using Microsoft.VisualStudio.TextManager.Interop;

using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

using TalreLio.Spelling;

using Timer=System.Windows.Forms.Timer;

using Microsoft.VisualStudio.Text.Outlining;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Provides documentation maintenance adornments for a text view.
    /// </summary>
    internal class DocumentationAdornment : IDisposable
    {
        /// <summary>
        /// Passed to GetAdornmentLayer, so it has to match the name of the adornment layer
        /// definition the view exposes.
        /// </summary>
        internal const string AdornmentName =
            "DocumentationMaintenanceAdornment";

        #region Fields

        private IWpfTextView textView;
        /// <summary>
        /// Captured once in the constructor; it is the key into AdornmentManager.ItemsByFile and
        /// the sender of the context-modified event, and is empty when the buffer has no
        /// ITextDocument.
        /// </summary>
        private string fileName;

        /// <summary>
        /// Its Tick handler stops it before calling ForceLayout, so each start yields at most one
        /// relayout.
        /// </summary>
        private Timer timer;

        private AdornmentManager adornmentManager;

        private IOutliningManagerService outliningManagerService;

        private IAdornmentLayer adornmentLayer;

        /// <summary>
        /// Only stored and handed back through GetPendingTag and SetPendingTag; nothing in this
        /// class reads it otherwise.
        /// </summary>
        private DocumentationMarkerInfo pendingTag;

        /// <summary>
        /// The last NewOrReformattedLines and TranslatedLines that led to a relayout; a layout
        /// reporting the same lines again is skipped, which stops a forced relayout from triggering
        /// another one forever.
        /// </summary>
        private ReadOnlyCollection<ITextViewLine> lastPaintedLines;

        private ReadOnlyCollection<ITextViewLine> lastPaintedLinesList;

        /// <summary>
        /// Markers that already have an adornment in this layer, checked by UpdateAdornments so no
        /// marker is adorned twice; WordRemoved takes entries out.
        /// </summary>
        private List<DocumentationMarkerInfo> docObjectsInCurrentView = new List<DocumentationMarkerInfo>(500);
        /// <summary>
        /// Sorted start lines of adorned markers, returned as the live list by GetMarkerIds;
        /// LayoutChanged and UpdateAdornments both clear and refill it.
        /// </summary>
        private List<int> lastPaintedTags = new List<int>(500);

        #endregion Fields

        #region " Event: DocumentationMaintenanceContextModified "

        /// <summary>
        /// Raised from TextView_Closed with the file path as sender.
        /// </summary>
        private EventHandler DocumentationMaintenanceContextModified;

        /// <summary>
        /// Lock-free add: combines the handler into the current delegate and stores it with
        /// CompareExchange only if the field still holds the value read; if another thread changed
        /// it meanwhile, the loop retries with the newer value.
        /// </summary>
        public void AddChangedHandler(EventHandler value)
        {
            EventHandler handler2;
            EventHandler documentationMaintenanceContextModified = this.DocumentationMaintenanceContextModified;

            do
            {
                handler2 = documentationMaintenanceContextModified;

                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);

                documentationMaintenanceContextModified = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.DocumentationMaintenanceContextModified, handler3, handler2);
            }
            while (documentationMaintenanceContextModified != handler2);
        }

        /// <summary>
        /// Same retry loop with Delegate.Remove; removing a handler that is not subscribed leaves
        /// the invocation list unchanged.
        /// </summary>
        public void RemoveChangedHandler(EventHandler value)
        {
            EventHandler handler2;
            EventHandler documentationMaintenanceContextModified = this.DocumentationMaintenanceContextModified;

            do
            {
                handler2 = documentationMaintenanceContextModified;

                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);

                documentationMaintenanceContextModified = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.DocumentationMaintenanceContextModified, handler3, handler2);
            }
            while (documentationMaintenanceContextModified != handler2);
        }

        #endregion " Event: DocumentationMaintenanceContextModified "

        #region " Constructor "

        /// <summary>
        /// Reads the file path first, since every later lookup in AdornmentManager is keyed by it;
        /// the four event subscriptions made here are all undone in TextView_Closed.
        /// </summary>
        public DocumentationAdornment(IWpfTextView view,
            AdornmentManager adornmentManager,
            IOutliningManagerService outliningManagerService)
        {
            this.fileName = GetDocumentFilePath(view);
            this.TextView = view;
            this.outliningManagerService = outliningManagerService;

            // Starts disabled with a 50 ms interval; Timer_Tick is its only handler.
            this.timer = new Timer();
            this.timer.Enabled = false;
            this.timer.Interval = 50;
            this.timer.Tick +=
                new EventHandler(this.Timer_Tick);

            this.AdornmentLayer =
                view.GetAdornmentLayer(AdornmentName);

            view.LayoutChanged +=
             new EventHandler<TextViewLayoutChangedEventArgs>(this.TextView_LayoutChanged);

            view.Closed +=
                new EventHandler(this.TextView_Closed);

            this.adornmentManager = adornmentManager;
            this.adornmentManager.Changed +=
                new AdornmentManager.ChangedHandler(this.AdornmentManager_Changed);
            this.adornmentManager.WordRemoved +=
                new AdornmentManager.WordRemovedHandler(this.SpellingAdornmentManager_WordRemoved);
        }

        #endregion " Constructor "

        #region " Properties "

        internal IWpfTextView TextView
        {
            get { return this.textView; }
            private set { this.textView = value; }
        }

        internal IAdornmentLayer AdornmentLayer
        {
            get { return this.adornmentLayer; }
            private set { this.adornmentLayer = value; }
        }

        #endregion " Properties "

        #region " Methods "

        /// <summary>
        /// Returns the field itself, not a copy, so callers see later clears and refills.
        /// </summary>
        internal List<int> GetMarkerIds()
        {
            return this.lastPaintedTags;
        }

        internal DocumentationMarkerInfo GetPendingTag()
        {
            return this.pendingTag;
        }

        internal void SetPendingTag(DocumentationMarkerInfo curObject)
        {
            this.pendingTag = curObject;
        }

        public string GetDocumentPath()
        {
            return fileName;
        }

        /// <summary>
        /// Closing tears down in order: timer, view events, manager events, then adornments, so no
        /// handler can re-add adornments while the layer is being emptied.
        /// </summary>
        private void TextView_Closed(object sender, EventArgs e)
        {
            try
            {
                this.timer.Enabled = false;
                this.timer.Dispose();
                this.TextView.LayoutChanged -= new EventHandler<TextViewLayoutChangedEventArgs>(TextView_LayoutChanged);
                this.TextView.Closed -= new EventHandler(TextView_Closed);

                this.adornmentManager.Changed -=
                     new AdornmentManager.ChangedHandler(this.AdornmentManager_Changed);
                this.adornmentManager.WordRemoved -=
                    new AdornmentManager.WordRemovedHandler(this.SpellingAdornmentManager_WordRemoved);

                // Each MisspellingAdornment is disposed before RemoveAllAdornments drops it from
                // the layer; elements with other tags are skipped.
                foreach (IAdornmentLayerElement adornment in this.AdornmentLayer.Elements)
                {
                    MisspellingAdornment tag = adornment.Tag as MisspellingAdornment;

                    if (tag != null)
                    {
                        tag.Dispose();
                    }
                }

                this.AdornmentLayer.RemoveAllAdornments();

                // Goes through AdornmentManager.Instance() rather than the injected manager and
                // drops every marker recorded for this file.
                AdornmentManager.Instance().ClearItemsInFile(this.fileName);

                // Listeners are told only after the file's markers are gone, so a handler reading
                // ItemsByFile finds nothing for this path.
                OnDocumentationMaintenanceContextModified();
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceFileAdornment->TextView_Closed", ex);
            }
        }

        /// <summary>
        /// Stops first so a slow ForceLayout cannot be re-entered by the next tick.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.timer.Stop();
                this.ForceLayout();
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceFileAdornment->Timer_Tick", ex);
            }
        }

        private void TextView_LayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            try
            {
                // Layout events raised while the view is still laying out or already closed are
                // ignored.
                if (this.TextView.InLayout || this.TextView.IsClosed)
                {
                    return;
                }

                if (this.timer.Enabled)
                {
                    this.timer.Stop();
                }

                // capture list of tags that may have been adorned in this view prior to layout change
                var tagsToValidate = new List<int>(this.AdornmentLayer.Elements.Count);

                // Every element in this layer is expected to carry a MisspellingAdornment tag, as
                // CreateAdornment adds; each is cleared and re-rendered against the new line
                // positions, and its marker's start line is collected.
                for (int index = 0; index < this.AdornmentLayer.Elements.Count; index++)
                {
                    var element = this.AdornmentLayer.Elements[index];

                    var wrapper = element.Tag as MisspellingAdornment;

                    int wrapperHost = wrapper.Item.GetStartLine();

                    wrapper.ClearChildren();

                    wrapper.Render(this.TextView);

                    tagsToValidate.Add(wrapperHost);
                }

                tagsToValidate.Sort();

                this.lastPaintedTags.Clear();

                this.lastPaintedTags.AddRange(tagsToValidate);

                // Scrolling or editing reports new or translated lines; a layout with neither
                // needs no forced relayout.
                if (e.NewOrReformattedLines.Count > 0 || e.TranslatedLines.Count > 0)
                {
                    // A file with no entry, or an empty marker list, has nothing to realign, so no
                    // relayout is requested.
                    if (!AdornmentManager.Instance().ItemsByFile.ContainsKey(this.fileName))
                    {
                        return;
                    }

                    if (AdornmentManager.Instance().ItemsByFile[this.fileName].Count == 0)
                    {
                        return;
                    }

                    // Compares by line object reference; if both collections match the last ones
                    // handled, this event was caused by the previous forced relayout and the loop
                    // ends here.
                    if (AreLinesEqual(lastPaintedLines, e.NewOrReformattedLines) == true)
                    {
                        if (AreLinesEqual(lastPaintedLinesList, e.TranslatedLines))
                        {
                            return;
                        }
                    }

                    this.lastPaintedLines = e.NewOrReformattedLines;
                    this.lastPaintedLinesList = e.TranslatedLines;

                    // BeginInvoke on a delegate runs ForceLayout on a thread-pool thread;
                    // ForceLayout then sends RelayoutView back to the UI thread through
                    // UserInterfaceInvokerService.
                    new System.Windows.Forms.MethodInvoker(this.ForceLayout).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceFileAdornment->TextView_LayoutChanged", ex);
            }
        }

        /// <summary>
        /// Does nothing while the debugger listener reports debugging, or when no
        /// UserInterfaceInvokerService is registered.
        /// </summary>
        private void ForceLayout()
        {
            if (DebuggerModeListener.GetInstance().IsDebugging())
            {
                return;
            }

            UserInterfaceInvokerService uiService =
                ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService)) as
                    UserInterfaceInvokerService;

            if (uiService != null)
            {
                uiService.InvokeOnUserInterface(
                    new UserInvocationHandler(this.RelayoutView));
            }
        }

        private void AdornmentManager_Changed(object sender, EventArgs e)
        {
            this.ScheduleUpdate();
        }

        /// <summary>
        /// Walks the layer from the end and stops at the first adornment whose marker Location
        /// equals the removed one, so at most one adornment goes per call. The layer removal is
        /// queued on the UI thread, while the view list is updated at once.
        /// </summary>
        private void SpellingAdornmentManager_WordRemoved(DocumentationMarkerInfo codeObject)
        {
            try
            {
                for (int index = AdornmentLayer.Elements.Count - 1; index >= 0; index--)
                {
                    var element = (MisspellingAdornment)AdornmentLayer.Elements[index].Tag;

                    if (element.Item.Location == codeObject.Location)
                    {
                        UserInterfaceInvokerService uiService =
                            (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));

                        if (uiService != null)
                        {
                            uiService.InvokeOnUserInterface(
                                new UserInvocationHandler(() => this.AdornmentLayer.RemoveAdornmentsByTag(element)));
                        }

                        this.docObjectsInCurrentView.Remove(codeObject);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceFileAdornment->SpellingAdornmentManager_WordRemoved: ", ex);
            }
        }

        /// <summary>
        /// Does nothing without a view or without the UI invoker service; otherwise
        /// UpdateAdornments runs on the UI thread.
        /// </summary>
        internal void ScheduleUpdate()
        {
            if (TextView != null)
            {
                UserInterfaceInvokerService uiService =
                    (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));

                if (uiService != null)
                {
                    uiService.InvokeOnUserInterface(
                        new UserInvocationHandler(this.UpdateAdornments));
                }
            }
        }

        private bool ContainsItem(DocumentationMarkerInfo codeObject)
        {
            // The list is kept in insertion order, so it is searched linearly.
            return docObjectsInCurrentView.Contains(codeObject);
        }

        #region " Tag Adornments "

        /// <summary>
        /// Adds adornments only for markers not already shown. The marker list is cleared before
        /// the debugging check, so while debugging it stays empty.
        /// </summary>
        private void UpdateAdornments()
        {
            try
            {
                if (this.adornmentManager != null)
                {
                    List<DocumentationMarkerInfo> documentTags = GetDocumentTags(this.fileName);

                    if (documentTags != null)
                    {
                        this.lastPaintedTags.Clear();

                        if (DebuggerModeListener.GetInstance().IsDebugging())
                        {
                            return;
                        }

                        // After this loop the list holds only markers adorned in this pass; for
                        // example, with 3 markers of which 2 are already shown, one adornment is
                        // created and one line recorded.
                        for (int count = documentTags.Count, index = 0; index < count; index++)
                        {
                            DocumentationMarkerInfo documentTag = documentTags[index];

                            if (!this.ContainsItem(documentTag))
                            {
                                this.CreateAdornment(documentTag);
                                this.lastPaintedTags.Add(documentTag.GetStartLine());
                            }
                        }

                        this.lastPaintedTags.Sort();

                        // A relayout is forced only when this pass created at least one adornment.
                        if (this.lastPaintedTags.Count > 0)
                        {
                            this.ForceLayout();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceFileAdornment->UpdateAdornments", ex);
            }
        }

        #endregion " Tag Adornments "

        /// <summary>
        /// Returns the manager's own list for the file, so changes to it affect the manager, or a
        /// fresh empty list when the file has no entry.
        /// </summary>
        internal static List<DocumentationMarkerInfo> GetDocumentTags(string fileName)
        {
            if (AdornmentManager.Instance().ItemsByFile.ContainsKey(fileName))
            {
                return AdornmentManager.Instance().ItemsByFile[fileName];
            }

            return new List<DocumentationMarkerInfo>();
        }

        /// <summary>
        /// Viewport-relative placement with no visual span means the layer never removes this
        /// element when lines are reformatted; it stays until removed by tag or by
        /// RemoveAllAdornments, and is repositioned by re-rendering on each layout change.
        /// </summary>
        private void CreateAdornment(DocumentationMarkerInfo codeObject)
        {
            MisspellingAdornment tag = new MisspellingAdornment(TextView, codeObject, outliningManagerService, this);

            this.AdornmentLayer.AddAdornment(AdornmentPositioningBehavior.ViewportRelative, null, tag, tag.GetElement(), null);
            this.docObjectsInCurrentView.Add(codeObject);
            tag.Render(TextView);
        }

        #region " Private Methods "

        #region " Statics "

        /// <summary>
        /// Yields the path only when the buffer carries an ITextDocument with a non-null Encoding;
        /// in every other case, including a null view, it returns an empty string.
        /// </summary>
        internal static string GetDocumentFilePath(IWpfTextView view)
        {
            if (view != null
                && view.TextDataModel != null && view.TextDataModel.DocumentBuffer != null
                && view.TextDataModel.DocumentBuffer.Properties != null)
            {
                ITextDocument textDocument;

                if (view.TextDataModel.DocumentBuffer.Properties.TryGetProperty(typeof(ITextDocument), out textDocument))
                {
                    if (textDocument != null && textDocument.Encoding != null)
                    {
                        return textDocument.FilePath;
                    }
                }
            }

            return String.Empty;
        }

        #endregion " Statics "

        /// <summary>
        /// Looks up the document by fileName through the DTE global service provider and returns
        /// its IVsTextView, or null when the document is not open.
        /// </summary>
        internal IVsTextView GetVsTextView()
        {
            IVsUIHierarchy uiHierarchy;
            uint itemID;
            IVsWindowFrame windowFrame;

            if (Microsoft.VisualStudio.Shell.VsShellUtilities.IsDocumentOpen(
                new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)(DTE2)
                Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SDTE))),
                fileName, Guid.Empty, out uiHierarchy, out itemID, out windowFrame))
            {
                return Microsoft.VisualStudio.Shell.
                    VsShellUtilities.GetTextView(windowFrame);
            }

            return null;
        }

        /// <summary>
        /// Sender is the file path, not this adornment, so handlers can tell which file changed.
        /// </summary>
        private void OnDocumentationMaintenanceContextModified()
        {
            if (DocumentationMaintenanceContextModified != null)
            {
                DocumentationMaintenanceContextModified(fileName, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Redisplays a line at its current distance from the viewport top, which makes the view
        /// lay out again without visibly scrolling. With immediate it anchors on the caret's line,
        /// falling back to the first visible line when the caret's line is not formatted.
        /// </summary>
        private static void ForceLayout(ITextView view, bool immediate)
        {
            try
            {
                ITextViewLine anchorLine =
                     immediate
                        ? view.TextViewLines.GetTextViewLineContainingBufferPosition(view.Caret.Position.BufferPosition)
                            : null;

                if (anchorLine != null)
                {
                    view.DisplayTextLineContainingBufferPosition(
                        anchorLine.Start, anchorLine.TextTop - view.ViewportTop, ViewRelativePosition.Top);
                }
                else
                {
                    ITextViewLine line = view.TextViewLines[0];
                    view.DisplayTextLineContainingBufferPosition(
                        line.Start, line.Top - view.ViewportTop, ViewRelativePosition.Top);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("ForceLayout: ", ex);
            }
        }

        /// <summary>
        /// Two nulls are equal and a single null is not; otherwise lines match only if the counts
        /// agree and each position holds the same line object, so [a,b] equals [a,b] but not [b,a].
        /// </summary>
        private bool AreLinesEqual(ReadOnlyCollection<ITextViewLine> lines1, ReadOnlyCollection<ITextViewLine> lines2)
        {
            if (lines1 == null)
            {
                if (lines2 != null)
                {
                    return false;
                }
            }
            if (lines1 != null && lines2 == null)
            {
                return false;
            }
            if (lines1 == null && lines2 == null)
            {
                return true;
            }

            if (lines1.Count != lines2.Count)
            {
                return false;
            }

            for (int index = 0; index < lines1.Count; index++)
            {
                if (lines1[index] != lines2[index])
                {
                    return false;
                }
            }

            return true;
        }

        #endregion " Private Methods "

        #region " IDisposable implementation "

        /// <summary>
        /// <see cref="System.IDisposable"/> implementation.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion " IDisposable implementation "

        /// <summary>
        /// The view cannot be asked to redisplay while it is laying out, so in that case the
        /// relayout is queued at Background priority, which runs after the current layout finishes;
        /// any failure is dropped.
        /// </summary>
        private void RelayoutView()
        {
            try
            {
                if (!this.TextView.InLayout)
                {
                    ForceLayout(this.TextView, false);
                }
                else
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(
                        DispatcherPriority.Background, new Action(this.DeferredForceLayout));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs from the dispatcher queue without checking InLayout again; any failure is dropped.
        /// </summary>
        private void DeferredForceLayout()
        {
            try
            {
                ForceLayout(this.TextView, false);
            }
            catch (Exception)
            {
            }
        }

        #endregion " Methods "
    }
}
