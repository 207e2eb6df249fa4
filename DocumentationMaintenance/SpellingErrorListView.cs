/*
 * Shows spelling errors as an owner-drawn, two-column list of line number and error text, grouped
 * by file name and ordered by source line. Results arrive through the constructor, DisplayReport
 * or DisplayReportLines. Each passes a WordGroup to DisplaySpellerResults, which first removes the
 * items the group supersedes, then flattens the group's words into elements, sorts them and adds
 * one item per element. List changes are marshalled through the user-interface invoker service. A
 * left click moves the editor to the error; a right click selects the matching adornment entry,
 * hands it to the spelling report tool window and shows a shell context menu. Closing the solution
 * clears the list, and each refresh or fill raises PropertyChanged for "Caption".
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling;
using Microsoft.VisualStudio.Shell.Interop;

namespace DocumentationMaintenance
{
    /// <summary>
    /// A ListView in Details view whose rows are expected to be SpellingErrorListItem: the
    /// comparer, the hit tests and the sub-item drawing all cast rows to that type.
    /// </summary>
    internal class SpellingErrorListView : System.Windows.Forms.ListView
    {
        /// <summary>
        /// Minimum width, in pixels, of column 0; the two width handlers clamp to it and OnResize
        /// sets column 0 to exactly this value.
        /// </summary>
        private const System.Int32 MinLineColumnWidth = 60;

        /// <summary>
        /// Backing delegate for PropertyChanged subscribers, changed only through
        /// AddPropertyChanged and RemovePropertyChanged; RefreshView and AddSpellerResults raise it
        /// with the property name "Caption".
        /// </summary>
        System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Set once the SolutionClosed handler is attached, so repeated calls to
        /// SubscribeToSolutionEvents attach it at most once per instance.
        /// </summary>
        System.Boolean subscribed;
        /// <summary>
        /// Header colours read only by the custom header painting; until their setters run they
        /// hold the default Color value.
        /// </summary>
        System.Drawing.Color headerBackColor;
        System.Drawing.Color headerBorderColor;
        /// <summary>
        /// Flat list of every WordElement in the last group passed to AddSpellerResults; it is
        /// cleared and rebuilt on each call, then sorted by line before items are made.
        /// </summary>
        System.Collections.Generic.List<TalreLio.Spelling.WordElement> wordElements;
        /// <summary>
        /// Maps each element to the Word it belongs to, so each list item can be built with both;
        /// when an element appears under two words, the first word added is kept.
        /// </summary>
        System.Collections.Generic.IDictionary<TalreLio.Spelling.WordElement, TalreLio.Spelling.Word> wordLookup;

        internal SpellingErrorListView()
        {
            this.wordElements = new System.Collections.Generic.List<TalreLio.Spelling.WordElement>(
                capacity: 100
            );

            this.wordLookup = new System.Collections.Generic.Dictionary<TalreLio.Spelling.WordElement, TalreLio.Spelling.Word>(
                capacity: 100
            );

            this.DoubleBuffered = true;

            // Owner drawing makes the control call OnDrawColumnHeader and OnDrawSubItem below; the
            // two columns added next are addressed by index 0 and 1 in the width handlers,
            // OnResize and the drawing code.
            base.OwnerDraw = true;
            System.Windows.Forms.ColumnHeader header = this.Columns.Add("Line #");
            System.Windows.Forms.ColumnHeader header2 = this.Columns.Add("Error");

            base.View = System.Windows.Forms.View.Details;
            base.Dock = System.Windows.Forms.DockStyle.Fill;
            base.FullRowSelect = true;
            base.UseCompatibleStateImageBehavior = false;
            this.SmallImageList = new System.Windows.Forms.ImageList();
            // Keeps rows ordered by source line number; AddSpellerResults removes this sorter
            // during bulk inserts and restores a new one afterwards.
            this.ListViewItemSorter = new LineNumberComparer(0);

            this.ColumnWidthChanging += new
                System.Windows.Forms.ColumnWidthChangingEventHandler(
                this.SpellingErrorListView_ColumnWidthChanging
            );

            this.ColumnWidthChanged += new
                System.Windows.Forms.ColumnWidthChangedEventHandler(
                this.SpellingErrorListView_ColumnWidthChanged
            );

            // This handler runs inside base.OnMouseDown, so the row under the cursor is already
            // selected before MouseUp builds the right-click menu and before OnMouseDown navigates
            // on a left click.
            this.MouseDown += new
                System.Windows.Forms.MouseEventHandler(
                this.SpellingErrorListView_MouseDown
            );

            this.MouseUp += new
                System.Windows.Forms.MouseEventHandler(
                this.SpellingErrorListView_MouseUp
            );

            // Attaches the solution-closed handler if the project service is registered;
            // DisplayReport and DisplayReportLines retry when it was not.
            this.SubscribeToSolutionEvents();

            // If a spell checker service is already registered, its stored results fill the list
            // at creation; with lineNumbers null, every element of that group is appended rather
            // than inserted by position.
            SpellCheckerService spellCheckerService = (SpellCheckerService)
                ServiceManager.Services.GetService(
                typeof(SpellCheckerService)
            );

            if (spellCheckerService != null)
            {
                this.DisplaySpellerResults(
                    spellCheckerService.Storage,
                    null
                );
            }
        }

        /// <summary>
        /// Brush cache shared by every instance and kept for the life of the process, keyed by the
        /// colour's hash code; see GetCachedBrush.
        /// </summary>
        private static System.Collections.Generic.Dictionary<System.Int32, System.Drawing.Brush> brushes = new System.Collections.Generic.Dictionary<System.Int32, System.Drawing.Brush>();

        #region PropertyChanged
        /// <summary>
        /// Adds a subscriber without taking a lock: the loop combines the handler with the current
        /// delegate and publishes the result with CompareExchange, retrying when another thread has
        /// replaced the field between the read and the exchange.
        /// </summary>
        public void AddPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
            System.ComponentModel.PropertyChangedEventHandler previous;

            do
            {
                previous = current;
                System.ComponentModel.PropertyChangedEventHandler combined =
                    (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(previous, handler);
                // CompareExchange returns the value it found in the field. If that differs from
                // previous, the combined delegate was built from a stale list, so the loop repeats
                // with the newer one.
                current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Mirror of AddPropertyChanged using Delegate.Remove; removing a handler that is not
        /// subscribed leaves the delegate unchanged, and without concurrent writers the loop ends
        /// on the first pass.
        /// </summary>
        public void RemovePropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
            System.ComponentModel.PropertyChangedEventHandler previous;

            do
            {
                previous = current;
                System.ComponentModel.PropertyChangedEventHandler remaining =
                    (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, remaining, previous);
            }
            while (current != previous);
        }
        #endregion

        #region Colors
        /// <summary>
        /// Colour accessors read by OnDrawColumnHeader; setting a colour only stores it and does
        /// not repaint the header.
        /// </summary>
        public System.Drawing.Color GetHeaderBackColor()
        {
            return headerBackColor;
        }

        public void SetHeaderBackColor(System.Drawing.Color color)
        {
            headerBackColor = color;
        }

        public System.Drawing.Color GetHeaderBorderColor()
        {
            return headerBorderColor;
        }

        public void SetHeaderBorderColor(System.Drawing.Color color)
        {
            headerBorderColor = color;
        }
        #endregion

        #region SpellingErrorListView_MouseDown
        /// <summary>
        /// Selects the row under the cursor for any mouse button. It reads the current cursor
        /// position rather than the event's coordinates, converting it from screen to client space
        /// for GetItemAt.
        /// </summary>
        private void SpellingErrorListView_MouseDown(System.Object sender, 
            System.Windows.Forms.MouseEventArgs e)
        {
            System.Drawing.Point point = this.PointToClient(
                p: System.Windows.Forms.Control.MousePosition
            );

            ListViewItem item = this.GetItemAt(
                x: point.X,
                y: point.Y
            );

            if (item != null)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// On a right click, finds the error item under the cursor and locates the matching
        /// adornment entry; if one is found, it shows the shell context menu for it. The report
        /// window holds the entry and stays marked initialised only around the menu call: the
        /// finally block clears both whether that call returns or throws. Any exception is logged
        /// here rather than propagated out of the event.
        /// </summary>
        private void SpellingErrorListView_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    // Nothing happens for other buttons, or when the package service is not
                    // registered.
                    IPackageService packageService = (IPackageService)
                        ServiceManager.Services.GetService(
                        typeof(IPackageService)
                    );

                    if (packageService != null)
                    {
                        // The package service's provider is cast to the package type, which
                        // supplies FindToolWindow and is passed as the last argument of the menu
                        // call below.
                        TalreLio.GhostDoc.VsPackage package = (TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider;

                        IVsUIShell comp = packageService.GetService(
                            typeof(IVsUIShell)
                        ) as IVsUIShell;

                        // ShowContextMenu takes screen coordinates as 16-bit POINTS, so the screen
                        // cursor position is narrowed to short here; the client-space copy below
                        // serves only the hit test.
                        Microsoft.VisualStudio.Shell.Interop.POINTS[]
                            mousePos = new Microsoft.VisualStudio.Shell.Interop.POINTS[1];

                        System.Drawing.Point point = System.Windows.Forms.Control.MousePosition;

                        mousePos[0].x = (short)point.X;
                        mousePos[0].y = (short)point.Y;

                        System.Drawing.Point point2 = this.PointToClient(
                            p: System.Windows.Forms.Control.MousePosition
                        );

                        SpellingErrorListItem item = this.GetItemAt(
                            x: point2.X,
                            y: point2.Y
                        ) as SpellingErrorListItem;

                        if (item != null)
                        {
                            // Id 0 with create set to true asks the package for the single report
                            // window instance, creating it if it does not exist yet.
                            SpellingReportWindow reportWindow = package.FindToolWindow(
                                typeof(SpellingReportWindow),
                                0,
                                true
                            ) as SpellingReportWindow;

                            if (reportWindow != null)
                            {
                                reportWindow.SetInitialized(true);

                                // The menu is shown only when SelectAdornmentEntry finds an entry
                                // with the clicked element's exact span and hands it to the report
                                // window.
                                if (this.SelectAdornmentEntry(
                                    reportWindow,
                                    item.Word(),
                                    item.Element()
                                ))
                                {
                                    try
                                    {
                                        // The command group GUID and menu id 320 select the
                                        // context menu; both are passed as given to
                                        // IVsUIShell.ShowContextMenu.
                                        System.Guid rgCmdGroup = 
                                            new System.Guid(
                                            g: "5aa8a2fd-a6ca-43ff-ab7b-79c4e55bcb68"
                                        );

                                        comp.ShowContextMenu(
                                            0u,
                                            ref rgCmdGroup,
                                            320,
                                            mousePos,
                                            package
                                        );
                                    }
                                    finally
                                    {
                                        reportWindow.SetReportData(null);
                                        reportWindow.SetInitialized(false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(
                    "SpellingErrorListView_MouseUp: ",
                    ex
                );
            }
        }

        private bool SelectAdornmentEntry(SpellingReportWindow reportWindow, 
            Word word, WordElement wordEl)
        {
            // The same full-path string is used as the key for both the FileAdornments and
            // PendingWords lookups.
            System.String path = System.IO.Path.GetFullPath(
                path: wordEl.SourceLine.SourceFile.FullName
            );

            if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(path))
            {
                SpellingFileAdornment fileAdornment =
                    SpellingAdornmentManager.Instance().FileAdornments[path];

                if (fileAdornment != null)
                {
                    foreach (AdornmentEntry entry in SpellingAdornmentManager.Instance().PendingWords[path])
                    {
                        if (entry.GetStartLine() == wordEl.StartPosition.Line)
                        {
                            if (entry.GetStartIndex() == wordEl.StartPosition.Column)
                            {
                                if (entry.GetEndLine() == wordEl.EndPosition.Line)
                                {
                                    if (entry.GetEndIndex() == wordEl.EndPosition.Column)
                                    {
                                        fileAdornment.SetActiveEntry(entry);
                                        reportWindow.SetReportData(entry);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region SpellingErrorListView_ColumnWidthChanged
        /// <summary>
        /// After any width change, pulls column 0 back up to MinLineColumnWidth if it ended below
        /// it; column 1 is left as it is.
        /// </summary>
        private void SpellingErrorListView_ColumnWidthChanged(System.Object sender, 
            System.Windows.Forms.ColumnWidthChangedEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                if (this.Columns[e.ColumnIndex].Width < MinLineColumnWidth)
                {
                    this.Columns[e.ColumnIndex].Width = MinLineColumnWidth;
                }
            }
        }
        #endregion

        #region SpellingErrorListView_ColumnWidthChanging
        /// <summary>
        /// While the user resizes column 0, a new width below MinLineColumnWidth is replaced by the
        /// minimum and the change is cancelled, so the drag cannot make the column narrower than 60
        /// pixels.
        /// </summary>
        private void SpellingErrorListView_ColumnWidthChanging(System.Object sender, System.Windows.Forms.ColumnWidthChangingEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                if (e.NewWidth < MinLineColumnWidth)
                {
                    e.NewWidth = MinLineColumnWidth;
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region SubscribeToSolutionEvents
        /// <summary>
        /// Attaches Project_SolutionClosed to the project service once per instance. The flag is
        /// set only after a successful attach, so when the service is not yet registered a later
        /// call tries again.
        /// </summary>
        private void SubscribeToSolutionEvents()
        {
            if (!subscribed)
            {
                IProjectService projectService = (IProjectService)
                    ServiceManager.Services.GetService(
                    typeof(IProjectService)
                );

                if (projectService != null)
                {
                    projectService.SolutionClosed += 
                        new TalreLio.CodeObjectModel.Reflection
                        .SolutionEventHandler(this.Project_SolutionClosed);

                    subscribed = true;
                }
            }
        }
        #endregion

        #region ReloadSpelling
        /// <summary>
        /// Clears the list on the control's own thread: through Invoke when called from another
        /// thread, otherwise by calling RefreshView directly. Failures are logged through the
        /// handled-exception service, not rethrown.
        /// </summary>
        internal void ReloadSpelling()
        {
            try
            {
                ActionHandler handler = new ActionHandler(this.RefreshView);

                if (this.InvokeRequired)
                {
                    this.Invoke(handler);
                }
                else
                {
                    // DynamicInvoke with an empty argument array calls the parameterless
                    // RefreshView on the current thread.
                    handler.DynamicInvoke(new object[0]);
                }
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
        }
        #endregion

        #region Project_SolutionClosed
        /// <summary>
        /// Clears all items and file groups when the solution closes; ReloadSpelling already logs
        /// its own failures, so this catch sees only errors raised outside it.
        /// </summary>
        private void Project_SolutionClosed(System.Object sender, 
            SolutionEventArgs e)
        {
            try
            {
                ReloadSpelling();
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
        }
        #endregion

        #region DisplayReport
        /// <summary>
        /// Shows a full report for a group. With lineNumbers null, every existing item of the
        /// group's file is removed, or only those on its single line when StartIndex equals
        /// EndIndex, and each element is appended.
        /// </summary>
        internal void DisplayReport(WordGroup group)
        {
            try
            {
                SubscribeToSolutionEvents();
                DisplaySpellerResults(group, null);
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
        }
        #endregion

        #region DisplayReportLines
        /// <summary>
        /// Shows results for selected lines of the group's file. Only items on the listed lines are
        /// removed, and new items are inserted by position and then sorted. An empty list behaves
        /// like DisplayReport, and a group whose StartIndex equals EndIndex ignores the list.
        /// </summary>
        internal void DisplayReportLines(WordGroup group, 
            System.Collections.Generic.List<System.UInt32> lineNumbers)
        {
            try
            {
                SubscribeToSolutionEvents();
                DisplaySpellerResults(group, lineNumbers);
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
        }
        #endregion

        #region OnMouseDown
        /// <summary>
        /// Left-click navigation: the base call raises MouseDown first, whose handler selects the
        /// row; then the item hit by the click is selected and the editor moves to the error's
        /// start.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(
                e: e
            );

            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    SpellingErrorListItem item = this.HitTest(
                        e.X,
                        e.Y
                    ).Item as SpellingErrorListItem;

                    if (item != null)
                    {
                        item.Selected = true;

                        //Selects the text corresponding to the spelling error
                        //in the active VS editor using LineNumber and Character Index.
                        GoToText(
                            System.IO.Path.GetFullPath(
                                path: item.Element().SourceLine.SourceFile.FullName
                            ), 
                            (System.Int32)(item.Element().StartPosition.Line + 1u), 
                            (System.Int32)item.Element().StartPosition.Column + 1
                        );
                    }
                }
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
        }
        #endregion

        #region OnDrawColumnHeader
        /// <summary>
        /// Paints headers itself only when Constants.Version equals one of the three listed
        /// strings; for any other value the default header drawing is kept. The custom path fills
        /// each header with headerBackColor, outlines it with headerBorderColor and draws the
        /// caption in ForeColor.
        /// </summary>
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            try
            {
                base.OnDrawColumnHeader(e);
                e.DrawDefault = true;

                if (TalreLio.Core.Constants.Version == "11.0"
                    || TalreLio.Core.Constants.Version == "12.0"
                    || TalreLio.Core.Constants.Version == "14.0")
                {
                    e.DrawDefault = false;

                    e.Graphics.FillRectangle(
                        GetCachedBrush(this.headerBackColor), 
                        e.Bounds
                    );

                    System.Drawing.Pen pen = new System.Drawing.Pen(
                        GetCachedBrush(this.headerBorderColor), 
                        1f
                    );

                    System.Drawing.Rectangle bounds = e.Bounds;

                    // The outline starts one pixel above the bounds and is one pixel taller;
                    // column 0 also starts one pixel further left and is one pixel wider. Example:
                    // column 0 bounds (0, 0, 60, 24) give the rectangle (-1, -1, 61, 25), and
                    // column 1 bounds (60, 0, 200, 24) give (60, -1, 200, 25).
                    e.Graphics.DrawRectangle(
                        pen,
                        (e.ColumnIndex != 0) ? bounds.X : bounds.X - 1,
                        bounds.Y - 1,
                        (e.ColumnIndex != 0) ? bounds.Width : bounds.Width + 1,
                        bounds.Height + 1
                    );

                    // The caption is inset 4 pixels from the left and 3 pixels from the top of the
                    // header bounds.
                    e.Graphics.DrawString(
                        e.Header.Text,
                        this.Font,
                        GetCachedBrush(this.ForeColor),
                        bounds.X + 4,
                        bounds.Y + 3
                    );
                }
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
        }
        #endregion

        #region OnDrawSubItem
        /// <summary>
        /// Column 0 uses the default drawing of its text; column 1 is drawn by the
        /// SpellingErrorListItem itself, and any drawing exception is logged.
        /// </summary>
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            base.OnDrawSubItem(
                e: e
            );

            try
            {
                if (e.ColumnIndex == 0)
                {
                    e.DrawDefault = true;
                }
                else if (e.ColumnIndex == 1)
                {
                    (e.Item as SpellingErrorListItem).Draw(e);
                }
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
        }
        #endregion

        #region OnResize
        /// <summary>
        /// Pins column 0 to MinLineColumnWidth and sizes column 1 from the control's outer width.
        /// Example: a control 400 pixels wide gives column 1 a width of 400 - 60 + 100 = 440
        /// pixels. Layout is suspended during the change and resumed in finally without an
        /// immediate layout pass.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            this.SuspendLayout();

            try
            {
                base.OnResize(e);
                this.Columns[0].Width = MinLineColumnWidth;

                System.Windows.Forms.ColumnHeader header = this.Columns[1];
                System.Drawing.Size size = this.Size;
                header.Width = size.Width - MinLineColumnWidth + 100;

                return;
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
                return;
            }
            finally
            {
                this.ResumeLayout(
                    performLayout: false
                );
            }
        }
        #endregion

        #region RefreshView
        /// <summary>
        /// Empties the list and its groups. The window update lock, SuspendLayout and BeginUpdate
        /// are paired with EndUpdate, ResumeLayout and the release call in finally, so the control
        /// is unlocked even when clearing throws; Update then repaints. Subscribers learn of the
        /// change through "Caption".
        /// </summary>
        private void RefreshView()
        {
            try
            {
                System.IntPtr handle = this.Handle;
                bool locked = WindowHelper2.LockWindowUpdate(handle.ToInt32());

                this.SuspendLayout();
                this.BeginUpdate();
                this.Items.Clear();
                this.Groups.Clear();

                if (this.propertyChanged != null)
                {
                    this.propertyChanged(
                        this, 
                        new System.ComponentModel.PropertyChangedEventArgs("Caption")
                    );
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
            finally
            {
                this.EndUpdate();
                this.ResumeLayout(false);
                bool unlocked = WindowHelper2.LockWindowUpdate(0);
            }

            this.Update();
        }
        #endregion

        #region DisplaySpellerResults
        /// <summary>
        /// Runs a refresh: the window is locked and layout suspended on the UI thread, items for
        /// the group are removed and added again, then layout is resumed and the lock released in
        /// finally. Removal runs before adding, so superseded items are gone before the group's
        /// elements are listed. A null group returns early: the finally block still resumes and
        /// unlocks, but the closing Update call is skipped.
        /// </summary>
        private void DisplaySpellerResults(WordGroup group, System.Collections.Generic.List<System.UInt32> lineNumbers)
        {
            UserInterfaceInvokerService
                uiInvoker = (UserInterfaceInvokerService)
                ServiceManager.Services.GetService(
                typeof(UserInterfaceInvokerService)
            );

            try
            {
                // The lock and SuspendLayout go through the UI invoker because this method may be
                // reached from a thread other than the control's.
                uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                {
                    System.IntPtr handle = this.Handle;
                    bool locked = WindowHelper2.LockWindowUpdate(handle.ToInt32());
                    this.SuspendLayout();
                }));

                if (group == null)
                {
                    return;
                }

                RemoveOutdatedItems(group, lineNumbers);
                AddSpellerResults(group, lineNumbers);
            }
            catch (Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
            finally
            {
                uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                {
                    this.ResumeLayout(false);
                    bool unlocked = WindowHelper2.LockWindowUpdate(0);
                }));
            }

            uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
            {
                this.Update();
            }));
        }
        #endregion

        #region RemoveOutdatedItems
        private void RemoveOutdatedItems(WordGroup group, 
            System.Collections.Generic.List<System.UInt32> lineNumbers)
        {
            UserInterfaceInvokerService uiInvoker =
                (UserInterfaceInvokerService)
                ServiceManager.Services.GetService(
                typeof(UserInterfaceInvokerService)
            );

            try
            {
                // Items are collected first and removed afterwards, so the scan never indexes a
                // collection that is shrinking; the count is read once before the loop.
                System.Collections.Generic.List<SpellingErrorListItem> outdatedItems =
                    new System.Collections.Generic.List<SpellingErrorListItem>(5);
                System.Int32 count = this.Items.Count;

                for (System.Int32 i = 0; i < count; i++)
                {
                    SpellingErrorListItem item = null;

                    uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                    {
                        // Each row is read through the UI invoker, since list items belong to the
                        // control's thread.
                        item = this.Items[i] as SpellingErrorListItem;
                    }));

                    // Rows that are not SpellingErrorListItem are left alone.
                    if (item == null)
                    {
                        continue;
                    }

                    // A group whose StartIndex equals EndIndex is treated as a single-line update
                    // regardless of lineNumbers.
                    if (group.StartIndex == group.EndIndex)
                    {
                        if (item.Element().SourceLine.LineNumber == group.StartIndex)
                        {
                            if (IsSameFile(item, group))
                            {
                                outdatedItems.Add(item);
                            }
                        }
                    }
                    else if (IsSameFile(item, group))
                    {
                        if (lineNumbers == null || lineNumbers.Count == 0)
                        {
                            outdatedItems.Add(item);
                        }
                        else if (lineNumbers.IndexOf(item.Element().SourceLine.LineNumber) >= 0)
                        {
                            outdatedItems.Add(item);
                        }
                    }
                }

                System.Int32 itemCount = outdatedItems.Count;

                if (itemCount > 0)
                {
                    uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                    {
                        for (System.Int32 i = 0; i < itemCount; i++)
                        {
                            this.Items.Remove(outdatedItems[i]);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager
                    .Services.GetService(typeof(IHandledExceptionService));

                service.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Compares the item's full source path with the group's path, ignoring case under the
        /// current culture; the length check first rejects paths of different length before the
        /// string comparison.
        /// </summary>
        private static bool IsSameFile(SpellingErrorListItem item, WordGroup group)
        {
            System.String itemPath = System.IO.Path.GetFullPath(item.Element().SourceLine.SourceFile.FullName);
            System.String groupPath = group.GetPath();

            return itemPath.Length == groupPath.Length
                && System.String.Compare(itemPath, groupPath, System.StringComparison.CurrentCultureIgnoreCase) == 0;
        }
        #endregion

        #region AddSpellerResults
        /// <summary>
        /// Rebuilds wordElements and wordLookup from the group's words, one entry per position of
        /// each word, then creates one list item per element in line order. Each element goes into
        /// a ListViewGroup named after its file, created on first use. The sorter is removed while
        /// items are added; finally restores LineNumberComparer, sorts once in line mode, ends the
        /// update and raises "Caption".
        /// </summary>
        private void AddSpellerResults(WordGroup group, 
            System.Collections.Generic.List<uint> lineNumbers)
        {
            this.wordElements.Clear();
            this.wordLookup.Clear();

            System.Int32 errorCount = group.Words.Count;
            // Logs the number of words in the group, not the number of positions that become rows.
            UnhandledExceptionManager.LogHandler("Display errors in Report: " + errorCount.ToString());

            System.Collections.Generic.List<Word> contents = group.Words;

            if (contents != null)
            {
                for (System.Int32 i = 0, iLen = contents.Count; i < iLen; i++)
                {
                    Word word = contents[index: i];

                    // Words with no position list add no rows.
                    if (word.Positions != null)
                    {
                        for (System.Int32 j = 0, jLen = word.Positions
                            .Count; j < jLen; j++)
                        {
                            WordElement wordEl = word.Positions[j];

                            this.wordElements.Add(
                                item: wordEl
                            );

                            // A repeated element keeps its first word here, but it is still added
                            // to wordElements above, so each occurrence yields its own row.
                            if (!this.wordLookup.ContainsKey(key: wordEl))
                            {
                                this.wordLookup.Add(
                                    key: wordEl,
                                    value: word
                                );
                            }
                        }
                    }
                }
            }

            UserInterfaceInvokerService uiInvoker =
                (UserInterfaceInvokerService)
                ServiceManager.Services.GetService(
                typeof(
                    UserInterfaceInvokerService
                    )
            );

            try
            {
                // Suspends drawing and detaches the sorter, so inserted rows are not reordered
                // while they are being added.
                uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                {
                    this.BeginUpdate();
                    this.ListViewItemSorter = null;
                }));

                // Sorting the flat list by line number lets rows be appended in line order across
                // all files; file grouping is applied per item below.
                this.wordElements.Sort(
                    comparison: (a, d) =>
                    a.SourceLine.LineNumber.CompareTo(d.SourceLine.LineNumber)
                );

                for (System.Int32 i = 0, iLen = this.wordElements.Count; i < iLen; i++)
                {
                    WordElement wordEl = this.wordElements[index: i];
                    System.String fileName = System.IO.Path.GetFileName(
                        System.IO.Path.GetFullPath(wordEl.SourceLine.SourceFile.FullName)
                    );

                    // Groups are looked up by file name alone, so files with the same name in
                    // different folders share one group.
                    System.Windows.Forms.ListViewGroup listGroup = this.Groups[fileName];

                    if (listGroup == null)
                    {
                        listGroup = new System.Windows.Forms.ListViewGroup(fileName, fileName);
                        listGroup.Tag = fileName;

                        uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                        {
                            this.Groups.Add(listGroup);
                        }));
                    }

                    // Every element in wordElements came from the loop above, so the lookup always
                    // holds a word for it.
                    SpellingErrorListItem listItem = new SpellingErrorListItem(
                        this,
                        this.wordLookup[wordEl],
                        wordEl
                    );

                    uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                    {
                        this.PlaceItemInGroup(listGroup, wordEl, listItem, lineNumbers);
                    }));
                }
            }
            finally
            {
                uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                {
                    // The line comparer is restored in finally, so it is back in place even when
                    // building items throws.
                    this.ListViewItemSorter = new LineNumberComparer(0);

                    // An explicit sort runs only in line mode, that is, when lineNumbers is
                    // non-empty.
                    if (lineNumbers != null)
                    {
                        if (lineNumbers.Count > 0)
                        {
                            this.Sort();
                        }
                    }

                    this.EndUpdate();

                    if (this.propertyChanged != null)
                    {
                        this.propertyChanged(
                            this,
                            new System.ComponentModel.PropertyChangedEventArgs("Caption")
                        );
                    }
                }));
            }
        }
        #endregion

        #region PlaceItemInGroup
        /// <summary>
        /// In line mode (non-empty lineNumbers), inserts the item before the first existing row
        /// that starts after the element, so rows on untouched lines keep their order; when no such
        /// row exists, the item is appended. In line mode the group is assigned before insertion;
        /// otherwise the item is appended first and then assigned its group.
        /// </summary>
        private void PlaceItemInGroup(System.Windows.Forms.ListViewGroup listGroup, 
            WordElement wordEl, SpellingErrorListItem listItem, 
            System.Collections.Generic.List<System.UInt32> lineNumbers)
        {
            if (lineNumbers != null)
            {
                if (lineNumbers.Count > 0)
                {
                    System.Int32 itemInsertionIndex = this.IndexOf(wordEl);

                    listItem.Group = listGroup;

                    if (itemInsertionIndex >= 0)
                    {
                        this.Items.Insert(itemInsertionIndex, listItem);
                    }
                    else
                    {
                        this.Items.Add(listItem);
                    }

                    return;
                }
            }

            this.Items.Add(listItem);
            listItem.Group = listGroup;
        }
        #endregion

        #region IndexOf
        /// <summary>
        /// Returns the index of the first SpellingErrorListItem whose start is after the element's
        /// start, comparing line first and then column, or -1 if none. Rows on earlier lines, or on
        /// the same line at the same or an earlier column, are skipped. Example: rows starting at
        /// (5, 2), (5, 10) and (7, 0) with an element at (5, 4) give index 1.
        /// </summary>
        private System.Int32 IndexOf(WordElement wordEl)
        {
            System.Int32 num = -1;

            for (System.Int32 i = 0, listViewItemCount = this.Items.Count; i < listViewItemCount; i++)
            {
                SpellingErrorListItem errorListViewItem = 
                    this.Items[i] as SpellingErrorListItem;

                if (errorListViewItem != null)
                {
                    if (errorListViewItem.Element().StartPosition.Line <= 
                        wordEl.StartPosition.Line)
                    {
                        if (errorListViewItem.Element().StartPosition.Line != 
                            wordEl.StartPosition.Line)
                        {
                            continue;
                        }

                        if (errorListViewItem.Element().StartPosition.Column <=
                            wordEl.StartPosition.Column)
                        {
                            continue;
                        }
                    }

                    return i;
                }
            }

            return num;
        }
        #endregion

        #region GoToText
        /// This displays the text position in the DocumentWindow
        /// corresponding to the Speller Error text position ...
        /// issue/selected line clicked by the User.
        private void GoToText(System.String file, System.Int32 lineNumber, 
            System.Int32 index)
        {
            // Navigation needs the add-in service to open the file and to reach the application
            // object used for finding the document.
            IAmbienceAddInService addInService = (IAmbienceAddInService)
                ServiceManager.Services.GetService(
                typeof(IAmbienceAddInService)
            );

            // No add-in service, or a null result from opening the file, ends navigation without
            // moving anything.
            if (addInService == null) return;

            if (addInService.OpenFileInActiveDocument(file) == null) return;

            EnvDTE.TextSelection selection = null;
            EnvDTE.Document doc = null;

            try
            {
                // A failure while finding the document is ignored and leaves doc null, which skips
                // navigation.
                doc = DocumentLocator.FindPeekDocument(addInService.ApplicationObject);
            }
            catch { }

            if (doc != null)
            {
                selection = (EnvDTE.TextSelection)doc.Selection;

                if(lineNumber >= 0 && index >= 0)
                {
                    try
                    {
                        // If the offset is out of range for the line, MoveToLineAndOffset throws
                        // ArgumentException and the retry goes to offset 1 of the same line; COM
                        // failures on either attempt are ignored.
                        selection.MoveToLineAndOffset(
                            lineNumber, 
                            index, 
                            false
                        );
                    }
                    catch(System.ArgumentException)
                    {
                        try
                        {
                            selection.MoveToLineAndOffset(
                                lineNumber, 
                                1, 
                                false
                            );
                        }
                        catch(System.ArgumentException)
                        { }
                        catch(System.Runtime.InteropServices.COMException)
                        { }
                    }
                    catch(System.Runtime.InteropServices.COMException)
                    { }
                }
                else
                {
                    try
                    {
                        selection.MoveToLineAndOffset(
                            1, 
                            1, 
                            false
                        );
                    }
                    catch(System.ArgumentException)
                    { }
                    catch(System.Runtime.InteropServices.COMException)
                    { }
                }

                // After whichever move succeeded, the active point is scrolled to the middle of
                // the pane; a failure here is ignored.
                EnvDTE.TextPoint activePoint = selection
                    .ActivePoint;

                try
                {
                    bool raise = activePoint.TryToShow(
                        EnvDTE.vsPaneShowHow.vsPaneShowCentered,
                        null
                    );
                }
                catch(System.Exception)
                { }
            }
        }
        #endregion

        #region GetCachedBrush
        /// <summary>
        /// Returns one SolidBrush per colour hash code, creating it on first request and reusing it
        /// afterwards. Callers must not dispose the returned brush, because every later caller with
        /// that colour gets the same object. Example: the first header paint with headerBackColor
        /// creates and stores a brush, and each later paint reuses it.
        /// </summary>
        internal static System.Drawing.Brush GetCachedBrush(System.Drawing.Color color)
        {
            System.Int32 hashCode = color.GetHashCode();
            System.Drawing.Brush brush;

            if (!brushes.TryGetValue(key: hashCode, value: out brush))
            {
                brush = new System.Drawing.SolidBrush(
                    color: color
                );

                brushes.Add(
                    key: hashCode, 
                    value: brush
                );
            }

            return brush;
        }
        #endregion

        /// <summary>
        /// Orders list items by the source line number of their elements; installed as
        /// ListViewItemSorter by the constructor and by AddSpellerResults.
        /// </summary>
        private class LineNumberComparer : System.Collections.IComparer
        {
            readonly int columnIndex;

            public LineNumberComparer()
            {
                this.columnIndex = 0;
            }

            public LineNumberComparer(System.Int32 columnIndex)
            {
                this.columnIndex = columnIndex;
            }

            /// <summary>
            /// Both arguments are cast directly, so every row must be a SpellingErrorListItem when
            /// the list sorts; items on the same line compare equal, and their relative order is
            /// left to the sort.
            /// </summary>
            public int Compare(System.Object x, System.Object y)
            {
                SpellingErrorListItem itemX =
                    (SpellingErrorListItem)x;

                SpellingErrorListItem itemY =
                    (SpellingErrorListItem)y;

                System.UInt32 lineX = itemX.Element().SourceLine.LineNumber;

                return lineX.CompareTo(
                    itemY.Element().SourceLine.LineNumber
                );
            }
        }
    }
}
