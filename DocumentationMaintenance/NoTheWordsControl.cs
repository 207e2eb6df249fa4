/*
 * Shows the configuration's "no the" word list in a sorted list editor and keeps the two in step.
 * The constructor fills the editor from the configuration, and each ConfigurationChanged event
 * from the options dialog swaps in the new configuration and reloads the editor. Refresh copies
 * the edited list back into the configuration.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;

namespace DocumentationMaintenance
{
    internal class NoTheWordsControl : UserControl, IDescribable
    {
        private const string Caption = "\"No the\" Words";

        private const string TooltipLicenseKey = "YOUR-LICENSE-KEY";

        private Label lblNoTheWords;

        private StringListEditBox edtNoTheWords;

        private PictureBox picHint;

        private SuperTooltip superTooltip;

        private SuperTooltipInfo htiNoTheWords;

        private System.ComponentModel.Container components;

        private RuleConfiguration config;

        public NoTheWordsControl(OptionsDialog parent, RuleConfiguration config)
        {
            this.config = config;

            // Must run before LoadConfig, because it creates the editor that LoadConfig fills.
            InitializeComponent();

            LoadConfig(config);

            parent.ConfigurationChanged += new RuleConfigurationAction(parent_Save);
        }

        public string Description2()
        {
            return Caption;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            edtNoTheWords = new StringListEditBox();
            lblNoTheWords = new Label();
            picHint = new PictureBox();
            superTooltip = new SuperTooltip();


            SuspendLayout();

            lblNoTheWords.AutoSize = true;

            htiNoTheWords = new SuperTooltipInfo();
            htiNoTheWords.FooterVisible = false;
            htiNoTheWords.HeaderText = " ";
            htiNoTheWords.HeaderVisible = true;
            htiNoTheWords.BodyText = UiResources.HtmlNoTheWords;


            lblNoTheWords.Location = new System.Drawing.Point(18, 10);
            lblNoTheWords.Name = "NoTheWordsLabel";
            lblNoTheWords.Size = new System.Drawing.Size(84, 17);
            lblNoTheWords.TabIndex = 3;
            lblNoTheWords.Text = "\"No the\" words:";

            edtNoTheWords.Location = new System.Drawing.Point(18, 26);
            edtNoTheWords.Name = "NoTheWordsEditor";
            edtNoTheWords.Size = new System.Drawing.Size(254, 285);
            edtNoTheWords.Sorted = true;
            edtNoTheWords.TabIndex = 2;

            picHint.Location = new System.Drawing.Point(18, 9);
            picHint.Name = "HintPictureBox";
            picHint.Size = new System.Drawing.Size(16, 16);
            picHint.SizeMode = PictureBoxSizeMode.Zoom;
            picHint.Image = UiResources.Hint;

            superTooltip.SetSuperTooltip(picHint, htiNoTheWords);
            superTooltip.Enabled = false;
            superTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            superTooltip.LicenseKey = TooltipLicenseKey;

            this.Controls.AddRange(new Control[] {edtNoTheWords, lblNoTheWords, picHint});
            Dock = DockStyle.Fill;
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            Name = "NoTheWordsPanel";
            Resize += new System.EventHandler(NoTheWordsPanel_Resize);
            Size = new System.Drawing.Size(424, 280);

            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScroll = false;
        }

        private void NoTheWordsPanel_Resize(object sender, EventArgs e)
        {
            // Stretches the editor to the panel's right and bottom edges with a scaled bottom
            // margin. For example, a 424x280 panel with the editor at (18,26) gives a width of 406
            // and, where DPI(10) is 10, a height of 244.
            edtNoTheWords.Size = new System.Drawing.Size(Width - edtNoTheWords.Left,
                                                         Height - edtNoTheWords.Top - ControlScale.DPI(10));

            // Right-aligns the hint icon with the editor's text box and puts it on the label's
            // row.
            picHint.Left = edtNoTheWords.Left + edtNoTheWords.TextBoxWidth - picHint.Width;
            picHint.Top = lblNoTheWords.Top;

            htiNoTheWords.MaxSize = new System.Drawing.Size(ControlScale.DPI(280), ControlScale.DPI(290));
        }



        private void parent_Save(RuleConfiguration config)
        {
            this.config = config;
            LoadConfig(config);
        }

        public new void Refresh()
        {
            StorableStringCollection noTheWords = config.NoTheWords;
            if (noTheWords != null)
            {
                // Clearing first replaces the stored words rather than merging them, and a null
                // collection leaves the configuration unchanged.
                noTheWords.Clear();
                noTheWords.AddRange(edtNoTheWords.Items.GetStrings());
            }
        }

        private void LoadConfig(RuleConfiguration config)
        {
            StorableStringCollection noTheWords = config.NoTheWords;
            if (noTheWords != null)
            {
                edtNoTheWords.Items.Clear();
                edtNoTheWords.Items.SetRange((System.Collections.Specialized.StringCollection)noTheWords);
            }
        }
    }
}
