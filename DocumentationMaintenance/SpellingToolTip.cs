/*
 * Shows a spelling-suggestion popup for one misspelled word: ShowSuggestions rebuilds one
 * clickable link per suggestion, then repositions and relabels the fixed action links and sizes
 * the whole control to fit them. Clicking a suggestion raises CorrectionChosen with that
 * suggestion's index, and each fixed link raises its own parameterless event, so subscribers must
 * already know the word and file. ApplyTheme recolours the control from the theme service when one
 * is registered. The layout depends on the docking set up in InitializeComponent: a header panel,
 * a one-pixel divider, and a correction panel that fills the rest.
 */
namespace DocumentationMaintenance {
    internal class SpellingToolTip : System.Windows.Forms.UserControl {
        public event SpellingToolTip.CorrectionChosenHandler CorrectionChosen;
        public event System.EventHandler RenameRequested;
        public event System.EventHandler UserDictionaryRequested;
        public event System.EventHandler SolutionDictionaryRequested;
        public event System.EventHandler IgnoreFileRequested;
        public event System.EventHandler IgnoreExtensionRequested;
        private static System.Drawing.Bitmap correctOptionImage;
        private static System.Drawing.Bitmap userDictionaryImage;
        private static System.Drawing.Bitmap dictionaryImage;
        private static System.Drawing.Bitmap ignoreFileImage;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel headerPanel;
        private System.Windows.Forms.Label headerLabel;
        private System.Windows.Forms.Label headerRightLabel;
        private System.Windows.Forms.Label severityLabel;
        private System.Windows.Forms.Label dividerLabel;
        private System.Windows.Forms.Panel correctionPanel;
        private System.Windows.Forms.Label correctionLabel;
        private System.Windows.Forms.LinkLabel renameToLinkLabel;
        private System.Windows.Forms.LinkLabel addToUserDictionaryLinkLabel;
        private System.Windows.Forms.LinkLabel addToSolutionDictionaryLinkLabel;
        private System.Windows.Forms.LinkLabel ignoreFileLinkLabel;
        private System.Windows.Forms.LinkLabel ignoreExtensionLinkLabel;
        /// <summary>
        /// Holds the suggestion links created by the last ShowSuggestions call, so the next call
        /// can unhook, remove and dispose them before building new ones.
        /// </summary>
        private System.Collections.Generic.ICollection<SpellingToolTip.CorrectLinkUserControl> correctLinks = new System.Collections.ObjectModel.Collection<SpellingToolTip.CorrectLinkUserControl>();
        /// <summary>
        /// The bitmaps are static, so each new instance overwrites the images shared by every
        /// instance.
        /// </summary>
        public SpellingToolTip() {
            InitializeComponent();
            userDictionaryImage = TalreLio.GhostDoc.VsPackage.ToolUserDictionary;
            dictionaryImage = TalreLio.GhostDoc.VsPackage.ToolDictionary;
            ignoreFileImage = UiResources.IgnoreOption.ToBitmap();
            correctOptionImage = UiResources.CorrectOption.ToBitmap();
        }
        /// <summary>
        /// Each call replaces the previous contents, so repeated calls neither pile up links nor
        /// leave stale handlers. Layout runs top to bottom from correctionLabel's Y offset. The
        /// running width starts from the header labels and grows to the widest measured item.
        /// </summary>
        public void ShowSuggestions(string word, string filePath, System.Collections.Generic.List<string> suggestions) {
            // Replaces the shared static image with the shell icon for this file's type.
            ignoreFileImage = ShellIcons.GetFileBitmap(filePath, ShellIcons.IconSize.Large, false, System.Drawing.Color.Transparent);
            if (correctLinks != null) {
                // The handler must be removed and the control detached before disposal, or the
                // disposed link would still sit in the panel and hold a delegate to this control.
                foreach (SpellingToolTip.CorrectLinkUserControl oldLink in correctLinks) {
                    oldLink.CorrectionChosen -= new SpellingToolTip.CorrectionChosenHandler(OnCorrectionChosen);
                    oldLink.Parent.Controls.Remove(oldLink);
                    oldLink.Dispose();
                }
            }
            correctLinks.Clear();
            using (System.Drawing.Graphics graphics = CreateGraphics()) {
                // Width is seeded so both header labels fit side by side. For example, 80 + 60 +
                // 10 gives a starting width of 150 before any text is measured.
                float width = severityLabel.Width + headerRightLabel.Width + 10;
                int top = correctionLabel.Location.Y;
                // With a null list, the whole block is skipped: no action link is moved or
                // relabelled, and the height falls back to correctionLabel's Y plus the fixed
                // margins.
                if (suggestions != null) {
                    int count = suggestions.Count;
                    // Tab order continues from correctionLabel. If its index is 1 and there are
                    // three suggestions, the links get 2, 3 and 4, rename gets 5, and the four
                    // remaining links get 6 to 9.
                    int tabIndex = correctionLabel.TabIndex;
                    System.Drawing.SizeF size;
                    for (int i = 0; i < count; i++) {
                        string suggestion = suggestions[i];
                        SpellingToolTip.CorrectLinkUserControl link = new SpellingToolTip.CorrectLinkUserControl(null);
                        link.AutoSize = true;
                        link.Location = new System.Drawing.Point(renameToLinkLabel.Location.X, top);
                        link.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
                        link.TabIndex = ++tabIndex;
                        link.TabStop = true;
                        link.CorrectText = suggestion;
                        // The Tag carries the suggestion's position in the list, and the link
                        // sends it back on click, so it must stay a boxed int.
                        link.Tag = i;
                        link.CorrectionChosen += new SpellingToolTip.CorrectionChosenHandler(OnCorrectionChosen);
                        correctionPanel.Controls.Add(link);
                        correctLinks.Add(link);
                        // Only the suggestion text is measured here, using the same bold font the
                        // link shows.
                        size = graphics.MeasureString(suggestion, link.Font);
                        width = System.Math.Max(width, size.Width);
                        top += link.Height;
                    }
                    // An 8-pixel gap separates the suggestions from the rename link, but only when
                    // at least one suggestion was added.
                    if (correctLinks.Count != 0) {
                        top += 8;
                    }
                    renameToLinkLabel.Location = new System.Drawing.Point(renameToLinkLabel.Location.X, top);
                    size = graphics.MeasureString(renameToLinkLabel.Text, renameToLinkLabel.Font);
                    // Measured text width is truncated to int and padded by 5 pixels. A 61.7-wide
                    // string gives a width of 66.
                    renameToLinkLabel.Width = (int)size.Width + 5;
                    width = System.Math.Max(width, renameToLinkLabel.Width + renameToLinkLabel.Location.X);
                    renameToLinkLabel.TabIndex = ++tabIndex;
                    renameToLinkLabel.TabStop = true;
                    top += renameToLinkLabel.Height + 4;
                    // Each action link sits 8 pixels below the running top, then top advances by
                    // the link's height plus 4. With top 100 and height 15, this link lands at 108
                    // and top becomes 119.
                    addToUserDictionaryLinkLabel.Location = new System.Drawing.Point(addToUserDictionaryLinkLabel.Location.X, top + 8);
                    addToUserDictionaryLinkLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Add '{0}' to User Dictionary", new object[]{word});
                    size = graphics.MeasureString(addToUserDictionaryLinkLabel.Text, addToUserDictionaryLinkLabel.Font);
                    addToUserDictionaryLinkLabel.Width = (int)size.Width + 5;
                    addToUserDictionaryLinkLabel.TabIndex = ++tabIndex;
                    addToUserDictionaryLinkLabel.TabStop = true;
                    width = System.Math.Max(width, addToUserDictionaryLinkLabel.Width + addToUserDictionaryLinkLabel.Location.X);
                    top += addToUserDictionaryLinkLabel.Height + 4;
                    addToSolutionDictionaryLinkLabel.Location = new System.Drawing.Point(addToSolutionDictionaryLinkLabel.Location.X, top + 8);
                    addToSolutionDictionaryLinkLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Add '{0}' to Solution Dictionary", new object[]{word});
                    size = graphics.MeasureString(addToSolutionDictionaryLinkLabel.Text, addToSolutionDictionaryLinkLabel.Font);
                    addToSolutionDictionaryLinkLabel.Width = (int)size.Width + 5;
                    addToSolutionDictionaryLinkLabel.TabIndex = ++tabIndex;
                    addToSolutionDictionaryLinkLabel.TabStop = true;
                    width = System.Math.Max(width, addToSolutionDictionaryLinkLabel.Width + addToSolutionDictionaryLinkLabel.Location.X);
                    // The extra 8 pixels widen the gap between the dictionary options and the
                    // ignore options.
                    top += addToSolutionDictionaryLinkLabel.Height + 4 + 8;
                    ignoreFileLinkLabel.Location = new System.Drawing.Point(ignoreFileLinkLabel.Location.X, top + 8);
                    // Only the file name part of the path is shown, not its folder.
                    ignoreFileLinkLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Ignore '{0}' file", new object[]{System.IO.Path.GetFileName(filePath)});
                    size = graphics.MeasureString(ignoreFileLinkLabel.Text, ignoreFileLinkLabel.Font);
                    ignoreFileLinkLabel.Width = (int)size.Width + 5;
                    ignoreFileLinkLabel.TabIndex = ++tabIndex;
                    ignoreFileLinkLabel.TabStop = true;
                    width = System.Math.Max(width, ignoreFileLinkLabel.Width + ignoreFileLinkLabel.Location.X);
                    top += ignoreFileLinkLabel.Height + 4;
                    ignoreExtensionLinkLabel.Location = new System.Drawing.Point(ignoreExtensionLinkLabel.Location.X, top + 8);
                    // Path.GetExtension keeps the leading dot, so "a.cs" shows as '.cs'. A path
                    // without an extension shows empty quotes.
                    ignoreExtensionLinkLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Ignore '{0}' extension", new object[]{System.IO.Path.GetExtension(filePath)});
                    size = graphics.MeasureString(ignoreExtensionLinkLabel.Text, ignoreExtensionLinkLabel.Font);
                    ignoreExtensionLinkLabel.Width = (int)size.Width + 5;
                    ignoreExtensionLinkLabel.TabIndex = ++tabIndex;
                    ignoreExtensionLinkLabel.TabStop = true;
                    width = System.Math.Max(width, ignoreExtensionLinkLabel.Width + ignoreExtensionLinkLabel.Location.X);
                    top += ignoreExtensionLinkLabel.Height + 4 + 8;
                }
                // The correction panel is docked below the header and divider, so their heights
                // are added to the content height plus a bottom margin of 8.
                Height = top + 8 + headerPanel.Height + dividerLabel.Height;
                Width = (int)width;
                // The right header label is re-anchored 4 pixels inside the new right edge,
                // because the width was only just computed.
                headerRightLabel.Left = (int)width - headerRightLabel.Width - 4;
            }
        }
        public void Noop() {
        }
        /// <summary>
        /// Relays the index from whichever suggestion link was clicked. Nothing happens when no one
        /// subscribes.
        /// </summary>
        private void OnCorrectionChosen(int index) {
            if (CorrectionChosen != null) {
                CorrectionChosen(index);
            }
        }
        /// <summary>
        /// This handler and the four below raise their matching event with this control as sender
        /// and no extra data.
        /// </summary>
        private void RenameToLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            if (RenameRequested != null) {
                RenameRequested(this, System.EventArgs.Empty);
            }
        }
        private void AddToUserDictionaryLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            if (UserDictionaryRequested != null) {
                UserDictionaryRequested(this, System.EventArgs.Empty);
            }
        }
        private void AddToSolutionDictionaryLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            if (SolutionDictionaryRequested != null) {
                SolutionDictionaryRequested(this, System.EventArgs.Empty);
            }
        }
        private void IgnoreFileLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            if (IgnoreFileRequested != null) {
                IgnoreFileRequested(this, System.EventArgs.Empty);
            }
        }
        private void IgnoreExtensionLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            if (IgnoreExtensionRequested != null) {
                IgnoreExtensionRequested(this, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// Without a ThemeService in ServiceManager the colours are left as they are. All four link
        /// colours are set so the visited and active states keep the theme colour. Suggestion links
        /// are themed in their own constructor, not here.
        /// </summary>
        internal void ApplyTheme() {
            ThemeService themeService = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService == null) {
                return;
            }
            ForeColor = themeService.GetPlainTextForeColor();
            BackColor = themeService.GetPlainTextBackColor();
            // The correction panel gets its own themed background, separate from the control's
            // BackColor, since it fills everything under the header.
            correctionPanel.BackColor = themeService.GetSpellingTooltipBackColor(System.Drawing.Color.FromArgb(239, 239, 242));
            addToUserDictionaryLinkLabel.ForeColor = addToUserDictionaryLinkLabel.LinkColor = addToUserDictionaryLinkLabel.VisitedLinkColor = addToUserDictionaryLinkLabel.ActiveLinkColor = themeService.GetHyperlinkColor();
            addToSolutionDictionaryLinkLabel.ForeColor = addToSolutionDictionaryLinkLabel.LinkColor = addToSolutionDictionaryLinkLabel.VisitedLinkColor = addToSolutionDictionaryLinkLabel.ActiveLinkColor = themeService.GetHyperlinkColor();
            renameToLinkLabel.ForeColor = renameToLinkLabel.LinkColor = renameToLinkLabel.VisitedLinkColor = renameToLinkLabel.ActiveLinkColor = themeService.GetHyperlinkColor();
            ignoreFileLinkLabel.ForeColor = ignoreFileLinkLabel.LinkColor = ignoreFileLinkLabel.VisitedLinkColor = ignoreFileLinkLabel.ActiveLinkColor = themeService.GetHyperlinkColor();
            ignoreExtensionLinkLabel.ForeColor = ignoreExtensionLinkLabel.LinkColor = ignoreExtensionLinkLabel.VisitedLinkColor = ignoreExtensionLinkLabel.ActiveLinkColor = themeService.GetHyperlinkColor();
        }
        /// <summary>
        /// Only the components container is disposed here. Child controls in Controls are disposed
        /// by the base UserControl.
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
        /// Layout is suspended while all properties are set, then resumed once at the end. Docking
        /// is applied from the last-added control backwards, so the header docks first at the top,
        /// then the divider, and the correction panel fills what is left. The link positions and
        /// the '{0}' texts are placeholders that ShowSuggestions overwrites.
        /// </summary>
        private void InitializeComponent() {
            headerPanel = new System.Windows.Forms.Panel();
            headerLabel = new System.Windows.Forms.Label();
            severityLabel = new System.Windows.Forms.Label();
            dividerLabel = new System.Windows.Forms.Label();
            headerRightLabel = new System.Windows.Forms.Label();
            correctionPanel = new System.Windows.Forms.Panel();
            renameToLinkLabel = new System.Windows.Forms.LinkLabel();
            addToUserDictionaryLinkLabel = new System.Windows.Forms.LinkLabel();
            addToSolutionDictionaryLinkLabel = new System.Windows.Forms.LinkLabel();
            ignoreFileLinkLabel = new System.Windows.Forms.LinkLabel();
            ignoreExtensionLinkLabel = new System.Windows.Forms.LinkLabel();
            correctionLabel = new System.Windows.Forms.Label();
            correctionPanel.SuspendLayout();
            SuspendLayout();
            headerPanel.BackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            headerPanel.Controls.Add(headerLabel);
            headerPanel.Controls.Add(severityLabel);
            headerPanel.Controls.Add(headerRightLabel);
            headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            headerPanel.Location = new System.Drawing.Point(0, 0);
            headerPanel.Name = "HeaderPanel";
            headerPanel.Size = new System.Drawing.Size(478, 23);
            headerPanel.TabIndex = 0;
            severityLabel.AutoSize = true;
            severityLabel.BackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            severityLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            severityLabel.ForeColor = System.Drawing.Color.White;
            severityLabel.Location = new System.Drawing.Point(5, 5);
            severityLabel.Name = "SeverityLabel";
            severityLabel.Size = new System.Drawing.Size(100, 12);
            severityLabel.TabIndex = 0;
            severityLabel.Text = "Spell Checker";
            headerRightLabel.AutoSize = true;
            headerRightLabel.BackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            headerRightLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            headerRightLabel.ForeColor = System.Drawing.Color.White;
            headerRightLabel.Location = new System.Drawing.Point(5, 5);
            headerRightLabel.Name = "HeaderRightLabel";
            headerRightLabel.Size = new System.Drawing.Size(100, 12);
            headerRightLabel.TabIndex = 0;
            headerRightLabel.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
            headerLabel.AutoSize = true;
            headerLabel.BackColor = System.Drawing.Color.FromArgb(219, 237, 255);
            headerLabel.Font = new System.Drawing.Font("Tahoma", 11f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            headerLabel.ForeColor = System.Drawing.Color.White;
            headerLabel.Location = new System.Drawing.Point(3, 14);
            headerLabel.Name = "HeaderLabel";
            headerLabel.Size = new System.Drawing.Size(71, 20);
            headerLabel.TabIndex = 0;
            dividerLabel.Dock = System.Windows.Forms.DockStyle.Top;
            dividerLabel.Location = new System.Drawing.Point(0, 40);
            dividerLabel.Name = "DividerLabel";
            dividerLabel.Size = new System.Drawing.Size(478, 1);
            dividerLabel.TabIndex = 1;
            dividerLabel.Text = "label1";
            correctionPanel.Controls.Add(ignoreExtensionLinkLabel);
            correctionPanel.Controls.Add(ignoreFileLinkLabel);
            correctionPanel.Controls.Add(addToSolutionDictionaryLinkLabel);
            correctionPanel.Controls.Add(addToUserDictionaryLinkLabel);
            correctionPanel.Controls.Add(renameToLinkLabel);
            correctionPanel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            correctionPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            correctionPanel.Location = new System.Drawing.Point(0, 84);
            correctionPanel.Name = "CorrectionPanel";
            correctionPanel.Size = new System.Drawing.Size(478, 176);
            correctionPanel.TabIndex = 3;
            renameToLinkLabel.Location = new System.Drawing.Point(8, 95);
            renameToLinkLabel.Name = "RenameToLinkLabel";
            renameToLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204, true);
            renameToLinkLabel.Size = new System.Drawing.Size(189, 15);
            renameToLinkLabel.TabIndex = 4;
            renameToLinkLabel.TabStop = true;
            renameToLinkLabel.Text = "Rename to...";
            renameToLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(RenameToLinkLabel_LinkClicked);
            addToUserDictionaryLinkLabel.Location = new System.Drawing.Point(8, 95);
            addToUserDictionaryLinkLabel.Name = "AddToUserDictionaryLinkLabel";
            addToUserDictionaryLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204, true);
            addToUserDictionaryLinkLabel.Size = new System.Drawing.Size(89, 15);
            addToUserDictionaryLinkLabel.TabIndex = 4;
            addToUserDictionaryLinkLabel.TabStop = true;
            addToUserDictionaryLinkLabel.Text = "Add '{0}' to User Dictionary";
            addToUserDictionaryLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(AddToUserDictionaryLinkLabel_LinkClicked);
            addToSolutionDictionaryLinkLabel.Location = new System.Drawing.Point(8, 95);
            addToSolutionDictionaryLinkLabel.Name = "AddToSolutionDictionaryLinkLabel";
            addToSolutionDictionaryLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204, true);
            addToSolutionDictionaryLinkLabel.Size = new System.Drawing.Size(89, 15);
            addToSolutionDictionaryLinkLabel.TabIndex = 4;
            addToSolutionDictionaryLinkLabel.TabStop = true;
            addToSolutionDictionaryLinkLabel.Text = "Add '{0}' to Solution Dictionary";
            addToSolutionDictionaryLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(AddToSolutionDictionaryLinkLabel_LinkClicked);
            ignoreFileLinkLabel.Location = new System.Drawing.Point(8, 95);
            ignoreFileLinkLabel.Name = "IgnoreFileLinkLabel";
            ignoreFileLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204, true);
            ignoreFileLinkLabel.Size = new System.Drawing.Size(89, 15);
            ignoreFileLinkLabel.TabIndex = 4;
            ignoreFileLinkLabel.TabStop = true;
            ignoreFileLinkLabel.Text = "Ignore '{0}' file";
            ignoreFileLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(IgnoreFileLinkLabel_LinkClicked);
            ignoreExtensionLinkLabel.Location = new System.Drawing.Point(8, 95);
            ignoreExtensionLinkLabel.Name = "IgnoreExtensionLinkLabel";
            ignoreExtensionLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204, true);
            ignoreExtensionLinkLabel.Size = new System.Drawing.Size(89, 15);
            ignoreExtensionLinkLabel.TabIndex = 4;
            ignoreExtensionLinkLabel.TabStop = true;
            ignoreExtensionLinkLabel.Text = "Ignore '{0}' extension";
            ignoreExtensionLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(IgnoreExtensionLinkLabel_LinkClicked);
            correctionLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204, true);
            correctionLabel.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            correctionLabel.Location = new System.Drawing.Point(5, 6);
            correctionLabel.Name = "CorrectionLabel";
            correctionLabel.Size = new System.Drawing.Size(149, 18);
            correctionLabel.TabIndex = 1;
            correctionLabel.Text = "Correction Options";
            BackColor = System.Drawing.Color.White;
            Controls.Add(correctionPanel);
            Controls.Add(dividerLabel);
            Controls.Add(headerPanel);
            Name = "SpellingToolTipUserControl";
            Size = new System.Drawing.Size(478, 360);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            correctionPanel.ResumeLayout(false);
            correctionPanel.PerformLayout();
            ResumeLayout(false);
        }
        /// <summary>
        /// A single suggestion row: an image docked left and a bold link filling the rest. Clicking
        /// the link reports the row's Tag back to the owner.
        /// </summary>
        private class CorrectLinkUserControl : System.Windows.Forms.UserControl {
            public event SpellingToolTip.CorrectionChosenHandler CorrectionChosen;
            private System.ComponentModel.IContainer components;
            private System.Windows.Forms.LinkLabel correctLinkLabel;
            private System.Windows.Forms.PictureBox correctPictureBox;
            public CorrectLinkUserControl(System.Drawing.Bitmap image) {
                InitializeComponent();
                correctPictureBox.Image = image;
                // Link colours come from the theme service only when the version constant is 11 or
                // higher. Below that, the designer defaults stay.
                if (TalreLio.Core.Constants.VersionAsInt >= 11) {
                    ThemeService themeService = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
                    correctLinkLabel.ForeColor = correctLinkLabel.LinkColor = correctLinkLabel.VisitedLinkColor = correctLinkLabel.ActiveLinkColor = themeService.GetHyperlinkColor();
                }
            }
            /// <summary>
            /// Reads and writes the link label's text directly. ShowSuggestions measures this same
            /// string to size the popup.
            /// </summary>
            public string CorrectText {
                get {
                    return correctLinkLabel.Text;
                }
                set {
                    correctLinkLabel.Text = value;
                }
            }
            protected override void Dispose(bool disposing) {
                if (disposing) {
                    if (components != null) {
                        components.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
            private void InitializeComponent() {
                correctPictureBox = new System.Windows.Forms.PictureBox();
                correctLinkLabel = new System.Windows.Forms.LinkLabel();
                SuspendLayout();
                correctPictureBox.Location = new System.Drawing.Point(0, 0);
                correctPictureBox.BackColor = System.Drawing.Color.Transparent;
                correctPictureBox.Name = "CorrectPictureBox";
                correctPictureBox.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
                correctPictureBox.Dock = System.Windows.Forms.DockStyle.Left;
                correctPictureBox.Size = new System.Drawing.Size(16, 16);
                correctPictureBox.TabIndex = 0;
                correctPictureBox.TabStop = false;
                correctLinkLabel.AutoSize = true;
                correctLinkLabel.BackColor = System.Drawing.Color.Transparent;
                correctLinkLabel.Location = new System.Drawing.Point(0, 0);
                correctLinkLabel.Name = "CorrectLinkLabel";
                correctLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
                correctLinkLabel.Size = new System.Drawing.Size(100, 20);
                correctLinkLabel.Dock = System.Windows.Forms.DockStyle.Fill;
                correctLinkLabel.TabIndex = 1;
                correctLinkLabel.TabStop = true;
                correctLinkLabel.Text = "";
                correctLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(CorrectLinkLabel_LinkClicked);
                BackColor = System.Drawing.Color.Transparent;
                Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
                Controls.Add(correctLinkLabel);
                Name = "CorrectLinkUserControl";
                Size = new System.Drawing.Size(100, 20);
                AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
                ResumeLayout(false);
            }
            /// <summary>
            /// The Tag must hold an int before the link is clicked, because it is unboxed directly.
            /// ShowSuggestions sets it to the suggestion's index.
            /// </summary>
            private void CorrectLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
                if (CorrectionChosen != null) {
                    CorrectionChosen((int)Tag);
                }
            }
        }
        /// <summary>
        /// The index is the position of the chosen suggestion in the list given to ShowSuggestions.
        /// </summary>
        public delegate void CorrectionChosenHandler(int index);
        public delegate void UrlOpenedHandler(string url);
    }
}
