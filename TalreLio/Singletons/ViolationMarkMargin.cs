/*
 * Draws a thin strip in a text-editor view with one summary glyph plus one glyph per active
 * violation mark for the file shown in that view. The constructor subscribes to the MarkerStore
 * events (Changed, Cleared, TypeChanged) and to the view's viewport-height, close and theme
 * events. Store events and the update timer hand their work to the UI dispatcher. A change for
 * this file restarts the timer, and when the timer elapses UpdateMarkers rebuilds the canvas.
 * Canvas child 0 stays as the summary glyph with a count tooltip; every other glyph is removed and
 * re-added at a height scaled from its mark's text line. Closing the view disposes the margin,
 * which clears the file's markers, detaches the handlers and raises MarginDisposed.
 */
namespace Singletons
{
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Text.Editor;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.CodeItRight.Sdk.Core.Rules;

    /// <summary>
    /// Represents a control that draws a margin with violation markers.
    /// </summary>
    internal sealed class ViolationMarkMargin : Border, IWpfTextViewMargin
    {
        #region Constants

        #region - Border -

        /// <summary>
        /// The line thickness.
        /// </summary>
        private const double LineThickness = 1;

        /// <summary>
        /// The default control height.
        /// </summary>
        private const double DefaultControlHeight = 16;

        /// <summary>
        /// The default control thickness.
        /// </summary>
        private const double DefaultControlThickness = 2;

        /// <summary>
        /// The control margin.
        /// </summary>
        private const double ControlMargin = 0.5;

        #endregion

        #region - Margin -

        /// <summary>
        /// Margin name
        /// </summary>
        public const string MarginName = "Violation Mark Margin";

        /// <summary>
        /// Margin type constant.
        /// </summary>
        public const string MarginTypeGuid = "{7651A701-06E5-11D1-8EBD-00A0C90F26EA}";

        /// <summary>
        /// Identifier of the violation context menu.
        /// </summary>
        private const int ViolationContextMenuId = 267;

        #endregion

        #endregion

        #region Events
        /// <summary>
        /// Occurs when the control is disposed.
        /// </summary>
        public event EventHandler MarginDisposed;
        #endregion

        #region Fields
        /// <summary>
        /// Path of the document taken from the view; it is the key into the store's marker map and
        /// is compared, ignoring case, against paths arriving from store events.
        /// </summary>
        private string fileName;
        /// <summary>
        /// View whose viewport height and snapshot line count set marker positions; set to null by
        /// Dispose.
        /// </summary>
        private IWpfTextView wpfTextView;
        /// <summary>
        /// Set once by Dispose; handlers and update methods return early once it is true, and the
        /// margin properties throw.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Holds the glyphs. Child 0 is the summary glyph at top 0, and any later children are
        /// per-mark glyphs placed by AddMarkedLine.
        /// </summary>
        private Canvas canvas;
        /// <summary>
        /// Store passed in by the caller; this code locks on the store object while subscribing,
        /// reading the marker map and unsubscribing.
        /// </summary>
        private MarkerStore violationMarkManager;
        /// <summary>
        /// Last state passed to the summary glyph, so UpdateMark can skip a redraw when TypeChanged
        /// repeats the same value.
        /// </summary>
        private StatusKind lastMarkType;

        /// <summary>
        /// Timer used to update markers for given interval.
        /// </summary>
        private Timer updateMarkersTimer;

