/*
 * Shows a borderless, non-stealing pop-up of spelling suggestions for a misspelled word that the
 * mouse is hovering over in a Visual Studio text view, and carries out the action the user picks
 * in it. ShowSuggestions records the word, its element, the view and the word's current text span.
 * It then places the pop-up near the cursor and starts a 500 ms timer that closes the pop-up once
 * the mouse leaves both the pop-up and the word. Each action raised by the hosted SpellingToolTip
 * closes the pop-up first and then runs a one-shot 50 ms timer, whose Tick handler performs the
 * correction, rename, dictionary or ignore-list step against the stored word element.
 */
namespace DocumentationMaintenance {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using TalreLio.Spelling;

    internal class SuggestionDropDown : System.Windows.Forms.ToolStripDropDown {

        /// <summary>
        /// Hosted content control; its events drive every action, and it is sized once in the
        /// constructor.
        /// </summary>
        private SpellingToolTip toolTip;

        /// <summary>
        /// The Word, WordElement, view and span hold the state of the word currently shown;
        /// ShowSuggestions sets them, and the timer handlers and hit tests read them later.
        /// </summary>
        private TalreLio.Spelling.Word word;

        private TalreLio.Spelling.WordElement wordElement;

        /// <summary>
        /// Alternate spellings from the last ShowSuggestions call; CorrectTimer_Tick indexes into
        /// it with the index the tool tip reported.
        /// </summary>
        private System.Collections.Generic.List<string> suggestions;

        private Microsoft.VisualStudio.TextManager.Interop.IVsTextView textView;

        /// <summary>
        /// Line and column range of the word, read from the text marker when the pop-up is shown;
        /// it is compared to skip redundant re-shows and used to hit-test the mouse.
        /// </summary>
        private Microsoft.VisualStudio.TextManager.Interop.TextSpan wordSpan;

        /// <summary>
        /// Polls while the pop-up is open; it is created in ShowSuggestions and torn down in
        /// OnClosed.
        /// </summary>
        private System.Windows.Forms.Timer closeTimer;

        /// <summary>
        /// Each action timer is created by its request handler and nulled by its own first tick, so
        /// it fires once.
        /// </summary>
        private System.Windows.Forms.Timer correctTimer;

        private System.Windows.Forms.Timer renameTimer;

        private System.Windows.Forms.Timer userDictionaryTimer;

        private System.Windows.Forms.Timer solutionDictionaryTimer;

        private System.Windows.Forms.Timer ignoreFileTimer;

        private System.Windows.Forms.Timer ignoreExtensionTimer;

        private int selectedSuggestionIndex;

        /// <summary>
        /// Border is drawn in this fixed colour regardless of theme, unlike the background.
        /// </summary>
        private static System.Drawing.Color borderColor = System.Drawing.Color.FromArgb(0, 122, 204);

        /// <summary>
        /// Static, so a theme change applied through any instance changes the colour used by all of
        /// them; the literal is the same fallback ApplyTheme passes to the theme service.
        /// </summary>
        private static System.Drawing.Color backColor = System.Drawing.Color.FromArgb(239, 239, 242);

        /// <summary>
        /// Shared instance built during type initialization; the constructor stays public, so
        /// separate instances are still possible.
        /// </summary>
        private static SuggestionDropDown instance = new SuggestionDropDown();

        /// <summary>
        /// Win32 call that converts a point from a window's client coordinates to screen
        /// coordinates in place; callers here ignore the returned bool.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="ClientToScreen")]
        private static extern bool ClientToScreen(
                    nint hWnd, 
                    ref SuggestionDropDown.ScreenPoint point);

        /// <summary>
        /// Returns the same static instance on every call.
        /// </summary>
        public static SuggestionDropDown Instance() {
            {
                return SuggestionDropDown.instance;
            }
        }

        /// <summary>
        /// Adds two extended window style bits to the ones the base drop-down already requests,
        /// keeping the base flags intact by OR-ing rather than assigning.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams {
            get {
                System.Windows.Forms.CreateParams createParams = base.CreateParams;
                createParams.ExStyle = createParams.ExStyle | 134217728;
                createParams.ExStyle = createParams.ExStyle | 128;
                return createParams;
            }
        }

