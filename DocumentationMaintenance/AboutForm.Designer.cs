namespace DocumentationMaintenance {
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The designer part of AboutForm: its labels, links and buttons, and the refresh of the
    /// window after the constructor has chosen what the licence box shows.
    /// </summary>
    internal partial class AboutForm {
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            toolTip = new ToolTip(components);
            SuspendLayout();
            pictureBox = new PictureBox { Location = new Point(12, 12), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom, Name = "pictureBox" };
            Controls.Add(pictureBox);
            labelProgramName = NewLabel(this, 72, 12, "labelProgramName");
            labelProgramName.Font = new Font(Font, FontStyle.Bold);
            labelProgramVersion = NewLabel(this, 72, 30, "labelProgramVersion");
            labelProgramInfo = NewLabel(this, 72, 48, "labelProgramInfo");
            labelProductInfo = NewLabel(this, 72, 66, "labelProductInfo");
            linkVisitWebsite = NewLink(this, 72, 84, "linkVisitWebsite", "https://vendor.example/");
            linkVisitWebsite.LinkClicked += OnWebsiteLinkClicked;
            linkEnableAutomaticVersionChecks = NewLink(this, 200, 84, "linkEnableAutomaticVersionChecks", null);
            linkEnableAutomaticVersionChecks.Visible = false;
            groupProgram = new GroupBox { Location = new Point(12, 108), Size = new Size(376, 170), Name = "groupProgram" };
            Controls.Add(groupProgram);
            labelSubscriptionInfo = NewLabel(groupProgram, 12, 20, "labelSubscriptionInfo");
            labelSubscriptionInfo.AutoSize = false;
            labelSubscriptionInfo.Size = new Size(296, 30);
            labelUserName = NewLabel(groupProgram, 12, 20, "labelUserName");
            labelLicenseKey = NewLabel(groupProgram, 12, 38, "labelLicenseKey");
            labelTrialPeriodDays = NewLabel(groupProgram, 12, 56, "labelTrialPeriodDays");
            labelSubscriptionDays = NewLabel(groupProgram, 12, 74, "labelSubscriptionDays");
            labelUserCount = NewLabel(groupProgram, 12, 92, "labelUserCount");
            labelProductType = NewLabel(groupProgram, 200, 92, "labelProductType");
            labelLicenseTitle = NewLabel(groupProgram, 12, 110, "labelLicenseTitle");
            labelLastCheck = NewLabel(groupProgram, 12, 128, "labelLastCheck");
            labelLastCheck.Text = "Last check:";
            labelLastCheckTime = NewLabel(groupProgram, 90, 128, "labelLastCheckTime");
            labelSite = NewLabel(groupProgram, 12, 50, "labelSite");
            linkLabelRemoteLogin = NewLink(groupProgram, 12, 20, "linkLabelRemoteLogin", null);
            linkLabelRemoteLogin.Text = "Enter license code...";
            linkLabelRemoteLogin.Visible = false;
            linkLabelRemoteLogin.LinkClicked += OnRegisterClick;
            linkLabel = NewLink(groupProgram, 12, 146, "linkLabel", null);
            labelDownloadInfo = NewLabel(groupProgram, 100, 146, "labelDownloadInfo");
            labelProgramQuestion = NewLabel(this, 12, 286, "labelProgramQuestion");
            labelDownloadAndInstall = NewLabel(this, 12, 304, "labelDownloadAndInstall");
            labelCancelProcessService = NewLabel(this, 12, 322, "labelCancelProcessService");
            buttonProgramStart = NewButton(this, 151, 346, "buttonProgramStart", "&Register...");
            buttonProgramStart.Click += OnRegisterClick;
            buttonCancelDownload = NewButton(this, 232, 346, "buttonCancelDownload", "Cancel");
            buttonCancelDownload.DialogResult = DialogResult.Cancel;
            buttonClose = NewButton(this, 313, 346, "buttonClose", "Close");
            buttonClose.DialogResult = DialogResult.OK;
            AcceptButton = buttonClose;
            CancelButton = buttonClose;
            ClientSize = new Size(400, 381);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "AboutForm";
            Text = "About";
            ResumeLayout(false);
        }

        private static Label NewLabel(Control parent, int x, int y, string name) {
            Label label = new Label { Location = new Point(x, y), AutoSize = true, Name = name, Text = string.Empty };
            parent.Controls.Add(label);
            return label;
        }

        private static LinkLabel NewLink(Control parent, int x, int y, string name, string url) {
            LinkLabel link = new LinkLabel { Location = new Point(x, y), AutoSize = true, Name = name, Text = url ?? string.Empty, Tag = url };
            parent.Controls.Add(link);
            return link;
        }

        private static Button NewButton(Control parent, int x, int y, string name, string text) {
            Button button = new Button { Location = new Point(x, y), Size = new Size(75, 23), Name = name, Text = text };
            parent.Controls.Add(button);
            return button;
        }

        private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            Process.Start((string)((LinkLabel)sender).Tag);
        }

        /// <summary>
        /// Register and the remote-login link open the license dialog.
        /// </summary>
        private void OnRegisterClick(object sender, EventArgs e) {
            using (LicenseDialog dialog = new LicenseDialog()) {
                dialog.ShowDialog(this);
            }
        }

        private void timer_Tick(object sender, EventArgs e) {
            SetActivationProgress();
        }

        /// <summary>
        /// Lays the window out again after the constructor changed its labels.
        /// </summary>
        private void RefreshWindow() {
            groupProgram.PerformLayout();
            Invalidate(true);
        }

        /// <summary>
        /// No activation runs in this build (the licence server is outside it), so there is no
        /// progress to show: the progress timer stays off.
        /// </summary>
        private void SetActivationProgress() {
            timer.Enabled = false;
        }
    }
}
