/*
 * A user control that takes an HTML string, normalizes its whitespace and named entities, and
 * hands it to the parsing steps SplitHtml, CollectMatchingIndexes and BuildHierarchy before
 * repainting through RefreshPicture. Drawing and mouse input run through a child picture box whose
 * Paint, MouseUp and MouseMove events are routed to PaintPage, HandleLinkClick and
 * HandleMouseMove, while a vertical scroll bar feeds HandleScroll and HandleIdleTick. Parsed
 * output lives in shared fields such as nodes, nodeCount, textY and defaultFont, which
 * DocumentTitle and LastWrittenY read back. The constructor must run InitializeComponent before
 * any property that touches the picture box, such as BackColor or Html, is used.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        /// <summary>
        /// Win32 window style bit for a thin border, OR-ed into CreateParams.Style when BorderStyle
        /// is FixedSingle.
        /// </summary>
        private const int WS_BORDER = 0x800000;
        /// <summary>
        /// Win32 extended style bit for a sunken edge, OR-ed into CreateParams.ExStyle when
        /// BorderStyle is Fixed3D.
        /// </summary>
        private const int WS_EX_CLIENTEDGE = 0x200;

        // Events
        public event HyperlinkClickEventHandler HyperlinkClick
        {
            // Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
            // calls cannot lose a handler while the delegate chain is rebuilt.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Delegate.Combine returns value itself when the field is still null, so the first
                // subscriber needs no special case.
                this.hyperlinkClickHandler = (HyperlinkClickEventHandler)Delegate.Combine(this.hyperlinkClickHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                // Delegate.Remove yields null once the last handler is removed, so callers must
                // null-check hyperlinkClickHandler before invoking it.
                this.hyperlinkClickHandler = (HyperlinkClickEventHandler)Delegate.Remove(this.hyperlinkClickHandler, value);
            }
        }

        public event LoadImageEventHandler LoadImage
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Same combining pattern as HyperlinkClick, kept in a separate field so the two
                // events never share handlers.
                this.loadImageHandler = (LoadImageEventHandler)Delegate.Combine(this.loadImageHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.loadImageHandler = (LoadImageEventHandler)Delegate.Remove(this.loadImageHandler, value);
            }
        }


        // Properties
        public static string Version
        {
            get
            {
                return "1.0.1";
            }
        }

        public bool AutoScale
        {
            get { return autoScale; }
            set { autoScale = value; }
        }

        public string DefaultFontName
        {
            get { return defaultFontName; }
            set { defaultFontName = value; }
        }

        public float DefaultFontSize
        {
            get { return defaultFontSize; }
            set { defaultFontSize = value; }
        }

        public int LastWrittenY
        {
            get
            {
                // Bottom of the last text line: for example textY of 100.4 with a font Height of
                // 13 gives 113.4, rounded to 113. Reads defaultFont, so it needs a font to have
                // been set first.
                return (int)Math.Round((double)(textY + defaultFont.Height));
            }
        }

        /// <summary>
        /// Hides the base property so a change is mirrored onto the picture box, which covers most
        /// of the control's area.
        /// </summary>
        public new Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Skipping equal colours avoids a needless repaint.
                if (!base.BackColor.Equals(value))
                {
                    base.BackColor = value;
                    this.GetHtmlPictureBox().BackColor = value;
                    this.Invalidate();
                    // Update after Invalidate forces the repaint now rather than waiting for the
                    // message queue.
                    this.Update();
                }
            }
        }

        [Category("Appearance")]
        public BorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                if (value != borderStyle)
                {
                    borderStyle = value;
                    // Window styles are read only when a handle is created, so the handle is
                    // rebuilt for CreateParams to apply the new border.
                    this.RecreateHandle();
                }
            }
        }

        public bool EnableTooltips
        {
            get { return enableTooltips; }
            set { enableTooltips = value; }
        }

        public string Html
        {
            get
            {
                return html;
            }
            set
            {
                // A null assignment is ignored, leaving the previous HTML and its parsed state in
                // place.
                if (value == null)
                {
                    return;
                }
                isHtmlLoaded = false;
                // The wait cursor is restored in the finally block even if parsing throws.
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    // Line breaks become spaces before anything else, so the source is handled as
                    // one line.
                    html = Strings.Replace(Strings.Replace(value, "\n", " ", 1, -1, CompareMethod.Binary), "\r", " ", 1, -1, CompareMethod.Binary);
                    this.GetHtmlPictureBox().BackColor = defaultBackground;
                    contentWidth = this.Width;
                    contentHeight = this.Height;
                    // Runs after the size is captured and before parsing.
                    ApplyFont();
                    int AnsiValue = 60;
                    // Each named entity becomes a numeric reference padded to three digits, so 60
                    // becomes "&#060;". Entities that are already numeric pass through unchanged.
                    html = Strings.Replace(html, "&lt;", String.Concat("&#", AnsiValue.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'), ";"), 1, -1, CompareMethod.Binary);
                    // Same padded numeric form as the &lt; replacement: 62 becomes "&#062;".
                    int ASCIIvalue = 62;
                    html = Strings.Replace(html, "&gt;", String.Concat("&#", ASCIIvalue.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'), ";"), 1, -1, CompareMethod.Binary);
                    int quoteValue = 34;
                    html = Strings.Replace(html, "&quot;", String.Concat("&#", quoteValue.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'), ";"), 1, -1, CompareMethod.Binary);
                    int spaceValue = 32;
                    // Once &nbsp; becomes "&#032;" it is no longer a literal space, so the
                    // collapsing passes below leave it alone.
                    html = Strings.Replace(html, "&nbsp;", String.Concat("&#", spaceValue.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'), ";"), 1, -1, CompareMethod.Binary);
                    // Entities whose codes already have three digits are written out directly.
                    html = Strings.Replace(html, "&copy;", "&#169;", 1, -1, CompareMethod.Binary);
                    html = Strings.Replace(html, "&deg;", "&#176;", 1, -1, CompareMethod.Binary);
                    int ampersandValue = 38;
                    // &amp; is replaced after the other named entities, so an input such as
                    // "&amp;lt;" becomes "&#038;lt;" rather than turning into "&#060;".
                    html = Strings.Replace(html, "&amp;", String.Concat("&#", ampersandValue.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'), ";"), 1, -1, CompareMethod.Binary);
                    html = Strings.Replace(html, "&middot;", "&#183;", 1, -1, CompareMethod.Binary);
                    html = Strings.Replace(html, "\t", " ", 1, -1, CompareMethod.Binary);
                    html = Strings.Replace(html, "\r\n", " ", 1, -1, CompareMethod.Binary);
                    // Each pass halves a run of spaces, rounded up, so runs of up to eight spaces
                    // collapse to one: 8 becomes 4, then 2, then 1, while a run of 9 ends as 2.
                    html = Strings.Replace(Strings.Replace(Strings.Replace(html, "  ", " ", 1, -1, CompareMethod.Binary), "  ", " ", 1, -1, CompareMethod.Binary), "  ", " ", 1, -1, CompareMethod.Binary);
                    // Any hovered link is cleared and the cached source reset before parsing, so
                    // no state from the previous document survives.
                    ClearCurrentLink();
                    htmlSource = "";
                    // The three parsing steps run in this fixed order.
                    SplitHtml();
                    CollectMatchingIndexes();
                    BuildHierarchy();
                    // Without a parent the control is not shown, so only parsing is done here and
                    // drawing is left for later.
                    if (this.Parent != null)
                    {
                        RefreshPicture(false);
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        public bool EnableScroll
        {
            get
            {
                return enableScroll;
            }
            set
            {
                enableScroll = value;
            }
        }

        public bool EnableAnchors
        {
            get
            {
                return enableAnchors;
            }
            set
            {
                enableAnchors = value;
            }
        }

        public string DocumentTitle
        {
            get
            {
                // Returns "Unknown" when nothing is parsed or no title node exists.
                string FunctionReturnValue = "Unknown";
                if ((nodeCount > 0))
                {
                    short i;
                    // The loop stops one short of the array's upper bound so nodes[i + 1], the
                    // node holding the title text, is always within range.
                    for (i = 0; (i <= Information.UBound(nodes, 1) - 1); i++)
                    {
                        if ((nodes[i].Mode == ItemState.InternalTitle))
                        {
                            FunctionReturnValue = DecodeEntities(nodes[i + 1].TagStr);
                            break;
                        }
                    }
                }
                return FunctionReturnValue;
            }
        }

        public bool UseGdiPlus
        {
            get
            {
                return useGdiPlus;
            }
            set
            {
                useGdiPlus = value;
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;

                // BorderStyle.None matches neither case and leaves the base styles unchanged.
                switch (borderStyle)
                {

                    case BorderStyle.FixedSingle:

                        createParams.Style = createParams.Style | WS_BORDER;

                        break;
                    case BorderStyle.Fixed3D:

                        createParams.ExStyle = createParams.ExStyle | WS_EX_CLIENTEDGE;

                        break;
                }

                return createParams;
            }
        }


        /// <summary>
        /// Only managed components are released, and only on an explicit dispose; base.Dispose
        /// disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SetVScrollBar(new System.Windows.Forms.VScrollBar());
            this.SetHtmlPictureBox(new System.Windows.Forms.PictureBox());
            this.SetToolTip(new System.Windows.Forms.ToolTip(this.components));
            this.SuspendLayout();
            // 
            // VScrollBar
            // 
            this.GetVScrollBar().Location = new System.Drawing.Point(192, 30);
            this.GetVScrollBar().Name = "VScrollBar";
            this.GetVScrollBar().Size = new System.Drawing.Size(22, 74);
            this.GetVScrollBar().TabIndex = 1;
            // 
            // HtmlPictureBox
            // 
            this.GetHtmlPictureBox().Name = "HtmlPictureBox";
            this.GetHtmlPictureBox().Size = new System.Drawing.Size(118, 100);
            this.GetHtmlPictureBox().TabIndex = 2;
            this.GetHtmlPictureBox().TabStop = false;
            // 
            // HyperLabel
            // 
            this.Controls.Add(this.GetHtmlPictureBox());
            this.Controls.Add(this.GetVScrollBar());
            this.Name = "HyperLabel";
            this.Size = new System.Drawing.Size(290, 150);
            this.ResumeLayout(false);

        }

        [AccessedThroughProperty("VScrollBar")]
        private VScrollBar vScrollBar;

        internal VScrollBar GetVScrollBar()
        {
            return vScrollBar;
        }

        /// <summary>
        /// Handlers move from the old scroll bar to the new one, so swapping scroll bars never
        /// leaves a stale subscription firing.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void SetVScrollBar(VScrollBar value)
        {
            // A new delegate with the same target and method compares equal to the one added
            // earlier, which is why -= can remove it.
            ScrollEventHandler scrollEventHandler = this.HandleScroll;
            // ValueChanged is routed to HandleIdleTick as well, so value changes made in code are
            // handled, not only user scrolling.
            EventHandler valueChangedEventHandler = this.HandleIdleTick;
            if (vScrollBar != null)
            {
                vScrollBar.Scroll -= scrollEventHandler;
                vScrollBar.ValueChanged -= valueChangedEventHandler;
            }
            vScrollBar = value;
            if (vScrollBar != null)
            {
                vScrollBar.Scroll += scrollEventHandler;
                vScrollBar.ValueChanged += valueChangedEventHandler;
            }
        }

        [AccessedThroughProperty("HtmlPictureBox")]
        private PictureBox htmlPictureBox;

        internal PictureBox GetHtmlPictureBox()
        {
            return htmlPictureBox;
        }

        /// <summary>
        /// Same swap pattern as SetVScrollBar, for the picture box's paint and mouse events.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void SetHtmlPictureBox(PictureBox value)
        {
            PaintEventHandler paintEventHandler = this.PaintPage;
            MouseEventHandler mouseUpEventHandler = this.HandleLinkClick;
            MouseEventHandler mouseMoveEventHandler = this.HandleMouseMove;
            if (htmlPictureBox != null)
            {
                htmlPictureBox.Paint -= paintEventHandler;
                htmlPictureBox.MouseUp -= mouseUpEventHandler;
                htmlPictureBox.MouseMove -= mouseMoveEventHandler;
            }
            htmlPictureBox = value;
            if (htmlPictureBox != null)
            {
                htmlPictureBox.Paint += paintEventHandler;
                // Clicks fire on MouseUp, not MouseDown.
                htmlPictureBox.MouseUp += mouseUpEventHandler;
                htmlPictureBox.MouseMove += mouseMoveEventHandler;
            }
        }
        [AccessedThroughProperty("ToolTip")]
        private ToolTip toolTip;
        /// <summary>
        /// Backing delegate for HyperlinkClick; null when there are no subscribers.
        /// </summary>
        private HyperLabel.HyperlinkClickEventHandler hyperlinkClickHandler;
        private HyperLabel.LoadImageEventHandler loadImageHandler;
        private BorderStyle borderStyle;
        private string defaultFontName;
        private float defaultFontSize;
        private string html;
        /// <summary>
        /// Count of parsed nodes; DocumentTitle searches nodes only when this is above zero.
        /// </summary>
        private int nodeCount;
        private HierarchyNode[] nodes;
        private string[] imageSources;
        private string[] tagAttributeValues;
        private bool enableScroll;
        private bool enableAnchors;
        private bool enableTooltips;
        private int lineCount;
        private int[] lineBreaks;
        private int contentWidth;
        private int contentHeight;
        private string htmlSource;
        private bool autoScale;
        private Color backgroundColor;
        private float scaleX;
        /// <summary>
        /// Vertical text position that LastWrittenY adds the font height to.
        /// </summary>
        private float textY;
        private Font defaultFont;
        private int updateDepth;
        private bool isHtmlLoaded;
        private bool useGdiPlus;
        private Stack colorStack;
        // Required designer variable.
        private IContainer components;
        /// <summary>
        /// Used both as the initial control colour and as the picture box colour each time Html is
        /// set.
        /// </summary>
        private static readonly Color defaultBackground = Color.White;

        internal ToolTip GetToolTip()
        {
            return toolTip;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void SetToolTip(ToolTip value)
        {
            toolTip = value;
        }


        public HyperLabel()
        {
            // Handlers are attached before InitializeComponent creates the child controls.
            base.KeyDown += this.HyperLabel_KeyDown;
            base.Paint += this.DrawBackground;
            base.Resize += this.HandleResize;

            // Created here so it exists before any HTML is parsed.
            this.colorStack = new Stack();

            autoScale = true; // Enable scaling HTML content to control's size automatically
            enableTooltips = true;
            enableAnchors = true;
            defaultFontName = "Arial";
            defaultFontSize = 8.25f;
            // Content size is taken from the default size, before InitializeComponent resizes the
            // control to 290 by 150; the Html setter refreshes it later.
            contentWidth = this.Width;
            contentHeight = this.Height;

            // base.BackColor is used because the overriding setter would touch the picture box,
            // which does not exist yet.
            base.BackColor = defaultBackground;

            // This call is required by the Designer.
            InitializeComponent();
        }

    }

}
