/*
 * Hosts an embedded web browser ActiveX control as an HTML editing surface, turns named toolbar
 * commands into MSHTML execCommand calls and reports the formatting at the caret through
 * FormatStateChanged. Navigate saves the current scroll position and an element id, clears
 * documentReady and loads a new page. When DocumentComplete arrives, the page is marked ready and
 * two 10 ms timers start: one runs once to restore the scroll position or scroll to the element,
 * and the other keeps polling the selection. Before the page is ready only http links are blocked;
 * afterwards every navigation is cancelled, and links starting with remove:, edit: or add: go to
 * NavigationRequested instead. Every selection helper starts from GetTextRange and walks up (or
 * down) the element tree, while the nested BrowserControl and the IHostUiHandler members filter
 * keystrokes and context menus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling.Services;

using AxSHDocVw;
using mshtml;

namespace DocumentationMaintenance
{
    #region class TagEditor

    internal partial class TagEditor : UserControl, IHostUiHandler
    {
        #region Fields

        /// <summary>
        /// Selection type names that GetTextRange accepts, compared case-insensitively with
        /// selection.type before a range is created.
        /// </summary>
        const string elementDivTextBox = "text";
        const string elementDivNone = "none";

        /// <summary>
        /// Created in the constructor before InitializeComponent, which sets its properties, and
        /// before InitializeLayout, which adds it to Controls.
        /// </summary>
        private BrowserControl webBrowser;
        /// <summary>
        /// Set while ExecuteCommand runs and while the polling tick refreshes the status;
        /// ExecuteCommand drops a command that arrives while it is true.
        /// </summary>
        bool panelHasFocus = false;
        Timer webbrowserFormatTimer;
        Timer styleRefreshTimer;
        /// <summary>
        /// False from Navigate until DocumentComplete; it picks which branch of
        /// webBrowser_BeforeNavigate2 runs, so a page load started by Navigate is not cancelled.
        /// </summary>
        bool documentReady = false;
        /// <summary>
        /// The scrollTop of the HTML element, saved by Navigate before the reload;
        /// StyleRefreshTimer_Tick scrolls the new page down by this many pixels. Zero makes the
        /// tick use codeElement instead.
        /// </summary>
        int editorBrowserOffset = 0;
        /// <summary>
        /// Id of an element to scroll into view after the next load; StyleRefreshTimer_Tick clears
        /// it after it has scrolled to the element.
        /// </summary>
        string codeElement = null;

        /// <summary>
        /// Win32 key-down message ids, checked by TranslateAccelerator and
        /// BrowserControl.PreProcessMessage; WM_SYSKEYDOWN carries Alt combinations.
        /// </summary>
        const int WM_KEYDOWN = 0x0100;
        const int WM_SYSKEYDOWN = 0x0104;

        /// <summary>
        /// HRESULTs returned by the IHostUiHandler members: S_OK means the host handled the
        /// request, S_FALSE lets the browser go on, and E_NOTIMPL leaves the default behaviour.
        /// </summary>
        const int S_OK = 0x00000000;
        const int S_FALSE = 0x00000001;
        const int E_NOTIMPL = unchecked((int)0x80004001);

        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TagEditor()
        {
            // Must exist before InitializeComponent and InitializeLayout, because both dereference
            // this field.
            webBrowser = new BrowserControl();

            // Required Windows.Forms Designer support
            this.InitializeComponent();
            this.InitializeLayout();

            // Hook webBrowser events
            webBrowser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.webBrowser_BeforeNavigate2);
            // DocumentComplete marks the page ready and starts both timers; without it
            // documentReady stays false and no status is ever reported.
            webBrowser.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(this.webBrowser_DocumentCompleteEvent);
            webBrowser.NewWindow2 += new DWebBrowserEvents2_NewWindow2EventHandler(this.webBrowser_NewWindow2);
            webBrowser.NavigateError += new DWebBrowserEvents2_NavigateErrorEventHandler(this.webBrowser_NavigateError);
            // The handle-created handler logs the handle and rebuilds the control list through
            // InitializeLayout.
            webBrowser.HandleCreated += new EventHandler(this.webBrowser_HandleCreated);

            // refresh toolbar
            webbrowserFormatTimer = new System.Windows.Forms.Timer();
            // A 10 ms interval; the tick stops and restarts the timer itself, so this acts as a
            // continuous poll of the formatting state.
            webbrowserFormatTimer.Tick += new EventHandler(webbrowserFormatTimer_Tick);
            webbrowserFormatTimer.Interval = 10;

            // Runs once per page load: its tick stops the timer, and only
            // webBrowser_DocumentCompleteEvent starts it.
            styleRefreshTimer = new System.Windows.Forms.Timer();
            styleRefreshTimer.Tick += new EventHandler(StyleRefreshTimer_Tick);
            styleRefreshTimer.Interval = 10;

            // Sizes the browser right away; InitializeLayout also subscribes this handler to Load,
            // so it runs again when the control loads.
            TagEditor_Load(this, EventArgs.Empty);
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised by RefreshStatusBar with a RichTextState, and only when all five queried command
        /// values are present.
        /// </summary>
        public event ItemChangedHandler FormatStateChanged;

        /// <summary>
        /// Receives the lowercased command URI, for example "edit:x", that
        /// webBrowser_BeforeNavigate2 intercepted.
        /// </summary>
        public event CommandCallback NavigationRequested;

        #endregion

        #region Public Properties

        /// <summary>
        /// Null when the browser holds no HTMLDocument, for example before anything has been
        /// loaded.
        /// </summary>
        public HTMLDocument HtmlDocument
        {
            get { return webBrowser.Document as HTMLDocument; }
        }

        #endregion

        /// <summary>
        /// Releases the unmanaged resources used by the application.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the browser, fixes the size at 368 by 392 and subscribes TagEditor_Load to Load; it
        /// is called from the constructor and again from webBrowser_HandleCreated, and each call
        /// adds one more Load subscription.
        /// </summary>
        private void InitializeLayout()
        {
            // Layout is held off until all properties are set; the matching ResumeLayout(false)
            // calls below resume it without forcing an immediate layout pass.
            this.webBrowser.SuspendLayout();
            this.SuspendLayout();
            this.Controls.Add(this.webBrowser);
            this.Name = "TagEditor";
            this.Size = new System.Drawing.Size(368, 392);
            this.BorderStyle = BorderStyle.None;
            this.Load += new System.EventHandler(this.TagEditor_Load);
            this.AutoScaleMode = AutoScaleMode.Font;
            // With AutoScaleMode.Font, the control scales by the ratio of the current font size to
            // this 6 by 13 base.
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.webBrowser.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region EventHandlers

        #region webBrowser Events

        /// <summary>
        /// Logs the new handle value, then clears Controls and runs InitializeLayout again, so the
        /// same browser instance is added back. Any exception in these steps is swallowed.
        /// </summary>
        private void webBrowser_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                string msg = "TagEditor.webBrowser_HandleCreated: ";
                IntPtr handle = this.webBrowser.Handle;
                int nHandle = handle.ToInt32();
                UnhandledExceptionManager.LogHandler(msg + nHandle.ToString());

                this.Controls.Clear();
                InitializeLayout();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The browser starts 2 pixels left of and above the control's edge and is 2 pixels larger,
        /// so its top and left 2 pixels are clipped: a 368 wide control gives a browser from x = -2
        /// to x = 368.
        /// </summary>
        private void TagEditor_Load(object sender, EventArgs e)
        {
            // resize browser control on resize or load
            webBrowser.Location = new Point(-2, -2);
            webBrowser.Size = new Size(this.Width + 2, this.Height + 2);
        }

        /// <summary>
        /// Works in two modes keyed on documentReady: while a page loads, navigation goes ahead
        /// unless it is to an http URL; once it has loaded, nothing navigates and command links are
        /// raised as events.
        /// </summary>
        private void webBrowser_BeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event e)
        {
            // once the document is loaded, handle command links and cancel navigation
            if (documentReady)
            {
                if (e.uRL != null)
                {
                    // Lowercasing means prefix tests are case-insensitive and handlers always
                    // receive a lowercase URI.
                    string uri = e.uRL.ToString().ToLower();
                    if (!string.IsNullOrEmpty(uri))
                    {
                        // Each check needs text after the prefix: "edit:5" is raised, but a bare
                        // "edit:" is not.
                        if (
                            (uri.Length > "remove:".Length && uri.StartsWith("remove:")) ||
                            (uri.Length > "edit:".Length && uri.StartsWith("edit:")) ||
                            (uri.Length > "add:".Length && uri.StartsWith("add:"))
                            )
                        {
                            RaiseNavigationRequested(uri);
                        }
                    }
                }
                // Cancelled whether or not the link was a command, so the loaded page is never
                // replaced by clicking a link.
                e.cancel = true;
            }
            else
            {
                if (e.uRL != null)
                {
                    string uri = e.uRL.ToString().ToLower();
                    if (!string.IsNullOrEmpty(uri))
                    {
                        // The prefix test also covers https URLs; a URI of exactly "http" passes
                        // the length check as false and is not cancelled.
                        if (uri.Length > "http".Length)
                        {
                            if (uri.StartsWith("http"))
                            {
                                // disable navigating to web links
                                e.cancel = true;
                            }
                        }
                    }
                }
            }
        }

        private void webBrowser_NewWindow2(object sender, DWebBrowserEvents2_NewWindow2Event e)
        {
            // cancel new window opening from right-click context menu
            e.cancel = true;
        }

        private void webBrowser_NavigateError(object sender, DWebBrowserEvents2_NavigateErrorEvent e)
        {

        }

        /// <summary>
        /// Hides the browser context menu when the solution property ShowWYSIWYGContextMenu is
        /// false, and puts focus on the element with id div_summary if it exists. Any failure in
        /// that part is swallowed.
        /// </summary>
        private void webBrowser_DocumentCompleteEvent(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            try
            {
                IHTMLDocument2 dispDoc = webBrowser.Document as IHTMLDocument2;
                // SolutionPropertyService is looked up through the service manager each time a
                // document completes; the property defaults to false, which hides the menu.
                var locator = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(SolutionPropertyService)) as SolutionPropertyService;
                if (!locator.GetGeneralProperty("ShowWYSIWYGContextMenu", false))
                {
                    // disable the browser context menu
                    ((INotifySink)dispDoc).Notify(this);
                }

                if (dispDoc != null)
                {
                    HTMLDocument doc = dispDoc as HTMLDocument;
                    if (doc != null)
                    {
                        HTMLDivElementClass documentElement = doc.getElementById("div_summary") as HTMLDivElementClass;
                        if (documentElement != null)
                        {
                            documentElement.focus();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            // Outside the try block, so the page is marked ready and the timers start even if the
            // steps above threw.
            this.documentReady = true;

            this.webbrowserFormatTimer.Start();
            this.styleRefreshTimer.Start();
        }

        #endregion

        /// <summary>
        /// Collects the formatting at the caret and raises FormatStateChanged. Returns at once when
        /// nobody is subscribed, and every exception is swallowed, so a failed poll just reports
        /// nothing.
        /// </summary>
        private void RefreshStatusBar()
        {
            if (FormatStateChanged == null)
                return;

            try
            {
                HTMLDocument doc = webBrowser.Document as HTMLDocument;
                // Link and see both start true only when the caret is inside an editable block;
                // outside one, both stay false.
                bool link = GetEditableBlock() != null;
                bool see = link;
                IHTMLElement htmlElement = null;
                if (link)
                {
                    HTMLAnchorElementClass anchor = GetSelectedAnchor();
                    if (anchor != null)
                    {
                        // The originalTag attribute tells the anchor types apart: an anchor with
                        // originalTag "see" gives See true and Link false, any other anchor gives
                        // Link true and See false, and an editable block without an anchor leaves
                        // both true.
                        object originalTag = anchor.getAttribute("originalTag", 0);
                        if (originalTag != null && originalTag.ToString() == "see")
                        {
                            see = true;
                            link = false;
                        }
                        else
                        {
                            see = false;
                            link = true;
                        }
                        htmlElement = anchor;
                    }
                }
                // The element reported goes by priority: the anchor if one was found, else an
                // enclosing alert div, else an enclosing table, else null.
                HTMLDivElementClass divSummary = FindAlertDiv();
                if ((htmlElement == null) && (divSummary != null))
                    htmlElement = divSummary;
                HTMLTableClass tableElem = GetEnclosingTable();
                if ((htmlElement == null) && (tableElem != null))
                    htmlElement = tableElem;

                // A command value MSHTML reports as null arrives as DBNull.Value; if any of the
                // five is null, no event is raised on this tick.
                if (doc.queryCommandValue("Bold") != DBNull.Value &&
                    doc.queryCommandValue("Italic") != DBNull.Value &&
                    doc.queryCommandValue("Underline") != DBNull.Value &&
                    doc.queryCommandValue("ForeColor") != DBNull.Value &&
                    doc.queryCommandValue("BackColor") != DBNull.Value)
                {
                    // Colors come back as Win32 COLORREF integers in 0x00BBGGRR order, so
                    // FromWin32(255) gives red and FromWin32(0xFF0000) gives blue.
                    FormatStateChanged(this, new RichTextState
                    {
                        Bold = doc.queryCommandState("Bold"),
                        Italic = doc.queryCommandState("Italic"),
                        Underline = doc.queryCommandState("Underline"),
                        // iexplorer has different base RGB
                        ForeColor = ColorTranslator.FromWin32((int)doc.queryCommandValue("ForeColor")),
                        BackColor = ColorTranslator.FromWin32((int)doc.queryCommandValue("BackColor")),
                        Link = link,
                        See = see,
                        Unlink = (link || see) && doc.queryCommandEnabled("unlink"),
                        HTMLElement = htmlElement
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The link with the id <paramref name="elementId"/> shows its text as its title. Nothing
        /// happens for a null id, an id the page lacks or an element that is no link.
        /// </summary>
        private void ChangeAnchorTitleText(string elementId)
        {
            HTMLDocument doc = webBrowser.Document as HTMLDocument;
            if (doc == null || string.IsNullOrEmpty(elementId))
                return;

            HTMLAnchorElementClass anchor = doc.getElementById(elementId) as HTMLAnchorElementClass;
            if (anchor != null)
            {
                anchor.title = anchor.innerText;
            }
        }

        /// <summary>
        /// Runs once after each load. With no saved offset and a pending codeElement, it scrolls
        /// that element into view, sets its title and clears the id. With an offset greater than
        /// zero, it scrolls the page down by that many pixels.
        /// </summary>
        private void StyleRefreshTimer_Tick(object sender, EventArgs e)
        {
            this.styleRefreshTimer.Stop();
            if (this.editorBrowserOffset == 0)
            {
                if (!string.IsNullOrEmpty(codeElement))
                {
                    IHTMLDocument3 iHTMLDocument3 = webBrowser.Document as IHTMLDocument3;
                    if (iHTMLDocument3 == null)
                        return;

                    IHTMLElement iHTMLDiv = iHTMLDocument3.getElementById(codeElement);
                    // If the id is not on the new page, the method returns here and codeElement is
                    // kept for the next load.
                    if (iHTMLDiv == null)
                        return;

                    iHTMLDiv.scrollIntoView(Type.Missing);

                    ChangeAnchorTitleText(codeElement);

                    codeElement = null;
                    return;
                }
            }
            try
            {
                IHTMLDocument2 dispDoc = webBrowser.Document as IHTMLDocument2;
                // A saved offset of, say, 240 scrolls the new page down 240 pixels from the top,
                // putting the view back where it was before Navigate. In this case codeElement is
                // not scrolled into view.
                if (editorBrowserOffset > 0 && dispDoc != null)
                {
                    if (dispDoc.parentWindow != null)
                    {
                        HTMLWindow2Class win2 = dispDoc.parentWindow as HTMLWindow2Class;
                        if (win2 != null)
                        {
                            // restore vertical scrollbar position
                            win2.scrollBy(0, editorBrowserOffset);
                            // codeElement is usually null here; ChangeAnchorTitleText returns
                            // without doing anything for a null or empty id.
                            ChangeAnchorTitleText(codeElement);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("TagEditor->StyleRefreshTimer_Tick: ", ex);
            }
        }

        /// <summary>
        /// Polling tick. The timer is stopped while the status is refreshed and restarted
        /// afterwards, so ticks never overlap.
        /// </summary>
        private void webbrowserFormatTimer_Tick(object sender, EventArgs e)
        {
            this.webbrowserFormatTimer.Stop();
            this.panelHasFocus = true;
            // Without a parent the timer is not restarted, so polling stays off until the next
            // DocumentComplete or ExecuteCommand restarts it.
            if (this.Parent == null)
                return;

            RefreshStatusBar();

            this.panelHasFocus = false;
            this.webbrowserFormatTimer.Start();
        }

        #endregion

        #region Rich Text Edit Commands

        public void RaiseNavigationRequested(string uri)
        {
            if (NavigationRequested != null)
            {
                NavigationRequested(uri);
            }
        }

        /// <summary>
        /// Maps a command name to an MSHTML command; unknown names do nothing. Polling is stopped
        /// while it runs. The early return is inside the try, so the finally block still clears
        /// panelHasFocus and restarts the timer even for a dropped command. value must be a Color
        /// for the color commands and a string for the image and paste commands; any other type
        /// throws InvalidCastException.
        /// </summary>
        public void ExecuteCommand(string command, object value)
        {
            try
            {
                if (panelHasFocus)
                    return;

                panelHasFocus = true;
                this.webbrowserFormatTimer.Stop();

                switch (command)
                {
                    case "Format.Bold":
                        SafeExecOptional("Bold");
                        break;
                    case "Format.Italic":
                        SafeExecOptional("Italic");
                        break;
                    case "Format.Underline":
                        SafeExecOptional("Underline");
                        break;
                    case "Format.UnorderedList":
                        SafeExecOptional("InsertUnOrderedList");
                        break;
                    case "Format.OrderedList":
                        SafeExecOptional("InsertOrderedList");
                        break;
                    case "Format.Unindent":
                        SafeExecOptional("Outdent");
                        break;
                    case "Format.Indent":
                        SafeExecOptional("Indent");
                        break;
                    case "Format.ForeColor":
                        OnForeColor((Color)value);
                        break;
                    case "Format.BackColor":
                        OnBackColor((Color)value);
                        break;
                    case "Insert.Image":
                        // A string argument picks the SafeExecOptional overload that takes an
                        // object value, so the image source is passed as the command value.
                        SafeExecOptional("InsertImage", (string)value);
                        break;
                    case "PasteHTML":
                        // Pastes over the current selection, or at the caret when nothing is
                        // selected.
                        IHTMLTxtRange pasteRange = GetTextRange();
                        if (pasteRange != null)
                            pasteRange.pasteHTML((string)value);
                        break;
                    case "PasteHTMLEx":
                        IHTMLTxtRange range = GetTextRange();
                        if (range == null)
                            break;
                        // Collapsing to the end places the HTML after the selection instead of
                        // replacing it, and select() then moves the caret to the range.
                        range.collapse(false);
                        range.pasteHTML((string)value);
                        range.select();
                        break;
                    case "Unlink":
                        // A null literal cannot convert to bool, so this calls the overload that
                        // takes an object value, with a null value.
                        SafeExecOptional("Unlink", null);
                        break;
                }
            }
            finally
            {
                panelHasFocus = false;
                this.webbrowserFormatTimer.Start();
            }
        }

        internal void Navigate(string htmlDocText)
        {
            this.Navigate(htmlDocText, null);
        }

        /// <summary>
        /// Saves codeElement and the current scrollTop for StyleRefreshTimer_Tick, then loads
        /// htmlDocText as the navigation target. Failures while reading the scroll position are
        /// logged, and failures from Navigate are swallowed.
        /// </summary>
        internal void Navigate(string htmlDocText, string codeElement)
        {
            try
            {
                this.codeElement = codeElement;
                HTMLDocument doc = this.webBrowser.Document as HTMLDocument;
                if (doc != null)
                {
                    IHTMLElementCollection htmlElements = doc.getElementsByTagName("HTML");
                    if (htmlElements != null)
                    {
                        if (htmlElements.length > 0)
                        {
                            // The first element returned by getElementsByTagName("HTML") is the
                            // root element, whose scrollTop gives the page's vertical scroll
                            // position.
                            HTMLHtmlElementClass htmlElement = htmlElements.item(0, Type.Missing) as HTMLHtmlElementClass;
                            if (htmlElement != null)
                            {
                                // remember vertical scrollbar position
                                this.editorBrowserOffset = htmlElement.scrollTop;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("PreviewCommentPanel->Navigate: ", ex);
            }

            object flags = 0, empty = string.Empty;
            // Must be cleared before navigating: with documentReady still true,
            // webBrowser_BeforeNavigate2 would cancel this navigation.
            this.documentReady = false;

            try
            {

                // Flags 0 and empty strings for the target frame, post data and headers ask for a
                // plain navigation.
                this.webBrowser.Navigate(htmlDocText, ref flags, ref empty, ref empty, ref empty);

            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// The ActiveX state is read from this class's resources under the key webBrowser.OcxState
        /// and must be set before the control creates its handle.
        /// </summary>
        private void InitializeComponent()
        {
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.TabStop = true;
            this.webBrowser.Location = new System.Drawing.Point(-2, -2);
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TagEditor));
            this.webBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowser.OcxState")));
            this.webBrowser.Size = new System.Drawing.Size(368, 392);
            this.webBrowser.TabIndex = 2;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Stops only the polling timer; the next DocumentComplete or ExecuteCommand starts it
        /// again.
        /// </summary>
        public void StopPageTimer()
        {
            if (this.webbrowserFormatTimer != null)
            {
                if (this.webbrowserFormatTimer.Enabled)
                {
                    this.webbrowserFormatTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Selects the whole text of the given element by moving the current text range onto it;
        /// nothing changes when no range can be made.
        /// </summary>
        public void InsertElement(mshtml.IHTMLElement htmlElement)
        {
            mshtml.IHTMLTxtRange tmpTxtRge = GetTextRange();
            if (tmpTxtRge != null)
            {
                tmpTxtRge.moveToElementText(htmlElement);
                tmpTxtRge.select();
            }
        }

        /// <summary>
        /// Null when GetTextRange cannot make a range, for example while the selection is busy or
        /// no document is loaded.
        /// </summary>
        public string GetSelectedText()
        {
            IHTMLTxtRange tmpTxtRge = GetTextRange();

            if (tmpTxtRge == null)
                return null;

            return tmpTxtRge.text;
        }

        /// <summary>
        /// Walks up from the element that contains the range and returns the nearest anchor, or
        /// null when no anchor encloses the caret.
        /// </summary>
        public HTMLAnchorElementClass GetSelectedAnchor()
        {
            IHTMLTxtRange tmpTxtRge = GetTextRange();

            if (tmpTxtRge != null)
            {
                IHTMLElement elem = tmpTxtRge.parentElement();

                while (elem != null)
                {
                    if (elem is HTMLAnchorElementClass)
                    {
                        return (HTMLAnchorElementClass)elem;
                    }

                    elem = elem.parentElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the table near the caret, clears the selection and puts focus on the first cell of
        /// the first row. Nothing happens unless the table has tBodies, at least one row and at
        /// least one cell.
        /// </summary>
        public void AddRowToTable()
        {
            HTMLTableClass table = FindEnclosingTable();
            if(table != null)
            { 
                if(table.tBodies != null)
                {
                    var tableRows = table.rows as IHTMLElementCollection;
                    if(tableRows != null)
                    {
                        if(tableRows.length > 0)
                        {
                            HTMLTableRowClass firstRow = tableRows.item(0, Type.Missing) as HTMLTableRowClass;
                            if(firstRow != null)
                            {
                                if(firstRow.cells != null)
                                {
                                    var tableFirstRowCells = firstRow.cells as IHTMLElementCollection;
                                    if(tableFirstRowCells != null)
                                    {
                                        if(tableFirstRowCells.length > 0)
                                        {
                                            HTMLTableCellClass firstRowFirstCell = tableFirstRowCells.item(0, Type.Missing) as HTMLTableCellClass;
                                            if(firstRowFirstCell != null)
                                            {
                                                (this.webBrowser.Document as HTMLDocument).selection.empty();
                                                firstRowFirstCell.focus();
                                                firstRowFirstCell.setActive();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at ancestors of the range: the caret must be inside the table.
        /// FindEnclosingTable also searches below the caret.
        /// </summary>
        public HTMLTableClass GetEnclosingTable()
        {
            IHTMLTxtRange tmpTxtRge = GetTextRange();

            if (tmpTxtRge != null)
            {
                IHTMLElement elem = tmpTxtRge.parentElement();

                while (elem != null)
                {
                    if (elem is HTMLTableClass)
                    {
                        return (HTMLTableClass)elem;
                    }

                    elem = elem.parentElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks ancestors first, as GetEnclosingTable does, then searches the descendants of the
        /// range's parent element.
        /// </summary>
        public HTMLTableClass FindEnclosingTable()
        {
            IHTMLTxtRange tmpTxtRge = GetTextRange();
            if (tmpTxtRge != null)
            {
                IHTMLElement elem = tmpTxtRge.parentElement();

                while (elem != null)
                {
                    if (elem is HTMLTableClass)
                    {
                        return (HTMLTableClass)elem;
                    }

                    elem = elem.parentElement;
                }

                elem = tmpTxtRge.parentElement();
                if (elem != null)
                {
                    if (elem is HTMLTableClass)
                    {
                        return (HTMLTableClass)elem;
                    }
                    else
                    {
                        // Depth first, in document order: with the caret in a div holding two
                        // tables, the first table is returned.
                        HTMLTableClass tbl = FindEnclosingTable(elem.children as IHTMLElementCollection);
                        if(tbl != null)
                        {
                            return tbl;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Recursive pre-order search; recursion depth grows with element nesting. The enumerator
        /// is disposed when it supports IDisposable, including on an early return.
        /// </summary>
        public HTMLTableClass FindEnclosingTable(IHTMLElementCollection htmlElements)
        {
            if (htmlElements != null)
            {
                System.Collections.IEnumerator en = htmlElements.GetEnumerator();

                try
                {
                    while (en.MoveNext())
                    {
                        IHTMLElement htmlElement = (IHTMLElement)en.Current;
                        if (htmlElement is HTMLTableClass)
                        {
                            return (HTMLTableClass)htmlElement;
                        }
                        else
                        {
                            HTMLTableClass findElement = FindEnclosingTable(htmlElement.children as IHTMLElementCollection);
                            if (findElement != null)
                            {
                                return findElement;
                            }
                        }

                    }
                }
                finally
                {
                    IDisposable disp = en as IDisposable;
                    if (disp != null) disp.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Walks up from the caret. A span with a contentEditable attribute passes the search to
        /// the overload that looks for an alert div above it; a div with a type attribute is
        /// returned directly. The nearest match wins.
        /// </summary>
        public HTMLDivElementClass FindAlertDiv()
        {
            IHTMLTxtRange tmpTxtRge = GetTextRange();
            if (tmpTxtRge != null)
            {
                IHTMLElement elem = tmpTxtRge.parentElement();
                while (elem != null)
                {
                    if (elem is HTMLSpanElementClass)
                    {
                        if (elem.getAttribute("contentEditable", 0) != DBNull.Value)
                        {
                            var span = (HTMLSpanElementClass)elem;
                            return FindAlertDiv(span);
                        }

                    }
                    if (elem is HTMLDivElementClass)
                    {
                        if (elem.getAttribute("type", 0) != DBNull.Value)
                        { 
                            return elem as HTMLDivElementClass;
                        }
                    }
                    elem = elem.parentElement;
                }
            }
            return null;
        }

        /// <summary>
        /// htmlElement must not be null. The class must equal "alert" exactly and is
        /// case-sensitive, so a div with class "alert note" does not match.
        /// </summary>
        public HTMLDivElementClass FindAlertDiv(HTMLSpanElementClass htmlElement)
        {
            IHTMLElement elem = htmlElement.parentElement;
            while (elem != null)
            {
                if (elem is HTMLDivElementClass)
                { 
                    if (elem.className != null)
                    {
                        if (elem.className == "alert")
                        {
                            return elem as HTMLDivElementClass;
                        }
                    }

                }
                elem = elem.parentElement;
            }

            return null;
        }

        /// <summary>
        /// Only the nearest div or span ancestor decides the result: it is returned when its title
        /// is "true" in any case, otherwise null, even if a higher ancestor would qualify. For
        /// example, a span with no title inside a div titled "True" gives null.
        /// </summary>
        public IHTMLElement GetEditableBlock()
        {
            IHTMLTxtRange tmpTxtRge = GetTextRange();

            if (tmpTxtRge != null)
            {
                IHTMLElement elem = tmpTxtRge.parentElement();

                while (elem != null)
                {
                    if (elem is HTMLDivElementClass)
                    {
                        var element = (HTMLDivElementClass)elem;

                        if (!string.IsNullOrEmpty(element.title))
                        {
                            if (element.title.ToLower() == "true")
                            {
                                return (HTMLDivElementClass)elem;
                            }
                        }

                        return null;
                    }
                    else if (elem is HTMLSpanElementClass)
                    {
                        var element = (HTMLSpanElementClass)elem;

                        if (!string.IsNullOrEmpty(element.title))
                        {
                            if (element.title.ToLower() == "true")
                            {
                                return (HTMLSpanElementClass)elem;
                            }
                        }

                        return null;
                    }

                    elem = elem.parentElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Expects a loaded HTMLDocument. A node name of "summary" reads the div with id
        /// div_summary and returns its innerHTML prefixed with CommentEditorForm.FilterSeparator; a
        /// missing div gives an empty string.
        /// </summary>
        public string GetDivContent(string nodeName)
        {
            var doc = this.webBrowser.Document as HTMLDocument;
            var htmlElement = doc.getElementById("div_" + nodeName);
            if(htmlElement != null)
            {
                return CommentEditorForm.FilterSeparator + htmlElement.innerHTML;
            }
            return "";
        }

        #endregion

        #region private methods

        /// <summary>
        /// Every failure, including no document being loaded, ends up as null, so callers only need
        /// to check for null.
        /// </summary>
        private IHTMLTxtRange GetTextRange()
        {
            IHTMLSelectionObject htmlSelection;
            IHTMLTxtRange tmpTxtRge = null;
            
            try
            {
                htmlSelection = ((HTMLDocument)webBrowser.Document).selection;

                // Check to see if the current selection type is text, 
                // and not none.  This is important because we absolutely
                // cannot touch *ANY* of the [parent window] commands
                // (like selection.createRange) unless its type is either
                // 'text' or 'none'.
                //
                // [If its neither of these two values, something inside
                // of textedit is processing in the background and is
                // busy.  This is where typical MSHTML race condition 
                // exceptions occur, which crash the app.
                if (string.Compare(htmlSelection.type, elementDivTextBox, true) == 0 ||
                    string.Compare(htmlSelection.type, elementDivNone, true) == 0)
                {
                    tmpTxtRge = (IHTMLTxtRange)htmlSelection.createRange();
                }
                else
                {
                    // Its neither an 'text' nor a 'none', 
                    // so we're not yet capable
                    // of doing anything with the selection object.  
                    // Do not pass go, don't try to cast 
                    // the result, etc: just run away from this method
                    // and return nothing remotely interesting, or 
                    // you may watch the application die before your eyes
                    // with a big fat RCW Exception.
                    tmpTxtRge = null;
                }
            }
            catch (Exception ex)
            {
                tmpTxtRge = null;
            }
            return tmpTxtRge;
        }

        #region OnBackColor

        /// <summary>
        /// ToWin32 turns the Color into a COLORREF, so Color.Red becomes 255 (0x0000FF), which is
        /// the format execCommand takes for ForeColor and BackColor.
        /// </summary>
        private void OnForeColor(Color c)
        {
            OnColor("ForeColor", ColorTranslator.ToWin32(c));
        }

        private void OnBackColor(Color c)
        {
            OnColor("BackColor", ColorTranslator.ToWin32(c));
        }

        /// <summary>
        /// First runs the command with no value through the bool overload. Then, when a range with
        /// non-empty HTML exists, the color is applied to that range; otherwise it is applied
        /// through the document.
        /// </summary>
        private void OnColor(string name, object color)
        {
            HTMLDocument doc = this.webBrowser.Document as HTMLDocument;

            if (!SafeExecOptional(name))                // must test for support
            {
                IHTMLSelectionObject htmlSelection = doc.selection;
            }

            IHTMLTxtRange tmpTxtRge = GetTextRange();
            if (tmpTxtRge != null && !string.IsNullOrEmpty(tmpTxtRge.htmlText))
            {
                OnColor(tmpTxtRge, name, color);
            }
            else
            {
                // The result is ignored: an unsupported command returns false without applying
                // anything.
                bool success = SafeExecOptional(name, color);       // allow failure
            }
        }
        /// <summary>
        /// Runs only when the range reports the command as supported and enabled. Any MSHTML
        /// failure is wrapped in a generic Exception with the original as inner exception, and it
        /// propagates out of ExecuteCommand.
        /// </summary>
        private void OnColor(IHTMLTxtRange tmpTxtRge, string name, object color)
        {
            try
            {
                if (tmpTxtRge != null)
                {
                    if (tmpTxtRge.queryCommandSupported(name))
                    {
                        if (tmpTxtRge.queryCommandEnabled(name))
                        {
                            bool b = tmpTxtRge.execCommand(name, false, color);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unknown MSHTML Error.", ex);
            }
        }

        #endregion

        #region SafeExecOptional

        /// <summary>
        /// The false argument picks the bool overload, so the command runs with no value and
        /// without UI.
        /// </summary>
        private bool SafeExecOptional(string cmd)
        {
            return this.SafeExecOptional(cmd, false);
        }

        /// <summary>
        /// strict is passed as execCommand's showUI argument. Returns false for unsupported
        /// commands, otherwise execCommand's own result. A missing document causes a
        /// NullReferenceException, which is wrapped like any MSHTML error.
        /// </summary>
        private bool SafeExecOptional(string cmd, bool strict)
        {
            try
            {
                HTMLDocument doc = webBrowser.Document as HTMLDocument;

                if (!doc.queryCommandSupported(cmd))          // must test for support
                {
                    return false;
                }

                return doc.execCommand(cmd, strict, null);
            }
            catch (Exception ex)
            {
                throw new Exception("Unknown MSHTML Error.", ex);	// rethrow
            }
        }

        /// <summary>
        /// Same as the bool overload, except that val is passed as the command value and showUI is
        /// always false.
        /// </summary>
        private bool SafeExecOptional(string cmd, object val)
        {
            try
            {
                HTMLDocument doc = webBrowser.Document as HTMLDocument;

                if (!doc.queryCommandSupported(cmd))          // must test for support
                {
                    return false;
                }

                return doc.execCommand(cmd, false, val);
            }
            catch (Exception ex)
            {
                throw new Exception("Unknown MSHTML Error.", ex);	// rethrow
            }
        }
        #endregion
        #endregion

        #region IHostUiHandler Methods

        /// <summary>
        /// Returns S_FALSE, so the browser shows its own menu, only for a div whose class contains
        /// "contenteditable" (case-sensitive). Every other element gets S_OK, which means the host
        /// handled it, so no menu appears.
        /// </summary>
        int IHostUiHandler.ShowContextMenu(int dwID, NativeTypes.NativePoint ppt, object pcmdtReserved, object pdispReserved)
        {
            mshtml.IHTMLElement pElem = pdispReserved as mshtml.IHTMLElement;

            if (pElem != null)
            {
                if (string.Compare(pElem.tagName, "div", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                    !string.IsNullOrEmpty(pElem.className) &&
                    pElem.className.IndexOf("contenteditable") >= 0)
                {
                    return S_FALSE;
                }
            }

            return S_OK;
        }

        /// <summary>
        /// Returns success without writing to pInfo.
        /// </summary>
        int IHostUiHandler.GetHostInfo(NativeTypes.NativeHeader pInfo)
        {
            return S_OK;
        }

        /// <summary>
        /// This member and the ones below return E_NOTIMPL (and null out parameters), which leaves
        /// these requests to the browser's default behaviour.
        /// </summary>
        int IHostUiHandler.ShowUI(int dwID, OleInterfaces.IOleInPlaceActiveObject pActiveObject, NativeTypes.IItemEnumerator pCommandTarget, OleInterfaces.IOleInPlaceFrame pFrame, OleInterfaces.IOleInPlaceUIWindow pDoc)
        {
            return E_NOTIMPL;
        }

        int IHostUiHandler.HideUI()
        {
            return E_NOTIMPL;
        }

        int IHostUiHandler.UpdateUI()
        {
            return E_NOTIMPL;
        }

        int IHostUiHandler.EnableModeless(bool fEnable)
        {
            return E_NOTIMPL;
        }

        int IHostUiHandler.OnDocWindowActivate(bool fActivate)
        {
            return E_NOTIMPL;
        }

        int IHostUiHandler.OnFrameWindowActivate(bool fActivate)
        {
            return E_NOTIMPL;
        }

        int IHostUiHandler.ResizeBorder(NativeTypes.NativeRectangle prcBorder, OleInterfaces.IOleInPlaceUIWindow pUIWindow, bool fFrameWindow)
        {
            return E_NOTIMPL;
        }

        /// <summary>
        /// Returning S_OK swallows the key so the browser's own shortcuts never run; S_FALSE passes
        /// it on. Ctrl with F, L, N, O or P, plain F5 and the Alt key by itself are swallowed.
        /// </summary>
        int IHostUiHandler.TranslateAccelerator(ref MsHtmHstInterop.tagMSG lpmsg, ref Guid pguidCmdGroup, int nCmdID)
        {
            switch (lpmsg.message)
            {
                case WM_KEYDOWN:
                {
                    if ((ModifierKeys & Keys.Control) != 0)
                    { 
                        switch ((Keys)lpmsg.wParam)
                        {
                            // CTRL+f,  CTRL+l, CTRL+n, CTRL+o, CTRL+p
                            case Keys.F:
                            case Keys.L:
                            case Keys.N:
                            case Keys.O:
                            case Keys.P:
                                return S_OK;        // handled
                            default:
                                break;
                        }

                    }
                    // F5
                    else if (lpmsg.wParam == (int)Keys.F5)
                    {
                        return S_OK;
                    }
                    break;
                }
                case WM_SYSKEYDOWN:
                {
                    if ((ModifierKeys & Keys.Alt) != 0 && lpmsg.wParam == (int)Keys.Menu)
                    { 
                        return S_OK;
                    }
                    break;
                }
            }

            return S_FALSE;
        }

        int IHostUiHandler.GetOptionKeyPath(string[] pchKey, int dw)
        {
            return E_NOTIMPL;
        }

        int IHostUiHandler.GetDropTarget(OleInterfaces.IOleDropTarget pDropTarget, out OleInterfaces.IOleDropTarget ppDropTarget)
        {
            ppDropTarget = null;
            return E_NOTIMPL;
        }

        int IHostUiHandler.GetExternal(out object ppDispatch)
        {
            ppDispatch = null;
            return E_NOTIMPL;
        }

        int IHostUiHandler.TranslateUrl(int dwTranslate, string strURLIn, out string pstrURLOut)
        {
            pstrURLOut = null;
            return E_NOTIMPL;
        }

        int IHostUiHandler.FilterDataObject(System.Runtime.InteropServices.ComTypes.IDataObject pDO, out System.Runtime.InteropServices.ComTypes.IDataObject ppDORet)
        {
            ppDORet = null;
            return E_NOTIMPL;
        }
        #endregion

        #region class BrowserControl

        /// <summary>
        /// Browser control without the window border that also filters keys before the browser sees
        /// them; returning true from PreProcessMessage stops any further handling of the message.
        /// </summary>
        private class BrowserControl : AxWebBrowser
        {
            const int WS_BORDER = 0x00800000;

            /// <summary>
            /// The previous message seen; Ctrl+V is recognised only when the message just before
            /// V's key-down was the Ctrl key-down. It starts as a default Message with Msg 0.
            /// </summary>
            Message prePreProcessMessageMsg;

            public BrowserControl()
                : base()
            {
            }

            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    // XOR clears the bit only because the test confirmed it is set: a style of
                    // 0x56800000 becomes 0x56000000.
                    if ((cp.Style & WS_BORDER) == WS_BORDER)
                    {
                        cp.Style = cp.Style ^ WS_BORDER;
                    }
                    return cp;
                }
            }

            public override bool PreProcessMessage(ref Message msg)
            {
                if (prePreProcessMessageMsg.Msg == WM_KEYDOWN)
                { 
                    if(((Keys)prePreProcessMessageMsg.WParam) == Keys.ControlKey)
                    { 
                        if (msg.Msg == WM_KEYDOWN)
                        { 
                            if(((Keys)msg.WParam) == Keys.V)  // paste as plain text
                            {
                                // Writing the text back replaces the clipboard with plain text
                                // only, so the Paste below inserts no formatting. If the clipboard
                                // holds no text it is left unchanged and Paste still runs.
                                string text = Clipboard.GetText();
                                if (!string.IsNullOrEmpty(text))
                                    Clipboard.SetText(text);
                                bool success = (this.Document as mshtml.HTMLDocument).execCommand("Paste", false, null);
                                return true;    // stop further processing
                            }
                        }
                    }
                }

                if (msg.Msg == WM_KEYDOWN)
                {
                    if (((Keys)msg.WParam) == Keys.Tab)            //  { "Tab is reserved" 
                    {
                        if ((ModifierKeys & Keys.Control) != 0)
                        { 
                            // stop processing(ignore) this ctrl+tab, but allow docked tab-
                            //  form to handle it as an mdi active window change
                            return true;
                        }
                    }
                    else if (((Keys)msg.WParam) == Keys.Enter)     // Attempted Redock (Ctrl+Enter) of floating editor
                    {
                        if ((ModifierKeys & Keys.Control) != 0)
                        {
                            IEditorKeyHandler dockForm = Parent as IEditorKeyHandler;
                            if (dockForm != null)
                            {
                                // LButton (1), MButton (4) and Back (8) add up to 13, the value of
                                // Keys.Enter, so the parent receives Ctrl+Enter.
                                dockForm.ProcessAdvanceWindowKeyEvent(this, new KeyEventArgs(Keys.LButton | Keys.MButton | Keys.Back |
                                    Keys.Control));
                            }
                            // Returns true even when the parent does not implement
                            // IEditorKeyHandler, so Ctrl+Enter never reaches the browser.
                            return true; // message handled by the parent
                        }
                    }
                }
                else if (msg.Msg == WM_SYSKEYDOWN)
                {
                    if (((Keys)msg.WParam) == Keys.Enter)     // Alt+Enter is ignored
                    {
                        if ((ModifierKeys & Keys.Alt) != 0)
                        {
                            return true;
                        }
                    }
                }
                // track previous message
                prePreProcessMessageMsg = msg;

                return base.PreProcessMessage(ref msg);
            }
        }
        #endregion
    }
    #endregion
}
