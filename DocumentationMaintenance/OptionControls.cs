/*
 * Provides two option pages for a settings dialog, and each page returns its caption through
 * Description2. The non-breaking words page copies the configuration's word list into a sorted
 * list editor when it is built and again each time the dialog raises ConfigurationChanged. It
 * writes the editor's entries back into that collection when its own Refresh is called. Its resize
 * handler keeps the editor filling the page and moves the hint icon. The general page shows a
 * fixed message, repositioned on resize, and has nothing to save.
 */
using System;
using System.Windows.Forms;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    internal class NonBreakingWordsPanel : UserControl, IDescribable
    {
        /// <summary>
        /// Page caption that Description2 returns; it is also the text of the page's first label.
        /// </summary>
        private const string name = "Non-breaking Words";

        private Label NonBreakingWordsLabel;
        private TalreLio.GhostDoc.Gui.StringListEditBox NonBreakingWordsListBox;
        private PictureBox HintPictureBox;
        private DevComponents.DotNetBar.SuperTooltip SuperTooltip;
        private DevComponents.DotNetBar.SuperTooltipInfo SuperTooltipInfo;
        private System.ComponentModel.Container components;

        public string Description2()
        {
            { return name; }
        }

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

        private void InitializeComponent()
        {
            this.NonBreakingWordsListBox = new TalreLio.GhostDoc.Gui.StringListEditBox();
            NonBreakingWordsLabel = new Label();
            HintPictureBox = new PictureBox();
            SuperTooltip = new DevComponents.DotNetBar.SuperTooltip();
            SuperTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();

            SuspendLayout();

            NonBreakingWordsLabel.AutoSize = true;
            NonBreakingWordsLabel.Location = new System.Drawing.Point(18, 10);
            NonBreakingWordsLabel.Name = "NonBreakingWordsLabel";
            NonBreakingWordsLabel.Size = new System.Drawing.Size(84, 17);
            NonBreakingWordsLabel.TabIndex = 3;
            NonBreakingWordsLabel.Text = "Non-breaking Words:";

            NonBreakingWordsListBox.Location = new System.Drawing.Point(18, 26);
            NonBreakingWordsListBox.Name = "NonBreakingWordsEditor";
            NonBreakingWordsListBox.Size = new System.Drawing.Size(254, 285);
            NonBreakingWordsListBox.Sorted = true;
            NonBreakingWordsListBox.TabIndex = 2;

            HintPictureBox.Location = new System.Drawing.Point(18, 9);
            HintPictureBox.Name = "HintPictureBox";
            HintPictureBox.Size = new System.Drawing.Size(16, 16);
            HintPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            HintPictureBox.Image = UiResources.Hint;

            SuperTooltipInfo.HeaderVisible = false;
            SuperTooltipInfo.FooterText = " ";
            SuperTooltipInfo.FooterVisible = true;
            SuperTooltipInfo.BodyText = @"<p>Define words that will not be split when parsing member name.</p>";
            SuperTooltip.SetSuperTooltip(HintPictureBox, SuperTooltipInfo);

            SuperTooltip.Enabled = false;

            SuperTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            SuperTooltip.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";

            Controls.Add(NonBreakingWordsListBox);
            Controls.Add(NonBreakingWordsLabel);
            Controls.Add(HintPictureBox);

            Dock = DockStyle.Fill;
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            Name = "NonBreakingWordsPanel";
            Resize += new System.EventHandler(NonBreakingWordsPanel_Resize);
            Size = new System.Drawing.Size(424, 280);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScroll = false;
        }

        /// <summary>
        /// Replaced on each configuration change, so that Refresh saves into the configuration
        /// loaded last rather than the one given to the constructor.
        /// </summary>
        private RuleConfiguration _configuration;

        public NonBreakingWordsPanel(OptionsDialog dialogPage, RuleConfiguration configuration)
        {
            _configuration = configuration;
            // Must run before LoadSettings, which fills the list box created here.
            InitializeComponent();

            LoadSettings(configuration);

            // Reloads the list whenever the dialog reports a configuration change.
            dialogPage.ConfigurationChanged += new RuleConfigurationAction(dialogPage_ConfigurationSaved);
        }

        private void NonBreakingWordsPanel_Resize(object sender, EventArgs e)
        {
            // Stretch the editor to the right and bottom edges, keeping a DPI-scaled 10-unit
            // bottom margin; width 424 gives 424 - 18 = 406.
            NonBreakingWordsListBox.Size = new System.Drawing.Size(Width - NonBreakingWordsListBox.Left, Height - NonBreakingWordsListBox.Top - ControlScale.DPI(10));
            // Puts the hint icon's right edge on the right edge of the editor's text box, on the
            // label's row. Until the first resize, the icon sits at its design-time spot over the
            // start of the label.
            HintPictureBox.Left = NonBreakingWordsListBox.Left + NonBreakingWordsListBox.TextBoxWidth - HintPictureBox.Width;
            HintPictureBox.Top = NonBreakingWordsLabel.Top;
            // Recomputed on every resize, so the tooltip size follows the current DPI scaling.
            SuperTooltipInfo.CustomSize = new System.Drawing.Size(ControlScale.DPI(280), ControlScale.DPI(60));
        }

        /// <summary>
        /// Hides Control.Refresh rather than overriding it, so a call through a Control-typed
        /// reference runs the base repaint instead of this save.
        /// </summary>
        public new void Refresh()
        {
            // The collection is read from _configuration at call time, so after a reload the save
            // goes into the newly loaded configuration.
            StorableStringCollection config = _configuration.NonBreakingWords;

            // If the setting isn't a StorableStringCollection, nothing is saved. Clearing first
            // lets words removed in the editor drop out of the stored list.
            if (config != null)
            {
                config.Clear();
                // Entries are copied in the editor's order, which is sorted because Sorted is set
                // at construction.
                config.AddRange(NonBreakingWordsListBox.Items.GetStrings());
            }
        }

        private void dialogPage_ConfigurationSaved(RuleConfiguration dialogPage)
        {
            // Assigned before reloading, so that a Refresh after this point writes to the new
            // configuration and not the old one.
            _configuration = dialogPage;
            LoadSettings(dialogPage);
        }

        private void LoadSettings(RuleConfiguration dialogPage)
        {
            StorableStringCollection value = dialogPage.NonBreakingWords;

            if (value != null)
            {
                // Clear before SetRange so a reload replaces the list instead of appending; a
                // missing value leaves the editor as it is.
                NonBreakingWordsListBox.Items.Clear();
                // The editor is sorted, so the stored order is not kept on display.
                NonBreakingWordsListBox.Items.SetRange(value);
            }
        }
    }

    internal class GeneralOptionsPanel2 : UserControl, IDescribable
    {
        private const string name = "General";

        private System.ComponentModel.Container components;
        private Label InfoLabel;

        public string Description2()
        {
            { return name; }
        }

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

        private void InitializeComponent()
        {
            InfoLabel = new Label();

            SuspendLayout();

            InfoLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            InfoLabel.Font = new System.Drawing.Font("Tahoma", 10F);
            InfoLabel.Location = new System.Drawing.Point(18, 10);
            InfoLabel.Name = "InfoLabel";
            InfoLabel.Size = new System.Drawing.Size(350, 86);
            InfoLabel.TabIndex = 1;

            Controls.Add(InfoLabel);

            Dock = DockStyle.Fill;
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            Name = "SolutionGeneralStubPanel";
            Size = new System.Drawing.Size(424, 280);
            Resize += SolutionGeneralControl_Resize;
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScroll = false;
        }

        /// <summary>
        /// Builds the label and then fills in its fixed text. No configuration is read or held.
        /// </summary>
        public GeneralOptionsPanel2()
        {
            InitializeComponent();
            LoadSettings();
        }

        private void SolutionGeneralControl_Resize(object sender, EventArgs e)
        {
            // Centre the label vertically, then lift it 20 pixels: height 280 and label 86 give
            // 140 - 43 - 20 = 77.
            InfoLabel.Location = new System.Drawing.Point(InfoLabel.Left, (Height / 2 - InfoLabel.Height / 2) - 20);
        }

        /// <summary>
        /// The page has no editable setting, so this Refresh does nothing.
        /// </summary>
        public new void Refresh() { }

        private void LoadSettings()
        {
            // Fixed text; this page stores and saves no settings.
            InfoLabel.Text = "Solution Options are now a separate dialog you can access it via Tools -> GhostDoc Pro -> Solution Options...";
        }
    }
}