        /// <summary>
        /// Static, so a single buffer serves every instance; GetTooltip clears and refills it on
        /// each call and returns a copy via ToString.
        /// </summary>
        static readonly StringBuilder markToolTipBuilder = new StringBuilder(120);

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every field at its default, so no view, canvas, store or timer exists on an
        /// instance built this way.
        /// </summary>
        public ViolationMarkMargin()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViolationMarkMargin"/> class.
        /// </summary>
        /// <param name="wpfTextView">The wpf text view.</param>
        /// <param name="violationMarkManager">The violation manager.</param>
        public ViolationMarkMargin(IWpfTextView wpfTextView, MarkerStore violationMarkManager) : base()
        {
            this.wpfTextView = wpfTextView;
            // The path may be null; in that case the DocumentActivated call at the end of the
            // constructor is skipped, and later path comparisons never match.
            this.fileName = ViolationMarkMarginFactory.GetFilePath(wpfTextView);
            this.violationMarkManager = violationMarkManager;

            // Create the canvas
            canvas = new Canvas();
            // A transparent brush lets the border's themed background show through while the
            // canvas still takes part in hit testing.
            canvas.SetValue(Panel.BackgroundProperty, Brushes.Transparent);

            // Clipping keeps glyphs placed near the lower edge from drawing outside the 16-unit
            // strip.
            this.ClipToBounds = true;
            // Setup control
            this.UpdateScrollbarColors();
            this.Height = DefaultControlHeight;

            // A half-unit border on every side, drawn with the foreground brush chosen in
            // UpdateScrollbarColors.
            this.BorderThickness = new Thickness(ControlMargin);

            // Add the controls to the margin
            this.Child = canvas;

            // This is only the starting visibility; DocumentActivated and UpdateMarkers change it
            // later as review settings and project membership change.
            this.Visibility = (Analysis.RunningDocumentMonitor.CanReview() && Analysis.RunningDocumentMonitor.IsInstantReviewEnabled())
                ? Visibility.Visible
                : Visibility.Collapsed;

            // Register for interesting events
            wpfTextView.ViewportHeightChanged += new EventHandler(TextView_ViewportHeightChanged);
            // On close, TextView_Closed disposes the margin and then notifies MarginDisposed
            // listeners.
            wpfTextView.Closed += new EventHandler(TextView_Closed);

            // Marking the down event handled keeps it from routing further, so the context menu is
            // raised only from the matching button-up handler.
            this.MouseRightButtonDown += new MouseButtonEventHandler(ViolationMarkMargin_MouseRightButtonDown);
            this.MouseRightButtonUp += new MouseButtonEventHandler(ViolationMarkMargin_MouseRightButtonUp);

            // Create update timer.
            updateMarkersTimer = new Timer();
            updateMarkersTimer.Enabled = false;
            // Enabled stays false until DocumentActivated starts the timer. Each matching
            // activation restarts the timer, so updates wait for this interval (in milliseconds)
            // after the last change.
            updateMarkersTimer.Interval = Analysis.RunningDocumentMonitor.GetInstance().codeChangeInterval;
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the
            // handler goes through the dispatcher before touching the canvas.
            updateMarkersTimer.Elapsed += new ElapsedEventHandler(UpdateMarkersTimer_Elapsed);

            // Add events
            if (violationMarkManager != null)
            {
                // Subscribing, creating the file entry and seeding the summary glyph happen under
                // the store's lock, the same lock UpdateMarkers and Dispose take.
                lock (violationMarkManager)
                {
                    this.violationMarkManager.Changed += new MarkerStore.MarkerChangedHandler(ViolationMarkManager_ViolationMarksUpdated);
                    this.violationMarkManager.Cleared += new MarkerStore.MarkerChangedHandler(ViolationMarkManager_ViolationMarksRemoved);
                    violationMarkManager.EnsureFileEntry(this.fileName);

                    // The canvas was created a few lines above, so this branch runs whenever a
                    // store was given, and the summary glyph becomes child 0.
                    if (this.canvas.Children.Count == 0)
                    {
                        // An inactive mark with no edit point takes the AddUnmarkedLine path in
                        // AddMark, giving a glyph at top 0 with the count tooltip.
                        ViolationMarkData totalMark = new ViolationMarkData(this.fileName, (EnvDTE.EditPoint)null, null, ActivationState.Inactive);
                        this.AddMark(totalMark);
                        // Recording Active here means a later TypeChanged(Active) returns early in
                        // UpdateMark without touching the glyph.
                        this.lastMarkType = StatusKind.Active;
                    }

                    this.violationMarkManager.TypeChanged += new MarkerStore.TypeChangedHandler(ViolationMarkManager_TypeChanged);
                }
            }

            // Only IThemeService2 raises ThemeChanged; without it the colors set above stay until
            // the margin is recreated.
            IThemeService2 themes = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
            if (themes != null)
            {
                themes.ThemeChanged += new EventHandler(ThemeService_ThemeChanged);
            }

            if (fileName != null)
            {
                // Schedules the first marker build through the timer instead of drawing marks at
                // once.
                DocumentActivated(fileName);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the themed background color of the margin.
        /// </summary>
        /// <returns>Background color.</returns>
        public System.Drawing.Color GetBackgroundColor()
        {
            // The fixed light gray (240,240,240) is mapped through the theme; without a theme
            // service the raw gray is returned.
            IThemeService themes = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));
            if (themes != null)
            {
                return themes.GetThemedSysColor(System.Drawing.Color.FromArgb(240, 240, 240));
            }

            return System.Drawing.Color.FromArgb(240, 240, 240);
        }

        /// <summary>
        /// Gets the themed foreground color of the margin.
        /// </summary>
        /// <returns>Foreground color.</returns>
        public System.Drawing.Color GetForegroundColor()
        {
            // The system ControlText color is mapped through the theme and falls back to the
            // unthemed value when no theme service is registered.
            IThemeService themes = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));
            if (themes != null)
            {
                return themes.GetThemedSysColor(System.Drawing.SystemColors.ControlText);
            }

