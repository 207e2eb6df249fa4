/*
 * Shows a fixed-size information dialog: an icon, a multi-line message whose leading words are a
 * link, a row made of a label, a link and a closing label, and an OK button that also acts as
 * Cancel. The constructor runs the designer setup, fills in the text, caption and icon, and then
 * lays the lower controls out from their measured AutoSize sizes. Because of that layout pass, the
 * designer positions for the row and the button are replaced at run time. Both link controls send
 * clicks to one handler, which opens the address stored in the clicked control's Tag.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core;
using TalreLio.Core.Utils;

namespace TalreLio.GhostDoc.Gui
{
    public sealed class TeaserMessageBox : Form
    {
        //-----------------------------------------------------------------------

        public TeaserMessageBox()
        {
            InitializeComponent();
            // Takes the second image of the list read from the resource stream in
            // InitializeComponent, so that stream must hold at least two images.
            _warningPictureBox.Image = _infoImageList.Images[1];
            WarningLabel.Text = _warningLabelText;
            // Only the first 12 characters, "GhostDoc Pro", act as a link; the rest of the text is
            // plain.
            WarningLabel.LinkArea = new LinkArea(0, 12);
            Text = Constants.ApplicationName;
            Icon = Properties.Resources.App;
            // Must run after the text is set: positions below depend on the AutoSize height of
            // WarningLabel, and that height depends on the text.
            AdjustSizeAndSpotsForDpi();
        }

        //-----------------------------------------------------------------------

        #region Windows Form Designer generated code 

        /// <summary> 
        /// Clean up any resources being used.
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

        /// <summary>
        /// Creates the controls with their design-time positions; AdjustSizeAndSpotsForDpi later
        /// overwrites the locations of WarningLabel2, WarningLink, _warningLabel2, _okButton and
        /// the client size.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBox));

            _okButton = new System.Windows.Forms.Button();
            _warningPictureBox = new System.Windows.Forms.PictureBox();
            WarningLabel = new System.Windows.Forms.LinkLabel();
            WarningLabel2 = new System.Windows.Forms.Label();
            WarningLink = new System.Windows.Forms.LinkLabel();
            _warningLabel2 = new System.Windows.Forms.Label();
            _infoImageList = new System.Windows.Forms.ImageList(components);
            _toolTip = new ToolTip(components);

            SuspendLayout();

            // 
            // _okButton
            // 
            _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            _okButton.Location = new System.Drawing.Point(138, 88);
            _okButton.Name = "OkButton";
            _okButton.Size = new System.Drawing.Size(74, 25);
            _okButton.TabIndex = 12;
            _okButton.Text = _okButtonText;

            // 
            // _warningPictureBox
            // 
            _warningPictureBox.Location = new System.Drawing.Point(10, 12);
            _warningPictureBox.Name = "InfoPictureBox";
            _warningPictureBox.Size = new System.Drawing.Size(36, 30);
            _warningPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            _warningPictureBox.TabIndex = 1;
            _warningPictureBox.TabStop = false;
            // 
            // WarningLabel
            // 
            WarningLabel.AutoSize = true;
            WarningLabel.Location = new System.Drawing.Point(68, 14);
            WarningLabel.Name = "WarningLabel";
            WarningLabel.Size = new System.Drawing.Size(288, 158);
            WarningLabel.TabIndex = 2;
            WarningLabel.Tag = "http://product-site.example/GhostDoc/Pro/";
            WarningLabel.LinkClicked += WarningLink_LinkClicked;
            WarningLabel2.AutoSize = true;
            WarningLabel2.Location = new System.Drawing.Point(68, 94);
            WarningLabel2.Name = "WarningLabel2";
            WarningLabel2.Size = new System.Drawing.Size(288, 68);
            WarningLabel2.TabIndex = 3;
            WarningLabel2.Text = "Visit";
            WarningLink.AutoSize = true;
            WarningLink.Location = new System.Drawing.Point(68, 94);
            WarningLink.Name = "WarningLink";
            WarningLink.Size = new System.Drawing.Size(288, 68);
            WarningLink.TabIndex = 4;
            WarningLink.Text = "GhostDoc Pro page";
            WarningLink.Tag = "http://product-site.example/GhostDoc/Pro/";
            WarningLink.LinkClicked += WarningLink_LinkClicked;
            _toolTip.SetToolTip(WarningLink, "http://product-site.example/GhostDoc/Pro/");
            _warningLabel2.AutoSize = true;
            _warningLabel2.Location = new System.Drawing.Point(158, 94);
            _warningLabel2.Name = "WarningLabel2";
            _warningLabel2.Size = new System.Drawing.Size(288, 68);
            _warningLabel2.TabIndex = 5;
            _warningLabel2.Text = "for more information.";

            // 
            // _infoImageList
            // 
            _infoImageList.ImageSize = new System.Drawing.Size(32, 32);
            _infoImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("InfoImageList.ImageStream");
            _infoImageList.TransparentColor = System.Drawing.Color.Magenta;

            // 
            // TeaserMessageBox
            // 
            AutoScroll = true;
            CancelButton = _okButton;
            ClientSize = new System.Drawing.Size(490, 124);
            Controls.Add(WarningLabel);
            Controls.Add(WarningLabel2);
            Controls.Add(WarningLink);
            Controls.Add(_warningLabel2);
            Controls.Add(_warningPictureBox);
            Controls.Add(_okButton);
            Font = new Font("Tahoma", 8.25f);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TeaserMessageBox";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            this.Text = "Text";
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            ResumeLayout(false);

        }

        private void WarningLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Both link labels share this handler; the URL comes from the Tag of whichever one
                // was clicked, and shell execute hands it to the default handler.
                Process.Start(new ProcessStartInfo()
                {
                    UseShellExecute = true,
                    FileName = (string)((LinkLabel)sender).Tag,
                    WindowStyle = ProcessWindowStyle.Normal
                });
            }
            catch (Exception ex)
            {
                // A failed launch is only logged; the dialog stays open and shows nothing.
                Logging.WriteError(nameof(WarningLink_LinkClicked), ex);
            }
        }

        /// <summary>
        /// Adjusts the form elements to accommodate for DPI differences.
        /// </summary>
        private void AdjustSizeAndSpotsForDpi()
        {
            // WarningLabel is AutoSize, so its Height follows the line count of the message, and
            // this row lands 12 scaled pixels below the last line however many lines there are.
            WarningLabel2.Location = new System.Drawing.Point(ControlScale.DPI(68),WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(12));
            // The link starts 2 scaled pixels inside the end of "Visit" so the two read as one
            // line.
            WarningLink.Location = new System.Drawing.Point(WarningLabel2.Location.X + WarningLabel2.Width - ControlScale.DPI(2),WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(12));

            using (var gfx = this.CreateGraphics())
            {
                var height = gfx.MeasureString(WarningLabel2.Text, WarningLabel2.Font).Height;
                var padding = ControlScale.DPI(11);
            }
            // The closing label starts at the link's right edge on the same row, so all three read
            // as one sentence.
            _warningLabel2.Location = new Point (WarningLink.Location.X + WarningLink.Size.Width, WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(12));

            // Centres the button within the form width computed below and puts it 20 scaled pixels
            // under the last line.
            _okButton.Location = new Point((WarningLabel.Location.X + WarningLabel.Width + ControlScale.DPI(20))/2 - _okButton.Width /2 , _warningLabel2.Top + _warningLabel2.Height + ControlScale.DPI(20));
            // Width is the right edge of WarningLabel plus 20 scaled pixels; height ends 10 scaled
            // pixels below the button.
            this.ClientSize = new Size( WarningLabel.Location.X + WarningLabel.Width + ControlScale.DPI(20), _okButton.Top + _okButton.Height + ControlScale.DPI(10));

        }

        #endregion

        /// <summary>
        /// The embedded line breaks set the wrapping, because the AutoSize label would otherwise
        /// grow into one long line; the longest of these lines fixes WarningLabel.Width and,
        /// through it, the form width.
        /// </summary>
        private const string _warningLabelText = "GhostDoc Pro is an enhanced version of the product that gives\nyou complete control over your XML Comment content and\nlayout as well as automates XML Comment generation via batch\nactions.";
        private const string _okButtonText = "OK";
        private Button _okButton;
        private PictureBox _warningPictureBox;
        private LinkLabel WarningLabel;
        private Label WarningLabel2;
        /// <summary>
        /// Holds the same address in its Tag and its tooltip; the click handler reads only the Tag.
        /// </summary>
        private LinkLabel WarningLink;
        private Label _warningLabel2;
        private ImageList _infoImageList;
        private System.ComponentModel.IContainer components;
        private ToolTip _toolTip;
    }
}
