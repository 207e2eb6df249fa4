/*
 * Shows one review finding as a tooltip made of four stacked parts: a header with a severity tag,
 * a description drawn from HTML that can collapse to one line, a list of correction links, and an
 * ignore link. Callers set HelpLink before Description, because the Description setter builds
 * HelpLink into the HTML once. They then call SetCorrectOptions and finally Initialize, which
 * measures the description and lays everything out through ResizeToolTip. Clicks are passed
 * outward through the three events. The layout state shared between these methods is the link
 * collection and the measured description height.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Analysis;
using Infragistics.Win.Misc;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.WinForms.Controls;

namespace TalreLio.CodeItRight.InstantReview
{

    /// <summary>
    /// User control displays an addin instant review inside the Visual Studio Code Editor.
    /// </summary>
    public sealed class InstantReviewToolTipUserControl : UserControl
    {
        /// <summary>
        /// Appended to the text before it is measured in IsDescriptionTooLongForTooltip, so the
        /// measurement leaves room for a trailing link; the leading spaces count toward the width.
        /// </summary>
        private const string SMORE_LABEL_TEXT = "    More...";
        private const string IGNORE_LABEL_TEXT = "Ignore This Violation";
        /// <summary>
        /// Vertical gap that ResizeToolTip puts between the last correction link and the ignore
        /// row.
        /// </summary>
        private const int ICON_MARGIN = 16;
        private const int LABEL_MARGIN = 5;

        /// <summary>
        /// Links now shown in the correction panel, in creation order; ResizeToolTip stacks them in
        /// this order. SetCorrectOptions clears it unconditionally, so it must never be null.
        /// </summary>
        private ICollection<CorrectLinkUserControl> _viewer_correction_links;
        /// <summary>
        /// Height the description reached when Initialize drew it at full height; expanding sizes
        /// the label to this value plus 5.
        /// </summary>
        private int _last_description_size_height;
        private Bitmap _pb_ignore_violation;
        /// <summary>
        /// One bitmap passed to every correction link that SetCorrectOptions creates.
        /// </summary>
        private Bitmap _image_correct_option;
        private Bitmap _image_expand;
        private Bitmap _image_collapse;

        private System.ComponentModel.IContainer components = null;
        private Panel _header_panel;
        private Label _header_label;
        private Label _divider_label;
        private Panel _description_panel;
        private UltraButton _expand_button;
        private HyperLabel _hyperLabel;
        private Panel _correction_panel;
        private Label _correction_label;
        private LinkLabel _ignore_link_label;
        private Label _shortDescription;
        private Label _severityLabel;
        private PictureBox _pbIconIgnoreViolation;

        #region Events

        public delegate void HelpLinkInvoker(string url);

        /// <summary>
        /// Receives the zero-based position of the option in the array given to SetCorrectOptions.
        /// </summary>
        public delegate void CorrectLinkInvoker(int index);

        /// <summary>
        /// Raised with the ignore link label as sender and empty arguments.
        /// </summary>
        public event EventHandler IgnoreLinkClicked;

        public event HelpLinkInvoker HelpLinkClicked;

        public event CorrectLinkInvoker CorrectLinkClicked;

        #endregion

        #region Construction

        /// <summary>
        /// Create a new instance of the <see cref="InstantReviewToolTipUserControl"/> class.
        /// </summary>
        public InstantReviewToolTipUserControl()
        {
            _viewer_correction_links = new Collection<CorrectLinkUserControl>();
            InitializeComponent();

            _pb_ignore_violation = IconResources.IgnoreViolation.ToBitmap();
            _image_correct_option = IconResources.CorrectOption.ToBitmap();
            _image_expand = IconResources.expand_icon;
            _image_collapse = IconResources.collapse_icon;

            // Link colours come from the theme only when Constants.Version matches one of these
            // four strings; otherwise the designer defaults remain.
            if (Constants.Version == "11.0"
                || Constants.Version == "12.0"
                || Constants.Version == "14.0"
                || Constants.Version == "15.0")
            {
                ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
                // The chained assignment gives every link state the same colour, so a visited or
                // pressed link does not change colour.
                _ignore_link_label.ForeColor = _ignore_link_label.VisitedLinkColor = _ignore_link_label.ActiveLinkColor = _ignore_link_label.LinkColor = theme.GetHyperlinkColor();
            }
        }

        #endregion

        #region Public properties

        public string Header
        {
            get { return _header_label.Text; }
            set { _header_label.Text = value; }
        }

        /// <summary>
        /// Read only inside the Description setter, so assigning it afterwards leaves the "more..."
        /// anchor unchanged.
        /// </summary>
        public string HelpLink { get; set; }

        public string Description
        {
            // Returns the rewritten HTML, not the text that was passed to the setter.
            get { return _hyperLabel.Html; }
            set
            {
                string name = value;
                ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
                string stringColor = ColorTranslator.ToHtml(theme.GetThemedSysColor(Color.FromArgb(64, 64, 64)));
                string hyperLinkColor = ColorTranslator.ToHtml(theme.GetHyperlinkColor());
                // Each span is turned into a font switch: close the current font and open a
                // coloured one, then the closing span reopens the default font. The balance holds
                // because the whole text is wrapped in an opening font tag below. For example,
                // "Use <span class=\"code-fragment\">x</span> now" shows x in brown and "now" in
                // the default colour. A null value throws at the first Replace.
                name = name.Replace("<span class=\"code-fragment\">", "</font><font color='brown' face='Tahoma' size='4'>");
                name = name.Replace("<span class=\"code-fragment-comment\">", "</font><font color='green' face='Tahoma' size='4'>");
                name = name.Replace("</span>", "</font><font face='Tahoma' size='4' color='" + stringColor + "'>");                
                // The placeholders are {0} for the rewritten text, {1} for HelpLink as the href,
                // and {2} for the themed link colour used for link, vlink and alink. The default
                // text colour is concatenated into the format string rather than passed as an
                // argument.
                _hyperLabel.Html = String.Format(System.Globalization.CultureInfo.InvariantCulture, "<html><body link='{2}' vlink='{2}' alink='{2}'><font face='Tahoma' size='4' color='" + stringColor + "'>{0}    <a href='{1}'>more...</a></font></body></html>", name, HelpLink, hyperLinkColor);
            }
        }

        public string SeverityLabelText
        {
            get { return _severityLabel.Text; }
            set { _severityLabel.Text = value; }
        }

        public Color SeverityLabelForeColor
        {
            get { return _severityLabel.ForeColor; }
            set { _severityLabel.ForeColor = value; }
        }

        public Color SeverityLabelBackColor
        {
            get { return _severityLabel.BackColor; }
            set { _severityLabel.BackColor = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Replaces the current links with one new link per option. A null array leaves no links
        /// and leaves the ignore row where it was. An empty array creates no links but moves the
        /// ignore row to 18 px below the correction label.
        /// </summary>
        public void SetCorrectOptions(string[] options)
        {
            // Deregister previous event handlers and remove previous labels:
            if(_viewer_correction_links != null)
            {
                foreach(CorrectLinkUserControl label in _viewer_correction_links)
                {
                    // Deregister labels event handler:
                    label.RemoveCorrectLinkHandler(new CorrectLinkInvoker(CorrectionLabelClickedHandler));

                    // Remove label:
                    label.Parent.Controls.Remove(label);
                }
            }

            // Clear previous labels collection:
            _viewer_correction_links.Clear();

            // Set correction options:
            if(null != options)
            {
                int option_count = options.Length;
                // Numbering starts at the correction label's tab index, so the links follow it in
                // tab order; with a label index of 1 the links get 2, 3 and so on.
                int index = _correction_label.TabIndex;

                // Get position of next control (correction link):
                int next_item_y_coord =
                    this._correction_label.Location.Y +
                    this._correction_label.Size.Height + 10;

                // Foreach option create a correction label:
                for(int cur_option_index = 0; cur_option_index < option_count; cur_option_index++)
                {
                    string option = options[cur_option_index];

                    // Create a correction label:
                    CorrectLinkUserControl ctrl_correction = new CorrectLinkUserControl(_image_correct_option);
                    ctrl_correction.AutoSize = true;
                    ctrl_correction.Location = new Point(4, next_item_y_coord);
                    ctrl_correction.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
                    // This size is provisional; ResizeToolTip later resets each link's size and
                    // its vertical position.
                    ctrl_correction.Size = new Size(53, 15);
                    ctrl_correction.TabIndex = ++index;
                    ctrl_correction.Visible = true;
                    ctrl_correction.SetText(option);
                    // CorrectLinkLabel_LinkClicked unboxes this index as an int and passes it
                    // through CorrectionLabelClickedHandler to CorrectLinkClicked.
                    ctrl_correction.Tag = cur_option_index;
                    ctrl_correction.AddCorrectLinkHandler(new CorrectLinkInvoker(CorrectionLabelClickedHandler));

                    this._correction_panel.Controls.Add(ctrl_correction);
                    this._viewer_correction_links.Add(ctrl_correction);

                    next_item_y_coord += ctrl_correction.Height;
                }

                // Move the ignore icon and link below the correction links:
                _pbIconIgnoreViolation.Location = new Point(
                    _pbIconIgnoreViolation.Location.X,
                    next_item_y_coord + 8);

                _ignore_link_label.Location = new Point(
                    _ignore_link_label.Location.X,
                    next_item_y_coord + 8);
            }
        }

        /// <summary>
        /// Prepares the ToolTip control for display in the editor.
        /// </summary>
        public void Initialize()
        {
            // Set the ignore violation icon:
            _pbIconIgnoreViolation.Image = _pb_ignore_violation;
            // Starts in the expanded state with the "..." label hidden, so the toggle called below
            // takes its collapse branch.
            _shortDescription.Visible = false;
            _expand_button.Visible = false;

            // Resize control with new size:
            ResizeToolTip();

            // Write description with full height:
            _hyperLabel.Height = 222;
            // Draws the HTML at a height of 222 and takes LastWrittenY as the height the
            // description needs.
            _hyperLabel.RefreshPicture(false);
            _last_description_size_height = _hyperLabel.LastWrittenY;

            // If the description is cut off, show the expand button and collapse the description.
            if(_last_description_size_height > 22)
            {
                _expand_button.Visible = true;
                ctrl_expand_LinkClicked(this, EventArgs.Empty);
            }

            // The label ends at the one-line height either way; the collapse branch has already
            // set it to 22 when it ran.
            _hyperLabel.Height = 22;
        }

        #endregion

        #region Private methods

        void HyperLabel_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            if (HelpLinkClicked != null)
            {
                HelpLinkClicked(e.HRef);
            }
        }

        private void CorrectionLabelClickedHandler(int index)
        {
            if (CorrectLinkClicked != null)
            {
                CorrectLinkClicked(index);
            }
        }

        /// <summary>
        /// Toggles between one line and full height. LockWindowUpdate stops repaints of this window
        /// during the resize, and the finally block unlocks with IntPtr.Zero even if a step throws.
        /// </summary>
        private void ctrl_expand_LinkClicked(object sender, EventArgs e)
        {
            try {
                bool old_val = NativeMethods.LockWindowUpdate(this.Handle);
                if (_shortDescription.Visible)
                {
                    // Expand description:
                    _shortDescription.Visible = !_shortDescription.Visible;
                    // Although named width, this is the height increase. With a measured height of
                    // 60 and a current height of 22 it is 43, so the label becomes 65 high and the
                    // panel grows from 43 to 86.
                    int width = _last_description_size_height - _hyperLabel.Size.Height + 5;
                    _hyperLabel.Size = new Size(_hyperLabel.Size.Width, _last_description_size_height + 5);
                    // Processes queued window messages, so the label's new size is handled before
                    // the expand image and the panel change.
                    Application.DoEvents();
                    _expand_button.Appearance.Image = _image_collapse;
                    _description_panel.Size = new Size(390, _description_panel.Size.Height + width);
                }
                else
                {
                    // Collapse description:
                    _expand_button.Appearance.Image = _image_expand;
                    // Collapsing always returns to fixed sizes (label 22, panel 43) instead of
                    // undoing the increase.
                    _hyperLabel.Size = new Size(_hyperLabel.Size.Width, 22);
                    _description_panel.Size = new Size(_description_panel.Size.Width, 43);
                    _shortDescription.Visible = !_shortDescription.Visible;
                }

                ResizeToolTip();

                if (_shortDescription.Visible)
                {
                    // "..." sits left of the expand button, over the right end of the description
                    // label, so it is brought in front to stay visible.
                    _shortDescription.BringToFront();
                }
            } finally {
                bool old_val = NativeMethods.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Handle the LinkClicked event on the IgnoreThisViolationLinkLabel control.
        /// It fires the user-defined ignoreLinkClicked event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The event arguments.</param>
        private void _ignore_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Check if the user-defined ignoreLinkClicked event is assigned:
            if(null != IgnoreLinkClicked)
            {
                IgnoreLinkClicked(_ignore_link_label, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resizes and repositions the tooltip controls to fit their content.
        /// </summary>
        private void ResizeToolTip()
        {
            // Resize:
            Width = Math.Max(_header_label.Size.Width + 10, 400);

            // Position expand button:
            _expand_button.Location = new Point(Width - _expand_button.Size.Width - 5, _expand_button.Location.Y);

            // Position short description label:
            _shortDescription.Location = new Point(
                _expand_button.Location.X - _shortDescription.Size.Width - 5, 
                _shortDescription.Location.Y);

            // Resize description label:
            _hyperLabel.Width = _expand_button.Location.X - _hyperLabel.Location.X - 5;

            // Resize correction labels:
            int height = 4;
            // Each link becomes as wide as the space to the right of its x, and as tall as its
            // wrapped text plus 4. Links after the first move to 4 px below the previous one,
            // while the first keeps its position. height starts at 4 and adds each link plus 4, so
            // two 20 px links give 52.
            using (Graphics f_graph = this.CreateGraphics())
            {
                CorrectLinkUserControl previous_label = null;
                foreach(CorrectLinkUserControl current_label in _viewer_correction_links)
                {
                    // Resize current label:
                    SizeF score_y = f_graph.MeasureString(
                        current_label.GetText(), current_label.Font, (this.Width - current_label.Location.X));

                    current_label.Size = new Size(this.Width - current_label.Location.X, (int)score_y.Height + 4);

                    // Reposition next label with a margin between:
                    if (null != previous_label)
                    {
                        current_label.Location = new Point(current_label.Location.X, previous_label.Top + previous_label.Height + 4);
                    }
                    height += current_label.Height + 4;

                    // Save current label:
                    previous_label = current_label;
                }
            }

            // Move images:
            _pbIconIgnoreViolation.Location = new Point(
                _pbIconIgnoreViolation.Location.X,
                ICON_MARGIN + _correction_label.Location.Y + _correction_label.Size.Height + height);

            _ignore_link_label.Location = new Point(
                _ignore_link_label.Location.X, ICON_MARGIN + _correction_label.Location.Y + _correction_label.Size.Height + height);

            // The correction panel ends 10 px below the ignore link.
            _correction_panel.Size = new Size(
                _correction_panel.Width,
                _ignore_link_label.Location.Y + _ignore_link_label.Height + 10);

            // Resize UserControl & Panels:
            this.Size = new Size(
                this.Width, 
                _header_panel.Height + 
                _divider_label.Height + 
                _description_panel.Height + 
                _correction_panel.Height);
        }

        /// <summary>
        /// Measures the text plus " More..." in the width left of the expand button, capped at 200
        /// px high, and returns true if it is taller than the description label. With width 400,
        /// button 20 and label x 3, the measuring width is 372.
        /// </summary>
        private bool IsDescriptionTooLongForTooltip(string text)
        {
            text = text + SMORE_LABEL_TEXT;
            using (Graphics graphics = CreateGraphics())
            {
                SizeF score = graphics.MeasureString(
                    text, this._hyperLabel.Font,
                    new SizeF(
                        this.Width 
                        - this._expand_button.Width 
                        - LABEL_MARGIN 
                        - this._hyperLabel.Location.X, 200), 
                        StringFormat.GenericTypographic
                );

                // Compares height of the measured text and height of the description label
                return (score.Height > this._hyperLabel.Size.Height);
            }
        }

        /// <summary>
        /// Changes colors theme for Instant Review ToolTip
        /// </summary>
        internal void ApplyThemeColors()
        {
            ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            ForeColor = theme.GetPlainTextForeColor();
            BackColor = theme.GetPlainTextBackColor();
            // The header text uses the plain-text background colour. The themed header background
            // is set only for the version strings below; otherwise the header keeps its designer
            // blue.
            _header_label.ForeColor = theme.GetPlainTextBackColor();

            _description_panel.BackColor = theme.GetPlainTextBackColor();

            // The same themed colour of 64,64,64 is used as the default text colour in the
            // Description setter.
            _shortDescription.ForeColor = _hyperLabel.ForeColor = _correction_label.ForeColor = theme.GetThemedSysColor(Color.FromArgb(64, 64, 64));

            this._correction_panel.BackColor = theme.GetPlainTextBackColor();

            if (Constants.Version == "11.0"
                || Constants.Version == "12.0"
                || Constants.Version == "14.0"
                || Constants.Version == "15.0")
            {
                _header_label.BackColor = _header_panel.BackColor = theme.GetThemedColor("IRTooltipHeaderBackColor", Color.FromArgb(43, 122, 157));
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true if the method  has been called directly, otherwise false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it is not null.
            if(disposing)
            {
                if(null != components)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls. The docked panels are added in reverse, so the last one
        /// added, the header, is docked first at the top, followed by the divider and the
        /// description, with the correction panel docked to the bottom. The description font size
        /// is 9.75 scaled by the value from GuiHelper.GetDPI divided by 96, then rounded: 96 gives
        /// 10 and 144 gives 15.
        /// </summary>
        private void InitializeComponent()
        {
            this._header_panel = new Panel();
            this._header_label = new Label();
            this._divider_label = new Label();
            this._description_panel = new Panel();
            this._shortDescription = new Label();
            this._expand_button = new UltraButton();
            this._hyperLabel = new HyperLabel();
            this._correction_panel = new Panel();
            this._ignore_link_label = new LinkLabel();
            this._correction_label = new Label();
            this._severityLabel = new Label();
            this._pbIconIgnoreViolation = new PictureBox();
            this._header_panel.SuspendLayout();
            this._description_panel.SuspendLayout();
            this._correction_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // HeaderPanel
            // 
            this._header_panel.BackColor = Color.FromArgb(63, 181, 232);
            this._header_panel.Controls.Add(this._header_label);
            this._header_panel.Controls.Add(this._severityLabel);
            this._header_panel.Dock = DockStyle.Top;
            this._header_panel.Location = new Point(0, 0);
            this._header_panel.Name = "HeaderPanel";
            this._header_panel.Size = new Size(478, 35);
            this._header_panel.TabIndex = 0;
            // 
            // SeverityLabel
            // 
            this._severityLabel.AutoSize = true;
            this._severityLabel.BackColor = Color.FromArgb(219, 237, 255);
            this._severityLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point);
            this._severityLabel.ForeColor = Color.FromArgb(71, 119, 166);
            this._severityLabel.Location = new Point(5, 2);
            this._severityLabel.Name = "SeverityLabel";
            this._severityLabel.Size = new Size(71, 12);
            this._severityLabel.TabIndex = 0;
            this._severityLabel.Text = "Warning";
            // 
            // HeaderLabel
            // 
            this._header_label.AutoSize = true;
            this._header_label.BackColor = Color.FromArgb(63, 181, 232);
            this._header_label.Font = new Font("Tahoma", 11F, FontStyle.Bold, GraphicsUnit.Point);
            this._header_label.ForeColor = Color.White;
            this._header_label.Location = new Point(3, 14);
            this._header_label.Name = "HeaderLabel";
            this._header_label.Size = new Size(71, 21);
            this._header_label.TabIndex = 0;
            this._header_label.Text = "Header";
            // 
            // DividerLabel
            // 
            this._divider_label.Dock = DockStyle.Top;
            this._divider_label.Location = new Point(0, 40);
            this._divider_label.Name = "DividerLabel";
            this._divider_label.Size = new Size(478, 1);
            this._divider_label.TabIndex = 1;
            this._divider_label.Text = "label1";
            // 
            // DescriptionPanel
            // 
            this._description_panel.BackColor = Color.White;
            this._description_panel.Controls.Add(this._shortDescription);
            this._description_panel.Controls.Add(this._expand_button);
            this._description_panel.Controls.Add(this._hyperLabel);
            this._description_panel.Dock = DockStyle.Top;
            this._description_panel.Location = new Point(0, 41);
            this._description_panel.Name = "DescriptionPanel";
            this._description_panel.Size = new Size(478, 43);
            this._description_panel.TabIndex = 2;
            // 
            // ShortDescriptionLabel
            // 
            this._shortDescription.AutoSize = true;
            this._shortDescription.BackColor = Color.Transparent;
            this._shortDescription.ForeColor = Color.FromArgb(64, 64, 64);
            this._shortDescription.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
            this._shortDescription.Location = new Point(309, 14);
            this._shortDescription.Name = "ShortDescriptionLabel";
            this._shortDescription.Size = new Size(16, 15);
            this._shortDescription.TabIndex = 2;
            this._shortDescription.Text = "...";
            // 
            // ExpandButton
            // 
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this._expand_button.Appearance = appearance1;
            this._expand_button.ShowFocusRect = false;
            this._expand_button.ShowOutline = false;
            this._expand_button.BackColor = Color.Transparent;
            this._expand_button.BackColorInternal = Color.Transparent;
            this._expand_button.Location = new Point(455, 12);
            this._expand_button.Name = "ExpandButton";
            this._expand_button.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Borderless;
            this._expand_button.Font = this.Font;
            this._expand_button.Size = new Size(20, 20);
            this._expand_button.TabIndex = 1;
            this._expand_button.Click += new EventHandler(this.ctrl_expand_LinkClicked);
            // 
            // DescriptionLabel
            // 
            this._hyperLabel.AutoScale = false;
            this._hyperLabel.BackColor = Color.Transparent;
            this._hyperLabel.DefaultFontName = "Tahoma";
            int dpi = GuiHelper.GetDPI();
            float scale = dpi / 96f;
            this._hyperLabel.DefaultFontSize = (float)Math.Round((float)(9.75 * scale));
            this._hyperLabel.ForeColor = Color.FromArgb(64, 64, 64);
            this._hyperLabel.Location = new Point(3, 10);
            this._hyperLabel.Name = "DescriptionLabel";
            this._hyperLabel.Size = new Size(71, 22);
            this._hyperLabel.TabIndex = 0;
            this._hyperLabel.Text = "Description";
            this._hyperLabel.UseGdiPlus = false;
            this._hyperLabel.HyperlinkClick += new HyperLabel.HyperlinkClickEventHandler(this.HyperLabel_HyperlinkClick);
            // 
            // CorrectionPanel
            // 
            this._correction_panel.BackColor = Color.White;
            this._correction_panel.Controls.Add(this._ignore_link_label);
            this._correction_panel.Controls.Add(this._pbIconIgnoreViolation);
            this._correction_panel.Controls.Add(this._correction_label);
            this._correction_panel.Font = new Font("Tahoma", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            this._correction_panel.Dock = DockStyle.Bottom;
            this._correction_panel.Location = new Point(0, 84);
            this._correction_panel.Name = "CorrectionPanel";
            this._correction_panel.Size = new Size(478, 176);
            this._correction_panel.TabIndex = 3;
            // 
            // IgnoreThisViolationPictureBox
            // 
            this._pbIconIgnoreViolation.Location = new Point(4, 95);
            this._pbIconIgnoreViolation.Name = "IgnoreThisViolationPictureBox";
            this._pbIconIgnoreViolation.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
            this._pbIconIgnoreViolation.Size = new Size(16, 16);
            this._pbIconIgnoreViolation.TabIndex = 0;
            this._pbIconIgnoreViolation.TabStop = false;
            // 
            // IgnoreThisViolationLinkLabel
            // 
            this._ignore_link_label.AutoSize = true;
            this._ignore_link_label.Location = new Point(22, 95);
            this._ignore_link_label.Name = "IgnoreThisViolationLinkLabel";
            this._ignore_link_label.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)), true);
            this._ignore_link_label.Size = new Size(89, 15);
            this._ignore_link_label.TabIndex = 4;
            this._ignore_link_label.TabStop = true;
            this._ignore_link_label.Text = IGNORE_LABEL_TEXT;
            this._ignore_link_label.LinkClicked += new LinkLabelLinkClickedEventHandler(this._ignore_link_LinkClicked);
            // 
            // CorrectionLabel
            // 
            this._correction_label.AutoSize = true;
            this._correction_label.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)), true);
            this._correction_label.ForeColor = Color.FromArgb(64, 64, 64);
            this._correction_label.Location = new Point(3, 1);
            this._correction_label.Name = "CorrectionLabel";
            this._correction_label.Size = new Size(149, 18);
            this._correction_label.TabIndex = 1;
            this._correction_label.Text = "Correction Options";
            // 
            // InstantReviewToolTipUserControl
            // 
            this.BackColor = Color.White;
            this.Controls.Add(this._correction_panel);
            this.Controls.Add(this._description_panel);
            this.Controls.Add(this._divider_label);
            this.Controls.Add(this._header_panel);
            this.Name = "InstantReviewToolTipUserControl";
            this.Size = new Size(478, 360);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this._header_panel.ResumeLayout(false);
            this._header_panel.PerformLayout();
            this._description_panel.ResumeLayout(false);
            this._description_panel.PerformLayout();
            this._correction_panel.ResumeLayout(false);
            this._correction_panel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// A correction option shown as an icon followed by a link.
        /// </summary>
        private sealed class CorrectLinkUserControl : UserControl
        {
            /// <summary>
            /// Handlers added through AddCorrectLinkHandler; they are invoked with this control's
            /// Tag when the link is clicked.
            /// </summary>
            private CorrectLinkInvoker _correct_link_clicked;
            private System.ComponentModel.IContainer components = null;
            private LinkLabel _correct_link_label;
            private PictureBox _correct_picture_box;

            public CorrectLinkUserControl(Bitmap image)
            {
                InitializeComponent();
                // Uses the bitmap that the caller passes in, which the parent gives to every link.
                _correct_picture_box.Image = image;

                if (Constants.Version == "11.0"
                    || Constants.Version == "12.0"
                    || Constants.Version == "14.0"
                    || Constants.Version == "15.0")
                {
                    ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
                    _correct_link_label.ForeColor = _correct_link_label.VisitedLinkColor = _correct_link_label.ActiveLinkColor = _correct_link_label.LinkColor = theme.GetHyperlinkColor();
                }
            }

            public void AddCorrectLinkHandler(CorrectLinkInvoker handler)
            {
                _correct_link_clicked += handler;
            }

            public void RemoveCorrectLinkHandler(CorrectLinkInvoker handler)
            {
                _correct_link_clicked -= handler;
            }

            public string GetText()
            {
                return _correct_link_label.Text;
            }

            public void SetText(string text)
            {
                _correct_link_label.Text = text;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (null != components)
                    {
                        components.Dispose();
                    }
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// The label, docked to fill, is added before the picture box, which is docked left, so
            /// the label takes the width that remains to the right of the icon.
            /// </summary>
            private void InitializeComponent()
            {
                this._correct_picture_box = new PictureBox();
                this._correct_link_label = new LinkLabel();
                this.SuspendLayout();
                // 
                // CorrectPictureBox
                // 
                this._correct_picture_box.Location = new Point(0, 0);
                this._correct_picture_box.BackColor = Color.Transparent;
                this._correct_picture_box.Name = "CorrectPictureBox";
                this._correct_picture_box.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
                this._correct_picture_box.Dock = DockStyle.Left;
                this._correct_picture_box.Size = new Size(16, 16);
                this._correct_picture_box.TabIndex = 0;
                this._correct_picture_box.TabStop = false;
                // 
                // CorrectLinkLabel
                // 
                this._correct_link_label.BackColor = Color.Transparent;
                this._correct_link_label.Location = new Point(18, 0);
                this._correct_link_label.Name = "CorrectLinkLabel";
                this._correct_link_label.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
                this._correct_link_label.Size = new Size(100, 20);
                this._correct_link_label.Dock = DockStyle.Fill;
                this._correct_link_label.TabIndex = 1;
                this._correct_link_label.TabStop = true;
                this._correct_link_label.Text = "";
                this._correct_link_label.LinkClicked += new LinkLabelLinkClickedEventHandler(this.CorrectLinkLabel_LinkClicked);
                // 
                // CorrectLinkUserControl
                // 
                this.BackColor = Color.Transparent;
                this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
                this.Controls.Add(this._correct_link_label);
                this.Controls.Add(this._correct_picture_box);
                this.Name = "CorrectLinkUserControl";
                this.Size = new Size(100, 20);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.ResumeLayout(false);
            }

            private void CorrectLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
            {
                if (_correct_link_clicked != null)
                {
                    // Tag must hold the int set by SetCorrectOptions; if it does not, the unboxing
                    // cast throws.
                    _correct_link_clicked((int)this.Tag);
                }
            }
        }
    }
}
