/*
 * Shows a small fixed-size dialog with an icon, a multi-line promotional message, a link row
 * beneath it and an OK button. The constructor builds the controls, sets the message, title and
 * icon, then lays the controls out. Both link controls share one click handler, which opens the
 * address stored in the clicked control's Tag through the shell and logs any failure.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using TalreLio.Core.Utils;
using Sentinels;

namespace TalreLio.GhostDoc.Gui
{
    public sealed class TeaserMessageBox : Form
    {
        const string teaserMessage =
            "GhostDoc Pro is an enhanced version of the product that gives\n" +
            "you complete control over your XML Comment content and\n" +
            "layout as well as automates XML Comment generation via batch\n" +
            "actions.";

        const string okButtonText = "OK";

        private Button okButton;
        private PictureBox infoPictureBox;
        private LinkLabel warningLabel;
        private System.Windows.Forms.Label warningLabel2;
        private System.Windows.Forms.Label warningLabel3;
        private System.Windows.Forms.LinkLabel warningLink;
        private System.Windows.Forms.ImageList infoImageList;
        private IContainer components;
        private System.Windows.Forms.ToolTip toolTip;

        public TeaserMessageBox()
        {
            InitializeComponent();

            // Takes the second image of the list, so the image stream must hold at least two
            // images.
            infoPictureBox.Image = infoImageList.Images[1];

            warningLabel.Text = teaserMessage;
            // Makes only the first 12 characters of the message clickable.
            warningLabel.LinkArea = new LinkArea(0, 12);

            Text = Token034.Invoke();
            Icon = AppIconResource.App;

            // Runs last because every position is derived from auto-sized labels, and their sizes
            // depend on the text set just above.
            ApplyTheme();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // The container owns the image list and the tooltip.
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomMessageBox));
            this.okButton = new System.Windows.Forms.Button();
            this.infoPictureBox = new System.Windows.Forms.PictureBox();
            this.warningLabel = new System.Windows.Forms.LinkLabel();
            this.warningLabel2 = new System.Windows.Forms.Label();
            this.warningLabel3 = new System.Windows.Forms.Label();
            this.warningLink = new System.Windows.Forms.LinkLabel();
            this.infoImageList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(138, 88);
            this.okButton.Name = "OkButton";
            this.okButton.Size = new System.Drawing.Size(74, 25);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "OK";
            // 
            // infoPictureBox
            // 
            this.infoPictureBox.Location = new System.Drawing.Point(10, 12);
            this.infoPictureBox.Name = "InfoPictureBox";
            this.infoPictureBox.Size = new System.Drawing.Size(36, 30);
            this.infoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.infoPictureBox.TabIndex = 1;
            this.infoPictureBox.TabStop = false;
            // 
            // warningLabel
            // 
            this.warningLabel.AutoSize = true;
            this.warningLabel.Location = new System.Drawing.Point(68, 14);
            this.warningLabel.Name = "WarningLabel";
            this.warningLabel.Size = new System.Drawing.Size(288, 158);
            this.warningLabel.TabIndex = 2;
            this.warningLabel.Tag = "http://vendor.example/GhostDoc/Pro/";
            this.warningLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.warningLink_LinkClicked);
            // 
            // warningLabel2
            // 
            this.warningLabel2.AutoSize = true;
            this.warningLabel2.Location = new System.Drawing.Point(68, 94);
            this.warningLabel2.Name = "WarningLabel2";
            this.warningLabel2.Size = new System.Drawing.Size(288, 68);
            this.warningLabel2.TabIndex = 3;
            this.warningLabel2.Text = "Visit";
            // 
            // warningLabel3
            // 
            this.warningLabel3.AutoSize = true;
            this.warningLabel3.Location = new System.Drawing.Point(158, 94);
            this.warningLabel3.Name = "WarningLabel2";
            this.warningLabel3.Size = new System.Drawing.Size(288, 68);
            this.warningLabel3.TabIndex = 5;
            this.warningLabel3.Text = "for more information.";
            // 
            // warningLink
            // 
            this.warningLink.AutoSize = true;
            this.warningLink.Location = new System.Drawing.Point(68, 94);
            this.warningLink.Name = "WarningLink";
            this.warningLink.Size = new System.Drawing.Size(288, 68);
            this.warningLink.TabIndex = 4;
            this.warningLink.Text = "GhostDoc Pro page";
            this.warningLink.Tag = "http://vendor.example/GhostDoc/Pro/";
            this.warningLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.warningLink_LinkClicked);

            this.toolTip.SetToolTip(this.warningLink, "http://vendor.example/GhostDoc/Pro/");
            // 
            // infoImageList
            // 
            this.infoImageList.ImageSize = new System.Drawing.Size(32, 32);
            this.infoImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
            this.infoImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // TeaserMessageBox
            // 
            this.AutoSize = true;
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(490, 124);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.warningLabel2);
            this.Controls.Add(this.warningLink);
            this.Controls.Add(this.warningLabel3);
            this.Controls.Add(this.infoPictureBox);
            this.Controls.Add(this.okButton);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TeaserMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Text";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
        }

        private void warningLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                // The target comes from the sender's Tag, so every control wired to this handler
                // must carry a string Tag.
                startInfo.FileName = (string)((LinkLabel)sender).Tag;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                Process process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failed launch leaves the dialog
                // open.
                Error.Log("WarningLink_LinkClicked", ex);
            }
        }

        private void ApplyTheme()
        {
            // Each position builds on the previous control, so this order must hold: the row sits
            // 12 scaled units below the message, the link overlaps the "Visit" label by 2, and the
            // last label follows the link.
            warningLabel2.Location = new Point(
               ControlScale.DPI(68),
               warningLabel.Top + warningLabel.Height + ControlScale.DPI(12));

            warningLink.Location = new Point(
                warningLabel2.Location.X + warningLabel2.Width - ControlScale.DPI(2),
                warningLabel.Top + warningLabel.Height + ControlScale.DPI(12));

            warningLabel3.Location = new Point(
                warningLink.Location.X + warningLink.Width,
                warningLabel.Top + warningLabel.Height + ControlScale.DPI(12));

            // Centers the button on the content width. If ControlScale.DPI returned its input, 68
            // + 288 + 20 = 376, so X = 188 - 37 = 151.
            okButton.Location = new Point((warningLabel.Location.X + warningLabel.Width + ControlScale.DPI(20)) / 2 - okButton.Width / 2,
               warningLabel3.Top + warningLabel3.Height + ControlScale.DPI(20));

            this.ClientSize = new Size(
                warningLabel.Location.X + warningLabel.Width + ControlScale.DPI(20),
                okButton.Top + okButton.Height + ControlScale.DPI(10));
        }
    }
}
