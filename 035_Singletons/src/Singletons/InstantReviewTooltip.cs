/*
 * Shows one shared drop-down tooltip for the code-review rule violation under the mouse in a
 * Visual Studio text view, and carries out the actions chosen from it. Show stores the rule, view,
 * file and text span in fields that every later handler reads. It fills the hosted control from
 * the rule and opens near the cursor, and a 500 ms timer then hides it once the mouse leaves both
 * the tooltip and the span. Clicking a correction or help link hides the tooltip and starts a
 * short one-shot timer whose tick applies the correction inside an undo context or opens help. The
 * ignore link excludes the stored rule, and some failed corrections start a background re-review
 * of the file through RefreshContext.
 */
namespace Singletons
{
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.InstantReview;
    using TalreLio.CodeItRight.RulesEngine.Services;
    using TalreLio.CodeItRight.Sdk.Core.Collections;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.WinForms.Controls;
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// A drop-down that hosts one tooltip user control. Every caller shares the static instance, so
    /// the rule, view, file name and span fields always describe the violation that Show last
    /// accepted.
    /// </summary>
    internal sealed class InstantReviewTooltip : ToolStripDropDown
    {
        /// <summary>
        /// Index given to SetWindowLong in HookWindow so that the call swaps the window procedure
        /// of the given handle.
        /// </summary>
        private const int GWL_WNDPROC = -4;
        /// <summary>
        /// OnBrowserNavigating lets only this blank page load and cancels every other address.
        /// </summary>
        private const string AboutBlank = "about:blank";
        /// <summary>
        /// NavigateLink treats a URL as a help request when it starts with this prefix, compared
        /// ignoring case, and is longer than it. The text after the last slash is taken as the rule
        /// ID.
        /// </summary>
        private const string HelpUrlPrefix = "http://help.example/cir/help/";
        /// <summary>
        /// NavigateLink treats a URL that starts with this prefix as a correction request. The text
        /// after the last slash is parsed as the correction index.
        /// </summary>
        private const string CorrectUrlPrefix = "correct/";

        /// <summary>
        /// Created once when the class is first used. GetInstance hands out this object, so all the
        /// state below is shared by every caller.
        /// </summary>
        private static InstantReviewTooltip instance = new InstantReviewTooltip();

        /// <summary>
        /// Holds the previous window procedure returned by SetWindowLong in HookWindow.
        /// HookedWndProc forwards every message to it, so it must be set before any hooked message
        /// arrives.
        /// </summary>
        private IntPtr oldWndProc;
        /// <summary>
        /// Kept in a field so that the delegate passed to native code stays reachable by the
        /// garbage collector while the hook is installed.
        /// </summary>
        private WndProcDelegate wndProcDelegate;
        private InstantReviewToolTipUserControl toolTipControl;
        /// <summary>
        /// The view, file name and span are set by Show. The mouse checks, the ignore handler and
        /// the correction tick all read them later.
        /// </summary>
        private IVsTextView textView;
        private string fileName;
        private TextSpan textSpan;
        /// <summary>
        /// Ticks every 500 ms while the tooltip is open and hides it once the mouse leaves.
        /// OnClosed stops it, unhooks it, disposes it and clears the field.
        /// </summary>
        private Timer refreshTimer;
        /// <summary>
        /// One-shot timer started by NavigateLink. Its tick disposes the timer and then opens
        /// helpUrl.
        /// </summary>
        private Timer helpTimer;
        private string helpUrl;
        /// <summary>
        /// The rule shown last. The ignore and correction paths act on this object, not on any
        /// argument.
        /// </summary>
        private IRule rule;
        /// <summary>
        /// One-shot timer started by a correction click. OnCorrectTimerTick stops and disposes it
        /// before applying correctionIndex.
        /// </summary>
        private Timer correctTimer;
        /// <summary>
        /// Position in the rule's AutoCorrectionOptions chosen by the user. For example, 1 means
        /// the second option listed.
        /// </summary>
        private int correctionIndex;

        /// <summary>
        /// Two sequential int fields that match the native POINT layout, so ClientToScreen can fill
        /// it by reference. The implicit operators convert to and from System.Drawing.Point.
        /// </summary>
        public struct GridPoint
        {
            public int X;
            public int Y;
            public GridPoint(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            public static implicit operator Point(GridPoint pt)
            {
                return new Point(pt.X, pt.Y);
            }

            public static implicit operator GridPoint(Point pt)
            {
                return new GridPoint(pt.X, pt.Y);
            }
        }

        /// <summary>
        /// Carries the tooltip and the UI invoker to a delegate run asynchronously, so the file
        /// refresh itself runs back on the user interface thread.
        /// </summary>
        private sealed class RefreshContext
        {
            public UserInterfaceInvokerService uiInvoker;
            public InstantReviewTooltip owner;

            public void InvokeRefresh()
            {
                // Marshals RefreshFile onto the UI thread. UpdateViolationList runs this method
                // through an asynchronous delegate call.
                this.uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(this.RefreshFile));
            }

            /// <summary>
            /// Re-tracks the owner's file when the project service finds a project file by that
            /// name. It then queues the file and processes the queue so its violations are reviewed
            /// again. Any exception is logged rather than thrown to the invoker.
            /// </summary>
            private void RefreshFile()
            {
                try
                {
                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    ProjectFileCollection files = projectService.GetProjectFilesByFileName(this.owner.fileName);
                    // When the name maps to several project files, only the first is tracked. With
                    // no match, the file is still queued by name.
                    if ((files != null) && (files.Count > 0))
                    {
                        InstantReviewWorkersPool.GetInstance().TrackFile(files[0]);
                    }
                    InstantReviewWorkersPool.GetInstance().QueueFile(this.owner.fileName, false);
                    InstantReviewWorkersPool.GetInstance().ProcessQueue();
                }
                catch (Exception exc)
                {
                    UnhandledExceptionManager.LogExceptionHandler(exc);
                }
            }
        }

