using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    internal class LicenseMessageBox : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.PictureBox infoPictureBox;
        private System.Windows.Forms.Label warningLabel;
		private System.Windows.Forms.Label warningLabel1;
		private System.Windows.Forms.LinkLabel warningLabel2;
		private System.Windows.Forms.Label warningLabel3;
		private System.Windows.Forms.LinkLabel warningLabel4;
		
		private System.Windows.Forms.ImageList infoImageList;

		private bool showKbArticle;

		public LicenseMessageBox(string message, string linkText, string linkUrl, string details, bool showKbArticle)
		{
			this.showKbArticle = showKbArticle;
			InitializeComponent();
			this.infoPictureBox.Image = this.infoImageList.Images[0];
			this.warningLabel.Text = message;
			if (!string.IsNullOrEmpty(linkText) && !string.IsNullOrEmpty(linkUrl)) {
				this.warningLabel1.Text = details;
				this.warningLabel2.Text = linkText;
				this.warningLabel2.Tag = linkUrl;
			} else {
				this.warningLabel1.Visible = false;
				this.warningLabel2.Visible = false;
			}
			this.warningLabel3.Text = beforeKbText;
			this.warningLabel4.Text = kbText;
			this.warningLabel4.Tag = afterKbText;
			this.warningLabel3.Visible = false;
			this.warningLabel4.Visible = false;
			if (this.showKbArticle) {
				this.warningLabel3.Visible = true;
				this.warningLabel4.Visible = true;
			}
			this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
			this.Icon = TalreLio.GhostDoc.VsPackage.IconResource400;
			CalculateLayout();
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        
        private const string okText = "OK";
        private const string beforeKbText = "For additional information, please see";
        private const string kbText = "this KB article";
        private const string afterKbText = "https://vendor.example/fwlink/license-version";
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TalreLio.GhostDoc.Gui.CustomMessageBox));
			this.okButton = new System.Windows.Forms.Button();
			this.infoPictureBox = new System.Windows.Forms.PictureBox();
			this.warningLabel = new System.Windows.Forms.Label();
			this.warningLabel1 = new System.Windows.Forms.Label();
			this.warningLabel2 = new System.Windows.Forms.LinkLabel();
			this.warningLabel3 = new System.Windows.Forms.Label();
			this.warningLabel4 = new System.Windows.Forms.LinkLabel();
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
			this.okButton.Text = okText;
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
			this.warningLabel.Size = new System.Drawing.Size(288, 68);
			this.warningLabel.TabIndex = 2;
			this.warningLabel.AutoEllipsis = true;
			// 
			// warningLabel1
			// 
			this.warningLabel1.AutoSize = true;
			this.warningLabel1.Location = new System.Drawing.Point(68, 94);
			this.warningLabel1.Name = "WarningLabel1";
			this.warningLabel1.Size = new System.Drawing.Size(288, 68);
			this.warningLabel1.TabIndex = 2;
			this.warningLabel1.AutoEllipsis = true;
			// 
			// warningLabel2
			// 
			this.warningLabel2.Location = new System.Drawing.Point(68, 94);
			this.warningLabel2.Name = "WarningLabel2";
			this.warningLabel2.Size = new System.Drawing.Size(288, 68);
			this.warningLabel2.TabIndex = 3;
			this.warningLabel2.TabStop = true;
			this.warningLabel2.Font = new System.Drawing.Font(this.Font, FontStyle.Regular);
			this.warningLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WarningLabel2LinkClicked);
			// 
			// warningLabel3
			// 
			this.warningLabel3.AutoSize = true;
			this.warningLabel3.Location = new System.Drawing.Point(68, 110);
			this.warningLabel3.Name = "WarningLabel3";
			this.warningLabel3.Size = new System.Drawing.Size(288, 68);
			this.warningLabel3.TabIndex = 4;
			this.warningLabel3.AutoEllipsis = true;
			// 
			// warningLabel4
			// 
			this.warningLabel4.Location = new System.Drawing.Point(68, 110);
			this.warningLabel4.Name = "WarningLabel4";
			this.warningLabel4.Size = new System.Drawing.Size(288, 68);
			this.warningLabel4.TabIndex = 5;
			this.warningLabel4.TabStop = true;
			this.warningLabel4.Text = kbText;
			this.warningLabel4.Font = new System.Drawing.Font(this.Font, FontStyle.Regular);
			this.warningLabel4.LinkArea = new System.Windows.Forms.LinkArea(0, kbText.Length);
			this.warningLabel4.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WarningLabel4LinkClicked);
			// 
			// InfoImageList
			// 
			this.infoImageList.ImageSize = new System.Drawing.Size(32, 32);
			this.infoImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
			this.infoImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.infoImageList.Images.SetKeyName(0, "document-warning.ico");
			// 
			// LicenseInvalidMessageBox
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(490, 124);
			this.Controls.Add(this.warningLabel);
			this.Controls.Add(this.warningLabel1);
			this.Controls.Add(this.warningLabel2);
			this.Controls.Add(this.warningLabel3);
			this.Controls.Add(this.warningLabel4);
			this.Controls.Add(this.infoPictureBox);
			this.Controls.Add(this.okButton);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseInvalidMessageBox";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Text";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		void WarningLabel2LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try {
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.UseShellExecute = true;
				startInfo.FileName = this.warningLabel2.Tag.ToString();
				startInfo.WindowStyle = ProcessWindowStyle.Normal;
				Process.Start(startInfo);
			} catch (Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}

		void WarningLabel4LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try {
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.UseShellExecute = true;
				startInfo.FileName = this.warningLabel4.Tag.ToString();
				startInfo.WindowStyle = ProcessWindowStyle.Normal;
				Process.Start(startInfo);
			} catch (Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		void CalculateLayout()
		{
			if (!this.warningLabel1.Visible) {
				this.warningLabel.Top += ControlScale.DPI(2);
			}
			if (!string.IsNullOrEmpty(this.warningLabel1.Text)) {
				this.warningLabel1.Top = this.warningLabel.Top + this.warningLabel.Height + ControlScale.DPI(12);
				this.warningLabel2.Top = this.warningLabel.Top + this.warningLabel.Height + ControlScale.DPI(12);
			} else {
				this.warningLabel1.Top = this.warningLabel.Top + this.warningLabel.Height + ControlScale.DPI(2);
				this.warningLabel2.Top = this.warningLabel.Top + this.warningLabel.Height + ControlScale.DPI(2);
			}
			
			int controlWidth;
			using(Graphics g = this.CreateGraphics()) {
				SizeF reduceSize = g.MeasureString(this.warningLabel1.Text, this.warningLabel1.Font);
				this.warningLabel1.Size = new Size((int) reduceSize.Width+ControlScale.DPI(20), (int) reduceSize.Height);
				SizeF linkReduceSize = g.MeasureString(this.warningLabel2.Text, this.warningLabel2.Font, this.warningLabel2.Width);
				this.warningLabel2.Size = new Size((int) linkReduceSize.Width+ControlScale.DPI(20), (int) linkReduceSize.Height);
				this.warningLabel2.Location = new Point(this.warningLabel1.Left + this.warningLabel1.Width, this.warningLabel2.Top);
			}
			
			if (!string.IsNullOrEmpty(this.warningLabel1.Text)) {
				this.warningLabel3.Top = this.warningLabel2.Top + this.warningLabel2.Height + ControlScale.DPI(6);
				this.warningLabel4.Top = this.warningLabel2.Top + this.warningLabel2.Height + ControlScale.DPI(6);
			} else {
				this.warningLabel3.Top = this.warningLabel2.Top + this.warningLabel2.Height + ControlScale.DPI(12);
				this.warningLabel4.Top = this.warningLabel2.Top + this.warningLabel2.Height + ControlScale.DPI(12);
			}
			
			using(Graphics g = this.CreateGraphics()) {
				SizeF reduceSize = g.MeasureString(this.warningLabel3.Text, this.warningLabel3.Font);
				this.warningLabel3.Size = new Size((int) reduceSize.Width+ControlScale.DPI(20), (int) reduceSize.Height + ControlScale.DPI(11));
				SizeF kbReduceSize = g.MeasureString(this.warningLabel4.Text, this.warningLabel4.Font, this.warningLabel4.Width);
				this.warningLabel4.Size = new Size((int) kbReduceSize.Width+ControlScale.DPI(20), (int) kbReduceSize.Height + ControlScale.DPI(11));
				this.warningLabel4.Location = new Point(this.warningLabel3.Left + this.warningLabel3.Width, this.warningLabel4.Top);
			}
			
			controlWidth = this.warningLabel2.Left + this.warningLabel2.Width + ControlScale.DPI(20);
			if (this.warningLabel.Left + this.warningLabel.Width + ControlScale.DPI(20) > controlWidth) {
				controlWidth = this.warningLabel.Left + this.warningLabel.Width + ControlScale.DPI(20);
			}
			if (!string.IsNullOrEmpty(this.warningLabel2.Text)) {
				if (this.showKbArticle) {
					this.okButton.Location = new Point(controlWidth / 2 - this.okButton.Width / 2, this.warningLabel4.Top + this.warningLabel4.Height + ControlScale.DPI(15));
				} else {
					this.okButton.Location = new Point(controlWidth / 2 - this.okButton.Width / 2, this.warningLabel2.Top + this.warningLabel2.Height + ControlScale.DPI(20));
				}
			} else {
				this.okButton.Location = new Point(controlWidth / 2 - this.okButton.Width / 2, this.warningLabel.Top + this.warningLabel.Height + ControlScale.DPI(20));
			}
			this.ClientSize = new Size(controlWidth, this.okButton.Top + this.okButton.Height + ControlScale.DPI(10));
		}
	}
}