            return System.Drawing.SystemColors.ControlText;
        }

        /// <summary>
        /// Gets the path of the file shown in the text view.
        /// </summary>
        internal string GetFilePath()
        {
            return this.fileName;
        }

        /// <summary>
        /// Gets a value indicating whether the margin is disposed.
        /// </summary>
        internal bool GetIsDisposed()
        {
            return this.disposed;
        }

        /// <summary>
        /// Disposes first, so the disposed flag is set and the store handlers are detached before
        /// any MarginDisposed listener runs.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender"),
        SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "args")]
        private void TextView_Closed(object sender, EventArgs e)
        {
            // Dispose this margin
            this.Dispose();

            // Dispatch a disposed event
            if (this.MarginDisposed != null)
                this.MarginDisposed(this, EventArgs.Empty);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender"),
        SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "args")]
        void ViolationMarkManager_ViolationMarksUpdated(object sender, EventArgs args)
        {
            // Returning here stops a late store event from reaching a disposed margin, whose
            // canvas and view are already null.
            if (this.disposed)
                return;

            // Invoke is synchronous, so the store's raising thread waits until the UI thread has
            // handled the path.
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(
                    delegate(object param)
                    {
                        // The store passes the changed file path as the sender; a sender that is
                        // not a string is ignored.
                        string filePath = sender as string;
                        if (filePath != null)
                        {
                            this.DocumentActivated(filePath);
                        }
                        
                        return null;
                    }), null);
        }

        private void ThemeService_ThemeChanged(object sender, EventArgs e)
        {
            // Rebuilds both brushes so the margin follows a theme switch without being recreated.
            this.UpdateScrollbarColors();
        }

        private void UpdateScrollbarColors()
        {
            // Each getter call queries the theme service again, and the System.Drawing channels
            // are copied into a WPF Color because the two color types are distinct.
            byte a, r, g, b;
            a = GetBackgroundColor().A;
            r = GetBackgroundColor().R;
            g = GetBackgroundColor().G;
            b = GetBackgroundColor().B;
            Color color = Color.FromArgb(a, r, g, b);
            this.Background = new SolidColorBrush(color);
            a = GetForegroundColor().A;
            r = GetForegroundColor().R;
            g = GetForegroundColor().G;
            b = GetForegroundColor().B;
            color = Color.FromArgb(a, r, g, b);
            this.BorderBrush = new SolidColorBrush(color);
        }

        /// <summary>
        /// Line mark type changed.
        /// </summary>
        private void ViolationMarkManager_TypeChanged(StatusKind markType)
        {
            if (this.disposed)
                return;

            // TypeChanged may arrive on any thread, and UpdateMark touches canvas children that
            // belong to the UI thread.
            Dispatcher.Invoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(
                    delegate(object param)
                    {
                        this.UpdateMark(markType);
                        return null;
                    }), null);
        }

        /// <summary>
        /// Line marks removed.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender"),
        SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "args")]
        internal void ViolationMarkManager_ViolationMarksRemoved(object sender, EventArgs args)
        {
            if (this.disposed)
                return;

            // Removal also runs on the UI thread. Dispatcher.Invoke rethrows callback exceptions
            // to the caller, which RemoveMarks avoids by logging them.
            Dispatcher.Invoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(
                    delegate(object param)
                    {
                        this.RemoveMarks();
                        return null;
                    }), null);
        }

        /// <summary>
        /// Handles right mouse button down event on control.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ViolationMarkMargin_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Consuming the press keeps other handlers from reacting; the menu itself opens on
            // release.
            e.Handled = true;
        }

        private void ViolationMarkMargin_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Get commandbar for the control
            PackageService ps = ((PackageService)ServiceManager.Services.GetService(typeof(PackageService)));
            // The same package service supplies the shell and, through its ServiceProvider cast to
            // IOleCommandTarget, the target that receives commands chosen from the menu.
            IVsUIShell shell = (IVsUIShell)ps.GetService(typeof(IVsUIShell));

            // Get the mouse position & convert to POINTS
            Analysis.NativeMethods.Point2 mouseLoc = default(Analysis.NativeMethods.Point2);
            // The cursor position is read in screen coordinates, which is what ShowContextMenu
            // expects.
            Analysis.NativeMethods.GetCursorPos(ref mouseLoc);

            POINTS[] pts = new POINTS[1];
            // POINTS has 16-bit fields, so each coordinate is narrowed with a cast.
            pts[0].x = (short)mouseLoc.X;
            pts[0].y = (short)mouseLoc.Y;


            // The package's command group GUID and ViolationContextMenuId together identify the
            // menu the shell shows.
            Guid idg = Analysis.VersionInfo.ComponentIds.ComGuidPackage;

            shell.ShowContextMenu(0,
	            ref idg,
                ViolationContextMenuId,
	            pts,
                (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)ps.ServiceProvider);

            // Marking the release handled stops the editor from handling the same click again.
            e.Handled = true;
        }

        #region - Mark updated & changed on UI thread -

        /// <summary>
        /// Updates the summary marker image.
        /// </summary>
        /// <param name="markType">Marker type.</param>
        private void UpdateMark(StatusKind markType)
        {
            if (this.disposed)
                return;

            // Uses the same lock as UpdateMarkers, so the summary glyph is not swapped while the
            // canvas is being rebuilt.
            lock (this)
            {
                try
                {
                    // The summary glyph can be missing, for example after RemoveMarks emptied the
                    // canvas or when no store existed at construction. It is created here and the
                    // type is recorded without calling UpdateTotalImage.
                    if (this.canvas.Children.Count == 0)
                    {
                        ViolationMarkData totalMark = new ViolationMarkData(this.fileName, (EnvDTE.EditPoint)null, null, ActivationState.Inactive);
                        this.AddMark(totalMark);
                        this.lastMarkType = markType;
                        return;
                    }

                    // A repeated type needs no redraw. For example, the constructor stores Active,
                    // so the first TypeChanged(Active) stops here.
                    if (this.lastMarkType == markType)
                    {
                        return;
                    }

                    // Child 0 is taken to be the summary glyph; if it is some other element, the
                    // stored type is left unchanged.
                    ViolationMarkGlyph image = this.canvas.Children[0] as ViolationMarkGlyph;
                    if (image != null)
                    {
                        image.UpdateTotalImage(markType);
                        this.lastMarkType = markType;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged instead of thrown, because Invoke would otherwise rethrow
                    // them on the store's thread.
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
        }

        #endregion

        /// <summary>
        /// Handles the elapsed event of the update timer.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void UpdateMarkersTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The timer reference is tested before and inside the lock, and the timer object
                // itself serves as the lock shared with DocumentActivated.
                if (updateMarkersTimer != null)
                {
                    // Disable timer.
                    lock (updateMarkersTimer)
                    {
                        if (updateMarkersTimer != null)
                        {
                            // With the default AutoReset the timer would keep firing, so turning
                            // it off here makes each Start give exactly one update.
                            updateMarkersTimer.Enabled = false;
                        }
                    }

                    // Update markers.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new DispatcherOperationCallback(
                            delegate(object arg)
                            {
                                // UpdateMarkers reads and changes UI elements, so it runs through
                                // the dispatcher rather than on the timer thread.
                                this.UpdateMarkers();
                                return null;
                            }), null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Schedules a marker update when the given file is the file of this margin.
        /// </summary>
        /// <param name="filePath">Activated file path.</param>
        private void DocumentActivated(string filePath)
        {
            // Reached from the constructor, from store Changed events and from viewport height
            // changes; only this margin's own file is acted on.
            if (this.disposed)
                return;

            // The length test is a cheap rejection before the culture-aware, case-insensitive
            // compare. For example, "C:\A.cs" matches "c:\a.CS", but a path of a different length
            // is rejected at once.
            if (filePath != null && this.fileName != null &&
                filePath.Length == this.fileName.Length &&
                string.Compare(filePath, this.fileName, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                // Review must be possible, instant review enabled and the debugger not running;
                // otherwise a matching file hides the margin below.
                if (Analysis.RunningDocumentMonitor.CanReview() && Analysis.RunningDocumentMonitor.IsInstantReviewEnabled() &&
                    !Analysis.DebuggerModeListener.GetInstance().IsDebugging())
                {
                    lock (updateMarkersTimer)
                    {
                        // Stopping and starting again restarts the full interval. With a 500 ms
                        // interval, activations at 0 ms and 300 ms give a single update at about
                        // 800 ms.
                        if (updateMarkersTimer.Enabled)
                        {
                            updateMarkersTimer.Stop();
                        }

                        updateMarkersTimer.Start();
                    }

                    return;
                }

                // When review is off or debugging is active, the margin of the matching file
                // collapses; activations for other files change nothing.
                if (this.Visibility != Visibility.Collapsed)
                {
                    this.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Updates all markers.
        /// </summary>
        private void UpdateMarkers()
        {
            if (this.disposed)
                return;

            // Locking this object keeps UpdateMark from changing the summary glyph during the
            // rebuild.
            lock (this)
            {
                try
                {
                    // The margin is shown only when the project service reports at least one
                    // project file for this path; otherwise it collapses but the canvas is still
                    // rebuilt.
                    IProjectService ps = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    ProjectFileCollection pfc = ps.GetProjectFilesByFileName(this.fileName);
                    if (pfc != null && pfc.Count > 0)
                    {
                        if (this.Visibility != Visibility.Visible)
                        {
                            this.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (this.Visibility != Visibility.Collapsed)
                        {
                            this.Visibility = Visibility.Collapsed;
                        }
                    }

                    // Records whether child 0 existed. When the canvas started empty, inactive
                    // marks are also added below, each at top 0.
                    bool canvasWasEmpty = false;
                    UIElementCollection children = this.canvas.Children;

                    // Remove all markers.
                    if (children.Count > 0)
                    {
                        // Removing index 1 repeatedly strips every per-mark glyph while keeping
                        // child 0, the summary glyph.
                        while (children.Count > 1)
                        {
                            children.RemoveAt(1);
                        }

                        // The summary tooltip is rebuilt so its counts match the marks about to be
                        // drawn.
                        ViolationMarkGlyph image = children[0] as ViolationMarkGlyph;
                        if (image != null)
                            image.ToolTip = this.GetTooltip();
                    }
                    else
                    {
                        canvasWasEmpty = true;
                    }

                    if (this.violationMarkManager != null)
                    // ViolationMarkManager == null in (constructor left as default).
                    {
                        // The store's lock is held while the marker map and this file's list are
                        // read, matching the lock used when the constructor subscribed.
                        lock (this.violationMarkManager)
                        {
                            Dictionary<string, Collection<ViolationMarkData>> markerMap = this.violationMarkManager.GetMarkerMap();
                            if (markerMap != null && markerMap.ContainsKey(this.fileName))
                            {
                                Collection<ViolationMarkData> marks = this.violationMarkManager.GetMarkerMap()[this.fileName];
                                if (marks != null)
                                {
                                    // The count is read once under the store's lock, and every
                                    // entry is visited in list order, so earlier marks take the
                                    // contested slots first.
                                    int count = marks.Count;

                                    for (int i = 0; i < count; i++)
                                    {
                                        ViolationMarkData mark = marks[i];
                                        // Inactive entries are skipped when a summary glyph
                                        // already exists, because the summary glyph was kept
                                        // above.
                                        if (mark.MarkType != ActivationState.Inactive || canvasWasEmpty)
                                        {
                                            this.AddMark(mark);
                                        }
                                    }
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
        }

        #region -  Add, remove & update markers -

        /// <summary>
        /// Adds a marker.
        /// </summary>
        /// <param name="mark">Marker.</param>
        private void AddMark(ViolationMarkData mark)
        {
            // The single place glyphs enter the canvas; inactive marks become summary glyphs and
            // active marks are placed by their text line.
            if (this.disposed)
                return;

            ViolationMarkGlyph image;

            if (mark.MarkType != ActivationState.Inactive)
            // Create marker attached to line
            {
                // Get mark position.
                double markPosition = this.GetMarkerYPosition(mark);

                double yPosition = this.TranslateMarkerPosition(markPosition);

                // Walks down one unit at a time until a free slot is found or the bottom of the
                // viewport is reached; a mark with no free slot down to the bottom is dropped, not
                // stacked.
                while (!this.IsAtViewportBottom(yPosition))
                {
                    if (!this.IsMarkLocationUsed(yPosition))
                    {
                        break;
                    }

                    // Stepping works on the unclamped value, so each retry moves the slot one unit
                    // lower. Against a glyph at 99, tries of 99, 100 and 101 fall within its
                    // two-unit band, so the mark lands at 102.
                    markPosition++;
                    yPosition = this.TranslateMarkerPosition(markPosition);
                }

                // After the loop the slot may still be taken, so the mark is skipped then.
                if (this.IsMarkLocationUsed(yPosition))
                {
                    return;
                }

                // Active marks get a glyph linked to the store and a tooltip with severity, title
                // and position.
                image = this.AddMarkedLine(mark, yPosition);
            }
            else
            {
                // Inactive marks become summary glyphs at top 0 with the total-count tooltip.
                image = this.AddUnmarkedLine(mark);
            }
            // The insertion order decides child indexes, which is why the summary glyph, added
            // first, stays at index 0.
            this.canvas.Children.Add(image);
        }

        /// <summary>
        /// Gets marks position.
        /// </summary>
        /// <param name="mark">Mark.</param>
        /// <returns>Mark position.</returns>
        private double GetMarkerYPosition(ViolationMarkData mark)
        {
            // The mark's text line is scaled proportionally into viewport coordinates by
            // GetYPositionForLine.
            return this.GetYPositionForLine(mark.GetLineNumber());
        }

        /// <summary>
        /// Gets a value indicating whether the position lies at the bottom of the viewport.
        /// </summary>
        /// <param name="yPosition">Position.</param>
        private bool IsAtViewportBottom(double yPosition)
        {
            // The viewport height is read live, so the limit follows resizes. For a 300-unit
            // viewport the bottom is 296 or more.
            double viewportHeight = Convert.ToDouble(this.wpfTextView.ViewportHeight);

            // This uses the same 4-unit inset as the upper clamp in TranslateMarkerPosition, so
            // the search loop in AddMark ends once stepping reaches the clamped value.
            return yPosition >= viewportHeight - 4;
        }

        /// <summary>
        /// Gets a value indicating whether the mark location is already used.
        /// </summary>
        /// <param name="yPosition">Position.</param>
        private bool IsMarkLocationUsed(double yPosition)
        {
            // A slot counts as taken when it equals a child's top or lies up to 2 units below it.
            // For a child at 50, positions 50, 51 and 52 are taken, while 49 and 52.5 are free.
            UIElementCollection children = this.canvas.Children;

            if (children != null)
            {
                int count = children.Count;

                for (int i = 0; i < count; i++)
                {
                    UIElement child = children[i];
                    double top = Canvas.GetTop(child);

                    // The exact-equality test also catches a top of 0, which the strict lower
                    // bound of the band check below would miss.
                    if (top == yPosition)
                    {
                        return true;
                    }

                    if (yPosition > top && yPosition <= top + 2)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Searches outward in steps of 2 from yPosition until no child top is within 2 units. With
        /// children at 10 and 12, position 11 moving down goes to 13, then to 15, and 15 is
        /// returned.
        /// </summary>
        public double FindFreePosition(double yPosition, int direction)
        {
            // Find next available position.
            // Starting position
            double position = yPosition;

            // Each conflict recurses with a new position and restarts the scan over all children,
            // so the returned value clears every glyph checked.
            foreach (UIElement child in this.canvas.Children)
            {
                double top = Canvas.GetTop(child);

                if (Math.Abs(position - top) < 2)
                {
                    if (direction > 0)
                    {
                        // At or beyond viewport-2 the search turns around and walks upward from
                        // that point.
                        if (position >= Convert.ToDouble(this.wpfTextView.ViewportHeight - 2))
                        {
                            // Bottom
                            return FindFreePosition(Convert.ToDouble(this.wpfTextView.ViewportHeight - 2), -1);
                        }
                        else
                        {
                            // Move down
                            return FindFreePosition(position + 2, 1);
                        }
                    }
                    else
                    {
                        // Below 2 the search restarts at 0 and walks downward again.
                        if (position < 2)
                        {
                            // Top
                            return FindFreePosition(0, 1);
                        }
                        else
                        {
                            // Move up
                            return FindFreePosition(position - 2, -1);
                        }
                    }
                }
            }

            return position;
        }

        /// <summary>
        /// Adds mark for given violation.
        /// </summary>
        /// <param name="mark">The violation mark.</param>
        /// <param name="yPosition">The vertical position.</param>
        /// <returns>Mark added.</returns>
        private ViolationMarkGlyph AddMarkedLine(ViolationMarkData mark, double yPosition)
        {
            // Per-mark glyphs receive the store, unlike summary glyphs, which are built without
            // it.
            ViolationMarkGlyph image = new ViolationMarkGlyph(this.wpfTextView, mark, this.violationMarkManager);

            // Glyphs sit one unit in from the left edge; the top was already chosen in AddMark.
            Canvas.SetTop(image, yPosition);
            Canvas.SetLeft(image, 1);

            StringBuilder tooltip = new StringBuilder();

            // The severity's display text comes from the ElementAttribute lookup by its enum name;
            // when no attribute is found, the tooltip has no severity prefix.
            ElementAttribute ea = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), mark.Violation.Severity.ToString());

            if (ea != null)
            {
                tooltip.Append(ea.Text).
                Append(": ");
            }

            // Curly braces are removed from the title before it enters the tooltip, so "Use {0}"
            // becomes "Use 0".
            string viotitle = mark.Violation.Title;
            viotitle = viotitle.Replace("{", string.Empty);
            viotitle = viotitle.Replace("}", string.Empty);

            // Add violation description
            tooltip.Append(mark.Violation != null ? 
                viotitle : 
                string.Empty).
            Append("\n").
            AppendFormat("Ln {0} Col {1}", mark.GetLineNumber(), mark.GetColumnNumber());

            // The result looks like "Error: Some title", then a line feed, then "Ln 12 Col 5",
            // with the prefix text taken from the severity attribute.
            image.ToolTip = tooltip.ToString();

            return image;
        }

        /// <summary>
        /// Adds an unmarked line marker.
        /// </summary>
        /// <param name="mark">Violation mark.</param>
        /// <returns>Added mark.</returns>
        private ViolationMarkGlyph AddUnmarkedLine(ViolationMarkData mark)
        {
            // Summary glyphs are built without the store and always sit at top 0.
            ViolationMarkGlyph image =
                new ViolationMarkGlyph(this.wpfTextView, mark);
            double yPosition = 0;
            Canvas.SetTop(image, yPosition);
            Canvas.SetLeft(image, 1);

            if (this.violationMarkManager != null)
            {
                // Without a store no tooltip is set, because GetTooltip would return null anyway.
                image.ToolTip = this.GetTooltip();
            }

            return image;
        }

        /// <summary>
        /// Handles text view viewport height changed event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void TextView_ViewportHeightChanged(object sender, EventArgs e)
        {
            // Positions are scaled by the viewport height, so a resize goes through
            // DocumentActivated to restart the timer and redraw the marks.
            this.DocumentActivated(this.fileName);
        }

        /// <summary>
        /// Translates marker position into the visible range of the margin.
        /// </summary>
        /// <param name="markerPosition">Marker position.</param>
        /// <returns>Marker position.</returns>
        private double TranslateMarkerPosition(double markerPosition)
        {
            // Values above viewport-4 become viewport-4, values below 22 become 22, and the rest
            // move up one unit. For a 300-unit viewport, 310 gives 296, 10 gives 22 and 100 gives
            // 99; the upper limit is tested first.
            double position = markerPosition;
            double viewportHeight = Convert.ToDouble(this.wpfTextView.ViewportHeight);

            if (position > viewportHeight - 4)
            {
                position = viewportHeight - 4;
            }
            else if (position < 22)
            {
                position = 22;
            }
            else
            {
                position--;
            }

            return position;
        }

        /// <summary>
        /// Get Y position for given line number.
        /// </summary>
        /// <param name="lineNumber">Line number.</param>
        private double GetYPositionForLine(int lineNumber)
        {
            int documentLines = this.wpfTextView.TextSnapshot.LineCount;
            double percentDownTheDocument = (double)lineNumber / (double)documentLines;
            double proportionateMarkerPosition = percentDownTheDocument * this.wpfTextView.ViewportHeight;

            return Convert.ToDouble(proportionateMarkerPosition);
        }

        #endregion

        /// <summary>
        /// Runs on the UI thread when the store clears; it collapses the margin and keeps only the
        /// summary glyph, whose tooltip is left as it was.
        /// </summary>
        private void RemoveMarks()
        {
            if (this.disposed)
                return;
            try
            {
                // Remove all markers.
                this.Visibility = Visibility.Collapsed;
                if (this.canvas.Children.Count > 0)
                {
                    while (this.canvas.Children.Count > 1)
                    {
                        this.canvas.Children.RemoveAt(1);
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        #endregion

        #region IWpfTextViewMargin

        /// <summary>
        /// Gets the visual element used in the display of this margin.
        /// </summary>
        public FrameworkElement VisualElement
        {
            get
            {
                // After Dispose the editor gets ObjectDisposedException here instead of a control
                // whose canvas has been released.
                this.ThrowIfDisposed();

                return this;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the margin is enabled or disabled.
        /// </summary>
        /// <remarks>
        /// A disabled margin appears as white space.
        /// Disabling a margin is primarily a performance consideration.  It is faster to skip a computationally
        /// intensive margin than to compute an empty value for it.
        /// </remarks>
        public bool Enabled
        {
            get
            {
                // The margin never reports itself disabled; hiding is done through Visibility
                // instead.
                this.ThrowIfDisposed();

                return true;
            }
        }

        /// <summary>
        /// Returns an instance of the margin if this margin should be instantiated, otherwise null.
        /// </summary>
        /// <param name="marginName">Margin to instantiate.</param>
        /// <returns>ITextViewMargin margin</returns>
        public ITextViewMargin GetTextViewMargin(string marginName)
        {
            // The name must match exactly: string.Equals without a comparison argument is ordinal
            // and case-sensitive.
            bool isTextViewRoleMargin = string.Equals(marginName, ViolationMarkMargin.MarginName);

            return isTextViewRoleMargin ? this : null;
        }

        /// <summary>
        /// Gets the size of the margin.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The margin is disposed.</exception>
        public double MarginSize
        {
            get
            {
                this.ThrowIfDisposed();

                // Reports the rendered height, normally the 16 units set in the constructor plus
                // nothing more once the layout pass completes.
                return this.ActualHeight;
            }
        }

        /// <summary>
        /// Disposes an instance of WpfTextViewMargin class.
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing, because the flag is checked and set before any cleanup
            // runs.
            if (!this.disposed)
            {
                this.disposed = true;

                IThemeService2 themes = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
                if (themes != null)
                {
                    // A new delegate built from the same instance and method compares equal to the
                    // one added, so this removes the earlier subscription.
                    themes.ThemeChanged -= new EventHandler(ThemeService_ThemeChanged);
                }

                if (violationMarkManager != null)
                {
                    lock (violationMarkManager)
                    {
                        // disposed is already true here, so any event raised while the store
                        // clears this file's markers returns early in the handlers.
                        violationMarkManager.ClearMarkers(this.fileName);
                        violationMarkManager.Changed -=
                            new MarkerStore.MarkerChangedHandler(ViolationMarkManager_ViolationMarksUpdated);
                        violationMarkManager.Cleared -=
                            new MarkerStore.MarkerChangedHandler(ViolationMarkManager_ViolationMarksRemoved);
                        violationMarkManager.TypeChanged -=
                            new MarkerStore.TypeChangedHandler(ViolationMarkManager_TypeChanged);
                    }
                }

                if (this.canvas != null)
                {
                    if (this.canvas.Children != null)
                    {
                        if (this.canvas.Children.Count > 0)
                        {
                            // Releasing every glyph frees the elements that hold references to the
                            // view and the store.
                            this.canvas.Children.Clear();
                        }
                    }
                }

                // Clearing these references makes later access fail fast; the handlers stop
                // earlier anyway, through the disposed flag.
                this.wpfTextView = null;
                this.canvas = null;

                GC.SuppressFinalize(this);
            }
        }

        private void ThrowIfDisposed()
        {
            if (this.disposed)
            {
                // The margin's display name is used as the object name in the exception.
                throw new ObjectDisposedException(MarginName);
            }
        }

        #endregion

        #region - Get control statistic -

        /// <summary>
        /// Gets the total count.
        /// </summary>
        /// <param name="markList">The mark list.</param>
        /// <param name="criticalCount">The critical count.</param>
        /// <param name="errorCount">The error count.</param>
        /// <param name="warnings">The critical warning count.</param>
        /// <param name="warningCount">The warning count.</param>
        /// <param name="informationCount">The information count.</param>
        /// <param name="styleCopCount">The style cop count.</param>
        private void GetTotalCount(Collection<ViolationMarkData> markList, out int criticalCount,
            out int errorCount, out int warnings, out int warningCount,
            out int informationCount, out int styleCopCount)
        {
            // All counters start at zero, so a null list or a list of only inactive marks yields
            // zeros throughout.
            criticalCount = 0;
            errorCount = 0;
            warnings = 0;
            warningCount = 0;
            informationCount = 0;
            styleCopCount = 0;

            if (markList != null)
            {
                int count = markList.Count;

                for (int i = 0; i < count; i++)
                {
                    ViolationMarkData mark = markList[i];

                    // Inactive entries are summary placeholders and are not counted.
                    if (mark.MarkType == ActivationState.Inactive)
                    {
                        continue;
                    }

                    if (mark.Violation != null)
                    {
                        // Rules flagged IsStyleCopRule are counted only under their own total,
                        // whatever their severity.
                        if (mark.Violation.IsStyleCopRule)
                        {
                            styleCopCount++;

                            continue;
                        }

                        // A severity outside these five cases adds to no counter.
                        switch (mark.Violation.Severity)
                        {
                            case SeverityLevel.Critical:
                                criticalCount++;

                                break;

                            case SeverityLevel.Error:
                                errorCount++;

                                break;

                            case SeverityLevel.CriticalWarning:
                                warnings++;

                                break;

                            case SeverityLevel.Warning:
                                warningCount++;

                                break;

                            case SeverityLevel.Information:
                                informationCount++;

                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the tooltip.
        /// </summary>
        /// <returns>Tooltip.</returns>
        private string GetTooltip()
        {
            // Clear returns the same shared builder, so the text from the previous call is
            // discarded first.
            StringBuilder tooltip = markToolTipBuilder.Clear();

            if (this.violationMarkManager != null)
            {
                Dictionary<string, Collection<ViolationMarkData>> markerMap = this.violationMarkManager.GetMarkerMap();

                if (markerMap != null && markerMap.ContainsKey(this.fileName))
                {
                    Collection<ViolationMarkData> marks = this.violationMarkManager.GetMarkerMap()[this.fileName];
                    // The total is the list size minus one. For example, 4 entries give "Total: 3
                    // violations" and 2 entries give "Total: 1 violation".
                    int count = (marks.Count - 1);

                    int nc, ec, w, wc, ic, sc;

                    tooltip.Append("Total: " + count.ToString());

                    if (count == 1)
                    {
                        tooltip.Append(" violation");
                    }
                    else
                    {
                        tooltip.Append(" violations");
                    }

                    tooltip.
                    Append(Environment.NewLine).
                    Append(Environment.NewLine);

                    // The per-severity counts skip inactive entries, so they are gathered
                    // separately from the total shown above.
                    this.GetTotalCount(marks, out nc, out ec, out w, out wc,
                        out ic, out sc);

                    // Each category line is written only when its count is above zero and is
                    // followed by a newline; the last category gets none.
                    if (nc > 0)
                    {
                        tooltip.
                            AppendFormat("Critical Errors: {0}", nc.ToString());

                        tooltip.Append(Environment.NewLine);
                    }

                    if (ec > 0)
                    {
                        tooltip.AppendFormat("Errors: {0}", ec.ToString());

                        tooltip.Append(Environment.NewLine);
                    }

                    if (w > 0)
                    {
                        tooltip.AppendFormat("Critical Warnings: {0}", w.ToString());

                        tooltip.Append(Environment.NewLine);
                    }

                    if (wc > 0)
                    {
                        tooltip.AppendFormat("Warnings: {0}", wc.ToString());

                        tooltip.Append(Environment.NewLine);
                    }

                    if (ic > 0)
                    {
                        tooltip.AppendFormat("Information: {0}", ic.ToString());

                        tooltip.Append(Environment.NewLine);
                    }

                    if (sc > 0)
                    {
                        tooltip.AppendFormat("StyleCop: {0}", sc.ToString());
                    }
                }

                // Up to two trailing newlines are trimmed. If every category is zero, "Total: 0
                // violations" plus two newlines becomes just "Total: 0 violations".
                if (tooltip.Length > 0)
                {
                    if (tooltip.ToString().EndsWith(Environment.NewLine))
                    {
                        tooltip.Length = tooltip.Length - Environment.NewLine.Length;

                        if (tooltip.Length > 0 && tooltip.ToString().EndsWith(Environment.NewLine))
                        {
                            tooltip.Length = tooltip.Length - Environment.NewLine.Length;
                        }
                    }
                }

                // When the map has no entry for this file, the cleared builder yields an empty
                // string rather than null.
                return tooltip.ToString();
            }

            // Null signals that there is no store at all, which is why AddUnmarkedLine tests for
            // the store before asking for a tooltip.
            return null;
        }
        #endregion
    }
}