        /// <summary>
        /// Signature of a native window procedure. It is used for the hook in HookWindow and for
        /// the SetWindowLong overload that takes a delegate.
        /// </summary>
        private delegate int WndProcDelegate(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Builds the hosted control at 480 by 207 pixels and wires its correct, ignore and help
        /// link events. It wraps the control in a fixed-size host item, subscribes to theme changes
        /// and then applies the current theme.
        /// </summary>
        public InstantReviewTooltip()
        {
            this.oldWndProc = IntPtr.Zero;
            this.toolTipControl = new InstantReviewToolTipUserControl();
            this.toolTipControl.Location = new Point(0, 0);
            this.toolTipControl.Size = new Size(480, 207);
            this.toolTipControl.CorrectLinkClicked += new InstantReviewToolTipUserControl.CorrectLinkInvoker(this.OnCorrectLinkClicked);
            this.toolTipControl.IgnoreLinkClicked += new EventHandler(this.OnIgnoreLinkClicked);
            this.toolTipControl.HelpLinkClicked += new InstantReviewToolTipUserControl.HelpLinkInvoker(this.OnHelpLinkClicked);
            new ResourceManager(typeof(InstantReviewTooltip));
            // AutoClose lets the drop-down close itself when the user clicks elsewhere, in
            // addition to the mouse polling in OnTimerTick.
            this.AutoClose = true;
            this.DropShadowEnabled = false;
            this.Margin = new Padding(0, 0, 0, 0);
            // One pixel of padding on each side lets the drop-down's back color show as a frame
            // around the hosted control.
            this.Padding = new Padding(1, 1, 1, 1);
            this.BackColor = Color.FromArgb(0xde, 0xe1, 0xe7);
            ToolStripControlHost item = new ToolStripControlHost(this.toolTipControl);
            item.Margin = new Padding(0, 0, 0, 1);
            item.Padding = new Padding(0, 0, 0, 0);
            item.BackColor = Color.FromArgb(0xde, 0xe1, 0xe7);
            // AutoSize is turned off, so the host keeps exactly the control's size rather than
            // measuring it.
            item.Size = this.toolTipControl.Size;
            item.AutoSize = false;
            base.Items.Add(item);
            // The theme service may be absent, and the tooltip then keeps the theme applied below.
            // Dispose removes the same handler.
            IThemeService2 service = (IThemeService2) ServiceManager.Services.GetService(typeof(IThemeService2));
            if (service != null)
            {
                service.ThemeChanged += new EventHandler(this.OnThemeChanged);
            }
            this.ApplyTheme();
        }

        /// <summary>
        /// Returns the shared tooltip built by the static field initializer.
        /// </summary>
        public static InstantReviewTooltip GetInstance()
        {
            return instance;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // Adds two extended window style bits to those of the base drop-down, each time
                // the window handle is created.
                CreateParams cp = base.CreateParams;
                cp.ExStyle = cp.ExStyle | 0x08000000;
                cp.ExStyle = cp.ExStyle | 0x80;
                return cp;
            }
        }

