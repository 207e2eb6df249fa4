/*
 * Shows a fixed-size modal message dialog with a main warning, an optional row made of a plain
 * label followed by a clickable link, and an OK button. The constructor builds the controls, fills
 * their texts from its four arguments, hides the link row unless both link text and URL are given,
 * and then calls FitControls to size everything to the measured text. Clicking the link opens the
 * URL kept in the link label's Tag through the shell, and any failure is logged.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;

namespace Analysis {
    internal sealed class LicenseInvalidDialog : Form {
        private const string OkText = "OK";
        
        private Button okButton;
        
        private PictureBox infoPictureBox;
        
        private Label warningLabel;
        
        private Label warningLabel1;
        
        private LinkLabel warningLabel2;
        
        private ImageList infoImageList;
        
        private System.ComponentModel.IContainer components;

        public LicenseInvalidDialog(string warning1, string warning2text, string warning2url, string warning3) {
            InitializeComponent();

            // Index 3 needs the image stream loaded from the CustomMessageBox resources to hold at
            // least four images, otherwise the indexer throws.
            infoPictureBox.Image = infoImageList.Images[3];

            warningLabel.Text = warning1;

            // The fourth argument fills the plain label in front of the link, while the second
            // becomes the link text itself.
            if (!string.IsNullOrEmpty(warning2text) && !string.IsNullOrEmpty(warning2url)) {
                // Labels 
                warningLabel1.Text = warning3;
                warningLabel2.Text = warning2text;
                // The click handler reads the URL back from Tag.
                warningLabel2.Tag = warning2url;
            }
            else {
                // Keine Links, 2 Labels ausblenden
                warningLabel1.Visible = false;
                warningLabel2.Visible = false;
            }

            Text = Constants.ApplicationShortName;
            Icon = IconResources.App;
            
            // Must run after the texts and visibility are set, because it measures those texts and
            // checks visibility.
            FitControls();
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
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TalreLio.CodeItRight.Gui.CustomMessageBox));
            this.okButton = new System.Windows.Forms.Button();
            this.infoPictureBox = new System.Windows.Forms.PictureBox();
            this.warningLabel = new System.Windows.Forms.Label();
            this.warningLabel1 = new System.Windows.Forms.Label();
            this.warningLabel2 = new System.Windows.Forms.LinkLabel();
            this.infoImageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();

            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(138, 88);
            this.okButton.Name = "OkButton";
            this.okButton.Size = new System.Drawing.Size(74, 25);
            this.okButton.TabIndex = 12;
            this.okButton.Text = LicenseInvalidDialog.OkText;
            // 
            // infoPictureBox
            // 
            this.infoPictureBox.Location = new System.Drawing.Point(10, 12);
            this.infoPictureBox.Name = "InfoPictureBox";
            this.infoPictureBox.Size = new System.Drawing.Size(36, 30);
            this.infoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.infoPictureBox.TabIndex = 3;
            this.infoPictureBox.TabStop = false;
            // 
            // warningLabel
            // 
            this.warningLabel.AutoEllipsis = true;
            this.warningLabel.Location = new System.Drawing.Point(68, 14);
            this.warningLabel.Name = "WarningLabel";
            this.warningLabel.Size = new System.Drawing.Size(288, 68);
            this.warningLabel.TabIndex = 1;
            // 
            // warningLabel1
            // 
            this.warningLabel1.AutoEllipsis = true;
            this.warningLabel1.Location = new System.Drawing.Point(68, 94);
            this.warningLabel1.Name = "WarningLabel1";
            this.warningLabel1.Size = new System.Drawing.Size(288, 68);
            this.warningLabel1.TabIndex = 2;
            // 
            // warningLabel2
            // 
            this.warningLabel2.AutoEllipsis = true;
            this.warningLabel2.Location = new System.Drawing.Point(68, 94);
            this.warningLabel2.Name = "WarningLabel2";
            this.warningLabel2.Font = new System.Drawing.Font(this.warningLabel2.Font, System.Drawing.FontStyle.Regular);
            this.warningLabel2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.warningLabel2.Size = new System.Drawing.Size(288, 68);
            this.warningLabel2.TabIndex = 3;
            this.warningLabel2.LinkClicked += new LinkLabelLinkClickedEventHandler(warningLabel2_LinkClicked);
            // 
            // infoImageList
            // 
            this.infoImageList.ImageSize = new System.Drawing.Size(32, 32);
            this.infoImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
            this.infoImageList.TransparentColor = System.Drawing.SystemColors.ControlText;

            // 
            // LicenseInvalidDialog
            // 
            this.AcceptButton = this.okButton;
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Alert;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = false;
            this.ClientSize = new System.Drawing.Size(490, 124);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.warningLabel1);
            this.Controls.Add(this.warningLabel2);
            this.Controls.Add(this.infoPictureBox);
            this.Controls.Add(this.okButton);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseInvalidMessageBox";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Text";
            this.ResumeLayout(false);
        }

        private void warningLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                ProcessStartInfo info = new ProcessStartInfo();
                info.UseShellExecute = true;
                // UseShellExecute lets the system open the URL with its default handler.
                info.FileName = warningLabel2.Tag.ToString();
                info.WindowStyle = ProcessWindowStyle.Normal;
                Process p = Process.Start(info);
            }
            catch (Exception ex) {
                // Failures such as a missing handler are logged, so the dialog stays open.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private void FitControls() {
            if (!warningLabel1.Visible) {
                warningLabel.Top = warningLabel.Top + 2;
            }
            // Label und LinkLabel Zeilenumbruch und Anzahl Zeilen
            warningLabel1.Top = warningLabel.Top + warningLabel.Height + 12;
            // Both rows start 12 px below the main label, e.g. 14 + 68 + 12 = 94.
            warningLabel2.Top = warningLabel.Top + warningLabel.Height + 12;

            Graphics g = CreateGraphics();
            SizeF size1;
            try {
                size1 = g.MeasureString(warningLabel1.Text, warningLabel1.Font);
                warningLabel1.Size = new Size((int) size1.Width + 20, (int) size1.Height + 11);
                // Wrapped at the link's width of 288, so its height grows with the number of
                // lines.
                SizeF size2 = g.MeasureString(warningLabel2.Text, warningLabel2.Font, warningLabel2.Width);
                warningLabel2.Size = new Size((int) size2.Width + 20, (int) size2.Height + 11);
                warningLabel2.Location = new Point(warningLabel1.Left + warningLabel1.Width, warningLabel2.Top);
            }
            finally {
                if (g != null) {
                    g.Dispose();
                }
            }

            // Breitestes Control ist akut entscheidend
            int width = warningLabel2.Left + warningLabel2.Width + 20;
            // With the link row hidden, both measured widths stay small, so the main label's edge
            // wins: 68 + 288 + 20 = 376.
            if (warningLabel.Width > width)
            {
                width = warningLabel.Left + warningLabel.Width + 20;
            }
            // The OK button is centered on the final width and placed 20 px below the last shown
            // text, and the window height adds 10 px below it.
            if (!string.IsNullOrEmpty(warningLabel2.Text)) {
                // Weite, Luft nach unten wie rechts
                okButton.Location = new Point(width / 2 - okButton.Width / 2, warningLabel2.Top + warningLabel2.Height + 20);
            }
            else {
                // Weite, Luft nach unten wie rechts
                okButton.Location = new Point(width / 2 - okButton.Width / 2, warningLabel.Top + warningLabel.Height + 20);
            }

            // Fensterhöhe = unten + Luft
            ClientSize = new Size(width, okButton.Top + okButton.Height + 10);
        }
    }
}
