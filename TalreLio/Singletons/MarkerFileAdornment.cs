/*
 * Keeps violation marker adornments in step with the marker data held for one file, for the
 * lifetime of that file's WPF text view. The constructor reads the file path from the document
 * buffer and subscribes to view and manager events. A manager state change queues
 * UpdateMarkersVisible on the user interface thread, which adds an adornment for each marker not
 * yet tracked in one of two lists. A refresh request re-renders every element, and layout changes
 * restart a 50 ms timer whose tick hides and re-renders them. Closing the view unsubscribes,
 * disposes the adornments, clears all state and raises Changed with the file path as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using Timer = System.Windows.Forms.Timer;

namespace Singletons
{
    /// <summary>
    /// Manages the violation marker adornments of a file's text view.
    /// </summary>
    internal sealed class MarkerFileAdornment
    {
        #region Constants

        /// <summary>
        /// Name of the adornment layer for the markers
        /// </summary>
        internal const string AdornmentName = "MarkerAdornment";

        #endregion

        #region Fields

        /// <summary>
        /// Backing delegate for Changed; it is invoked only by NotifyDocumentClosed, so subscribers
        /// hear only about the view closing.
        /// </summary>
        private EventHandler m_changed;

        /// <summary>
        /// Source of the StateChanged, RefreshRequested and ViolationRemoved events; the
        /// constructor subscribes these three handlers and TextView_Closed removes the same three.
        /// </summary>
        private MarkerAdornmentManager m_markerAdornmentManager;

        /// <summary>
        /// Passed unchanged to each ViolationAdornment created here.
        /// </summary>
        private IOutliningManagerService m_outliningService;

        /// <summary>
        /// Set once in the constructor and can be empty; it keys the manager's per-file
        /// dictionaries and is the sender of Changed.
        /// </summary>
        private string m_filePath;

        /// <summary>
        /// In order to update the adornment after layout changes, this timer is used
        /// to limit the number of updates per time period.
        /// </summary>
        private Timer m_timer;

        /// <summary>
        /// Violation markers of the file whose adornments have been added to the view.
        /// </summary>
        private ObservableCollection<ViolationMarker> m_futureVisibleAdornments = new ObservableCollection<ViolationMarker>();

        /// <summary>
        /// Violation markers without a view whose adornments have been added to the view.
        /// </summary>
        private ObservableCollection<ViolationMarker> m_futureHiddenAdornments =new ObservableCollection<ViolationMarker>();

        #endregion

        #region Events

        /// <summary>
        /// Custom accessors that combine handlers into m_changed; removing a handler that was never
        /// added leaves the delegate as it was.
        /// </summary>
        public event EventHandler Changed
        {
            add { m_changed = (EventHandler) Delegate.Combine(m_changed, value); }
            remove { m_changed = (EventHandler) Delegate.Remove(m_changed, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The file path is resolved first because later lookups key on it; the timer starts
        /// disabled, so no tick can occur until a layout change enables it.
        /// </summary>
        public MarkerFileAdornment(IWpfTextView textView, MarkerAdornmentManager markerAdornmentManager, IOutliningManagerService outliningService)
        {
            m_filePath = GetFilePath(textView);
            m_outliningService = outliningService;

            m_timer = new Timer();
            m_timer.Enabled = false;
            // Because each layout change restarts the timer, a burst of changes closer together
            // than 50 ms yields a single tick, 50 ms after the last one.
            m_timer.Interval = 50;
            m_timer.Tick += OnTimerTick;

            TextView = textView;

            AdornmentLayer = textView.GetAdornmentLayer(AdornmentName);

            textView.LayoutChanged += TextView_LayoutChanged;

            textView.Closed += TextView_Closed;

            m_markerAdornmentManager = markerAdornmentManager;
            m_markerAdornmentManager.StateChanged += MarkerAdornmentManager_StateChanged;
            m_markerAdornmentManager.RefreshRequested += MarkerAdornmentManager_RefreshRequested;
            m_markerAdornmentManager.ViolationRemoved += MarkerAdornmentManager_ViolationRemoved;
            MarkerViolationSpans = new ObservableDictionary<ViolationMarker, SnapshotSpan>();
        }

        #endregion

        #region Properties        
        
        /// <summary>
        /// Set from outside; when it is null, updates still render but no classification change is
        /// raised.
        /// </summary>
        internal MarkerAdornmentClassifier Classifier { private get; set; }
    
        internal IAdornmentLayer AdornmentLayer { get; private set; }

        private IWpfTextView TextView { get; set; }

        /// <summary>
        /// Caches the span of each violation marker, in order to speed lookups.
        /// </summary>
        public ObservableDictionary<ViolationMarker, SnapshotSpan> MarkerViolationSpans { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the list stored in the singleton manager for this path, not a copy; an unknown
        /// path, including an empty one, yields a fresh empty list.
        /// </summary>
        private List<ViolationMarker> GetMarkerViolations()
        {
            if (MarkerAdornmentManager.Instance().ViolationsByFile.ContainsKey(m_filePath))
                return MarkerAdornmentManager.Instance().ViolationsByFile[m_filePath];

            return new List<ViolationMarker>();
        }

        /// <summary>
        /// Same lookup as GetMarkerViolations, but over the markers kept without a view.
        /// </summary>
        private List<ViolationMarker> GetFutureHiddenMarkerViolations()
        {
            if (MarkerAdornmentManager.Instance().ViolationsWithoutView.ContainsKey(m_filePath))
                return MarkerAdornmentManager.Instance().ViolationsWithoutView[m_filePath];

            return new List<ViolationMarker>();
        }

        /// <summary>
        /// Releases the timer, the event subscriptions and the adornments when the view is closed.
        /// </summary>
        private void TextView_Closed(object sender, EventArgs e)
        {
            // A failure at any step is logged and skips the remaining steps, including
            // NotifyDocumentClosed.
            try
            {
                // Disabled before disposal so no pending tick runs against a closed view.
                m_timer.Enabled = false;
                m_timer.Dispose();
                TextView.LayoutChanged -= TextView_LayoutChanged;
                TextView.Closed -= TextView_Closed;

                m_markerAdornmentManager.StateChanged -= MarkerAdornmentManager_StateChanged;
                m_markerAdornmentManager.RefreshRequested -= MarkerAdornmentManager_RefreshRequested;
                m_markerAdornmentManager.ViolationRemoved -= MarkerAdornmentManager_ViolationRemoved;
               
                // Adornments are disposed before RemoveAllAdornments, since afterwards Elements is
                // empty; elements whose tag is not a ViolationAdornment are skipped.
                foreach (var child in AdornmentLayer.Elements)
                {
                    var violationAdornment = child.Tag as ViolationAdornment;
                    if (violationAdornment != null)
                        violationAdornment.Dispose();
                }

                MarkerViolationSpans.Clear();
                AdornmentLayer.RemoveAllAdornments();
                m_futureHiddenAdornments.Clear();
                m_futureVisibleAdornments.Clear();
                
                // Raised last, so listeners see this instance already cleared.
                NotifyDocumentClosed();
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerFileAdornment->TextView_Closed", ex);
            }
        }

        private void MarkerAdornmentManager_StateChanged(object sender, EventArgs e)
        {
            // Defers the work to the user interface invoker; if that service is not registered,
            // the update is skipped without notice.
            QueueUpdateMarkersVisible();
        }

        private void MarkerAdornmentManager_RefreshRequested(object sender, EventArgs e)
        {
            // Re-renders every element asynchronously on the user interface thread; nothing
            // happens if the invoker service is missing.
            var serviceProvider = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
            if (serviceProvider != null)
                serviceProvider.InvokeOnUserInterfaceAsynch(UpdateMarkers);
        }

        private void MarkerAdornmentManager_ViolationRemoved(ViolationMarker item)
        {
            try
            {
                // The list is chosen by whether the marker has a Violation: markers with one were
                // added through UpdateMarkersVisible's first pass into the visible list, and those
                // without one into the hidden list.
                if (item.Violation != null)
                    RemoveMarkerViolation(item, m_futureVisibleAdornments);
                else
                    RemoveMarkerViolation(item, m_futureHiddenAdornments);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerFileAdornment->MarkerAdornmentManager_ViolationRemoved: ", ex);
            }
        }

        /// <summary>
        /// Handles the timer tick. The timer must be enabled to cause an update And once updated, the timer is disabled.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                // Disabled first, so each enable produces exactly one tick.
                m_timer.Enabled = false;

                var serviceProvider = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                if (serviceProvider != null)
                    serviceProvider.InvokeOnUserInterfaceAsynch(RemoveFutureMarkers);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerFileAdornment->Timer_Tick", ex);
            }
        }

        /// <summary>
        /// Restarts the update timer whenever the layout of the view changes while markers are shown.
        /// </summary>
        private void TextView_LayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            try
            {
                // Layout events that arrive while the view is closed or still laying out are
                // ignored.
                if (TextView.IsClosed || TextView.InLayout)
                    return;

                // With nothing tracked in either list there is nothing to hide, so the timer is
                // left alone.
                if (m_futureVisibleAdornments.Count == 0 && m_futureHiddenAdornments.Count == 0)
                    return;

                //if a timer event is pending, cancel it
                if (m_timer.Enabled)
                {
                    // Turning a Forms timer off and on again restarts its interval, which
                    // postpones a tick already counting down.
                    m_timer.Enabled = false;
                }

                //cause an update
                m_timer.Enabled = true;
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerFileAdornment->TextView_LayoutChanged", ex);
            }
        }

        private void NotifyDocumentClosed()
        {
            if (m_changed != null)
                m_changed(m_filePath, EventArgs.Empty);
        }

        /// <summary>
        /// Clears tracked state and adornments but keeps every event subscription, so the next
        /// StateChanged re-adds each marker the manager holds, because both lists are now empty.
        /// </summary>
        public void Reset()
        {
            if (m_timer.Enabled)
            {
                m_timer.Enabled = false;
            }

            m_futureVisibleAdornments.Clear();
            m_futureHiddenAdornments.Clear();

            AdornmentLayer.RemoveAllAdornments();
            MarkerViolationSpans.Clear();
        }

        /// <summary>
        /// Gets the current file path (with document name) for the specified view.
        /// </summary>
        /// <param name="view">The text view to use.</param>
        /// <returns>The file path, including file name.</returns>
        internal static string GetFilePath(IWpfTextView view)
        {
            // Any missing link from view to buffer properties gives an empty path rather than an
            // exception.
            if (view == null || view.TextDataModel == null || view.TextDataModel.DocumentBuffer == null ||
                view.TextDataModel.DocumentBuffer.Properties == null)
                return String.Empty;

            ITextDocument textDocument;

            //retrieve the document from the view
            if (!view.TextDataModel.DocumentBuffer.Properties.TryGetProperty(typeof(ITextDocument),
                                                                              out textDocument))
                return string.Empty;

            // A document without a file path also maps to the empty string.
            if (textDocument == null || textDocument.FilePath == null)
                return string.Empty;

            return textDocument.FilePath;
        }

        #region Support Method(s)

        /// <summary>
        /// Finds the view registered for this file path and pushes a RuleFileUndoUnit carrying the
        /// rule onto its buffer's undo manager; a missing view, buffer or undo manager silently
        /// does nothing.
        /// </summary>
        public void AddCommandFilter(IRule currentRule)
        {
            var view = Analysis.RunningDocumentMonitor.FindTextView(m_filePath);

            if (view != null)
            {
                IVsTextLines buffer;
                view.GetBuffer(out buffer);
                if (buffer != null)
                {
                    IOleUndoManager undoManager;
                    buffer.GetUndoManager(out undoManager);
                    if (undoManager != null)
                        undoManager.Add(new Analysis.RuleFileUndoUnit(currentRule));
                }
            }
        }

        /// <summary>
        /// Owner-controlled positioning with no span means the editor never removes the adornment
        /// on its own; it stays until removed by tag or by RemoveAllAdornments. The marker is
        /// tracked and its rendered span cached only when the layer accepts the adornment.
        /// </summary>
        private void AddMarkerViolation(ViolationMarker markerViolation)
        {
            var markerAdornment = new ViolationAdornment(markerViolation, m_outliningService, this);
            if (AdornmentLayer.AddAdornment(
                AdornmentPositioningBehavior.OwnerControlled,
                null,
                markerAdornment,
                markerAdornment.GetCanvas(),
                null))
            {
                m_futureVisibleAdornments.Add(markerViolation);
                var snapshotSpan = markerAdornment.Render(TextView);
                MarkerViolationSpans.Add(markerViolation, snapshotSpan);
            }
        }

        /// <summary>
        /// Unlike AddMarkerViolation, this records the marker in the hidden list and discards the
        /// rendered span, so hidden markers get no entry in MarkerViolationSpans.
        /// </summary>
        private void AddFutureMarkerViolation(ViolationMarker markerViolation)
        {
            var markerAdornment = new ViolationAdornment(markerViolation, m_outliningService, this);
            if (AdornmentLayer.AddAdornment(
                AdornmentPositioningBehavior.OwnerControlled,
                null,
                markerAdornment,
                markerAdornment.GetCanvas(),
                null))
            {
                m_futureHiddenAdornments.Add(markerViolation);
                var snapshotSpan = markerAdornment.Render(TextView);
            }
        }

        private void QueueUpdateMarkersVisible()
        {
            var serviceProvider = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
            if (serviceProvider != null)
                serviceProvider.InvokeOnUserInterfaceAsynch(UpdateMarkersVisible);
        }

        /// <summary>
        /// Walks the layer from the last element down and stops at the first adornment whose
        /// location equals the marker's. If nothing matches, no state changes. A tag that is not a
        /// ViolationAdornment makes the cast throw, and the exception is logged. The list and span
        /// cache are updated even when the invoker service is missing and the adornment stays on
        /// the layer.
        /// </summary>
        private void RemoveMarkerViolation(ViolationMarker markerViolation, Collection<ViolationMarker> m_futureAdornments)
        {
            try
            {
                for (var index = AdornmentLayer.Elements.Count - 1; index >= 0; index--)
                {
                    var markerAdornment = (ViolationAdornment) AdornmentLayer.Elements[index].Tag;

                    if (markerAdornment.GetLocation() == markerViolation.Location)
                    {
                        var serviceProvider = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                        if (serviceProvider != null)
                            serviceProvider.InvokeOnUserInterface(() => AdornmentLayer.RemoveAdornmentsByTag(markerAdornment));

                        m_futureAdornments.Remove(markerViolation);
                        if (MarkerViolationSpans.ContainsKey(markerViolation))
                            MarkerViolationSpans.Remove(markerViolation);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerFileAdornment->RemoveMarkerViolation: ", ex);
            }
        }

        /// <summary>
        /// Go through all the visible elements and update their text markers.
        /// </summary>
        private void UpdateMarkers()
        {
            try
            {
                // Rendering is done for its side effect on each adornment; the returned span is
                // not used and the span cache is not refreshed here.
                for (var index = 0; index < AdornmentLayer.Elements.Count; index++)
                {
                    var violation = (ViolationAdornment) AdornmentLayer.Elements[index].Tag;

                    var textSnapshotSpan = violation.Render(TextView);
                }

                // Raised after all elements are rendered, so the classifier sees the final state.
                if (Classifier != null)
                    Classifier.RaiseClassificationChanged();
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerFileAdornment->UpdateAdornments", ex);
            }
        }

        /// <summary>
        /// Go through all the elements and hide their markers.
        /// </summary>
        private void RemoveFutureMarkers()
        {
            try
            {
                // Each canvas is hidden and then re-rendered. Any exception, such as a foreign tag
                // failing the cast, ends the loop with nothing logged.
                for (var index = 0; index < AdornmentLayer.Elements.Count; index++)
                {
                    var violation = AdornmentLayer.Elements[index];

                    var test = (ViolationAdornment)violation.Tag;
                    test.HideCanvas();

                    var textSnapshotSpan = test.Render(TextView);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Additive only: markers that left the manager's lists are not removed here, since
        /// ViolationRemoved handles that. Membership is tested with IndexOf, so equality decides
        /// duplicates. Example: if the manager holds A, B and C for this file and the visible list
        /// already has A, B and C are added; a second call adds nothing.
        /// </summary>
        private void UpdateMarkersVisible()
        {
            try
            {
                if (m_markerAdornmentManager != null)
                {
                    //Add any missing previously added items
                    var visibleAdornments = GetMarkerViolations();
                    if (visibleAdornments != null)
                    {
                        // The count is read once, so markers appended to the manager's list during
                        // the loop wait for the next update.
                        var count = visibleAdornments.Count;
                        for (var i = 0; i < count; i++)
                        {
                            var markerViolation = visibleAdornments[i];
                            if (m_futureVisibleAdornments.IndexOf(markerViolation) < 0)
                                AddMarkerViolation(markerViolation);
                        }
                    }

                    //Add any missing hidden items
                    var futureHiddenAdornments = GetFutureHiddenMarkerViolations();
                    if (futureHiddenAdornments != null)
                    {
                        var count = futureHiddenAdornments.Count;
                        for (var i = 0; i < count; i++)
                        {
                            var t = futureHiddenAdornments[i];
                            if (m_futureHiddenAdornments.IndexOf(t) < 0)
                                AddFutureMarkerViolation(t);
                        }
                    }

                    // Raised once after both passes rather than per added marker.
                    if (Classifier != null)
                        Classifier.RaiseClassificationChanged();
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerFileAdornment->UpdateAdornments", ex);
            }
        }

        #endregion

        #endregion
    }
}