        /// <summary>
        /// After base scaling, scales the hosted controls of items that sit in the overflow. Other
        /// items get no extra scaling here.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            foreach (object obj2 in this.Items)
            {
                if (obj2 as ToolStripControlHost != null)
                {
                    if (((ToolStripControlHost) obj2).Placement == ToolStripItemPlacement.Overflow)
                    {
                        ((ToolStripControlHost) obj2).Control.Scale(factor);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the theme service only on explicit disposal, so that the service's
        /// event no longer references this tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                IThemeService2 service = (IThemeService2) ServiceManager.Services.GetService(typeof(IThemeService2));
                if (service != null)
                {
                    // Removing a newly created delegate works because delegates compare equal by
                    // target and method.
                    service.ThemeChanged -= new EventHandler(this.OnThemeChanged);
                }
            }
        }

        /// <summary>
        /// Sends the control's help link through the same routing as browser navigation and
        /// hyperlink clicks.
        /// </summary>
        private void OnHelpLinkClicked(string link)
        {
            this.NavigateLink(link);
        }

        /// <summary>
        /// Adds the violation to the excluded list, optionally with a note.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnIgnoreLinkClicked(object sender, EventArgs e)
        {
            // Hides the tooltip and lets pending UI messages run before any dialog or service
            // call, so the drop-down is off screen first.
            this.Hide();
            Application.DoEvents();
            CodeReviewService reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
            if (reviewService != null)
            {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // When this setting is on, the user must enter a note. Cancelling the dialog
                // abandons the exclusion and nothing is changed.
                bool requireExcludeComments = propertyService.GetProperty<bool>("RequireExcludeComments", false);

                if (requireExcludeComments)
                {
                    AddExcludeNoteForm excludeNoteDialog = new AddExcludeNoteForm();
                    try
                    {
                        // The dialog is parented to a wrapper that receives the host application's
                        // object when the add-in service is available.
                        var win32Wrapper = new WinWrapper();
                        AmbienceAddInService addInLookup = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                        if (addInLookup != null)
                        {
                            win32Wrapper.applicationObject = addInLookup.ApplicationObject;
                        }

                        if (excludeNoteDialog.ShowDialog(win32Wrapper) == DialogResult.OK)
                        {
                            string noteText = excludeNoteDialog.NoteText;

                            this.rule.ExclusionNote = new Note(noteText);
                        }
                        else
                        {
                            return; // user cancelled 
                        }
                    }
                    finally
                    {
                        // The dialog is disposed whether the note was accepted, the user cancelled
                        // or an exception was thrown.
                        if (excludeNoteDialog != null) excludeNoteDialog.Dispose();
                    }
                }
                else
                {
                    // Without required comments, the rule still gets a note, just an empty one.
                    this.rule.ExclusionNote = new Note(string.Empty);
                }

                // ExcludeRules takes a collection, so the single stored rule is wrapped in one.
                RulesCollection rules = new RulesCollection();
                rules.Add(this.rule);
                reviewService.ExcludeRules(rules);
                Application.DoEvents();

                DocumentMarkerService markerService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));

                if (markerService != null)
                {
                    IVsTextLines pBuffer = null;
                    int hr = this.textView.GetBuffer(out pBuffer);
                    // Reapplies the markers for the rule's file over the stored span. The severity
                    // is passed shifted by two, so a severity whose integer value is 1 is passed
                    // as 3.
                    markerService.ReapplyMarkers(this.rule.GetFullFileName(), pBuffer, (int) this.rule.Severity + 2, this.textSpan);
                    Application.DoEvents();
                }

                // If no excluded list is loaded yet, it is read from the exclude file that the
                // review service names.
                if (reviewService.GetExcludedViolations() == null)
                {
                    ExcludeLoader excludeLoader = (ExcludeLoader)ServiceManager.Services.GetService(typeof(ExcludeLoader));
                    excludeLoader.LoadExcludes(reviewService.GetExcludeFileName());
                }

                // The confirmation is on by default. When the message box returns with showMessage
                // cleared, the setting is stored as false and later exclusions skip the message.
                bool showConfirmationWarning = propertyService.GetProperty<bool>("ShowExcludeViolationConfirmationWarning", true);

                if (showConfirmationWarning)
                {
                    MessageService messageBox = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                    bool showMessage = true;
                    DialogResult result = messageBox.ShowCustomMessageBox("The violation was added to the Excluded list.\nYou can undo this in Show Violations Report -> Excluded -> Excluded Violations.", System.Windows.Forms.MessageBoxIcon.Information, 45, ref showMessage, System.Windows.Forms.MessageBoxButtons.OK);

                    if (!showMessage)
                    {
                        propertyService.SetProperty("ShowExcludeViolationConfirmationWarning", false.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Routes the clicked link's address through NavigateLink, the same as help links and
        /// browser navigation.
        /// </summary>
        private void OnHyperlinkClicked(object sender, HyperlinkClickEventArgs e)
        {
            string url = e.HRef;
            this.NavigateLink(url);
        }

        /// <summary>
        /// Lets only the blank page load, compared ignoring case. Every other non-null address is
        /// cancelled and handed to NavigateLink, so the embedded browser does not move off the
        /// blank page itself. A null URL is neither cancelled nor routed.
        /// </summary>
        private void OnBrowserNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            Uri url = e.Url;

            if (url != null)
            {
                string uri = url.ToString();
                if (uri != null)
                {
                    if (uri.Length > 0)
                    {
                        // The length check is a cheap filter before the case-insensitive compare.
                        if ((uri.Length == AboutBlank.Length) && (string.Compare(uri, AboutBlank, true, CultureInfo.CurrentCulture) == 0))
                        {
                            return;
                        }
                    }
                }

                e.Cancel = true;
                this.NavigateLink(uri);
            }
        }

        /// <summary>
        /// Stops and disposes the refresh timer whenever the drop-down closes, whatever closed it,
        /// so no tick runs against a hidden tooltip. Clearing the field makes a later close do
        /// nothing here.
        /// </summary>
        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            base.OnClosed(e);
            if (this.refreshTimer != null)
            {
                this.refreshTimer.Stop();
                this.refreshTimer.Tick -= new EventHandler(this.OnTimerTick);
                this.refreshTimer.Dispose();
                this.refreshTimer = null;
            }
        }

        /// <summary>
        /// Shows the tooltip for a violation at the mouse, unless the same rule, view and span are
        /// already visible. Unless IsXmlDoc is set, a cursor outside the span leaves the old state
        /// and nothing opens. Otherwise it starts the hide timer, fills the control from the rule
        /// and opens near the cursor. A blank description hides the tooltip instead, and any
        /// exception is logged, not thrown.
        /// </summary>
        public void Show(IRule rule, string FileName, IVsTextView textView, TextSpan TextSpan, bool IsXmlDoc)
        {
            try
            {
                // Repeated hover events for the same visible violation return here, so the control
                // is not rebuilt and no second timer starts.
                if (this.Visible && (rule == this.rule) && (textView == this.textView) && TextSpan.Equals(this.textSpan))
                {
                    return;
                }

                // This block reads the rule stored from the previous call, before the fields are
                // replaced. For a spelling rule with at most three correction options, it calls
                // the rule's public GenerateSuggestions method by reflection and discards the
                // result.
                if (this.rule != null && string.Compare(this.rule.Category, "Spelling") == 0)
                {
                    string[] autoCorrections = this.rule.AutoCorrectionOptions;
                    if ((autoCorrections != null) && (autoCorrections.Length <= 3))
                    {
                        Type ruleType = this.rule.GetType();
                        if (ruleType != null)
                        {
                            object ruleObject = ruleType.InvokeMember("GenerateSuggestions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, this.rule, null);
                        }
                    }
                }

                // The fields are updated before the mouse check. An early return puts back the
                // previous rule, view, file and span.
                IRule previousRule = this.rule;
                IVsTextView previousView = this.textView;
                string previousFileName = this.fileName;
                TextSpan previousSpan = this.textSpan;
                this.rule = rule;
                this.textView = textView;
                this.fileName = FileName;
                this.textSpan = TextSpan;

                // IsXmlDoc skips this mouse test, so such calls get past this check even when the
                // cursor is off the span.
                if (!IsXmlDoc && !this.IsMouseOverSpan())
                {
                    this.rule = previousRule;
                    this.textView = previousView;
                    this.fileName = previousFileName;
                    this.textSpan = previousSpan;
                    return;
                }
                // Each accepted call creates a refresh timer that ticks every 500 ms through
                // OnTimerTick.
                this.refreshTimer = new Timer();
                this.refreshTimer.Interval = 500;
                this.refreshTimer.Tick += new EventHandler(this.OnTimerTick);
                this.refreshTimer.Enabled = true;

                string[] autoCorrectionOptions = null;
                // Reading the options may throw. A failure is swallowed and treated as no options,
                // so the tooltip still shows.
                try
                {
                    if (rule != null)
                    {
                        autoCorrectionOptions = rule.AutoCorrectionOptions;
                    }
                }
                catch (Exception)
                {

                }
                StringBuilder corrections = new StringBuilder();
                if (autoCorrectionOptions != null)
                {
                    int l = autoCorrectionOptions.Length;
                    for (int i = 0; i < l; ++i)
                    {
                        string option = autoCorrectionOptions[i];
                        // Each option becomes a link whose address ends in its index. For example,
                        // the third option links to correct/2 after the exec prefix.
                        corrections.Append("<a href=\"exec::correct/" + i.ToString() + "\">" + option + "</a><br/><br/>");
                    }
                }

                // A null description skips filling the control, so it keeps its previous contents.
                // A description of only whitespace hides the tooltip and returns.
                if ((rule != null) && (rule.ViolationDescription != null))
                {
                    if (rule.ViolationDescription.Trim().Length == 0)
                    {
                        this.Hide();
                        return;
                    }
                    else
                    {
                        // Removes paragraph tags in all-lower or all-upper case from the
                        // description before it is shown.
                        string msg = rule.ViolationDescription.Replace("<p>", "");
                        msg = msg.Replace("</p>", "");
                        msg = msg.Replace("<P>", "");
                        msg = msg.Replace("</P>", "");

                        string clobInformation = corrections.ToString().Replace("<br/><br/>", "<br>");
                        clobInformation = clobInformation.Replace("<br/>", "<br>");

                        this.toolTipControl.Header = rule.Title;

                        // The rule ID is the last segment of the help link.
                        this.toolTipControl.HelpLink = "exec::http://help.example/cir/help/" + rule.ID;
                        this.toolTipControl.Description = msg;
                        this.toolTipControl.SetCorrectOptions(autoCorrectionOptions);
                        // Initialize is called after the header, help link, description and
                        // options are assigned, and before the severity label is set.
                        this.toolTipControl.Initialize();
                        // The severity label shows the Text of the attribute found for the
                        // severity's enum name. If none is found, the label text stays as it was.
                        ElementAttribute attributeElement = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), rule.Severity.ToString());
                        if (attributeElement != null)
                        {
                            this.toolTipControl.SeverityLabelText = attributeElement.Text;
                        }

                        // The label colors come from the marker service for the rule's severity.
                        // Without the service, the colors are left unchanged.
                        DocumentMarkerService markerService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
                        if (markerService != null)
                        {
                            this.toolTipControl.SeverityLabelForeColor = markerService.GetSeverityForeground(rule.Severity);
                            this.toolTipControl.SeverityLabelBackColor = markerService.GetSeverityBackground(rule.Severity);
                        }
                    }
                }

                // Anchors the drop-down to a new 100 by 20 control placed 10 pixels left of and 20
                // pixels above the cursor, and opens at that anchor's origin. For example, a
                // cursor at (500, 300) puts the anchor at (490, 280).
                Point mousePosition = Control.MousePosition;
                Point position = new Point(0, 0);
                Control anchor = new Control();
                anchor.Location = new Point(mousePosition.X - 10, mousePosition.Y - 20);
                anchor.Size = new Size(100, 20);
                base.Show(anchor, position);
            }
            catch (Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler("InstantReviewTooltip->Show: ", exc);
            }
        }

        /// <summary>
        /// Hides the tooltip and lets it repaint away. It then defers the correction 50 ms through
        /// a one-shot timer, so the editor work runs after this click handler has returned.
        /// </summary>
        private void OnCorrectLinkClicked(int index)
        {
            this.Hide();
            Application.DoEvents();
            this.correctionIndex = index;
            this.correctTimer = new Timer();
            this.correctTimer.Interval = 50;
            this.correctTimer.Tick += new EventHandler(this.OnCorrectTimerTick);
            this.correctTimer.Enabled = true;
        }

        /// <summary>
        /// Hides the visible tooltip once IsMouseInside reports the cursor over neither the tooltip
        /// nor the violation span. If that check throws, the tooltip is hidden too. Ticks while the
        /// tooltip is hidden do nothing.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (this.Visible)
                {
                    bool flag = this.IsMouseInside(this.Bounds);
                    if (!flag)
                    {
                        this.Hide();
                    }
                }
            }
            catch (Exception)
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Runs once: it stops and disposes its own timer, then opens the help URL that
        /// NavigateLink stored. Failures are swallowed.
        /// </summary>
        private void OnHelpTimerTick(object sender, EventArgs e)
        {
            try
            {
                this.helpTimer.Stop();
                this.helpTimer.Dispose();
                this.helpTimer = null;
                this.ShowHelp(this.helpUrl);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the stored correction choice to the stored rule. Only an active rule with at
        /// least one option is corrected: the file is parsed, the rule deserialized and its element
        /// checked, then Correct runs in an undo context. Success closes the context, updates
        /// statistics and re-tracks the file. Failure aborts it, records the failure and re-queues
        /// the violation's region. Any exception reaching the outermost handler is swallowed.
        /// </summary>
        private void OnCorrectTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first because the Application.DoEvents calls below could
                // otherwise let it tick again in the middle of a correction.
                this.correctTimer.Stop();
                this.correctTimer.Dispose();
                this.correctTimer = null;

                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                IHandledExceptionService service2 = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                int autoCorrectionIndex = this.correctionIndex;
                OutputViewService outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));

