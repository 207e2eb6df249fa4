/*
 * Shows a borderless, rounded tooltip window with a bold title and either plain body text or a
 * list of clickable option links, plus an optional read-only text box with one word highlighted in
 * red. MeasureLayout computes positions into the titleBlock and bodyBlock structs and the form
 * size into formWidth and formHeight. SetBoundsCore replaces any requested size with those values,
 * and DrawContent places the links and draws text through GDI. ShowRuleTooltip moves itself onto
 * the UI thread, rebuilds the links and re-measures. Clicking a link updates activeIndex and
 * raises the selection-changed handlers, and clicking the form hides it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis {
    internal sealed class ToolTipForm : Form {
        private const int Spacing = 5;
        private const int LineHeight = 15;
        /// <summary>
        /// Passed to SetBkMode so the text DrawText draws leaves the info-colored background
        /// showing through.
        /// </summary>
        private const int TransparentBackground = 1;
        private const int ClippedOutput = 4;
        /// <summary>
        /// Invocation list maintained by AddSelectionChanged and RemoveSelectionChanged and raised
        /// from OnOptionLinkClicked; it is null while no handler is attached.
        /// </summary>
        private EventHandler selectionChanged;
        private PictureBox toolTipImage;
        private PictureBox activeOptionImage;
        private ImageList toolTipImageList;
        private RichTextBox commentTextBox;
        /// <summary>
        /// Held as mutable value-type fields, so MeasureLayout can assign members such as
        /// titleBlock.Size.Width in place; bodyBlock.Size also covers the option list when links
        /// exist.
        /// </summary>
        private ToolTipForm.TextBlock bodyBlock;
        private ToolTipForm.TextBlock titleBlock;
        /// <summary>
        /// Computed by MeasureLayout and imposed by SetBoundsCore; both stay 0 until a measurement
        /// succeeds.
        /// </summary>
        private int formWidth;
        private int formHeight;
        /// <summary>
        /// Null means no options are shown: MeasureLayout, MeasureOptions and DrawContent branch on
        /// null, and ClearOptionLinks resets the field to null.
        /// </summary>
        private LinkLabel[] optionLinks;
        /// <summary>
        /// Index of the option row that gets the marker image; DrawContent compares it with each
        /// link index, so an out-of-range value leaves the marker where it was.
        /// </summary>
        private int activeIndex;
        private ToolTipForm.TextBlock footerBlock;
        private Container components;
        /// <summary>
        /// GDI entry points used only by DrawText to render text directly onto a device context.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "SelectObject", ExactSpelling = true)]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject);
        [DllImport("gdi32", EntryPoint = "SetTextColor", ExactSpelling = true)]
        private static extern int SetTextColor(IntPtr hdc, int color);
        [DllImport("gdi32", EntryPoint = "SetBkMode", ExactSpelling = true)]
        private static extern int SetBkMode(IntPtr hdc, int mode);
        [DllImport("gdi32", EntryPoint = "DeleteObject", ExactSpelling = true)]
        private static extern int DeleteObject(IntPtr gdiObject);
        [DllImport("gdi32", EntryPoint = "ExtTextOut")]
        private static extern int ExtTextOut(IntPtr hdc, int x, int y, int options, IntPtr rect, byte[] text, int count, IntPtr spacing);
        /// <summary>
        /// Builds the form with no option links; activeIndex keeps its default of 0.
        /// </summary>
        public ToolTipForm() {
            InitializeComponent(null);
        }
        /// <summary>
        /// activeIndex is set before InitializeComponent so the first layout already knows which
        /// option row is active.
        /// </summary>
        public ToolTipForm(string[] options, int activeOptionIndex) {
            activeIndex = activeOptionIndex;
            InitializeComponent(options);
        }
        /// <summary>
        /// Outline color for the rounded border drawn in OnPaintBackground.
        /// </summary>
        private static readonly Color BorderColor = SystemColors.ButtonShadow;
        /// <summary>
        /// Lock-free add: the combined delegate is stored only if selectionChanged still holds the
        /// value it was built from. Otherwise CompareExchange returns the newer value and the loop
        /// rebuilds from it, so concurrent adds are not lost.
        /// </summary>
        public void AddSelectionChanged(EventHandler handler) {
            EventHandler current = selectionChanged;
            EventHandler previous;
            do {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref selectionChanged, combined, previous);
            } while ((object)current != (object)previous);
        }
        /// <summary>
        /// Uses the same compare-and-swap retry as AddSelectionChanged; Delegate.Remove leaves the
        /// list unchanged when the handler is absent.
        /// </summary>
        public void RemoveSelectionChanged(EventHandler handler) {
            EventHandler current = selectionChanged;
            EventHandler previous;
            do {
                previous = current;
                EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref selectionChanged, remaining, previous);
            } while ((object)current != (object)previous);
        }
        public int GetActiveIndex() {
            return activeIndex;
        }
        /// <summary>
        /// components owns the image list created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the child controls and loads the image strip from resources. When options is
        /// non-empty, it adds one auto-sized LinkLabel per option, with its index in Tag for
        /// OnOptionLinkClicked. bodyBlock and footerBlock get regular fonts before SetTitle runs
        /// with a bold placeholder title, which performs the first measurement and sizes the form.
        /// </summary>
        private void InitializeComponent(string[] options) {
            components = new Container();
            ResourceManager resources = new ResourceManager(typeof(ToolTipForm));
            toolTipImage = new PictureBox();
            activeOptionImage = new PictureBox();
            toolTipImageList = new ImageList(components);
            commentTextBox = new RichTextBox();
            SuspendLayout();
            toolTipImage.Location = new Point(4, 4);
            toolTipImage.Name = "ToolTipImage";
            toolTipImage.Size = new Size(16, 16);
            toolTipImage.TabIndex = 0;
            toolTipImage.TabStop = false;
            activeOptionImage.Location = new Point(20, 20);
            activeOptionImage.Name = "ActiveOptionImage";
            activeOptionImage.Size = new Size(16, 16);
            activeOptionImage.TabIndex = 0;
            activeOptionImage.TabStop = false;
            toolTipImageList.ImageSize = new Size(16, 16);
            toolTipImageList.ImageStream = (ImageListStreamer)resources.GetObject("ToolTipImageList.ImageStream");
            toolTipImageList.TransparentColor = Color.Transparent;
            commentTextBox.Location = new Point(8, 16);
            commentTextBox.Size = new Size(296, 32);
            commentTextBox.TabStop = false;
            commentTextBox.ReadOnly = true;
            commentTextBox.BackColor = SystemColors.Info;
            commentTextBox.BorderStyle = BorderStyle.None;
            commentTextBox.Font = new Font("Tahoma", 8f);
            commentTextBox.Visible = false;
            commentTextBox.Text = "";
            commentTextBox.Cursor = Cursors.Default;
            commentTextBox.Enter += new EventHandler(OnCommentTextBoxEnter);
            AutoScaleBaseSize = new Size(5, 13);
            BackColor = SystemColors.Info;
            ClientSize = new Size(292, 384);
            Controls.Add(toolTipImage);
            Controls.Add(activeOptionImage);
            Controls.Add(commentTextBox);
            Font = new Font("Tahoma", 8f);
            FormBorderStyle = FormBorderStyle.None;
            Name = "ToolTipTemplateForm";
            ShowInTaskbar = false;
            Text = "Form1";
            Click += new EventHandler(OnFormClick);
            DoubleClick += new EventHandler(OnFormClick);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            toolTipImage.Image = toolTipImageList.Images[3];
            activeOptionImage.Image = toolTipImageList.Images[6];
            int count, index;
            LinkLabel link;
            if (options != null) {
                if (options.Length > 0) {
                    count = options.Length;
                    optionLinks = new LinkLabel[count];
                    for (index = 0; index < count; index++) {
                        link = new LinkLabel();
                        link.LinkBehavior = LinkBehavior.HoverUnderline;
                        link.VisitedLinkColor = SystemColors.InfoText;
                        link.LinkColor = SystemColors.InfoText;
                        link.ActiveLinkColor = SystemColors.InfoText;
                        link.Text = options[index];
                        link.Tag = index;
                        link.AutoSize = true;
                        link.LinkClicked += new LinkLabelLinkClickedEventHandler(OnOptionLinkClicked);
                        optionLinks[index] = link;
                        Controls.Add(link);
                    }
                }
            }
            Font titleFont = new Font(Font, FontStyle.Bold);
            bodyBlock.TextFont = new Font(Font, FontStyle.Regular);
            footerBlock.TextFont = new Font(Font, FontStyle.Regular);
            SetTitle("Title", titleFont);
            ResumeLayout(false);
        }
        /// <summary>
        /// Moves focus from the read-only text box back to the form whenever the box is entered.
        /// </summary>
        private void OnCommentTextBoxEnter(object sender, EventArgs e) {
            Focus();
        }
        /// <summary>
        /// Tag holds the option index assigned when the link was created; the marker image moves to
        /// the clicked row before handlers are raised.
        /// </summary>
        private void OnOptionLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            LinkLabel link = (LinkLabel)sender;
            activeIndex = (int)link.Tag;
            activeOptionImage.Top = link.Top;
            if (selectionChanged != null) {
                selectionChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Wired to both Click and DoubleClick in InitializeComponent.
        /// </summary>
        private void OnFormClick(object sender, EventArgs e) {
            Hide();
        }
        protected override void OnMove(EventArgs e) {
            base.OnMove(e);
        }
        /// <summary>
        /// Every move or resize is rerouted to the measured size: requested width and height are
        /// discarded for formWidth and formHeight, while x and y pass through. If measurement
        /// throws, the base call still runs with the last computed size.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
            try {
                Graphics graphics = CreateGraphics();
                MeasureLayout(graphics, titleBlock);
            } catch {
            }
            base.SetBoundsCore(x, y, formWidth, formHeight, specified);
        }
        /// <summary>
        /// Drawing failures are swallowed so base painting still happens.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            try {
                DrawContent(e.Graphics);
            } catch {
            }
            base.OnPaint(e);
        }
        /// <summary>
        /// Each paint sets Region to the rounded outline of the full client area, so the window is
        /// clipped outside the corner arcs. Brush, pen and path are disposed after use, and any
        /// exception is swallowed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent) {
            try {
                GraphicsContainer container = pevent.Graphics.BeginContainer();
                pevent.Graphics.TranslateTransform(-Left, -Top);
                pevent.Graphics.ResetTransform();
                pevent.Graphics.EndContainer(container);
                GraphicsPath path;
                Brush brush = new SolidBrush(BackColor);
                Pen pen = new Pen(BorderColor);
                Rectangle bounds = ClientRectangle;
                Region = new Region(CreateRoundedPath(bounds));
                // Shrinking by one pixel on each side keeps the one-pixel outline inside the
                // clipping region.
                bounds.Inflate(-1, -1);
                path = CreateRoundedPath(bounds);
                pevent.Graphics.FillPath(brush, path);
                pevent.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                pevent.Graphics.DrawPath(pen, path);
                pen.Dispose();
                brush.Dispose();
                path.Dispose();
            } catch {
            }
        }
        /// <summary>
        /// May be called from another thread: when InvokeRequired, it re-enters itself on the UI
        /// thread through RuleCallback and returns. For the three spelling rules, it reads
        /// InvalidWord by reflection and highlights it in the comment text, the XML comment text or
        /// the element display name, tried in that order.
        /// </summary>
        public void ShowRuleTooltip(IRule rule, string[] options, int activeOptionIndex) {
            Type ruleType;
            object invalidWord;
            ICommentInfo comment;
            IXmlCommentInfo xmlComment;
            ICodeElementInfo codeElement;
            string displayName;
            int count, index;
            LinkLabel link;
            if (InvokeRequired) {
                Invoke(new ToolTipForm.RuleCallback(ShowRuleTooltip), new object[] { rule, options, activeOptionIndex });
                return;
            }
            ruleType = rule.GetType();
            if ((object)ruleType != null) {
                // Compared by simple type name, so any rule class with one of these names must
                // expose a readable InvalidWord property, or InvokeMember throws.
                if (ruleType.Name == "CommentsShouldBeSpelledCorrectly" || (ruleType.Name == "XmlCommentsShouldBeSpelledCorrectly" || ruleType.Name == "IdentifiersShouldBeSpelledCorrectly")) {
                    invalidWord = ruleType.InvokeMember("InvalidWord", BindingFlags.GetProperty, null, rule, null);
                    if (invalidWord != null) {
                        comment = rule.Element as ICommentInfo;
                        if (comment != null) {
                            HighlightWord(comment.Text, invalidWord.ToString());
                        } else {
                            xmlComment = rule.Element as IXmlCommentInfo;
                            if (xmlComment != null) {
                                HighlightWord(xmlComment.Text, invalidWord.ToString());
                            } else {
                                codeElement = rule.Element as ICodeElementInfo;
                                if (codeElement != null) {
                                    displayName = codeElement.DisplayName;
                                    HighlightWord(displayName, invalidWord.ToString());
                                }
                            }
                        }
                    }
                }
            }
            activeIndex = activeOptionIndex;
            NativeMethods.LockWindowUpdate(Handle);
            SuspendLayout();
            // Old links are removed before new ones are made, so optionLinks ends up null when
            // options is null or empty, which MeasureLayout treats as the no-options layout.
            ClearOptionLinks();
            if (options != null && options.Length > 0) {
                count = options.Length;
                optionLinks = new LinkLabel[count];
                for (index = 0; index < count; index++) {
                    link = new LinkLabel();
                    link.LinkBehavior = LinkBehavior.HoverUnderline;
                    link.VisitedLinkColor = SystemColors.InfoText;
                    link.LinkColor = SystemColors.InfoText;
                    link.ActiveLinkColor = SystemColors.InfoText;
                    link.Text = options[index];
                    link.Tag = index;
                    link.AutoSize = true;
                    link.LinkClicked += new LinkLabelLinkClickedEventHandler(OnOptionLinkClicked);
                    optionLinks[index] = link;
                    Controls.Add(link);
                }
            }
            // Re-applying the current title and font reruns MeasureLayout, resizes the form to fit
            // the new links and comment box, and draws.
            SetTitle(titleBlock.Text, titleBlock.TextFont);
            ResumeLayout(false);
            NativeMethods.LockWindowUpdate(IntPtr.Zero);
        }
        /// <summary>
        /// Hides and empties the comment box and stores the title, but does not re-measure; the
        /// size changes on the next SetBoundsCore or SetTitle(title, font) call.
        /// </summary>
        public void SetTitle(string title) {
            commentTextBox.Visible = false;
            commentTextBox.Text = string.Empty;
            titleBlock.Text = title;
        }
        /// <summary>
        /// Loads text into the comment box and colors each case-sensitive match of word red,
        /// searching again from just past each match. The loop ends when Find returns -1 or a match
        /// ends at the end of the text. Example: in "teh cat teh", "teh" is found at 0, then at 8
        /// when searching from 3; 8+3 = 11 equals the length, so the loop stops. Null or empty text
        /// leaves the box unchanged.
        /// </summary>
        private void HighlightWord(string text, string word) {
            if (text != null) {
                if (text.Length > 0) {
                    commentTextBox.Visible = true;
                    commentTextBox.Text = text;
                    int wordLength = word.Length;
                    int position = 0;
                    position = commentTextBox.Find(word, position, RichTextBoxFinds.MatchCase);
                    int next;
                    for (; position != -1; position = next) {
                        commentTextBox.Select(position, wordLength);
                        commentTextBox.SelectionColor = Color.Red;
                        if (position + wordLength >= text.Length) {
                            break;
                        }
                        next = commentTextBox.Find(word, position + wordLength, RichTextBoxFinds.MatchCase);
                    }
                    // Zero selection length leaves no selection visible after the last match.
                    commentTextBox.SelectionLength = 0;
                }
            }
        }
        /// <summary>
        /// Switches to the plain-body layout: clearing the comment box and option links makes
        /// MeasureOptions measure bodyBlock.Text. Like SetTitle(string), it does not re-measure by
        /// itself.
        /// </summary>
        public void SetTitleAndBody(string title, string body) {
            commentTextBox.Visible = false;
            commentTextBox.Text = string.Empty;
            ClearOptionLinks();
            bodyBlock.Text = body;
            titleBlock.Text = title;
        }
        /// <summary>
        /// Measures and resizes at once: setting Width and Height passes through SetBoundsCore,
        /// which measures again and applies formWidth and formHeight. Errors go to the registered
        /// IHandledExceptionService instead of propagating, and the Graphics is disposed in either
        /// case.
        /// </summary>
        private void SetTitle(string title, Font font) {
            Graphics graphics = CreateGraphics();
            try {
                try {
                    titleBlock.Text = title;
                    titleBlock.TextFont = font;
                    MeasureLayout(graphics, titleBlock);
                    Width = formWidth;
                    Height = formHeight;
                    Invalidate();
                    DrawContent(graphics);
                } catch (Exception exception) {
                    IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    service.HandledExceptionHandler(exception);
                }
            } finally {
                graphics.Dispose();
            }
        }
        /// <summary>
        /// Returns early when the passed block has no font; otherwise it lays out titleBlock, the
        /// comment box, the icons and the body, then sets formWidth and formHeight. Any exception
        /// is swallowed and leaves the earlier values.
        /// </summary>
        private void MeasureLayout(Graphics graphics, ToolTipForm.TextBlock block) {
            SizeF maxSize = default;
            int charactersFitted = default, linesFilled = default;
            try {
                if (block.TextFont == null) {
                    return;
                }
                maxSize = new SizeF(3000f, 3000f);
                StringFormat format = new StringFormat(StringFormatFlags.LineLimit);
                // Measured against a 3000-by-3000 limit with LineLimit, so only whole lines count
                // toward the size.
                titleBlock.Size = graphics.MeasureString(titleBlock.Text, titleBlock.TextFont, maxSize, format, out charactersFitted, out linesFilled);
                titleBlock.Size.Width = titleBlock.Size.Width + 5f;
                // textBottom is the lowest text so far: the title height, plus the comment box
                // height and 5 pixels when the box has text.
                float textBottom = titleBlock.Size.Height;
                if (commentTextBox.Text != null) {
                    if (commentTextBox.Text.Length > 0) {
                        // The comment box sits 10 pixels below the title and is sized to its
                        // measured text plus 20 pixels in each direction.
                        commentTextBox.Location = new Point(toolTipImage.Left, (int)titleBlock.Location.Y + (int)titleBlock.Size.Height + 10);
                        SizeF commentSize = graphics.MeasureString(commentTextBox.Text, commentTextBox.Font, maxSize, format, out charactersFitted, out linesFilled);
                        commentTextBox.Size = new Size((int)commentSize.Width + 20, (int)commentSize.Height + 20);
                        textBottom += commentTextBox.Height + 5;
                    }
                }
                bodyBlock.Size = MeasureOptions(graphics);
                bodyBlock.Size.Width = bodyBlock.Size.Width + 5f;
                bodyBlock.Size.Height = bodyBlock.Size.Height + 5f;
                toolTipImage.Left = 5;
                toolTipImage.Top = 5;
                toolTipImage.Height = 18;
                toolTipImage.Width = 18;
                if (optionLinks != null) {
                    activeOptionImage.Left = 5;
                    activeOptionImage.Height = 16;
                    activeOptionImage.Width = 16;
                    activeOptionImage.Visible = true;
                } else {
                    activeOptionImage.Visible = false;
                    activeOptionImage.Left = 5;
                    activeOptionImage.Height = 0;
                    activeOptionImage.Width = 0;
                }
                if (titleBlock.Text.Length > 0) {
                    // The body starts 10 pixels below the taller of the 18-pixel icon and the text
                    // stack. Example: a 14-pixel title with no comment gives textBottom 14, so the
                    // icon wins and Y is 28.
                    bodyBlock.Location.Y = toolTipImage.Height > textBottom ? toolTipImage.Height + 10 : textBottom + 10f;
                } else {
                    // With an empty title, the icon is hidden and the body moves up to the 5-pixel
                    // top margin.
                    toolTipImage.Visible = false;
                    bodyBlock.Location.Y = 5f;
                }
                titleBlock.Location.Y = 5f;
                // Body top plus body height, which already includes 5, plus another 5. Example: Y
                // 28 and three 17-pixel links give 51+5 = 56, so formHeight is 28+56+5 = 89.
                formHeight = (int)(bodyBlock.Location.Y + bodyBlock.Size.Height + 5f);
                // Title text starts 10 pixels right of the icon width, at X 28. Option links share
                // that indent, which leaves room for the marker at X 5, while plain body text
                // starts at 10.
                titleBlock.Location.X = toolTipImage.Width;
                titleBlock.Location.X = titleBlock.Location.X + 10f;
                if (optionLinks != null) {
                    bodyBlock.Location.X = titleBlock.Location.X;
                } else {
                    bodyBlock.Location.X = 10f;
                }
                // The width is taken from the widest right edge plus a 5-pixel margin. The comment
                // box is compared against whichever of the body and the title is wider.
                float bodyRight = bodyBlock.Location.X + bodyBlock.Size.Width;
                float titleRight = titleBlock.Location.X + titleBlock.Size.Width;
                float textRight = bodyRight > titleRight ? bodyRight : titleRight;
                // Example: body right edge 150, title right edge 120, comment box at X 5 with
                // width 200; 205 > 150, so formWidth is 210.
                if (commentTextBox.Text != null && commentTextBox.Text.Length > 0 && commentTextBox.Location.X + commentTextBox.Width > textRight) {
                    formWidth = commentTextBox.Location.X + commentTextBox.Width + 5;
                } else {
                    formWidth = (int)(textRight + 5f);
                }
            } catch {
            }
        }
        /// <summary>
        /// Stacks the links downward from the body origin and moves the marker to the active row,
        /// then draws the title. Without links, the title and body are drawn together only when the
        /// body text is non-empty.
        /// </summary>
        private void DrawContent(Graphics graphics) {
            try {
                PointF optionLocation = bodyBlock.Location;
                int top = (int)optionLocation.Y;
                if (optionLinks != null) {
                    for (int count = optionLinks.Length, index = 0; index < count; index++) {
                        LinkLabel link = optionLinks[index];
                        link.Location = new Point((int)optionLocation.X, top);
                        if (index == activeIndex) {
                            activeOptionImage.Top = top;
                        }
                        top += link.Height;
                    }
                    DrawText(graphics, titleBlock.Text, titleBlock.TextFont, SystemColors.InfoText, titleBlock.Location.X, titleBlock.Location.Y);
                } else if (bodyBlock.Text != null) {
                    if (bodyBlock.Text.Length > 0) {
                        DrawText(graphics, titleBlock.Text, titleBlock.TextFont, SystemColors.InfoText, titleBlock.Location.X, titleBlock.Location.Y);
                        DrawText(graphics, bodyBlock.Text, bodyBlock.TextFont, SystemColors.InfoText, bodyBlock.Location.X, bodyBlock.Location.Y);
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// Joins four 90-degree arcs of radius 5, clockwise from the top-left corner. Consecutive
        /// arcs are linked by straight edges, and CloseFigure adds the last edge back to the start.
        /// </summary>
        private GraphicsPath CreateRoundedPath(Rectangle bounds) {
            GraphicsPath path = new GraphicsPath();
            int radius = 5;
            path.StartFigure();
            path.AddArc(bounds.Left, bounds.Top, radius * 2, radius * 2, 180f, 90f);
            path.AddArc(bounds.Right - radius * 2, bounds.Top, radius * 2, radius * 2, 270f, 90f);
            path.AddArc(bounds.Right - radius * 2, bounds.Bottom - radius * 2, radius * 2, radius * 2, 0f, 90f);
            path.AddArc(bounds.Left, bounds.Bottom - radius * 2, radius * 2, radius * 2, 90f, 90f);
            path.CloseFigure();
            return path;
        }
        /// <summary>
        /// With links, the height is the sum of their heights and the width is the widest link,
        /// both as AutoSize set them. Otherwise, non-empty body text is measured, and an empty size
        /// is returned when there is neither.
        /// </summary>
        private SizeF MeasureOptions(Graphics graphics) {
            int totalHeight = 0;
            int maxWidth = 0;
            int count, index;
            LinkLabel link;
            SizeF maxSize = default;
            StringFormat format;
            int charactersFitted = default, linesFilled = default;
            if (optionLinks != null) {
                for (count = optionLinks.Length, index = 0; index < count; index++) {
                    link = optionLinks[index];
                    totalHeight += link.Height;
                    if (maxWidth < link.Width) {
                        maxWidth = link.Width;
                    }
                }
            } else if (bodyBlock.Text != null) {
                if (bodyBlock.Text.Length > 0) {
                    maxSize = new SizeF(3000f, 3000f);
                    format = new StringFormat(StringFormatFlags.LineLimit);
                    return graphics.MeasureString(bodyBlock.Text, bodyBlock.TextFont, maxSize, format, out charactersFitted, out linesFilled);
                }
            }
            return new SizeF((float)maxWidth, (float)totalHeight);
        }
        /// <summary>
        /// Detaches the links from Controls without disposing them; called before new links are
        /// built and when switching to body text.
        /// </summary>
        private void ClearOptionLinks() {
            if (optionLinks != null) {
                for (int count = optionLinks.Length, index = 0; index < count; index++) {
                    Controls.Remove(optionLinks[index]);
                }
            }
            optionLinks = null;
        }
        /// <summary>
        /// Draws through GDI: the font becomes an HFONT selected into the device context, and the
        /// text is encoded in the system default code page and output at the given point. The
        /// finally block restores the previous font, deletes the HFONT and releases the HDC before
        /// the Graphics can be used again.
        /// </summary>
        private void DrawText(Graphics graphics, string text, Font font, Color color, float x, float y) {
            IntPtr hdc = graphics.GetHdc();
            IntPtr hFont = font.ToHfont();
            IntPtr oldFont = IntPtr.Zero;
            try {
                oldFont = SelectObject(hdc, hFont);
                SetTextColor(hdc, ColorTranslator.ToWin32(color));
                SetBkMode(hdc, TransparentBackground);
                ExtTextOut(hdc, (int)x, (int)y, ClippedOutput, IntPtr.Zero, Encoding.Default.GetBytes(text), text.Length, IntPtr.Zero);
            } finally {
                if (oldFont != IntPtr.Zero) {
                    SelectObject(hdc, oldFont);
                }
                DeleteObject(hFont);
                graphics.ReleaseHdc(hdc);
            }
        }
        /// <summary>
        /// Mutable value type: a copy, such as bodyBlock.Location read into a local in DrawContent,
        /// does not write back to the field.
        /// </summary>
        public struct TextBlock {
            public string Text;
            public PointF Location;
            public SizeF Size;
            public Brush FillBrush;
            public Font TextFont;
            public TextBlock(string text, PointF location, SizeF size, Brush fillBrush, Font textFont) {
                Text = text;
                Location = location;
                Size = size;
                FillBrush = fillBrush;
                TextFont = textFont;
            }
        }
        /// <summary>
        /// Matches ShowRuleTooltip's signature so the call can be marshalled through Invoke.
        /// </summary>
        private delegate void RuleCallback(IRule rule, string[] options, int activeOptionIndex);
    }
}