        /// <summary>
        /// Wires every tool tip event to a handler here, wraps the tool tip in a
        /// ToolStripControlHost as the only item, and applies the theme last.
        /// </summary>
        public SuggestionDropDown() {
            this.toolTip = new SpellingToolTip();
            this.toolTip.Location = new System.Drawing.Point(0, 0);
            this.toolTip.Size = new System.Drawing.Size(480, 207);
            this.toolTip.CorrectionChosen += new SpellingToolTip.CorrectionChosenHandler(this.OnCorrectionChosen);
            this.toolTip.RenameRequested += new System.EventHandler(this.OnRenameRequested);
            this.toolTip.UserDictionaryRequested += new System.EventHandler(this.OnUserDictionaryRequested);
            this.toolTip.SolutionDictionaryRequested += new System.EventHandler(this.OnSolutionDictionaryRequested);
            this.toolTip.IgnoreFileRequested += new System.EventHandler(this.OnIgnoreFileRequested);
            this.toolTip.IgnoreExtensionRequested += new System.EventHandler(this.OnIgnoreExtensionRequested);
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            this.DoubleBuffered = true;
            // With AutoClose off, the drop-down does not dismiss itself; closing comes from
            // CloseTimer_Tick and the action handlers calling Close.
            this.AutoClose = false;
            this.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            // One pixel of padding on each side leaves room for the one-pixel border that OnPaint
            // draws over the client rectangle.
            this.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.BackColor = SuggestionDropDown.backColor;
            this.DropShadowEnabled = false;
            System.Windows.Forms.ToolStripControlHost host = new System.Windows.Forms.ToolStripControlHost(this.toolTip);
            host.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
            host.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            host.BackColor = SuggestionDropDown.backColor;
            host.Size = this.toolTip.Size;
            // AutoSize off keeps the host at the tool tip's fixed 480 by 207 size instead of
            // letting the tool strip lay it out.
            host.AutoSize = false;
            this.Items.Add(host);
            // If the theme service is not registered, the pop-up keeps its default colours and
            // never hears about theme changes.
            ThemeService themeService = ((ThemeService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService))));
            if (themeService != null) {
                themeService.ThemeChanged += new System.EventHandler(this.OnThemeChanged);
            }
            // Must run after the host is added, because ApplyTheme writes Items[0].
            this.ApplyTheme();
        }

        /// <summary>
        /// After the normal scaling, walks the items and scales only the hosted controls whose
        /// placement is Overflow.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
            base.ScaleControl(factor, specified);
            System.Collections.IEnumerator enumerator = this.Items.GetEnumerator();
            while (enumerator.MoveNext()) {
                object item = enumerator.Current;
                if ((item is System.Windows.Forms.ToolStripControlHost)) {
                    if ((((System.Windows.Forms.ToolStripControlHost)(item)).Placement == System.Windows.Forms.ToolStripItemPlacement.Overflow)) {
                        ((System.Windows.Forms.ToolStripControlHost)(item)).Control.Scale(factor);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the base content first, so the solid border ends up on top at the client edge.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
            base.OnPaint(e);
            System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, SuggestionDropDown.borderColor, System.Windows.Forms.ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Removing a freshly built delegate works because delegates compare equal by target and
        /// method; this detaches the handler the constructor attached.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if (disposing) {
                ThemeService themeService = ((ThemeService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService))));
                if ((themeService != null)) {
                    themeService.ThemeChanged -= new System.EventHandler(this.OnThemeChanged);
                }
            }
        }

        /// <summary>
        /// Stops polling once the pop-up closes; unhooking before Dispose and nulling the field
        /// keep a stale timer from firing into the next show.
        /// </summary>
        protected override void OnClosed(System.Windows.Forms.ToolStripDropDownClosedEventArgs e) {
            base.OnClosed(e);
            if ((this.closeTimer != null)) {
                this.closeTimer.Stop();
                this.closeTimer.Tick -= new System.EventHandler(this.CloseTimer_Tick);
                this.closeTimer.Dispose();
                this.closeTimer = null;
            }
        }

        /// <summary>
        /// Shows suggestions for the entry's word; top is a vertical coordinate, rounded and raised
        /// by 25 pixels to place the pop-up.
        /// </summary>
        public void ShowSuggestions(AdornmentEntry entry, Microsoft.VisualStudio.TextManager.Interop.IVsTextView textView, double top) {
            TalreLio.Spelling.Word word = entry.Word;
            TalreLio.Spelling.WordElement wordElement = entry.WordElement;
            // GetCurrentSpan fills a caller-supplied array, so a one-element array receives the
            // single span.
            Microsoft.VisualStudio.TextManager.Interop.TextSpan[] spans = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
            entry.TextMarker.GetCurrentSpan(spans);
            Microsoft.VisualStudio.TextManager.Interop.TextSpan span = spans[0];
            // Re-entry guard: if the pop-up is already open for the same word, element, view and
            // span (compared by reference, the span by value), nothing is redone and the close
            // timer is left as is.
            if (this.Visible) {
                if ((object.ReferenceEquals(this.word, word) 
                            && (object.ReferenceEquals(this.wordElement, wordElement) 
                            && object.ReferenceEquals(this.textView, textView)))) {
                    if (span.Equals(this.wordSpan)) {
                        return;
                    }
                }
            }
            // State is stored before the hover check because IsMouseOverWord reads textView and
            // wordSpan; on the early return below the fields keep the new word.
            this.word = word;
            this.wordElement = wordElement;
            this.textView = textView;
            this.wordSpan = span;
            if (this.IsMouseOverWord() != true) {
                return;
            }
            // Polls every 500 ms; see CloseTimer_Tick for the close rule.
            this.closeTimer = new System.Windows.Forms.Timer();
            this.closeTimer.Interval = 500;
            this.closeTimer.Tick += new System.EventHandler(this.CloseTimer_Tick);
            this.closeTimer.Start();
            // Suggestions are fetched afresh on each show, so a later correction index refers to
            // this list.
            this.suggestions = word.GetAlternateSpellings(wordElement);
            // Only the file name part of the source path is shown to the user.
            string fileName = System.IO.Path.GetFileName(wordElement.SourceLine.SourceFile.FullName);
            this.toolTip.ShowSuggestions(wordElement.Word, fileName, this.suggestions);
            this.toolTip.Noop();
            System.Drawing.Point cursorPosition = System.Windows.Forms.Cursor.Position;
            System.Drawing.Point offset = new System.Drawing.Point(0, 0);
            System.Windows.Forms.Control anchor = new System.Windows.Forms.Control();
            // The anchor is an unparented control placed 10 pixels left of the cursor and 25 above
            // the rounded top; for example, cursor X 300 and top 120.6 give a location of (290,
            // 96). Math.Round with zero digits rounds halves to even, so 120.5 becomes 120.
            anchor.Location = new System.Drawing.Point((cursorPosition.X - 10), (System.Convert.ToInt32(System.Math.Round(top, 0)) - 25));
            anchor.Size = new System.Drawing.Size(100, 20);
            // Shows the drop-down against the anchor with a zero offset.
            this.Show(anchor, offset);
        }

        /// <summary>
        /// The pop-up is closed and pending messages are pumped before the correction runs, so the
        /// editor change happens after the drop-down is gone; the 50 ms timer defers the work to a
        /// later tick.
        /// </summary>
        private void OnCorrectionChosen(int index) {
            this.Close();
            System.Windows.Forms.Application.DoEvents();
            this.selectedSuggestionIndex = index;
            this.correctTimer = new System.Windows.Forms.Timer();
            this.correctTimer.Interval = 50;
            this.correctTimer.Tick += new System.EventHandler(this.CorrectTimer_Tick);
            this.correctTimer.Start();
        }

        /// <summary>
        /// Same close, pump and defer sequence as a correction, but it leads to RenameTimer_Tick.
        /// </summary>
        private void OnRenameRequested(object sender, System.EventArgs e) {
            this.Close();
            System.Windows.Forms.Application.DoEvents();
            this.renameTimer = new System.Windows.Forms.Timer();
            this.renameTimer.Interval = 50;
            this.renameTimer.Tick += new System.EventHandler(this.RenameTimer_Tick);
            this.renameTimer.Start();
        }

        private void OnUserDictionaryRequested(object sender, System.EventArgs e) {
            this.Close();
            System.Windows.Forms.Application.DoEvents();
            this.userDictionaryTimer = new System.Windows.Forms.Timer();
            this.userDictionaryTimer.Interval = 50;
            this.userDictionaryTimer.Tick += new System.EventHandler(this.UserDictionaryTimer_Tick);
            this.userDictionaryTimer.Start();
        }

        private void OnSolutionDictionaryRequested(object sender, System.EventArgs e) {
            this.Close();
            System.Windows.Forms.Application.DoEvents();
            this.solutionDictionaryTimer = new System.Windows.Forms.Timer();
            this.solutionDictionaryTimer.Interval = 50;
            this.solutionDictionaryTimer.Tick += new System.EventHandler(this.SolutionDictionaryTimer_Tick);
            this.solutionDictionaryTimer.Start();
        }

        private void OnIgnoreFileRequested(object sender, System.EventArgs e) {
            this.Close();
            System.Windows.Forms.Application.DoEvents();
            this.ignoreFileTimer = new System.Windows.Forms.Timer();
            this.ignoreFileTimer.Interval = 50;
            this.ignoreFileTimer.Tick += new System.EventHandler(this.IgnoreFileTimer_Tick);
            this.ignoreFileTimer.Start();
        }

        private void OnIgnoreExtensionRequested(object sender, System.EventArgs e) {
            this.Close();
            System.Windows.Forms.Application.DoEvents();
            this.ignoreExtensionTimer = new System.Windows.Forms.Timer();
            this.ignoreExtensionTimer.Interval = 50;
            this.ignoreExtensionTimer.Tick += new System.EventHandler(this.IgnoreExtensionTimer_Tick);
            this.ignoreExtensionTimer.Start();
        }

        /// <summary>
        /// Closes when the mouse is outside both the pop-up and the word's screen band; any
        /// exception thrown during the hit test also closes it. Ticks while the pop-up is hidden do
        /// nothing.
        /// </summary>
        private void CloseTimer_Tick(object sender, System.EventArgs e) {
            if ((this.Visible == true)) {
                try {
                    if ((this.IsMouseInside(this.ClientRectangle) != true)) {
                        this.Close();
                    }
                }
                catch  {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Disposes its timer first so the action runs once even if it throws. The index is checked
        /// only against Count, and any exception inside the try is discarded.
        /// </summary>
        private void CorrectTimer_Tick(object sender, System.EventArgs e) {
            this.correctTimer.Stop();
            this.correctTimer.Dispose();
            this.correctTimer = null;
            try {
                if ((this.suggestions != null)) {
                    if ((this.suggestions.Count > this.selectedSuggestionIndex)) {
                        string replacement = this.suggestions[this.selectedSuggestionIndex];
                        // The command object is disposed as soon as the single correction call
                        // returns.
                        using (CorrectSpellingCommand command = new CorrectSpellingCommand()) {
                            command.OnCorrectSpelling(this.wordElement, replacement);
                        }
                    }
                }
            }
            catch  {
            }
        }

        /// <summary>
        /// Uses the same correction command as CorrectTimer_Tick, but passes null in place of a
        /// replacement string.
        /// </summary>
        private void RenameTimer_Tick(object sender, System.EventArgs e) {
            this.renameTimer.Stop();
            this.renameTimer.Dispose();
            this.renameTimer = null;
            try {
                using (CorrectSpellingCommand command = new CorrectSpellingCommand()) {
                    command.OnCorrectSpelling(this.wordElement, null);
                }
            }
            catch  {
            }
        }

        /// <summary>
        /// Finds the add-to-user-dictionary command by its numeric id in the rule service; if the
        /// service is missing, the id is unknown or the item is another type, nothing happens.
        /// </summary>
        private void UserDictionaryTimer_Tick(object sender, System.EventArgs e) {
            this.userDictionaryTimer.Stop();
            this.userDictionaryTimer.Dispose();
            this.userDictionaryTimer = null;
            try {
                RuleService ruleService = ((RuleService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(RuleService))));
                if ((ruleService != null)) {
                    uint commandId = 10241;
                    AddToUserDictionaryCommand command = (ruleService.FindItem(commandId) as AddToUserDictionaryCommand);
                    if ((command != null)) {
                        command.AddWordToDictionary(this.wordElement);
                    }
                }
            }
            catch  {
            }
        }

        /// <summary>
        /// Same lookup pattern with the next id, adding the word to the solution dictionary.
        /// </summary>
        private void SolutionDictionaryTimer_Tick(object sender, System.EventArgs e) {
            this.solutionDictionaryTimer.Stop();
            this.solutionDictionaryTimer.Dispose();
            this.solutionDictionaryTimer = null;
            try {
                RuleService ruleService = ((RuleService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(RuleService))));
                if ((ruleService != null)) {
                    uint commandId = 10242;
                    AddToSolutionDictionaryCommand command = (ruleService.FindItem(commandId) as AddToSolutionDictionaryCommand);
                    if ((command != null)) {
                        command.AddWordToSolutionDictionary(this.wordElement);
                    }
                }
            }
            catch  {
            }
        }

        /// <summary>
        /// Same lookup pattern; passes only the file name, without directories, of the word's
        /// source file.
        /// </summary>
        private void IgnoreFileTimer_Tick(object sender, System.EventArgs e) {
            this.ignoreFileTimer.Stop();
            this.ignoreFileTimer.Dispose();
            this.ignoreFileTimer = null;
            try {
                RuleService ruleService = ((RuleService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(RuleService))));
                if ((ruleService != null)) {
                    uint commandId = 10243;
                    AddToIgnoreFilesCommand command = (ruleService.FindItem(commandId) as AddToIgnoreFilesCommand);
                    if ((command != null)) {
                        command.AddFileToIgnoreList(System.IO.Path.GetFileName(this.wordElement.SourceLine.SourceFile.FullName));
                    }
                }
            }
            catch  {
            }
        }

        /// <summary>
        /// Same lookup pattern with the fourth id; this call is also given the result of
        /// Path.GetFileName on the source path.
        /// </summary>
        private void IgnoreExtensionTimer_Tick(object sender, System.EventArgs e) {
            this.ignoreExtensionTimer.Stop();
            this.ignoreExtensionTimer.Dispose();
            this.ignoreExtensionTimer = null;
            try {
                RuleService ruleService = ((RuleService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(RuleService))));
                if ((ruleService != null)) {
                    uint commandId = 10244;
                    AddToIgnoreExtensionsCommand command = (ruleService.FindItem(commandId) as AddToIgnoreExtensionsCommand);
                    if ((command != null)) {
                        command.AddExtensionToIgnoreList(System.IO.Path.GetFileName(this.wordElement.SourceLine.SourceFile.FullName));
                    }
                }
            }
            catch  {
            }
        }

        /// <summary>
        /// True when the cursor is inside the pop-up, or over the word, or in the strip between
        /// them. The pop-up test is inclusive at both ends, so x equal to Width still counts as
        /// inside.
        /// </summary>
        private bool IsMouseInside(System.Drawing.Rectangle bounds) {
            System.Drawing.Point mouse = this.PointToClient(System.Windows.Forms.Cursor.Position);
            int x = mouse.X;
            int y = mouse.Y;
            if ((x >= 0)) {
                if ((x <= bounds.Width) 
                            && (y >= 0)) {
                    if ((y <= bounds.Height)) {
                        return true;
                    }
                }
            }
            // Each text view point comes back in the view's client coordinates and is converted to
            // screen coordinates through the view's window handle, so it can be compared with the
            // cursor.
            if ((this.textView != null)) {
                Microsoft.VisualStudio.OLE.Interop.POINT[] startPoints = new Microsoft.VisualStudio.OLE.Interop.POINT[1];
                this.textView.GetPointOfLineColumn(this.wordSpan.iStartLine, this.wordSpan.iStartIndex, startPoints);
                SuggestionDropDown.ScreenPoint start = new SuggestionDropDown.ScreenPoint(startPoints[0].x, startPoints[0].y);
                ClientToScreen(this.textView.GetWindowHandle(), ref start);
                Microsoft.VisualStudio.OLE.Interop.POINT[] endPoints = new Microsoft.VisualStudio.OLE.Interop.POINT[1];
                this.textView.GetPointOfLineColumn(this.wordSpan.iEndLine, this.wordSpan.iEndIndex, endPoints);
                SuggestionDropDown.ScreenPoint end = new SuggestionDropDown.ScreenPoint(endPoints[0].x, endPoints[0].y);
                ClientToScreen(this.textView.GetWindowHandle(), ref end);
                Microsoft.VisualStudio.OLE.Interop.POINT[] nextLinePoints = new Microsoft.VisualStudio.OLE.Interop.POINT[1];
                // Column 0 of the line after the word's last line gives a bottom edge for the
                // word, so its full line height counts as over the word.
                this.textView.GetPointOfLineColumn(this.wordSpan.iEndLine + 1, 0, nextLinePoints);
                SuggestionDropDown.ScreenPoint nextLine = new SuggestionDropDown.ScreenPoint(nextLinePoints[0].x, nextLinePoints[0].y);
                ClientToScreen(this.textView.GetWindowHandle(), ref nextLine);
                // Converting back to screen turns the client point into the cursor's screen
                // position again, for comparison with the converted text points.
                System.Drawing.Point screenMouse = this.PointToScreen(new System.Drawing.Point(x, y));
                int screenX = screenMouse.X;
                int screenY = screenMouse.Y;
                // Band test; for example, with start (100, 200), end (160, 200) and next line at Y
                // 218, a cursor at (130, 210) is inside.
                if ((screenX >= start.X) 
                            && ((screenY >= start.Y) 
                            && ((screenX <= end.X) 
                            && (screenY <= nextLine.Y)))) {
                    return true;
                }
                // Covers the cursor sitting above the pop-up's top edge (negative client y) but at
                // or below the word's top, right of the pop-up's left edge and not past the word's
                // end.
                if (((y < 0) 
                            && ((screenY >= start.Y) 
                            && ((x >= 0) 
                            && (screenX <= end.X))))) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The word band test from IsMouseInside without the pop-up rectangle; false when no view
        /// is set. ShowSuggestions uses it so the pop-up opens only while the cursor is over the
        /// word.
        /// </summary>
        private bool IsMouseOverWord() {
            System.Drawing.Point mouse = this.PointToClient(System.Windows.Forms.Cursor.Position);
            int x = mouse.X;
            int y = mouse.Y;
            if ((this.textView != null)) {
                Microsoft.VisualStudio.OLE.Interop.POINT[] startPoints = new Microsoft.VisualStudio.OLE.Interop.POINT[1];
                this.textView.GetPointOfLineColumn(this.wordSpan.iStartLine, this.wordSpan.iStartIndex, startPoints);
                SuggestionDropDown.ScreenPoint start = new SuggestionDropDown.ScreenPoint(startPoints[0].x, startPoints[0].y);
                ClientToScreen(this.textView.GetWindowHandle(), ref start);
                Microsoft.VisualStudio.OLE.Interop.POINT[] endPoints = new Microsoft.VisualStudio.OLE.Interop.POINT[1];
                this.textView.GetPointOfLineColumn(this.wordSpan.iEndLine, this.wordSpan.iEndIndex, endPoints);
                SuggestionDropDown.ScreenPoint end = new SuggestionDropDown.ScreenPoint(endPoints[0].x, endPoints[0].y);
                ClientToScreen(this.textView.GetWindowHandle(), ref end);
                Microsoft.VisualStudio.OLE.Interop.POINT[] nextLinePoints = new Microsoft.VisualStudio.OLE.Interop.POINT[1];
                this.textView.GetPointOfLineColumn(this.wordSpan.iEndLine + 1, 0, nextLinePoints);
                SuggestionDropDown.ScreenPoint nextLine = new SuggestionDropDown.ScreenPoint(nextLinePoints[0].x, nextLinePoints[0].y);
                ClientToScreen(this.textView.GetWindowHandle(), ref nextLine);
                System.Drawing.Point screenMouse = this.PointToScreen(new System.Drawing.Point(x, y));
                int screenX = screenMouse.X;
                int screenY = screenMouse.Y;
                if ((screenX >= start.X) 
                            && ((screenY >= start.Y) 
                            && ((screenX <= end.X) 
                            && (screenY <= nextLine.Y)))) {
                    return true;
                }
            }
            return false;
        }

        private void OnThemeChanged(object sender, System.EventArgs e) {
            this.ApplyTheme();
        }

        /// <summary>
        /// Restyles the tool tip, then pulls the tooltip background from the theme service, falling
        /// back to the default colour, and applies it to both the drop-down and its single host
        /// item.
        /// </summary>
        private void ApplyTheme() {
            this.toolTip.ApplyTheme();
            ThemeService themeService = ((ThemeService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService))));
            if ((themeService != null)) {
                SuggestionDropDown.backColor = themeService.GetSpellingTooltipBackColor(System.Drawing.Color.FromArgb(239, 239, 242));
            }
            this.BackColor = SuggestionDropDown.backColor;
            this.Items[0].BackColor = SuggestionDropDown.backColor;
        }

        /// <summary>
        /// Two sequential ints, passed by ref to ClientToScreen as the native point it updates in
        /// place.
        /// </summary>
        public struct ScreenPoint {

            public int X;

            public int Y;

            public ScreenPoint(int x, int y) {
                this.X = x;
                this.Y = y;
            }

            /// <summary>
            /// Implicit conversions let the struct and System.Drawing.Point be used in place of one
            /// another, copying X and Y.
            /// </summary>
            public static implicit operator System.Drawing.Point(SuggestionDropDown.ScreenPoint point) {
                return new System.Drawing.Point(point.X, point.Y);
            }

            public static implicit operator SuggestionDropDown.ScreenPoint(System.Drawing.Point point) {
                return new SuggestionDropDown.ScreenPoint(point.X, point.Y);
            }
        }
    }
}
