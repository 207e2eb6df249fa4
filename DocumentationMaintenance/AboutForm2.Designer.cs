// AboutDialog.Designer.cs
//
#pragma warning disable 1591

namespace DocumentationMaintenance
{
    internal class AboutForm2 : System.Windows.Forms.Form
    {
        const string c_homepageUrl = "http://www.docvendor.example";
        const string c_mailtoUri = "mailto:support@docvendor.example";

        public AboutForm2()
        {
            InitializeComponent();
            c_lblInfo.Text = "TalreLio LorvoLor Pro, Version " + TalreLio.GhostDoc.Platform.GhostDoc.VersionText;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm2));
            c_btnOk = new System.Windows.Forms.Button();
            c_lnkHomePage = new System.Windows.Forms.LinkLabel();
            c_picHeader = new System.Windows.Forms.PictureBox();
            c_lblInfo = new System.Windows.Forms.Label();
            c_lnkCopyrightAndEMail = new System.Windows.Forms.Label();
            OriginallyDevelopedLabel = new System.Windows.Forms.Label();
            WebsiteLabel = new System.Windows.Forms.Label();
            SupportLabel = new System.Windows.Forms.Label();
            linkLabel1 = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.c_picHeader)).BeginInit();
            this.SuspendLayout();
            // 
            // c_btnOk
            // 
            this.c_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.c_btnOk.BackColor = System.Drawing.SystemColors.Control;
            this.c_btnOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.c_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.c_btnOk.Location = new System.Drawing.Point(269, 224);
            this.c_btnOk.Name = "c_btnOk";
            this.c_btnOk.Size = new System.Drawing.Size(73, 23);
            this.c_btnOk.TabIndex = 0;
            this.c_btnOk.Text = "OK";
            this.c_btnOk.UseVisualStyleBackColor = true;
            // 
            // c_lnkHomePage
            // 
            this.c_lnkHomePage.AutoSize = true;
            this.c_lnkHomePage.LinkArea = new System.Windows.Forms.LinkArea(0, 37);
            this.c_lnkHomePage.Location = new System.Drawing.Point(68, 181);
            this.c_lnkHomePage.Name = "c_lnkHomePage";
            this.c_lnkHomePage.Size = new System.Drawing.Size(100, 18);
            this.c_lnkHomePage.TabIndex = 7;
            this.c_lnkHomePage.TabStop = true;
            this.c_lnkHomePage.Tag = c_homepageUrl;
            this.c_lnkHomePage.Text = c_homepageUrl;
            this.c_lnkHomePage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.c_lnkHomePage.UseCompatibleTextRendering = true;
            this.c_lnkHomePage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.c_lnkHomePage_LinkClicked);
            // 
            // c_picHeader
            // 
            this.c_picHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.c_picHeader.Image = (System.Drawing.Image)(resources.GetObject("c_picHeader.Image"));
            this.c_picHeader.Location = new System.Drawing.Point(4, 4);
            this.c_picHeader.Name = "c_picHeader";
            this.c_picHeader.Size = new System.Drawing.Size(337, 60);
            this.c_picHeader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.c_picHeader.TabIndex = 8;
            this.c_picHeader.TabStop = false;
            // 
            // c_lblInfo
            // 
            this.c_lblInfo.Location = new System.Drawing.Point(15, 80);
            this.c_lblInfo.Name = "c_lblInfo";
            this.c_lblInfo.Size = new System.Drawing.Size(372, 22);
            this.c_lblInfo.TabIndex = 9;
            this.c_lblInfo.Text = "TalreLio LorvoLor Pro, Version x.y.z.0";
            this.c_lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.c_lblInfo.UseMnemonic = true;
            // 
            // c_lnkCopyrightAndEMail
            // 
            this.c_lnkCopyrightAndEMail.Location = new System.Drawing.Point(15, 104);
            this.c_lnkCopyrightAndEMail.Name = "c_lnkCopyrightAndEMail";
            this.c_lnkCopyrightAndEMail.Size = new System.Drawing.Size(327, 44);
            this.c_lnkCopyrightAndEMail.TabIndex = 10;
            this.c_lnkCopyrightAndEMail.TabStop = true;
            this.c_lnkCopyrightAndEMail.Text = "Copyright © 2003-2021 TalreLio.\nAll rights reserved.";
            this.c_lnkCopyrightAndEMail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.c_lnkCopyrightAndEMail.UseMnemonic = true;
            // 
            // OriginallyDevelopedLabel
            // 
            this.OriginallyDevelopedLabel.Location = new System.Drawing.Point(15, 150);
            this.OriginallyDevelopedLabel.Name = "OriginallyDevelopedLabel";
            this.OriginallyDevelopedLabel.Size = new System.Drawing.Size(318, 22);
            this.OriginallyDevelopedLabel.TabIndex = 11;
            this.OriginallyDevelopedLabel.Text = "Originally developed by Sam Example.";
            this.OriginallyDevelopedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.OriginallyDevelopedLabel.UseMnemonic = true;
            // 
            // WebsiteLabel
            // 
            this.WebsiteLabel.AutoSize = true;
            this.WebsiteLabel.Location = new System.Drawing.Point(15, 181);
            this.WebsiteLabel.Name = "WebsiteLabel";
            this.WebsiteLabel.Size = new System.Drawing.Size(47, 18);
            this.WebsiteLabel.TabIndex = 12;
            this.WebsiteLabel.Text = "Website:";
            this.WebsiteLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.WebsiteLabel.UseMnemonic = true;
            // 
            // SupportLabel
            // 
            this.SupportLabel.Location = new System.Drawing.Point(15, 200);
            this.SupportLabel.Name = "SupportLabel";
            this.SupportLabel.Size = new System.Drawing.Size(46, 18);
            this.SupportLabel.TabIndex = 14;
            this.SupportLabel.Text = "Support:";
            this.SupportLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.SupportLabel.UseMnemonic = true;
            this.SupportLabel.AutoSize = true;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.LinkArea = new System.Windows.Forms.LinkArea(0, 37);
            this.linkLabel1.Location = new System.Drawing.Point(68, 200);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(115, 18);
            this.linkLabel1.TabIndex = 13;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Tag = c_mailtoUri;
            this.linkLabel1.Text = "support@docvendor.example";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabel1.UseCompatibleTextRendering = true;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // AboutDialog
            // 
            this.AcceptButton = this.c_btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.c_btnOk;
            this.ClientSize = new System.Drawing.Size(347, 252);
            this.Controls.Add(this.SupportLabel);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.WebsiteLabel);
            this.Controls.Add(this.OriginallyDevelopedLabel);
            this.Controls.Add(this.c_lnkCopyrightAndEMail);
            this.Controls.Add(this.c_lnkHomePage);
            this.Controls.Add(this.c_lblInfo);
            this.Controls.Add(this.c_picHeader);
            this.Controls.Add(this.c_btnOk);
            this.Font = new System.Drawing.Font("Tahoma", 8F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About...";
            ((System.ComponentModel.ISupportInitialize)(this.c_picHeader)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(c_mailtoUri);
            }
            catch (System.Exception ex)
            {
                TalreLio.CodeObjectModel.Reflection.IMessageService messageService = (TalreLio.CodeObjectModel.Reflection.IMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService));
                if (messageService != null)
                {
                    messageService.ShowExclamation(ex.Message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                }
            }
        }

        private void c_lnkHomePage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(c_homepageUrl);
        }

        private System.Windows.Forms.Button c_btnOk;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.PictureBox c_picHeader;
        private System.Windows.Forms.Label c_lblInfo;
        private System.Windows.Forms.LinkLabel c_lnkHomePage;
        private System.Windows.Forms.Label c_lnkCopyrightAndEMail;
        private System.Windows.Forms.Label OriginallyDevelopedLabel;
        private System.Windows.Forms.Label WebsiteLabel;
        private System.Windows.Forms.Label SupportLabel;
        private System.Windows.Forms.LinkLabel linkLabel1;
    }
}

#pragma warning restore 1591