                string methodArgsMessageText = string.Empty;

                string[] arrayOfAutoCorrections = null;
                service2.LogHandler("CorrectTimer_Tick: Status: " + Enum.GetName(typeof(ActiveStatus), this.rule.Status) + ", autoCorrectionOptions.Length: " + ((arrayOfAutoCorrections == null) ? "null" : arrayOfAutoCorrections.Length.ToString()));
                if (this.rule != null)
                {
                    if (this.rule.Status == ActiveStatus.Active)
                    {
                        arrayOfAutoCorrections = this.rule.AutoCorrectionOptions;
                        if ((arrayOfAutoCorrections != null) && (arrayOfAutoCorrections.Length > 0))
                        {
                            // The index chosen in the tooltip is stored on the rule and read back
                            // as the argument to Correct.
                            this.rule.SelectedCorrectionIndex = autoCorrectionIndex;
                            service2.LogHandler("CorrectTimer_Tick: can correct violation ");
                            IProjectFileInfo fileInfo;
                            IRegionInfo regionInfo;
                            // The location is resolved first so the parser gets the project name
                            // and full path. With no file or project, the parse is skipped.
                            this.rule.ResolveElementLocation(out fileInfo, out regionInfo);
                            if ((fileInfo != null) && (fileInfo.Project != null))
                            {
                                IParseInformation parseInformation = parserService.ParseFile(fileInfo.Project.Name, fileInfo.FullName);
                            }
                            IUndoContextService undoService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
                            // Output stays frozen until the finally block below, which also runs
                            // on the early return for an invalid element.
                            outputService.FreezeOutput = true;
                            try
                            {
                                this.rule.Deserialize();
                                // An element that is no longer valid sends a failure message to
                                // the task list and output. It also starts a background refresh of
                                // the file and shows an error notification. The method then
                                // returns without opening an undo context.
                                if (this.rule.Element != null)
                                {
                                    if (!this.rule.Element.IsValid())
                                    {
                                        service2.LogHandler("CorrectTimer_Tick: can element is NOT valid");
                                        string text = "Correction failed: Code element context has changed, please try the correction again – we are refreshing the code issue information for this file.";
                                        string message = string.Format(CultureInfo.CurrentCulture, "Correction failed for rule ‘{0}’: Code element context has changed, please try the correction again.\n\n", new object[] { this.rule.Title });
                                        outputService.AddRowToTaskList("User", "User", message, EnvDTE.vsTaskPriority.vsTaskPriorityHigh, EnvDTE.vsTaskIcon.vsTaskIconCompile, string.Empty, 0);
                                        outputService.AddRow(message);
                                        this.UpdateViolationList();
                                        MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                                        messageService.ShowGrowlError(text);
                                        return;
                                    }
                                }
                                service2.LogHandler("CorrectTimer_Tick: can element is valid");
                                try
                                {
                                    // All edits from here to Correct are grouped under one undo
                                    // context named after the rule. Each failure path below aborts
                                    // it.
                                    undoService.OpenUndoContext("CodeIt.Right correct for rule: " + this.rule.Name, true);
                                    DocumentMarkerService markerService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
                                    if (markerService != null)
                                    {
                                        IVsTextLines textLines = null;
                                        int num3 = this.textView.GetBuffer(out textLines);
                                        markerService.ReapplyMarkers(this.rule.GetFullFileName(), textLines, (int) this.rule.Severity + 2, this.textSpan);
                                        Application.DoEvents();
                                    }
                                    // Naming regions are fetched before Correct changes the code.
                                    // They are queued for review only after a successful
                                    // correction.
                                    RegionCollection childRegions = InstantReviewWorkersPool.GetInstance().GetNamingRegions(this.rule);
                                    bool valid = false;
                                    try
                                    {
                                        service2.LogHandler("CorrectTimer_Tick: before violation correct");
                                        valid = this.rule.Correct(this.rule.SelectedCorrectionIndex);
                                        service2.LogHandler("CorrectTimer_Tick: after violation correct: " + valid.ToString());
                                        if (valid)
                                        {
                                            if (childRegions != null && fileInfo != null)
                                            {
                                                InstantReviewWorkersPool.GetInstance().QueueRegion(fileInfo.FullName, childRegions);
                                            }
                                            MarkerAdornmentManager.Instance().OnStateChanged();
                                        }
                                    }
                                    catch (CirCorrectException exception)
                                    {
                                        // A correction error aborts the undo context, goes to the
                                        // task list and output, and is shown as a notification.
                                        // The exact message about the element context changing
                                        // also starts a file refresh.
                                        valid = false;
                                        methodArgsMessageText = exception.Message;
                                        string messageBoxText = "Correction failed: " + methodArgsMessageText;
                                        string message = string.Format(CultureInfo.CurrentCulture, "Correction failed for rule ‘{0}’: " + methodArgsMessageText, new object[] { this.rule.Title });
                                        service2.LogHandler("CorrectTimer_Tick: after violation correct error: " + message);
                                        undoService.AbortUndoContext();
                                        outputService.AddRowToTaskList("User", "User", message, EnvDTE.vsTaskPriority.vsTaskPriorityHigh, EnvDTE.vsTaskIcon.vsTaskIconCompile, string.Empty, 0);
                                        outputService.AddRow(message);
                                        if (string.Equals(methodArgsMessageText, "Code element context has changed"))
                                        {
                                            methodArgsMessageText = "Correction failed: Code element context has changed, please try the correction again –" +
                                                                    " we are refreshing the code issue information for this file.";
                                            this.UpdateViolationList();
                                            MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                                            messageService.ShowGrowlError(methodArgsMessageText);
                                        }
                                        else
                                        {
                                            MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                                            messageService.ShowGrowlError(messageBoxText);
                                        }
                                    }
                                    catch (SaveCanceledException exception)
                                    {
                                        // A cancelled save offers the checkout-failed dialog.
                                        // Answering Yes opens the matching topic in the installed
                                        // help file.
                                        valid = false;
                                        methodArgsMessageText = exception.Message;
                                        
                                        service2.LogHandler("CorrectTimer_Tick: after violation correct error: " + methodArgsMessageText);

                                        var messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));

                                        var alertResult = messageService.ShowCheckoutFailedMessageBox(exception.Message);

                                        if (alertResult == DialogResult.Yes)
                                        {
                                            ResourceService resourceService = (ResourceService)ServiceManager.Services.GetService(typeof(ResourceService));

                                            resourceService.Resource().ShowHelp(string.Format("mk:@MSITStore:{0}Help\\CodeIt.Right.chm::/Html/CheckoutFailed.htm", FileUtilityService.InstalledAppPath));
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        // Other exceptions from Correct only record the message.
                                        // valid stays false, so the failure branch below aborts
                                        // the context and re-queues the region.
                                        valid = false;
                                        methodArgsMessageText = exception.Message;
                                        service2.LogHandler("CorrectTimer_Tick: after violation correct error: " + methodArgsMessageText);
                                    }
                                    // The correction-error path has already aborted the context
                                    // and skips both branches below. A cancelled save or any other
                                    // exception leaves the context open, so it reaches the failure
                                    // branch.
                                    if (!undoService.IsAborted)
                                    {
                                        IProject project = RulesCommand.GetRuleProject(this.rule);
                                        // When the rule has no project or solution, a single space
                                        // is passed as the solution name.
                                        string solutionName = ((project == null) || (project.Solution == null)) ? " " : project.Solution.Name;
                                        if (valid)
                                        {
                                            try
                                            {
                                                // Errors while adding the rule as a command filter
                                                // on the file's adornment are ignored, so the undo
                                                // context still closes.
                                                if (MarkerAdornmentManager.Instance().get_Adornments().ContainsKey(this.fileName))
                                                {
                                                    MarkerFileAdornment adornment = MarkerAdornmentManager.Instance().get_Adornments()[this.fileName];
                                                    adornment.AddCommandFilter(this.rule);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }

                                            // The undo context is closed only after a successful
                                            // correction. The failure branch aborts it instead.
                                            undoService.CloseUndoContext();
                                            if (markerService != null)
                                            {
                                                markerService.SubscribeDocuments();
                                            }
                                            IStatisticsService statisticsService = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
                                            // Success passes the counters 0, 1, 0 and failure
                                            // passes 0, 0, 1.
                                            statisticsService.UpdateRuleStatistics(this.rule.ID, 0, 1, 0, solutionName);
                                            parserService.DisposeClassBaseClasses();
                                            if (fileInfo != null && project != null)
                                            {
                                                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                                                IProjectFile file = projectService.GetProjectFileByFileName(project.Name, fileInfo.FullName);
                                                if (file != null)
                                                {
                                                    InstantReviewWorkersPool.GetInstance().TrackFile(file);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // An empty failure message becomes the generic text
                                            // shown here.
                                            methodArgsMessageText = (methodArgsMessageText.Length == 0) ? "Operation failed" : methodArgsMessageText;
                                            undoService.AbortUndoContext();
                                            IStatisticsService statisticsService = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
                                            statisticsService.UpdateRuleStatistics(this.rule.ID, 0, 0, 1, solutionName);
                                            // A region is rebuilt from the resolved location and
                                            // queued on its own, so only that span of the file is
                                            // reviewed again. Without region info, nothing is
                                            // queued.
                                            if (regionInfo != null)
                                            {
                                                RegionCollection regionCollection = new RegionCollection(1);
                                                regionCollection.Add(parserService.CreateRegion(regionInfo.StartLine, regionInfo.StartColumn, regionInfo.StartOffset, regionInfo.EndLine, regionInfo.EndColumn, regionInfo.EndOffset));
                                                if (fileInfo != null && project != null)
                                                {
                                                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                                                    IProjectFile file = projectService.GetProjectFileByFileName(project.Name, fileInfo.FullName);
                                                    if (file != null)
                                                    {
                                                        InstantReviewWorkersPool.GetInstance().TrackFile(file);
                                                    }
                                                }
                                                InstantReviewWorkersPool.GetInstance().QueueRegion(fileInfo.FullName, regionCollection);
                                                InstantReviewWorkersPool.GetInstance().ProcessQueue();
                                            }
                                        }
                                    }
                                    else if (methodArgsMessageText == null || methodArgsMessageText.Length == 0)
                                    {
                                        // When the context was already aborted and no message was
                                        // recorded, a default message is filled in.
                                        methodArgsMessageText = "Undo context was aborted";
                                    }
                                }
                                catch (ArgumentOutOfRangeException exception)
                                {
                                    // Writes the rule's file and the message, with line breaks
                                    // turned into commas, to the output, then aborts the undo
                                    // context.
                                    methodArgsMessageText = exception.Message;
                                    string errorMessage = exception.Message.Replace(Environment.NewLine, ", ");
                                    outputService.AddRow(string.Format(CultureInfo.CurrentCulture, "\n  error: {0} : {1}", new object[] { (this.rule.File == null) ? string.Empty : this.rule.File, errorMessage }));
                                    undoService.AbortUndoContext();
                                }
                                catch (NotImplementedException exception)
                                {
                                    // A correction that is not implemented shows a short
                                    // exclamation and aborts the undo context.
                                    methodArgsMessageText = exception.Message;
                                    IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                                    if (messageService != null)
                                    {
                                        messageService.ShowExclamation("To be added.", TalreLio.Core.Constants.ApplicationShortName);
                                    }
                                    undoService.AbortUndoContext();
                                }
                                catch (OutOfMemoryException)
                                {
                                    // Rethrown past the handlers here. The finally block still
                                    // unfreezes output and cleans up the rule, and the outermost
                                    // catch then ends it.
                                    throw;
                                }
                                catch (Exception exception)
                                {
                                    // Any other failure goes to the handled-exception service, and
                                    // the undo context is aborted.
                                    methodArgsMessageText = exception.Message;
                                    service2.HandledExceptionHandler(exception);
                                    undoService.AbortUndoContext();
                                }
                                // Every correction attempt returns here, so the log line below is
                                // written only for an inactive rule or one without options.
                                return;
                            }
                            finally
                            {
                                // Runs on every exit from the attempt, including the early return
                                // for an invalid element.
                                outputService.FreezeOutput = false;
                                this.rule.Cleanup();
                            }
                        }
                    }
                }
                service2.LogHandler("CorrectTimer_Tick: can NOT correct violation ");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts a refresh of the stored file without blocking. InvokeRefresh runs through an
        /// asynchronous delegate call and then marshals the actual refresh onto the UI thread. With
        /// no file name, nothing happens.
        /// </summary>
        private void UpdateViolationList()
        {
            if (this.fileName != null)
            {
                RefreshContext context = new RefreshContext();
                context.owner = this;
                context.uiInvoker = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                VoidCallback action = new VoidCallback(context.InvokeRefresh);
                IAsyncResult result = action.BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Returns true when the cursor is inside the tooltip's own client area or over the
        /// violation span. The span test converts three text positions from the view window to
        /// screen points: the span start, the span end and the start of the next line. The vertical
        /// limit is the start of the next line.
        /// </summary>
        private bool IsMouseInside(Rectangle rect)
        {
            Point mousePosition = this.PointToClient(Control.MousePosition);
            int x = mousePosition.X;
            int y = mousePosition.Y;
            // Width and height are inclusive. For example, with a width of 482, a client x of 482
            // counts as inside but 483 does not.
            if (((x >= 0) && (x <= rect.Width)) && ((y >= 0) && (y <= rect.Height)))
            {
                return true;
            }
            IVsTextView view = this.textView;
            if (view != null)
            {
                POINT[] pointArray = new POINT[1];
                int num5 = view.GetPointOfLineColumn(this.textSpan.iStartLine, this.textSpan.iStartIndex, pointArray);
                GridPoint point = new GridPoint(pointArray[0].x, pointArray[0].y);
                bool flag = ClientToScreen(view.GetWindowHandle(), ref point);
                POINT[] pointArray2 = new POINT[1];
                int num3 = view.GetPointOfLineColumn(this.textSpan.iEndLine, this.textSpan.iEndIndex, pointArray2);
                GridPoint pt = new GridPoint(pointArray2[0].x, pointArray2[0].y);
                bool flag2 = ClientToScreen(view.GetWindowHandle(), ref pt);
                POINT[] pointArray3 = new POINT[1];
                int num4 = view.GetPointOfLineColumn(this.textSpan.iEndLine + 1, 0, pointArray3);
                GridPoint pt2 = new GridPoint(pointArray3[0].x, pointArray3[0].y);
                bool flag3 = ClientToScreen(view.GetWindowHandle(), ref pt2);
                // The client point is converted back to screen coordinates so it can be compared
                // with the span points.
                Point location = this.PointToScreen(new Point(x, y));
                int num6 = location.X;
                int num7 = location.Y;
                // Horizontally, the box runs from the start column's point to the end column's
                // point. On a span covering several lines, a cursor left of the start point is
                // outside even on a later line.
                if (((((num6 >= point.X) && (num7 >= point.Y)) && (num6 <= pt.X)) && ((num7 <= pt2.Y))))
                {
                    return true;
                }
                // This mixes coordinate systems: x and y are tooltip client coordinates, while the
                // other two values are screen coordinates. A cursor above the tooltip that is
                // below the span start and left of the span end also counts.
                if ((((y < 0) && (num7 >= point.Y)) && ((x >= 0) && (num6 <= pt.X))))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the same span box test as IsMouseInside, without the tooltip-area and above-tooltip
        /// cases. Show calls it after storing the new view and span, because it reads those fields.
        /// Without a text view, it returns false.
        /// </summary>
        private bool IsMouseOverSpan()
        {
            Point mousePosition = this.PointToClient(Control.MousePosition);
            int x = mousePosition.X;
            int y = mousePosition.Y;
            IVsTextView view = this.textView;
            if (view != null)
            {
                POINT[] pointArray = new POINT[1];
                int num5 = view.GetPointOfLineColumn(this.textSpan.iStartLine, this.textSpan.iStartIndex, pointArray);
                GridPoint point = new GridPoint(pointArray[0].x, pointArray[0].y);
                bool flag = ClientToScreen(view.GetWindowHandle(), ref point);
                POINT[] pointArray2 = new POINT[1];
                int num3 = view.GetPointOfLineColumn(this.textSpan.iEndLine, this.textSpan.iEndIndex, pointArray2);
                GridPoint pt = new GridPoint(pointArray2[0].x, pointArray2[0].y);
                bool flag2 = ClientToScreen(view.GetWindowHandle(), ref pt);
                POINT[] pointArray3 = new POINT[1];
                int num4 = view.GetPointOfLineColumn(this.textSpan.iEndLine + 1, 0, pointArray3);
                GridPoint pt2 = new GridPoint(pointArray3[0].x, pointArray3[0].y);
                bool flag3 = ClientToScreen(view.GetWindowHandle(), ref pt2);
                Point location = this.PointToScreen(new Point(x, y));
                int num6 = location.X;
                int num7 = location.Y;
                if (((((num6 >= point.X) && (num7 >= point.Y)) && (num6 <= pt.X)) && ((num7 <= pt2.Y))))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the window procedure of the given handle with HookedWndProc and keeps the old
        /// one for forwarding.
        /// </summary>
        private void HookWindow(IntPtr control)
        {
            this.wndProcDelegate = new WndProcDelegate(this.HookedWndProc);
            this.oldWndProc = InstantReviewTooltip.SetWindowLong(control, GWL_WNDPROC, this.wndProcDelegate);
        }

        /// <summary>
        /// Passes every message unchanged to the saved procedure, so the hooked window behaves as
        /// before.
        /// </summary>
        private int HookedWndProc(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            return InstantReviewTooltip.CallWindowProc(this.oldWndProc, hWnd, Msg, wParam, lParam);
        }

        /// <summary>
        /// Two SetWindowLong overloads share one entry point: one installs a managed delegate, the
        /// other takes a raw procedure pointer.
        /// </summary>
        [DllImport("user32", EntryPoint="SetWindowLong")]
        private static extern IntPtr SetWindowLong(IntPtr p0, int p1, InstantReviewTooltip.WndProcDelegate p2);
        [DllImport("user32", EntryPoint="SetWindowLong")]
        private static extern IntPtr SetWindowLong(IntPtr p0, int p1, IntPtr p2);
        [DllImport("user32", EntryPoint="CallWindowProc")]
        private static extern int CallWindowProc(IntPtr p0, IntPtr p1, int p2, int p3, int p4);
        /// <summary>
        /// Converts a point in place from a window's client coordinates to screen coordinates,
        /// writing into the GridPoint fields.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="ClientToScreen")]
        private static extern bool ClientToScreen(IntPtr p0, ref InstantReviewTooltip.GridPoint p1);
        [DllImport("user32.dll", EntryPoint="ScreenToClient")]
        private static extern bool ScreenToClient(IntPtr p0, ref InstantReviewTooltip.GridPoint p1);

        /// <summary>
        /// For the listed host version strings, opens the installed compiled help file. It uses the
        /// topic after the URL's double colon when ManagedResource.TryGetInstanceId accepts the
        /// URL, and the rules page otherwise. For any other version, it shows the URL in the host
        /// tool window found by its GUID, if that window's object is a web browser.
        /// </summary>
        private void ShowHelp(string url)
        {
            string version = TalreLio.Core.Constants.Version;

            if (string.Compare(version, "10.0") == 0 || string.Compare(version, "11.0") == 0 || string.Compare(version, "12.0") == 0
            || string.Compare(version, "14.0") == 0 || string.Compare(version, "15.0") == 0)
            {
                string InstanceID;
                if (ManagedResource.TryGetInstanceId(url, out InstanceID))
                {
                    // The topic is everything after the first double colon. For example, a URL
                    // ending in ::/Html/X.htm opens the topic /Html/X.htm.
                    Help.ShowHelp(this, Path.Combine(FileUtilityService.InstalledAppPath, "Help\\CodeIt.Right.chm"), HelpNavigator.Topic, url.Substring(url.IndexOf("::") + 2));
                    return;
                }
                else
                {
                    Help.ShowHelp(this, Path.Combine(FileUtilityService.InstalledAppPath, "Help\\CodeIt.Right.chm"), HelpNavigator.Topic, "/Html/Rules.htm");
                    return;
                }
            }

            // Without the add-in service, nothing is shown for these versions.
            IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (service != null)
            {
                EnvDTE.Window c43 = service.ApplicationObject.Windows.Item("{E8B06F52-6D01-11D2-AA7D-00C04F990343}");
                c43.Visible = true;
                SHDocVw.WebBrowser c23 = c43.Object as SHDocVw.WebBrowser;

                if (c23 != null)
                {
                    // Navigate takes its optional arguments by reference: 0 for the flags, and an
                    // empty string for the target frame, post data and headers.
                    object c24 = 0;
                    object c25 = string.Empty;
                    ((SHDocVw.IWebBrowser2) c23).Navigate(url, ref c24, ref c25, ref c25, ref c25);
                }
            }
        }

        /// <summary>
        /// Routes a link by prefix. A help URL hides the tooltip, looks up the rule by the ID after
        /// the last slash and opens its help 100 ms later. A correction URL hides the tooltip and
        /// applies the option whose index follows the last slash, also after 100 ms. A URL must be
        /// strictly longer than a prefix to match. Any other URL is only passed to
        /// ManagedResource.TryGetInstanceId.
        /// </summary>
        private void NavigateLink(string url)
        {
            string InstanceID;

            if (url.Length > HelpUrlPrefix.Length)
            {
                if (string.Compare(url.Substring(0, HelpUrlPrefix.Length), HelpUrlPrefix, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    this.Hide();
                    // A help URL ending in /help/R12 yields the ID R12. A URL ending in a slash
                    // gives an empty ID, and nothing opens.
                    string ruleId = url.Substring(url.LastIndexOf("/") + 1);
                    if ((ruleId == null) || (ruleId.Length <= 0))
                    {
                        return;
                    }
                    IRuleService ruleService = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));
                    IRule r = ruleService.FindRuleByRuleID(ruleId);
                    // An unknown rule ID ends the request with the tooltip already hidden.
                    if (r == null)
                    {
                        return;
                    }
                    // Help opens from the rule's own Url, not from the clicked link.
                    this.helpUrl = r.Url;
                    this.helpTimer = new Timer();
                    this.helpTimer.Interval = 100;
                    this.helpTimer.Tick += new EventHandler(this.OnHelpTimerTick);
                    this.helpTimer.Enabled = true;
                    return; // let the help file pop up first
                }
            }

            if (url.Length > CorrectUrlPrefix.Length)
            {
                if (string.Compare(url.Substring(0, CorrectUrlPrefix.Length), CorrectUrlPrefix, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    this.Hide();
                    string index = url.Substring(url.LastIndexOf("/") + 1);
                    if ((index == null) || (index.Length <= 0))
                    {
                        return;
                    }
                    // For correct/2, the third option is chosen. A non-numeric index makes
                    // int.Parse throw, and the exception leaves this method.
                    this.correctionIndex = int.Parse(index);
                    this.correctTimer = new Timer();
                    this.correctTimer.Interval = 100;
                    this.correctTimer.Tick += new EventHandler(this.OnCorrectTimerTick);
                    this.correctTimer.Enabled = true;
                    return;
                }
            }

            bool handled = ManagedResource.TryGetInstanceId(url, out InstanceID);
        }

        /// <summary>
        /// Reapplies the theme each time the theme service raises its event.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            this.ApplyTheme();
        }

        /// <summary>
        /// Theming is passed to the hosted control. The back color set on the drop-down in the
        /// constructor is not changed here.
        /// </summary>
        private void ApplyTheme()
        {
            this.toolTipControl.ApplyTheme();
        }
    }
}
