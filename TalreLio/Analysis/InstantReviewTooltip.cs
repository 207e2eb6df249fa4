/*
 * Shows one shared drop-down tooltip over a code-analysis violation in a Visual Studio text view,
 * with the rule's title, description, severity and numbered correction options, plus links to
 * correct, ignore or get help. Show stores the rule, text view, file path and text span in fields,
 * and every later handler reads those fields. A 500 ms timer then hides the tooltip once the
 * cursor is over neither the tooltip nor the violation's on-screen span. A correction click hides
 * the tooltip and starts a short one-shot timer; its tick applies the fix inside an undo context
 * and then updates markers, statistics and the re-analysis queues. Ignore adds the rule to the
 * exclusion list, and help links open the rule's help page through another short timer.
 */
using System;
using System.Drawing;
using System.Text;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using System.Reflection;
using Microsoft.VisualStudio.OLE.Interop;
using System.IO;
using System.Globalization;
using EnvDTE;
using System.Resources;
using TalreLio.CodeItRight.InstantReview;
using TalreLio.WinForms.Controls;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Gui;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Services;
using SHDocVw;

namespace Analysis
{

    /// <summary>
    /// Instant Review ToolTip form
    /// </summary>
    sealed class InstantReviewTooltip : ToolStripDropDown
    {
        /// <summary>
        /// SetWindowLong uses index -4 to swap the window procedure, which InstallProc does; the
        /// two mouse constants are the standard Win32 message codes.
        /// </summary>
        private const int GWL_WNDPROC = -4;
        private const int WM_LBUTTONDOWN = 513;
        private const int WM_MOUSEMOVE = 512;
        /// <summary>
        /// The navigation handler compares against this text, ignoring case, and lets only this
        /// page load inside the browser control.
        /// </summary>
        private const string AboutBlankUrl = "about:blank";
        /// <summary>
        /// navigateUrl treats a URL as a help link only when it starts with this prefix and is
        /// longer than it; the text after the last slash is taken as the rule ID.
        /// </summary>
        private const string InstantReviewUrlPrefix = "http://help.example/cir/help/";
        /// <summary>
        /// navigateUrl treats a URL as a correction link when it starts with this prefix; the text
        /// after the last slash is parsed as the zero-based option index, so "correct/2" selects
        /// option 2.
        /// </summary>
        private const string PluginUrlPrefix = "correct/";

        /// <summary>
        /// The first overload marshals a managed delegate as the new window procedure and returns
        /// the previous procedure's pointer; the second overload takes a raw pointer value.
        /// </summary>
        [DllImport("user32", EntryPoint = "SetWindowLong")]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, Int32 Index, WindowProcDelegate newProc);

        [DllImport("user32", EntryPoint="SetWindowLong")]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, Int32 Index, IntPtr dwNewLong);

        /// <summary>
        /// Forwards a message to the saved previous window procedure so that the window's normal
        /// handling still runs.
        /// </summary>
        [DllImport("user32", EntryPoint = "CallWindowProc")]
        private static extern int CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, int msg, Int32 wParam, Int32 lParam);

        /// <summary>
        /// Converts a point from the given window's client coordinates to screen coordinates,
        /// updating the ref argument in place.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ClientToScreen")]
        static extern bool ClientToScreen(IntPtr hWnd, ref NativePoint pt);

        /// <summary>
        /// The reverse of ClientToScreen: converts a screen point to client coordinates of the
        /// given window, in place.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ScreenToClient")]
        static extern bool ScreenToClient(IntPtr hWnd, ref NativePoint pt);

        /// <summary>
        /// Sequential layout gives the two ints the Win32 POINT layout that the user32 imports
        /// expect; the implicit operators let it be used wherever a System.Drawing.Point is, in
        /// either direction.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NativePoint
        {
            public int X;
            public int Y;
            public NativePoint(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            public static implicit operator System.Drawing.Point(NativePoint p)
            {
                return new System.Drawing.Point(p.X, p.Y);
            }

            public static implicit operator NativePoint(System.Drawing.Point p)
            {
                return new NativePoint(p.X, p.Y);
            }
        }

        /// <summary>
        /// Signature for a replacement window procedure passed to SetWindowLong; it must match what
        /// NewWindowProc receives and returns.
        /// </summary>
        private delegate int WindowProcDelegate(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Pointer to the window procedure that was in place before InstallProc; NewWindowProc
        /// forwards every message to it.
        /// </summary>
        private IntPtr oldproc;
        /// <summary>
        /// Holds the delegate in a field so the garbage collector keeps it alive while native code
        /// can still call it through the swapped window procedure.
        /// </summary>
        private WindowProcDelegate newProc;

        /// <summary>
        /// The single hosted user control that draws the header, description, severity label and
        /// links; it is created once and refilled on each Show.
        /// </summary>
        private InstantReviewToolTipUserControl tooltipControl;

        /// <summary>
        /// View holding the violation currently shown; the hit tests use it to turn line and column
        /// into pixels, and the ignore and correct paths use it to get the text buffer.
        /// </summary>
        private IVsTextView iVsTextView = null;

        /// <summary>
        /// Path passed to the last Show; RefreshOutlookBar re-queues this file for analysis and
        /// does nothing when it is null.
        /// </summary>
        private string currentViewFilePath = null;


        /// <summary>
        /// Line and column span of the shown violation; the hit tests convert it to a screen
        /// rectangle, and the marker service re-collects markers for it.
        /// </summary>
        private TextSpan currentTextSpan;  

        /// <summary>
        /// currentTimer is the 500 ms hide-check timer created by Show and torn down in OnClosed;
        /// navigateTimer is the one-shot 100 ms timer that navigateUrl starts to open help.
        /// </summary>
        private System.Windows.Forms.Timer currentTimer=null;
        private System.Windows.Forms.Timer navigateTimer = null;
        
        /// <summary>
        /// Help URL of the rule found by navigateUrl, read later when navigateTimer fires.
        /// </summary>
        private string currentFileUrl;       
       
        /// <summary>
        /// Violation currently shown; the ignore, spelling and correction paths all act on whatever
        /// rule this field holds when they run.
        /// </summary>
        private TalreLio.CodeItRight.Sdk.Core.Rules.IRule currentRule = null;

        /// <summary>
        /// One-shot timer that defers the correction; its tick stops and disposes it first.
        /// </summary>
        private System.Windows.Forms.Timer currentCorrectionTimer = null;

        /// <summary>
        /// Chosen correction index, recorded by the click or URL path and copied into the rule's
        /// SelectedCorrectionIndex when the timer fires.
        /// </summary>
        private int currentCorrectionOption;

        /// <summary>
        /// Inits the tooltip
        /// </summary>
        public InstantReviewTooltip()
        {
            // Zero means no replacement window procedure has been installed yet.
            this.oldproc = IntPtr.Zero;

            // The control gets a fixed 480 x 207 size; because the host below has AutoSize off,
            // the drop-down keeps that size instead of fitting the content.
            this.tooltipControl = new InstantReviewToolTipUserControl() { Location = new Point(0, 0), Size = new Size(480, 207) };
            // Link events are routed to the correct, ignore and help handlers; the correct handler
            // is the overload whose signature matches the control's CorrectLinkInvoker delegate.
            this.tooltipControl.CorrectLinkClicked += new InstantReviewToolTipUserControl.CorrectLinkInvoker(tooltipControl_CorrectLinkClicked);
            this.tooltipControl.IgnoreLinkClicked += new EventHandler(tooltipControl_IgnoreLinkClicked);
            this.tooltipControl.HelpLinkClicked += new InstantReviewToolTipUserControl.HelpLinkInvoker(tooltipControl_HelpLinkClicked);
            new ResourceManager(typeof(InstantReviewTooltip));

            // No drop shadow and no padding, with the same grey-blue background as the host, so
            // the 1-pixel host bottom margin shows in that color.
            this.DoubleBuffered = true;
            this.DropShadowEnabled = false;
            this.Padding = new Padding(0, 0, 0, 0);
            this.Margin = new Padding(1, 1, 1, 1);
            this.BackColor = Color.FromArgb(222, 225, 231);            

            // A ToolStripDropDown holds only ToolStripItems, so the user control is wrapped in a
            // ToolStripControlHost before it is added.
            ToolStripControlHost host = new ToolStripControlHost(this.tooltipControl);
            host.Margin = new Padding(0, 0, 0, 1);
            host.Padding = new Padding(0, 0, 0, 0);
            host.BackColor = Color.FromArgb(222, 225, 231);
            host.Font = this.tooltipControl.Font;
            host.AutoSize = false;
            int index = this.Items.Add(host);

            // Theme changes are followed only when a ThemeService is registered; in every case the
            // current theme colors are applied once right away.
            ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService != null)
            {
                themeService.ThemeChanged += new EventHandler(themeService_ThemeChanged);
            }

            SetElementsThemeColors();
        }

        /// <summary>
        /// The static initializer builds the one shared instance the first time the class is used,
        /// so the constructor's service lookups happen at that point and all callers share the same
        /// fields.
        /// </summary>
        private static InstantReviewTooltip _instance = new InstantReviewTooltip();

        public static InstantReviewTooltip Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Adds the no-activate and tool-window extended styles, so showing the tooltip does not
        /// take focus from the editor and the window stays off the taskbar.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle = (cp.ExStyle | 0x08000000);  // WS_EX_NOACTIVATE
                cp.ExStyle = (cp.ExStyle | 0x00000080);  // WS_EX_TOOLWINDOW
                return cp;
            }
        }

        /// <summary>
        /// Runs the base scaling, then also scales the controls of hosted items that are placed in
        /// the overflow; other items are left to the base scaling.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);

            foreach (object item in Items)
            {
                if (item is ToolStripControlHost)
                {
                    if (((ToolStripControlHost)item).Placement == ToolStripItemPlacement.Overflow)
                    {
                        ((ToolStripControlHost)item).Control.Scale(factor);
                    }
                }
            }
        }

        /// <summary>
        /// The base dispose runs first, then the theme subscription is removed; unsubscribing with
        /// a new delegate works because delegates compare equal when target and method match.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
                if (themeService != null)
                {
                    themeService.ThemeChanged -= new EventHandler(themeService_ThemeChanged);
                }
            }
        }

        /// <summary>
        /// Help link clicks go through the same URL routing as the other links.
        /// </summary>
        void tooltipControl_HelpLinkClicked(string url)
        {
            navigateUrl(url);
        }

        /// <summary>
        /// Hides the tooltip and pumps messages so it is gone before any dialog opens, then
        /// excludes currentRule. When the RequireExcludeComments property is true, the user must
        /// enter a note, and Cancel returns without excluding anything; otherwise an empty note is
        /// attached.
        /// </summary>
        void tooltipControl_IgnoreLinkClicked(object sender, EventArgs e)
        {
            this.Hide();
            Application.DoEvents();

            ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (violationViewGridService != null)
            {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                // The property defaults to false, so no note dialog appears unless the setting has
                // been turned on.
                bool addExcludeComments = propertyService.GetProperty("RequireExcludeComments", false);

                if (addExcludeComments)
                {
                    using (AddExcludeNoteForm excludeNoteForm = new AddExcludeNoteForm())
                    {
                        // The wrapper is the dialog owner; it gets the host application object
                        // only when the add-in service is registered.
                        WinWrapper wrapper = new WinWrapper();

                        AmbienceAddInService addInService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                        if (addInService != null)
                        {
                            wrapper.applicationObject = addInService.ApplicationObject;
                        }

                        if (excludeNoteForm.ShowDialog(wrapper) == DialogResult.OK)
                        {
                            string note = excludeNoteForm.NoteText;

                            currentRule.ExclusionNote = new Note(note);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    currentRule.ExclusionNote = new Note(string.Empty);
                }

                // AddRules takes a collection, so the single rule is wrapped in a one-element
                // collection.
                RulesCollection rules = new RulesCollection();

                rules.Add(currentRule);

                violationViewGridService.AddRules(rules);
                Application.DoEvents();

                InstantReviewMarkerService violationMarkerService = (InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));

                if (violationMarkerService != null)
                {
                    IVsTextLines vsTextLines = null;

                    // Re-collects markers for the excluded span in the view's current buffer,
                    // passing the severity plus 2 as the correction tick does, so the editor
                    // markers change to reflect the exclusion.
                    this.iVsTextView.GetBuffer(out vsTextLines);

                    violationMarkerService.CollectMarkersForSpan(currentRule.GetFullFileName(), vsTextLines, (int)currentRule.Severity + 2, this.currentTextSpan);

                    Application.DoEvents();
                }

                // When the grid has no current view, the exclusions are written straight to the
                // solution data file through the page cache loader.
                if (violationViewGridService.CurrentView() == null)
                {
                    PageCacheLoader pageCacheLoader = (PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader));

                    pageCacheLoader.SaveExcludes(violationViewGridService.SolutionDataFile());
                }

                // The confirmation defaults to shown. dontShowAgain starts true and is passed by
                // ref; if the dialog returns it as false, the property is saved as "False" and
                // later ignores skip this message.
                bool showExcludeViolationConfirmation = propertyService.GetProperty("ShowExcludeViolationConfirmationWarning", true);

                if (showExcludeViolationConfirmation)
                {
                    MessageService service = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));

                    bool dontShowAgain = true;
                    DialogResult result = 
                        service.ShowCustomMessageBox(
                            "The violation was added to the Excluded list.\nYou can undo this in Show Violations Report -> Excluded -> Excluded Violations.", 
                            MessageBoxIcon.Information, 45, ref dontShowAgain, MessageBoxButtons.OK);

                    if (!dontShowAgain)
                    {
                        propertyService.SetProperty("ShowExcludeViolationConfirmationWarning", false.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Passes the clicked link's HRef to navigateUrl, which decides whether it is help, a
        /// correction or something else.
        /// </summary>
        void tooltipControl_CorrectLinkClicked(object sender, HyperlinkClickEventArgs args)
        {
            string url = args.HRef;

            navigateUrl(url);
        }

        /// <summary>
        /// Handles the navigation in the browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tooltipControl_NavigateRequired(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Lets about:blank load, compared case-insensitively after a cheap length check, and
            // cancels every other navigation so its URL goes through navigateUrl; a null URL
            // cancels nothing.
            Uri newURL = e.Url;

            if (newURL != null)
            {
                string urlString = newURL.ToString();

                if (urlString != null)
                {
                    if (urlString.Length > 0)
                    {
                        if (urlString.Length == AboutBlankUrl.Length)
                        {
                            if (String.Compare(urlString, AboutBlankUrl, true, CultureInfo.CurrentCulture) == 0)
                            {
                                return;
                            }
                        }
                    }
                }

                e.Cancel = true;

                navigateUrl(urlString);
            }
        }

        #region FOCUSLOST

        /// <summary>
        /// Hide the tooltip on closed
        /// </summary>
        /// <param name="e">ToolStripDropDownClosedEventArgs e</param>
        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            // Stops the hide-check timer, removes its handler, disposes it and clears the field,
            // so the next Show starts a fresh timer.
            base.OnClosed(e);

            if (this.currentTimer != null)
            {
                this.currentTimer.Stop();
                this.currentTimer.Tick -= new EventHandler(tooltipTimer_Escape);
                this.currentTimer.Dispose();
                this.currentTimer = null;
            }
        }
        #endregion FOCUSLOST

        #region PUBLIC_METHODS

        /// <summary>
        /// Fills and shows the tooltip for a violation. It skips a repeat call for the same visible
        /// violation, stores the new state, checks that the cursor is on the span unless
        /// escapeTooltip is set, starts the hide timer, fills the control and opens the drop-down
        /// near the cursor. Any exception is logged and not rethrown.
        /// </summary>
        public void Show(TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule, string viewFilePath, IVsTextView iVsTextView, TextSpan viewTextSpnan, bool escapeTooltip)
        {
            try
            {
                // The rule is compared by reference through the object casts; the same rule in the
                // same view with an equal span while visible returns without restarting the timer
                // or moving the tooltip.
                if (this.Visible)
                {
                    if ((object)this.currentRule == (object)rule && this.iVsTextView == iVsTextView)
                    {
                        if (viewTextSpnan.Equals(this.currentTextSpan))
                        {
                            return;
                        }
                    }
                }

                // Applies to the rule shown before this call: a rule in the "Spelling" category
                // (case-sensitive) with a non-null list of at most three options gets its public
                // GenerateSuggestions method invoked through reflection. If that method does not
                // exist, the exception reaches the outer catch, which logs it, and nothing is
                // shown.
                if (this.currentRule != null)
                {
                    if (this.currentRule.Category.Equals("Spelling"))
                    {
                        string[] autoOptions = this.currentRule.AutoCorrectionOptions;

                        if (autoOptions != null)
                        {
                            if (autoOptions.Length <= 3)
                            {
                                Type ruleType = this.currentRule.GetType();

                                if (ruleType != null)
                                {
                                    object obj = ruleType.InvokeMember("GenerateSuggestions", BindingFlags.Public | BindingFlags.Instance |
                                        BindingFlags.InvokeMethod, null, this.currentRule, null);
                                }
                            }
                        }
                    }
                }

                // The new rule, view, path and span are stored before the visibility check,
                // because ShouldBeVisible reads currentTextSpan and iVsTextView. An early return
                // puts back the previous ones.
                var previousRule = this.currentRule;
                IVsTextView previousView = this.iVsTextView;
                string previousFilePath = this.currentViewFilePath;
                TextSpan previousSpan = this.currentTextSpan;
                this.currentRule = rule;
                this.iVsTextView = iVsTextView;
                this.currentViewFilePath = viewFilePath;
                this.currentTextSpan = viewTextSpnan;

                // With escapeTooltip set, the cursor-over-span test is skipped and the tooltip is
                // shown wherever the cursor is.
                if (!escapeTooltip)
                {
                    if (!ShouldBeVisible())
                    {
                        this.currentRule = previousRule;
                        this.iVsTextView = previousView;
                        this.currentViewFilePath = previousFilePath;
                        this.currentTextSpan = previousSpan;
                        return;
                    }
                }

                // Each Show creates a new 500 ms timer that keeps calling tooltipTimer_Escape
                // until OnClosed disposes it.
                this.currentTimer = new System.Windows.Forms.Timer();
                this.currentTimer.Interval = 500;
                this.currentTimer.Tick += new EventHandler(tooltipTimer_Escape);
                this.currentTimer.Start();

                string[] options = null;

                // Reading the options can throw; any exception leaves options null, so no
                // correction links are offered.
                try
                {
                    if (rule != null)
                    {
                        options = rule.AutoCorrectionOptions;
                    }
                }
                catch(Exception)
                {

                }

                // Builds one link per option, with the option index at the end of its href and two
                // breaks after it; for options {"A", "B"} the hrefs end in correct/0 and
                // correct/1.
                StringBuilder builder = new StringBuilder();

                if (options !=null)
                {
                    int len = options.Length;
                    for (int i = 0; i < len; i++)
                    {
                        string str = options[i];

                        builder.Append(String.Concat("<a href=\"exec::correct/", i.ToString(), "\">", str, "</a>", "<br/><br/>"));
                    }
                }


                // A null rule skips filling, so the previous content is shown again at the cursor;
                // a description that is empty or all whitespace hides the tooltip and returns; a
                // null description also skips filling.
                if (rule != null)
                {
                    if (rule.ViolationDescription != null)
                    {
                        if (rule.ViolationDescription.Trim().Length == 0)
                        {
                            this.Visible = false;
                             return;
                        }

                        // Removes paragraph tags in lower and upper case so the description shows
                        // as plain inline markup; tags with attributes or mixed case stay in.
                        string description = rule.ViolationDescription.Replace("<p>", "");
                        description = description.Replace("</p>", "");
                        description = description.Replace("<P>", "");
                        description = description.Replace("</P>", "");
                        
                        //remove extra breaks
                        string modifiedDescription = builder.ToString().Replace("<br/><br/>", "<br>"); 
                        modifiedDescription = modifiedDescription.Replace("<br/>", "<br>");


                        // The help link is the rule ID appended to the help base with an exec::
                        // scheme in front, which the control raises as a help link click.
                        this.tooltipControl.Header = rule.Title;
                        this.tooltipControl.HelpLink = "exec::http://help.example/cir/help/" + rule.ID;
                        this.tooltipControl.Description = description;



                        // The options go to the control as an array, and Initialize is called only
                        // after the header, help link, description and options have all been set.
                        this.tooltipControl.SetCorrectOptions(options);

                        this.tooltipControl.Initialize();

                        // The severity label text comes from the attribute on the SeverityLevel
                        // member with the same name as the rule's severity; when there is no
                        // attribute, the label keeps its previous text.
                        ElementAttribute elementSeverity = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), rule.Severity.ToString());
                        

                        if (elementSeverity != null)
                        {
                            this.tooltipControl.SeverityLabelText = elementSeverity.Text;
                        }

                        // The label colors are taken from the marker service so they match the
                        // editor marker for the same severity; without that service, the previous
                        // colors stay.
                        InstantReviewMarkerService violationMarkerService = (InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));

                        if (violationMarkerService != null)
                        {
                            this.tooltipControl.SeverityLabelForeColor = violationMarkerService.GetSeverityForeground(rule.Severity);
                            this.tooltipControl.SeverityLabelBackColor = violationMarkerService.GetSeverityBackground(rule.Severity);
                        }

                    }
                }

                // Shows the drop-down at the origin of a new unparented anchor control placed 10
                // pixels left of and 20 above the cursor; a cursor at (400, 300) puts the anchor
                // at (390, 280).
                Point p = Cursor.Position;
                Point origin = new Point(0, 0);

                Control anchor = new Control();
                anchor.Location = new Point(p.X - 10, p.Y - 20);
                anchor.Size = new Size(100, 20);

                this.Show(anchor, origin);
            }
            catch(Exception ex)
            {
                // Every failure in Show ends here: it is logged with a fixed prefix and swallowed,
                // so callers never see an exception.
                UnhandledExceptionManager.LogExceptionHandler("InstantReviewTooltip->Show: ", ex);
            }
        }
        #endregion "PUBLIC_METHODS"

        /// <summary>
        /// Hides the tooltip, records the chosen index and starts a 50 ms one-shot timer, so the
        /// correction runs after the click handler has returned and the hide has been painted.
        /// </summary>
        private void tooltipControl_CorrectLinkClicked(int e)
        {
            this.Hide();
            Application.DoEvents();

            this.currentCorrectionOption = e;

            this.currentCorrectionTimer = new System.Windows.Forms.Timer();
            this.currentCorrectionTimer.Interval = 50;
            this.currentCorrectionTimer.Tick += new EventHandler(currentCorrectionTimer_Tick); 
            this.currentCorrectionTimer.Start();
        }

        /// <summary>
        /// To be passed as delegate, escaping the tooltip control should dismiss it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tooltipTimer_Escape(object sender, EventArgs e)
        {
            // On each 500 ms tick, a visible tooltip is hidden unless the cursor is over the
            // tooltip or the violation span; if the hit test throws, the tooltip is hidden as
            // well.
            try
            {
                if (this.Visible)
                {
                    bool isMouseOverControl = IsControlUnder(this.Bounds);

                    if (isMouseOverControl == false)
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
        /// Stops and disposes itself before navigating, so it fires only once; navigation errors
        /// are swallowed.
        /// </summary>
        void navigateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                navigateTimer.Stop();
                navigateTimer.Dispose();
                this.navigateTimer = null;

                this.navigateToSuggestion(currentFileUrl);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the chosen correction to currentRule. Only an active rule with at least one
        /// option is corrected. The rule is deserialized, its element is validated, and an undo
        /// context is opened around Correct. On success the context is closed and statistics and
        /// file state are updated; on failure it is aborted and the violation's region is
        /// re-queued. Every exception is swallowed in the end.
        /// </summary>
        void currentCorrectionTimer_Tick(object sender, EventArgs e)
        {
            TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo fileInfo = null;

            TalreLio.CodeItRight.Sdk.Core.Reflection.IRegionInfo regionInfo = null;

            try
            {
                // One-shot: the timer is stopped, disposed and cleared before any work, so a slow
                // correction cannot fire again.
                currentCorrectionTimer.Stop();
                currentCorrectionTimer.Dispose();
                this.currentCorrectionTimer = null;

                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                // Reads the index stored by the click or URL path before any later call can change
                // the field.
                int correctionOptions = this.currentCorrectionOption;


                OutputViewService outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));


                string errorText = string.Empty;

                string[] autoCorrectionOptions = null;

                handledExceptionService.LogHandler("CorrectTimer_Tick: Status: " + Enum.GetName(typeof(ActiveStatus), this.currentRule.Status)
                    + ", autoCorrectionOptions.Length: " +
                    (autoCorrectionOptions == null ? "null" : autoCorrectionOptions.Length.ToString()));

                // A null rule, an inactive status, or a null or empty option list falls through to
                // the "can NOT correct" log below without changing anything.
                if (this.currentRule != null)
                {
                    if (this.currentRule.Status == ActiveStatus.Active)
                    {
                        autoCorrectionOptions = this.currentRule.AutoCorrectionOptions;

                        if (autoCorrectionOptions != null)
                        {
                            if (autoCorrectionOptions.Length > 0)
                            {
                                // The chosen index is written to the rule here and read back as
                                // the argument to Correct.
                                this.currentRule.SelectedCorrectionIndex = correctionOptions;

                                handledExceptionService.LogHandler("CorrectTimer_Tick: can correct violation ");

                                // Fills fileInfo and regionInfo, which are used later to parse the
                                // file, reset its hash and re-queue its region; either can stay
                                // null.
                                this.currentRule.ResolveElementLocation(out fileInfo, out regionInfo);

                                if (fileInfo != null)
                                {
                                    if (fileInfo.Project != null)
                                    {
                                        // When the file belongs to a project, the parser service
                                        // parses it by project name and full path before the
                                        // correction runs.
                                        IParseInformation currentParseInformation = parserService.ParseFile(fileInfo.Project.Name, fileInfo.FullName);
                                    }
                                }

                                IUndoContextService undoContextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));

                                // Output stays frozen until the finally block below, which turns
                                // it back on on every path, including the early return for an
                                // invalid element.
                                outputViewService.FreezeOutput = true;
                                try
                                {
                                    // Deserialize is paired with the Cleanup call in the finally
                                    // block, which runs on every path out of this try.
                                    this.currentRule.Deserialize();

                                    // If the element is no longer valid, the failure goes to the
                                    // task list and output, the file is queued for re-analysis and
                                    // an error notice is shown, then it returns. No undo context
                                    // has been opened yet, and the finally block still runs.
                                    if (this.currentRule.Element != null)
                                    {
                                        if (!this.currentRule.Element.IsValid())
                                        {
                                            handledExceptionService.LogHandler("CorrectTimer_Tick: can element is NOT valid");

                                            string message = "Correction failed: Code element context has changed, please try the correction again – we are refreshing the code issue information for this file.";

                                            errorText = String.Format(CultureInfo.CurrentCulture,
                                                "Correction failed for rule ‘{0}’: Code element context has changed, please try the correction again.\n\n",
                                                currentRule.Title);

                                            outputViewService.AddRowToTaskList("User", "User", errorText,
                                                vsTaskPriority.vsTaskPriorityHigh, vsTaskIcon.vsTaskIconCompile, string.Empty, 0);

                                            outputViewService.AddRow(errorText);

                                            RefreshOutlookBar();

                                            MessageService growlMessageService =
                                                (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                                            growlMessageService.ShowGrowlError(message);

                                            return;
                                        }
                                    }

                                    handledExceptionService.LogHandler("CorrectTimer_Tick: can element is valid");

                                    try
                                    {
                                        // Everything Correct changes falls inside this undo
                                        // context; each error path either aborts it or leaves it
                                        // for the IsAborted check below.
                                        undoContextService.OpenUndoContext("CodeIt.Right correct for rule: " +
                                            currentRule.Name, true);

                                        InstantReviewMarkerService violationMarkerService =
                                            (InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));

                                        // Markers for the violation span are re-collected from the
                                        // view's current buffer before the code changes.
                                        if (violationMarkerService != null)
                                        {
                                            IVsTextLines currentTextLines = null;

                                            iVsTextView.GetBuffer(out currentTextLines);

                                            violationMarkerService.CollectMarkersForSpan(currentRule.GetFullFileName(), currentTextLines,
                                                    (int)currentRule.Severity + 2, currentTextSpan);

                                            Application.DoEvents();
                                        }

                                        // Naming regions are captured before Correct changes the
                                        // code. After a successful correction they are queued for
                                        // re-analysis under fileInfo.FullName when fileInfo was
                                        // resolved.
                                        RegionCollection namingRegions = InstantReviewWorkersPool.Instance.GetNamingRegions(this.currentRule);
                                        // success stays false unless Correct returns true; each
                                        // catch below forces it to false and records errorText for
                                        // the later bookkeeping.
                                        bool success = false;

                                        try
                                        {
                                            handledExceptionService.LogHandler("CorrectTimer_Tick: before violation correct");
                                            success = this.currentRule.Correct(this.currentRule.SelectedCorrectionIndex);

                                            handledExceptionService.LogHandler("CorrectTimer_Tick: after violation correct: " + success.ToString());

                                            if (success && namingRegions != null && fileInfo != null)
                                            {
                                                InstantReviewWorkersPool.Instance.EnqueueRegions(fileInfo.FullName, namingRegions);
                                            }
                                        }
                                        catch (CirCorrectException cex)
                                        {
                                            success = false;

                                            errorText = cex.Message;
                                            string growlText = "Correction failed: " + errorText;

                                            string failureText = String.Format(CultureInfo.CurrentCulture,
                                                "Correction failed for rule ‘{0}’: " + errorText,
                                                currentRule.Title);

                                            handledExceptionService.LogHandler("CorrectTimer_Tick: after violation correct error: " + failureText);

                                            undoContextService.AbortUndoContext();

                                            outputViewService.AddRowToTaskList("User", "User", failureText,
                                                vsTaskPriority.vsTaskPriorityHigh, vsTaskIcon.vsTaskIconCompile, string.Empty, 0);

                                            outputViewService.AddRow(failureText);

                                            if (errorText == "Code element context has changed")
                                            {
                                                errorText = "Correction failed: Code element context has changed, please try the correction again – we are refreshing the code issue information for this file.";

                                                RefreshOutlookBar();

                                                MessageService growlMessageService =
                                                    (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                                                growlMessageService.ShowGrowlError(errorText);
                                            }
                                            else
                                            {
                                                MessageService growlMessageService =
                                                    (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
                                                growlMessageService.ShowGrowlError(growlText);
                                            }
                                        }
                                        catch (SaveCanceledException scex)
                                        {
                                            success = false;

                                            errorText = scex.Message;
                                            handledExceptionService.LogHandler("CorrectTimer_Tick: after violation correct error: " + errorText);
                                            
                                            MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));

                                            if (MessageBoxHelper.ShowCheckoutFailedMessageBox(scex.Message) == DialogResult.Yes)
                                            {
                                                SessionService sessionService = (SessionService)ServiceManager.Services.
                                                    GetService(typeof(SessionService));

                                                sessionService.GetSession().ShowHelpTopic(String.Format("mk:@MSITStore:{0}Help\\CodeIt.Right.chm::/Html/CheckoutFailed.htm",
                                                    FileUtilityService.InstalledAppPath));
                                            }
                                        }

                                        catch (Exception ex)
                                        {
                                            success = false;

                                            errorText = ex.Message;
                                            handledExceptionService.LogHandler("CorrectTimer_Tick: after violation correct error: " + errorText);
                                        }

                                        // Statistics and re-queuing happen only when the undo
                                        // context is still open; an aborted context only fills in
                                        // a default error text.
                                        if (undoContextService.IsAborted == false)
                                        {
                                            IProject currentProject = RuleCorrectionCommand.GetRuleProject(this.currentRule);

                                            // The statistics entry uses the solution name, or a
                                            // single space when there is no project or solution.
                                            string projectName = (currentProject == null || currentProject.Solution == null) ? " " : currentProject.Solution.Name;

                                            // On success the undo context is closed, document
                                            // subscriptions are renewed, one fix is counted for
                                            // the rule, the parser's base-class data is released,
                                            // and the project file's stored hash is reset when the
                                            // file and project are known.
                                            if (success)
                                            {
                                                undoContextService.CloseUndoContext();

                                                if (violationMarkerService != null)
                                                {
                                                    violationMarkerService.SubscribeDocuments();
                                                }

                                                IStatisticsService statisticsWindow = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));

                                                statisticsWindow.UpdateRuleStatistics(currentRule.ID, 0, 1, 0, projectName);

                                                parserService.DisposeClassBaseClasses();

                                                if (fileInfo != null && currentProject != null)
                                                {
                                                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                                                    IProjectFile projectFile = projectService.GetProjectFileByFileName(currentProject.Name, fileInfo.FullName);

                                                    if (projectFile != null)
                                                    {
                                                        InstantReviewWorkersPool.Instance.ResetFileHash(projectFile);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (errorText == null || errorText.Length == 0)
                                                {
                                                    errorText = "Operation failed";
                                                }

                                                undoContextService.AbortUndoContext();

                                                IStatisticsService statisticsWindow = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
                                                statisticsWindow.UpdateRuleStatistics(currentRule.ID, 0, 0, 1, projectName);

                                                // When the violation's region is known, it is copied
                                                // into a one-element collection, the file's hash is
                                                // reset if possible, and the region is queued under
                                                // fileInfo.FullName and processed at once.
                                                if (regionInfo != null)
                                                {
                                                    RegionCollection regionInfos = new RegionCollection(1);

                                                    regionInfos.Add(parserService.CreateRegion(regionInfo.StartLine, regionInfo.StartColumn, regionInfo.StartOffset,
                                                        regionInfo.EndLine, regionInfo.EndColumn, regionInfo.EndOffset));

                                                    if (fileInfo != null && currentProject != null)
                                                    {
                                                        IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                                                        IProjectFile projectFile = projectService.GetProjectFileByFileName(currentProject.Name, fileInfo.FullName);

                                                        if (projectFile != null)
                                                        {
                                                            InstantReviewWorkersPool.Instance.ResetFileHash(projectFile);
                                                        }
                                                    }

                                                    InstantReviewWorkersPool.Instance.EnqueueRegions(fileInfo.FullName, regionInfos);
                                                    InstantReviewWorkersPool.Instance.ProcessQueue();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (errorText == null || errorText.Length == 0)
                                            {
                                                errorText = "Undo context was aborted";
                                            }
                                        }
                                    }
                                    catch (ArgumentOutOfRangeException aor_ex)
                                    {
                                        errorText = aor_ex.Message;

                                        string aor_errorMsg = aor_ex.Message.Replace(Environment.NewLine, ", ");

                                        outputViewService.AddRow(String.Format(CultureInfo.CurrentCulture,
                                            "\n  error: {0} : {1}", currentRule.File == null ? string.Empty : currentRule.File, aor_errorMsg));

                                        undoContextService.AbortUndoContext();
                                    }
                                    catch (NotImplementedException nie_ex)
                                    {
                                        errorText = nie_ex.Message;

                                        TalreLio.CodeObjectModel.Reflection.IMessageService messageService =
                                              (TalreLio.CodeObjectModel.Reflection.IMessageService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService));

                                        if (messageService != null)
                                        {
                                            messageService.ShowExclamation("To be added.", TalreLio.Core.Constants.ApplicationShortName);
                                        }

                                        undoContextService.AbortUndoContext();
                                    }

                                    catch (OutOfMemoryException)
                                    {
                                        throw;
                                    }

                                    catch (Exception ex)
                                    {
                                        errorText = ex.Message;

                                        handledExceptionService.HandledExceptionHandler(ex);

                                        undoContextService.AbortUndoContext();
                                    }
                                }
                                finally
                                {
                                    outputViewService.FreezeOutput = false;
                                    // Cleanup is the counterpart of the Deserialize call above.
                                    this.currentRule.Cleanup();
                                }

                                // Returns after any correction attempt, so the "can NOT correct"
                                // log below records only the cases that were skipped.
                                return;
                            }
                        }
                    }
                }

                handledExceptionService.LogHandler("CorrectTimer_Tick: can NOT correct violation ");
            }
            catch (Exception)
            {               
            }
        }

        /// <summary>
        /// Re-queues currentViewFilePath for analysis. BeginInvoke on the delegate runs it on a
        /// thread-pool thread, which passes the work to the UI thread through the invoker service.
        /// There the first matching project file's hash is reset, the file is added to the pool and
        /// the queue is processed. The field is read only when that work runs, so a later Show can
        /// change which file is queued.
        /// </summary>
        void RefreshOutlookBar()
        {
            if (currentViewFilePath != null)
            {
                UserInterfaceInvokerService userInterfaceInvoker =
                    (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));

                UiInvocationDelegate thread = delegate
                {
                    userInterfaceInvoker.InvokeOnUserInterface(new UserInvocationHandler(delegate
                    {
                        try
                        {
                            IProjectService projectService =
                                (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                            ProjectFileCollection files =
                                projectService.GetProjectFilesByFileName(currentViewFilePath);

                            if (files != null)
                            {
                                if (files.Count > 0)
                                {
                                    InstantReviewWorkersPool.Instance.ResetFileHash(files[0]);
                                }
                            }

                            InstantReviewWorkersPool.Instance.AddFile(currentViewFilePath, false);
                            InstantReviewWorkersPool.Instance.ProcessQueue();
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }));
                };

                IAsyncResult asyncResult = thread.BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Installs our Windows hook
        /// </summary>
        private void InstallProc(IntPtr handle)
        {
            //  Install a new windows procedure
            newProc = new WindowProcDelegate(NewWindowProc);
            // SetWindowLong returns the previous procedure, which is kept in oldproc; the delegate
            // is also kept in newProc for as long as it is installed.
            oldproc = SetWindowLong(handle, GWL_WNDPROC, newProc);
        }

        /// <summary>
        /// Intercepts the WNDPROC messages
        /// </summary>
        private int NewWindowProc(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            // Every message, mouse moves included, is passed on unchanged to the saved procedure,
            // and its result is returned.
            int iMessageType = Msg;
            if (iMessageType == WM_MOUSEMOVE)
            {
                bool isOnStatus = this.Visible;
            }
            return CallWindowProc(oldproc, hWnd, Msg, wParam, lParam);
        }

        /// <summary>
        /// Opens a rule's help page. For the host versions listed, help is shown from the compiled
        /// help file in the install folder: the topic after "::" when TryGetHelpPage accepts the
        /// URL, otherwise the rules index. For other versions, the URL is opened in the host's tool
        /// window with the fixed GUID.
        /// </summary>
        private void navigateToSuggestion(string url)
        {
            string result;

            string version = TalreLio.Core.Constants.Version;

            if (version == "10.0" || version == "11.0" || version == "12.0" || version == "14.0" || version == "15.0")
            {
                result = string.Empty;

                if (RuleHelpControl.TryGetHelpPage(url, out result))
                {
                    // The topic is the text after the first "::", so "file.chm::/Html/Topic.htm"
                    // opens "/Html/Topic.htm".
                    Help.ShowHelp(this, Path.Combine(FileUtilityService.InstalledAppPath, @"Help\CodeIt.Right.chm"), HelpNavigator.Topic, url.Substring(url.IndexOf("::") + 2));
                    return;
                }

                Help.ShowHelp(this, Path.Combine(FileUtilityService.InstalledAppPath, @"Help\CodeIt.Right.chm"), HelpNavigator.Topic, "/Html/Rules.htm");

                return;
            }

            IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            if (ambienceAddInService != null)
            {
                // Looks up the tool window by its fixed GUID and makes it visible; navigation
                // happens only if its object is a SHDocVw WebBrowser.
                Window browserWindow = ambienceAddInService.ApplicationObject.Windows.Item("{E8B06F52-6D01-11D2-AA7D-00C04F990343}");

                browserWindow.Visible = true;

                SHDocVw.WebBrowser browserControl = browserWindow.Object as SHDocVw.WebBrowser;

                if (browserControl != null)
                {
                    object urlAsObject = 0;

                    object o = String.Empty;

                    // The flags object is 0 and the target frame, post data and headers are passed
                    // as empty strings.
                    browserControl.Navigate(url, ref urlAsObject, ref o, ref o, ref o);
                }
            }
        }

        /// <summary>
        /// Sends a URL down one of three paths: help links start the 100 ms help timer for the rule
        /// found by ID, correction links start the 100 ms correction timer, and anything else goes
        /// to TryGetHelpPage. The two prefixed paths hide the tooltip and return even when the ID
        /// or rule is not found.
        /// </summary>
        private void navigateUrl(string url)
        {
            if (url.Length > InstantReviewUrlPrefix.Length)
            {
                if (url.StartsWith(InstantReviewUrlPrefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.Hide();

                    // The rule ID is the text after the last slash, so the help prefix followed by
                    // "R1" gives "R1"; a trailing slash gives an empty ID and nothing is opened.
                    string ruleId = url.Substring(url.LastIndexOf('/') + 1);

                    if (ruleId != null && ruleId.Length > 0)
                    {
                        IRuleService ruleService = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));

                        TalreLio.CodeItRight.Sdk.Core.Rules.IRule selectedRule = ruleService.FindRuleByRuleID(ruleId);

                        if (selectedRule != null)
                        {
                            this.currentFileUrl = selectedRule.Url;

                            this.navigateTimer = new System.Windows.Forms.Timer();
                            this.navigateTimer.Interval = 100;
                            this.navigateTimer.Tick += new EventHandler(navigateTimer_Tick);
                            this.navigateTimer.Start();
                        }
                    }
                    return;
                }
            }


            if (url.Length > PluginUrlPrefix.Length)
            {
                if (url.StartsWith(PluginUrlPrefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.Hide();

                    string shortPluginUrl = url.Substring(url.LastIndexOf('/') + 1);

                    if (shortPluginUrl != null && shortPluginUrl.Length > 0)
                    {
                        // Convert.ToInt32 parses the text after the last slash, so "correct/3"
                        // gives option 3; text that is not a number throws to the caller.
                        this.currentCorrectionOption = Convert.ToInt32(shortPluginUrl);

                        this.currentCorrectionTimer = new System.Windows.Forms.Timer();
                        this.currentCorrectionTimer.Interval = 100;
                        this.currentCorrectionTimer.Tick += new EventHandler(currentCorrectionTimer_Tick);
                        this.currentCorrectionTimer.Start();
                    }
                    return;
                }
            }


            string error;

            // Any other URL is only passed to the help lookup, and its output string is not used
            // here.
            RuleHelpControl.TryGetHelpPage(url, out error);
            
        }

        /// <summary>
        /// Returns true when the cursor is over the tooltip or the violation span. Only the size of
        /// the rectangle argument is used, measured from the tooltip's client origin; with a 480 x
        /// 207 rectangle, a client cursor at (100, 50) counts as over it.
        /// </summary>
        private bool IsControlUnder(Rectangle visibilityDesktopRectangle)
        {
            Point p = this.PointToClient(Cursor.Position);
            int mouseLocationX = p.X;
            int mouseLocationY = p.Y;

            if (mouseLocationX >= 0)
                if (mouseLocationX <= visibilityDesktopRectangle.Width)
                    if (mouseLocationY >= 0)
                        if (mouseLocationY <= visibilityDesktopRectangle.Height)
                            return true;

            if (iVsTextView != null)
            {
                POINT[] pnt = new POINT[1];
                // The span's screen box runs from the start position (p1) to the end column (p2)
                // across, and down to the top of the line after the span (p3). With p1 = (200,
                // 300), p2 = (260, 300) and p3.Y = 316, a cursor at (230, 310) is inside.
                int result1 = iVsTextView.GetPointOfLineColumn(currentTextSpan.iStartLine, currentTextSpan.iStartIndex, pnt);

                NativePoint p1 = new NativePoint(pnt[0].x, pnt[0].y);
                bool result6 = ClientToScreen(iVsTextView.GetWindowHandle(), ref p1);

                POINT[] pnt2 = new POINT[1];
                int result2 = iVsTextView.GetPointOfLineColumn(currentTextSpan.iEndLine, currentTextSpan.iEndIndex, pnt2);

                NativePoint p2 = new NativePoint(pnt2[0].x, pnt2[0].y);
                bool result7 = ClientToScreen(iVsTextView.GetWindowHandle(), ref p2);

                POINT[] pnt3 = new POINT[1];

                int result3 = iVsTextView.GetPointOfLineColumn(currentTextSpan.iEndLine + 1, 0, pnt3);

                NativePoint p3 = new NativePoint(pnt3[0].x, pnt3[0].y);
                bool result8 = ClientToScreen(iVsTextView.GetWindowHandle(), ref p3);

                // Converts the client point back to screen coordinates, so the span test compares
                // screen pixels with screen pixels.
                Point pnt4 = this.PointToScreen(new Point(mouseLocationX, mouseLocationY));

                int cursorPosisionX = pnt4.X;
                int cursorPosisionY = pnt4.Y;

                // Only the start and end columns bound x, so on a multi-line span a cursor on a
                // middle line left of the start column counts as outside.
                if (cursorPosisionX >= p1.X && cursorPosisionY >= p1.Y
                    && cursorPosisionX <= p2.X && cursorPosisionY <= p3.Y)
                {
                    return true;
                }

                // added to handle the missed violation height issue
                if (mouseLocationY < 0 && cursorPosisionY >= p1.Y && mouseLocationX >= 0 && cursorPosisionX <= p2.X)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same span test as IsControlUnder, without the tooltip-area check and without the
        /// above-tooltip case. Show calls it after storing the new span and view, and a false
        /// result makes Show put the previous values back.
        /// </summary>
        private bool ShouldBeVisible()
        {
            Point p = this.PointToClient(Cursor.Position);
            int mouseLocationX = p.X;
            int mouseLocationY = p.Y;

            if (iVsTextView != null)
            {
                POINT[] pnt = new POINT[1];

                int result1 = iVsTextView.GetPointOfLineColumn(currentTextSpan.iStartLine, currentTextSpan.iStartIndex, pnt);

                NativePoint p1 = new NativePoint(pnt[0].x, pnt[0].y);

                bool result6 = ClientToScreen(iVsTextView.GetWindowHandle(), ref p1);

                POINT[] pnt2 = new POINT[1];

                int result2 = iVsTextView.GetPointOfLineColumn(currentTextSpan.iEndLine, currentTextSpan.iEndIndex, pnt2);

                NativePoint p2 = new NativePoint(pnt2[0].x, pnt2[0].y);
                bool result7 = ClientToScreen(iVsTextView.GetWindowHandle(), ref p2);


                POINT[] pnt3 = new POINT[1];

                int result3 = iVsTextView.GetPointOfLineColumn(currentTextSpan.iEndLine + 1, 0, pnt3);

                NativePoint p3 = new NativePoint(pnt3[0].x, pnt3[0].y);
                bool result8 = ClientToScreen(iVsTextView.GetWindowHandle(), ref p3);

                Point pnt4 = this.PointToScreen(new Point(mouseLocationX, mouseLocationY));

                int cursorPosisionX = pnt4.X;
                int cursorPosisionY = pnt4.Y;

                if (cursorPosisionX >= p1.X && cursorPosisionY >= p1.Y
                 && cursorPosisionX <= p2.X && cursorPosisionY <= p3.Y)
                {
                    return true;
                }
            }

            return false;
        }

        void themeService_ThemeChanged(object sender, EventArgs e)
        {
            // Applies the new theme's colors to the hosted control when the theme service raises
            // ThemeChanged.
            SetElementsThemeColors();
        }

        private void SetElementsThemeColors()
        {
            // The colors are applied by the hosted control itself; the constructor calls this once
            // and the theme handler calls it again.
            this.tooltipControl.ApplyThemeColors();
        }
    }


}
