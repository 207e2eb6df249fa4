/*
 * Wizard page that shows which update is on offer, checks the subscription status, then downloads
 * and unpacks rule updates. PrepareData lays out the labels for the wizard's Mode: 'c' is a new
 * program version, which the user downloads by hand, and 'r' is a rule update. ValidateData turns
 * the pending rule list into the wizard's RuleUpdates collection. OnWizardActivated then runs
 * DownloadRuleUpdates, which either has each item fetch itself or fetches one zip archive that
 * UnArchiveFiles hands entry by entry to the matching RuleAssemblyInformation. Across every step,
 * "publish" mode (not admin, or syncing from a shared folder) skips the archive, the progress UI
 * and the subscription check. PrepareData must run first because it fills servicePackCollection,
 * and the static cancelDownload flag links the cancel button to the running download.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Gui.Wizards;
using TalreLio.CodeItRight.Sdk.Core.UpdateCheck;
using TalreLio.CodeItRight.UpdateCheck;
using TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using Constants = TalreLio.Core.Constants;

using ICSharpCode.SharpZipLib.Zip;

using Infragistics.Win.Misc;

#endregion

namespace RuleUpdates
{
    internal sealed partial class DownloadUpdatesPage : SubscriptionPage
    {
        private const string UpdateHeader          = "An update for CodeIt.Right rules is available";                         //$NON-NLS-1
        private const string ProductUpdateHeader   = "An update for CodeIt.Right is available";                               //$NON-NLS-1
        /// <summary>
        /// Shown by ValidateData outside publish mode when syncing the pending rules yields nothing
        /// to install; the wizard then closes with DialogResult.Ignore.
        /// </summary>
        private const string NoUpdateHeader        = "There are no rule updates available.";                                  //$NON-NLS-1
        /// <summary>
        /// Holds RuleAssemblyInformation items copied from the wizard's PendingRules in
        /// PrepareData; it stays null until PrepareData runs inside an UpdateWizardWindow.
        /// ValidateData scans it for service packs, and OnWizardActivated passes it to
        /// DownloadRuleUpdates as the set of items to fetch or to match against archive entries.
        /// </summary>
        private ArrayList    servicePackCollection = null;

        /// <summary>
        /// Static, so one value is shared by every page instance and by the static download
        /// helpers; only OnCancelDownloadClicked writes it, and it is read before the download,
        /// after DownloadArchive returns and after DownloadRuleUpdates returns.
        /// </summary>
        private static bool cancelDownload = false;

        /// <summary>
        /// Subscription status line; CheckSubscription sets its text, colour and position, and
        /// CenterPanel_Resize and SetSoftwareStatus stack other controls under it.
        /// </summary>
        private Label         infoLabel;
        /// <summary>
        /// Its Tag holds the address that linkLabel1_LinkClicked opens through the shell.
        /// </summary>
        private LinkLabel     linkLabel1;
        private Label         infoSubLabel;
        private Label         ccrUpdateAvailableLabel;
        private LinkLabel     webSiteUpdateLink;
        private Label         cirUpdateAvailableLabel;
        private LinkLabel     cirUpdateLinkLabel;
        private Label         progressBarLabel;
        private CustomProgressBar progressBar1;
        private Label         updatesTitleLabel;
        private Label         updateAvailableCommentLabel;
        private Label         cirUpdateAvailableCommentLabel;
        private UltraButton   downloadCancelButton;
        private Label         whatsNewLabel;
        /// <summary>
        /// Shows HTML detail text; the text is parked in Tag and written into the blank document by
        /// webBrowser_DocumentCompleted.
        /// </summary>
        private DownloadUpdatesPage.BorderedWebBrowser webBrowser;
        private ImageList     InfoImageList;
        private PictureBox    pictureBox1;
        private IContainer    components;

        /// <summary>
        /// Win32 shell helper that shortens a path so it fits in a given number of characters;
        /// CompactPath is its only caller here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shlwapi.dll", EntryPoint = "PathCompactPathEx", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool PathCompactPathEx(System.Text.StringBuilder pszOut, string szPath, int cchMax, int dwFlags);

        /// <summary>
        /// Builds the controls, then shows the image at index 1 of the image strip in the picture
        /// box, keeps the details browser hidden until PrepareData decides there is HTML to show,
        /// and sets the wizard caption.
        /// </summary>
        public DownloadUpdatesPage()
        {
            this.InitializeComponents();

            // Assigned after InitializeComponents because the image strip is only loaded from
            // resources there.
            this.pictureBox1.Image = this.InfoImageList.Images[1];

            this.webBrowser.Visible = false;
            this.PageCaption = "Download Updates";
        }

        /// <summary>
        /// Creates, places and wires every child control, then adds them all to the inherited
        /// CenterPanel. Layout is suspended for the duration and resumed without forcing a layout
        /// pass. Several controls share the location (20, 45), and CenterPanel_Resize and
        /// PrepareData later move them according to what is visible.
        /// </summary>
        private void InitializeComponents()
        {
            this.components = new System.ComponentModel.Container();
            // The resource manager is keyed to CustomMessageBox, so the image stream below is read
            // from that type's resources and not from this page's.
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBox));
            this.infoLabel = new System.Windows.Forms.Label();
            this.infoSubLabel = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.ccrUpdateAvailableLabel = new System.Windows.Forms.Label();
            this.cirUpdateAvailableLabel = new System.Windows.Forms.Label();
            this.cirUpdateLinkLabel = new System.Windows.Forms.LinkLabel();
            this.webSiteUpdateLink = new System.Windows.Forms.LinkLabel();
            this.progressBarLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new TalreLio.CodeItRight.Gui.CustomProgressBar();
            this.updatesTitleLabel = new System.Windows.Forms.Label();
            this.updateAvailableCommentLabel = new System.Windows.Forms.Label();
            this.cirUpdateAvailableCommentLabel = new System.Windows.Forms.Label();
            this.downloadCancelButton = new Infragistics.Win.Misc.UltraButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.InfoImageList = new System.Windows.Forms.ImageList(this.components);
            this.webBrowser = new DownloadUpdatesPage.BorderedWebBrowser();
            this.whatsNewLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // InfoImageList
            // 
            this.InfoImageList.ImageSize = new System.Drawing.Size(32, 32);
            // If the named resource is missing, GetObject returns null and the strip is empty, so
            // the Images[1] lookup in the constructor would fail.
            this.InfoImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
            this.InfoImageList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // infoLabel
            // 
            this.infoLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.infoLabel.ForeColor = System.Drawing.Color.Red;
            this.infoLabel.Location = new System.Drawing.Point(13, 82);
            this.infoLabel.Name = "SubscriptionInfoLabel";
            this.infoLabel.Size = new System.Drawing.Size(400, 48);
            this.infoLabel.TabIndex = 2;
            this.infoLabel.Text = "";
            this.infoLabel.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(10, 12);
            this.pictureBox1.Name = "InfoPictureBox";
            this.pictureBox1.Size = new System.Drawing.Size(33, 82);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // infoSubLabel
            // 
            this.infoSubLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.infoSubLabel.ForeColor = System.Drawing.Color.Red;
            this.infoSubLabel.Location = new System.Drawing.Point(60, 82);
            this.infoSubLabel.Name = "SubscriptionInfoWarningLabel";
            this.infoSubLabel.Size = new System.Drawing.Size(350, 80);
            this.infoSubLabel.TabIndex = 2;
            this.infoSubLabel.Text = "";
            this.infoSubLabel.Visible = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.Location = new System.Drawing.Point(13, 92);
            this.linkLabel1.Name = "SubscriptionInfoLinkLabel";
            this.linkLabel1.Size = new System.Drawing.Size(325, 17);
            this.linkLabel1.TabIndex = 3;
            // The click handler passes this Tag straight to Process.Start with shell execute, so
            // it must stay a string the shell can open.
            this.linkLabel1.Tag = "http://vendor.example/codeit.right/subscriptioninfo.aspx";
            this.linkLabel1.Visible = false;
            this.linkLabel1.Text = "&Learn more >>";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // ccrUpdateAvailableLabel
            // 
            this.ccrUpdateAvailableLabel.AutoSize = true;
            this.ccrUpdateAvailableLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.ccrUpdateAvailableLabel.Location = new System.Drawing.Point(20, 45);
            this.ccrUpdateAvailableLabel.Name = "UpdateAvailableLabel";
            this.ccrUpdateAvailableLabel.Size = new System.Drawing.Size(163, 13);
            this.ccrUpdateAvailableLabel.TabIndex = 1;
            this.ccrUpdateAvailableLabel.Text = "-  CodeIt.Right rule update";
            // This is the same admin and shared-folder test that elsewhere selects publish mode,
            // evaluated once when the page is built, so the wording matches the mode in effect at
            // construction.
            if (!Constants.Property.IsAdmin() || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder())
            {
                this.ccrUpdateAvailableLabel.Text = "-  Update for CodeIt.Right rule libraries and profiles";
            }
            // 
            // cirUpdateAvailableLabel
            // 
            this.cirUpdateAvailableLabel.AutoSize = true;
            this.cirUpdateAvailableLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.cirUpdateAvailableLabel.Location = new System.Drawing.Point(20, 45);
            this.cirUpdateAvailableLabel.Name = "CirUpdateAvailableLabel";
            this.cirUpdateAvailableLabel.Size = new System.Drawing.Size(132, 13);
            this.cirUpdateAvailableLabel.TabIndex = 3;
            // {0} is a composite format placeholder; PrepareData formats the version into it once,
            // which replaces the placeholder, so formatting a second time would leave the text
            // unchanged.
            this.cirUpdateAvailableLabel.Text = "-  CodeIt.Right v{0} update";
            this.cirUpdateAvailableLabel.Visible = false;
            // 
            // cirUpdateLinkLabel
            // 
            this.cirUpdateLinkLabel.AutoSize = true;
            this.cirUpdateLinkLabel.Location = new System.Drawing.Point(242, 45);
            this.cirUpdateLinkLabel.Name = "CirUpdateLinkLabel";
            this.cirUpdateLinkLabel.Size = new System.Drawing.Size(100, 13);
            this.cirUpdateLinkLabel.TabIndex = 4;
            this.cirUpdateLinkLabel.TabStop = true;
            this.cirUpdateLinkLabel.Text = "More information...";
            this.cirUpdateLinkLabel.Visible = false;
            // Both "More information" links share this handler, which opens whatever the sender's
            // Tag holds: the download URL for this label and NewRuleUpdate.UpdateUrl for
            // webSiteUpdateLink, both assigned in PrepareData.
            this.cirUpdateLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.webSiteUpdateLink_LinkClicked);
            // 
            // webSiteUpdateLink
            // 
            this.webSiteUpdateLink.AutoSize = true;
            this.webSiteUpdateLink.Location = new System.Drawing.Point(202, 45);
            this.webSiteUpdateLink.Name = "WebsiteLinkLabel";
            this.webSiteUpdateLink.Size = new System.Drawing.Size(100, 13);
            this.webSiteUpdateLink.TabIndex = 2;
            this.webSiteUpdateLink.TabStop = true;
            this.webSiteUpdateLink.Text = "More information...";
            this.webSiteUpdateLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.webSiteUpdateLink_LinkClicked);
            // 
            // progressBarLabel
            // 
            this.progressBarLabel.AutoSize = true;
            this.progressBarLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.progressBarLabel.Location = new System.Drawing.Point(13, 141);
            this.progressBarLabel.Name = "ProgressBarLabel";
            this.progressBarLabel.Size = new System.Drawing.Size(105, 20);
            this.progressBarLabel.TabIndex = 5;
            this.progressBarLabel.Text = "Downloading update";
            this.progressBarLabel.Visible = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(13, 165);
            // Stays 0 until OnWizardActivated sets Maximum to the expected archive size in KB.
            this.progressBar1.Maximum = 0;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(395, 19);
            this.progressBar1.TabIndex = 6;
            this.progressBar1.Value = 0;
            this.progressBar1.Visible = false;
            // 
            // updatesTitleLabel
            // 
            this.updatesTitleLabel.AutoSize = true;
            this.updatesTitleLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.updatesTitleLabel.Location = new System.Drawing.Point(13, 25);
            this.updatesTitleLabel.Name = "UpdatesTitleLabel";
            this.updatesTitleLabel.Size = new System.Drawing.Size(180, 13);
            this.updatesTitleLabel.TabIndex = 1;
            this.updatesTitleLabel.Text = "The following updates are available:";
            // 
            // updateAvailableCommentLabel
            // 
            this.updateAvailableCommentLabel.AutoSize = true;
            this.updateAvailableCommentLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic);
            this.updateAvailableCommentLabel.Location = new System.Drawing.Point(31, 60);
            this.updateAvailableCommentLabel.Name = "UpdateAvailableCommentLabel";
            this.updateAvailableCommentLabel.Size = new System.Drawing.Size(292, 20);
            this.updateAvailableCommentLabel.TabIndex = 1;
            this.updateAvailableCommentLabel.Text = "This update can be downloaded and installed automatically.";
            // 
            // cirUpdateAvailableCommentLabel
            // 
            this.cirUpdateAvailableCommentLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic);
            this.cirUpdateAvailableCommentLabel.Location = new System.Drawing.Point(31, 60);
            this.cirUpdateAvailableCommentLabel.Name = "CirUpdateAvailableCommentLabel";
            this.cirUpdateAvailableCommentLabel.Size = new System.Drawing.Size(340, 30);
            this.cirUpdateAvailableCommentLabel.TabIndex = 3;
            this.cirUpdateAvailableCommentLabel.Text = "This update should be downloaded from the website and installed manually.";
            this.cirUpdateAvailableCommentLabel.Visible = false;
            // 
            // downloadCancelButton
            // 
            this.downloadCancelButton.Location = new System.Drawing.Point(284, 187);
            this.downloadCancelButton.Name = "DownloadCancelButton";
            this.downloadCancelButton.Size = new System.Drawing.Size(124, 25);
            this.downloadCancelButton.TabIndex = 23;
            this.downloadCancelButton.Text = "&Cancel Download";
            // Only sets the static cancel flag; the download itself reacts when the flag is next
            // read.
            this.downloadCancelButton.Click += new System.EventHandler(this.OnCancelDownloadClicked);
            this.downloadCancelButton.Visible = false;
            // 
            // webBrowser
            // 
            this.webBrowser.Location = new System.Drawing.Point(10, 133);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "WebBrowser";
            this.webBrowser.Size = new System.Drawing.Size(405, 227);
            this.webBrowser.TabIndex = 5;
            // Needed because text can only be written into the browser once a document exists;
            // PrepareData navigates to about:blank and this handler fills the page.
            this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
            this.webBrowser.Visible = false;
            // 
            // whatsNewLabel
            // 
            this.whatsNewLabel.AutoSize = true;
            this.whatsNewLabel.Location = new System.Drawing.Point(9, 110);
            this.whatsNewLabel.Name = "WhatsNewLabel";
            this.whatsNewLabel.Size = new System.Drawing.Size(136, 13);
            this.whatsNewLabel.TabIndex = 4;
            this.whatsNewLabel.Text = "&What\'s New in this Version:";
            this.whatsNewLabel.Visible = false;
            // 
            // CenterPanel
            // 
            this.CenterPanel.Controls.Add(this.ccrUpdateAvailableLabel);
            this.CenterPanel.Controls.Add(this.webSiteUpdateLink);
            this.CenterPanel.Controls.Add(this.cirUpdateAvailableLabel);
            this.CenterPanel.Controls.Add(this.cirUpdateLinkLabel);
            this.CenterPanel.Controls.Add(this.progressBarLabel);
            this.CenterPanel.Controls.Add(this.progressBar1);
            this.CenterPanel.Controls.Add(this.updatesTitleLabel);
            this.CenterPanel.Controls.Add(this.updateAvailableCommentLabel);
            this.CenterPanel.Controls.Add(this.cirUpdateAvailableCommentLabel);
            this.CenterPanel.Controls.Add(this.downloadCancelButton);
            this.CenterPanel.Controls.Add(this.infoLabel);
            this.CenterPanel.Controls.Add(this.infoSubLabel);
            this.CenterPanel.Controls.Add(this.linkLabel1);
            this.CenterPanel.Controls.Add(this.pictureBox1);
            this.CenterPanel.Controls.Add(this.whatsNewLabel);
            this.CenterPanel.Controls.Add(this.webBrowser);
            this.CenterPanel.Location = new System.Drawing.Point(175, 0);
            this.CenterPanel.Size = new System.Drawing.Size(445, 394);
            // Repositions dependent controls whenever the panel resizes; PrepareData also calls
            // the handler directly once its visibility changes are done.
            this.CenterPanel.Resize += new System.EventHandler(this.CenterPanel_Resize);
            // 
            // DownloadUpdatesPage
            // 
            this.Name = "DownloadUpdatesPage";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // Controls are scaled from a 6x13 font-unit baseline when the page font differs.
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Completes the two-step load started in PrepareData: navigate to about:blank, then, when
        /// that blank page finishes, write the HTML held in the browser's Tag. Completions for any
        /// other address are ignored, so written content that triggers further navigation is not
        /// overwritten again.
        /// </summary>
        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (string.Equals(e.Url.AbsoluteUri, "about:blank") == true)
            {
                this.webBrowser.Document.Write(this.webBrowser.Tag.ToString());
                // Pumps messages so the written HTML is rendered before control returns to the
                // caller.
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Stacks controls vertically below whichever of them are visible, so the order of the
        /// steps matters. The version label must be moved before infoLabel and the link label are
        /// placed under it, and whatsNewLabel must be placed before the browser. Example: comment
        /// label at Top 60 with Height 30 puts the version label at 92 and the link label at 92;
        /// with a version label 13 high, infoLabel lands at 109.
        /// </summary>
        private void CenterPanel_Resize(object sender, EventArgs e)
        {
            if (this.infoLabel.Visible == true)
            {
                // Uses infoLabel's position before infoLabel is moved further down, so on a single
                // call the link sits under the old location.
                this.linkLabel1.Top = this.infoLabel.Location.Y + this.infoLabel.Height;
            }

            // Always placed to the right of the version label's current width; an AutoSize label
            // changes width after its text is formatted, which is why this runs on every resize.
            this.webSiteUpdateLink.Left = this.cirUpdateAvailableLabel.Location.X + this.cirUpdateAvailableLabel.Width;

            if (this.cirUpdateAvailableCommentLabel.Visible == true)
            {
                this.cirUpdateAvailableLabel.Top = this.cirUpdateAvailableCommentLabel.Top + this.cirUpdateAvailableCommentLabel.Height + 2;
                this.cirUpdateLinkLabel.Top      = this.cirUpdateAvailableLabel.Top;
            }

            if (this.infoLabel.Visible == true)
            {
                this.infoLabel.Location = new Point(this.cirUpdateAvailableLabel.Left,
                                                    this.cirUpdateAvailableLabel.Top + this.cirUpdateAvailableLabel.Height + 4);
            }

            // Computed after the version label's Top is settled so both links share its row.
            this.cirUpdateLinkLabel.Left = this.cirUpdateAvailableLabel.Location.X + this.cirUpdateAvailableLabel.Width;

            if (this.whatsNewLabel.Visible == true)
            {
                this.whatsNewLabel.Top = this.cirUpdateLinkLabel.Top + this.cirUpdateLinkLabel.Height + 4;
            }

            // Positioned from whatsNewLabel, which was placed on the line above, so the browser
            // follows the label even when the label moved on this pass.
            if (this.webBrowser.Visible == true)
            {
                this.webBrowser.Top = this.whatsNewLabel.Top + this.whatsNewLabel.Height + 4;
            }
        }
        
        /// <summary>
        /// Opens the address stored in the link label's Tag through the shell, so the system's
        /// default handler for that address is used. Any failure, including an empty or non-string
        /// Tag, is logged through the IHandledExceptionService obtained from ServiceManager and not
        /// shown to the user.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName        = (string)((LinkLabel)sender).Tag;
                startInfo.WindowStyle     = ProcessWindowStyle.Normal;
                
                Process process = Process.Start(startInfo);
            }
            catch (Exception exception)
            {
                // If the service is not registered, GetService returns null and this call throws
                // out of the handler.
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                exceptionService.LogExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Closes the hosting form only when its DialogResult is already Cancel; in any other
        /// state, or with no hosting form, the call does nothing.
        /// </summary>
        internal void OnCancelClick(object sender, EventArgs e)
        {
            Form form = this.FindForm();

            if (form != null)
            {
                if (form.DialogResult == DialogResult.Cancel)
                {
                    form.Close();
                }
            }
        }

        /// <summary>
        /// Runs the download when the wizard shows this page. It hides the progress UI in publish
        /// mode and disables Later and Finish so the user cannot leave. It then sizes the progress
        /// bar, checks for cancellation and calls DownloadRuleUpdates synchronously on the UI
        /// thread. Afterwards cancellation or failure closes the form with Cancel, and success
        /// fills the bar, restores the navigation buttons and forces the next screen.
        /// </summary>
        internal void OnWizardActivated(object sender, EventArgs e)
        {
            bool forcePublish = false;

            if (Constants.Property.IsAdmin() == false || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder() == true)
            {
                forcePublish = true;
            }

            if (forcePublish == true)
            {
                this.progressBarLabel.Visible       = false;
                this.progressBar1.Visible           = false;
                this.downloadCancelButton.Visible   = false;
            }
            else
            {
                this.progressBarLabel.Visible     = true;
                this.progressBar1.Visible         = true;
                this.downloadCancelButton.Visible = true;
            }

            UpdateWizardWindow wizardForm = this.FindForm() as UpdateWizardWindow;
            
            if (wizardForm != null)
            {
                wizardForm.LaterButtonEnabled   = false;
                wizardForm.FinishButtonEnabled  = false;
            }

            // Flushes the button and visibility changes to the screen before the blocking download
            // starts.
            Application.DoEvents();

            // The progress bar counts KB: a CacheSize of 51200 bytes gives a Maximum of 50, and a
            // missing NewRuleUpdate gives 0. The cast to int truncates, so 1500 bytes gives 1.
            long cache = (wizardForm.NewRuleUpdate != null) ? 
                wizardForm.NewRuleUpdate.CacheSize / 1024 : 0;

            this.progressBar1.Value   = 0;
            this.progressBar1.Maximum = (int)cache;

            Application.DoEvents();

            // Catches a cancel pressed before this point, for instance during one of the DoEvents
            // calls above.
            if (cancelDownload == true)
            {
                Form form = this.FindForm();

                if (form != null)
                {
                    form.DialogResult = DialogResult.Cancel;
                    form.Close();
                }

                return;
            }
            else
            {
                this.progressBarLabel.Text = "Downloading update...";

                Application.DoEvents();
            }
            
            // With no NewRuleUpdate an empty URL and a size of 0 are passed. In publish mode
            // DownloadRuleUpdates never uses those two values and only walks the item list.
            bool downloadFlag = DownloadUpdatesPage.DownloadRuleUpdates(
                this.FindForm(),
                (wizardForm.NewRuleUpdate == null) ? String.Empty : wizardForm.NewRuleUpdate.Cache,
                (wizardForm.NewRuleUpdate == null) ? 0 : wizardForm.NewRuleUpdate.CacheSize,
                this.servicePackCollection, 
                this.progressBar1);

            Application.DoEvents();

            // DownloadArchive pumps messages while reading, so the cancel button can be clicked
            // during the download; this check turns that click into closing the dialog.
            if (cancelDownload == true)
            {
                Form form = this.FindForm();

                if (form != null)
                {
                    form.DialogResult = DialogResult.Cancel;
                    form.Close();
                }
                
                return;
            }

            // A false result covers a size mismatch, a missing temp file, an item whose own
            // download failed, or an exception that was logged inside DownloadRuleUpdates.
            if (downloadFlag == false)
            {
                DialogResult result = CustomMessageBox.Show(
                    this,
                    "Unable to download and install update.\n\nRule update process failed.",
                    Constants.ApplicationShortName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                Form form = this.FindForm();

                if (form != null)
                {
                    form.DialogResult = DialogResult.Cancel;
                    form.Close();
                }
                
                return;
            }
            else
            {
                // The per-chunk advance in DownloadArchive only approximates the size, so the bar
                // is set to full once the download succeeds.
                this.progressBar1.Value = this.progressBar1.Maximum;

                Application.DoEvents();
            }

            // Re-shows the normal navigation buttons, which PrepareData had hidden, before moving
            // the wizard to the next screen.
            if (wizardForm != null)
            {
                wizardForm.LaterButtonVisible  = false;
                wizardForm.FinishButtonVisible = false;
                wizardForm.CancelButtonVisible = true;
                wizardForm.PrevButtonVisible   = true;
                wizardForm.NextButtonVisible   = true;
                wizardForm.FinishButtonVisible = true;
                wizardForm.ForceNextScreen();
            }
        }

        /// <summary>
        /// Opens a download page and then always closes the hosting form, whether or not the launch
        /// worked. In publish mode the address comes from the wizard's UpdateInfo. When that is not
        /// available, FileName stays empty, so Process.Start throws and the catch logs it before
        /// the form closes.
        /// </summary>
        internal void OnBuyClicked(object sender, EventArgs e)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                bool forcePublish         = false;

                // SPECIAL ACTION to handle "Publish" distributions
                if (Constants.Property.IsAdmin() == false || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder() == true)
                {
                    forcePublish            = true;
                }

                if (forcePublish == true)
                {
                    UpdateWizardWindow wizardForm = this.FindForm() as UpdateWizardWindow;

                    if (wizardForm != null)
                    {
                        if (wizardForm.UpdateInfo != null)
                        {
                            startInfo.FileName = wizardForm.UpdateInfo.GetUrl();
                        }
                    }
                }
                else
                {
                    // Used whenever the process runs as admin and is not syncing from a shared
                    // folder.
                    startInfo.FileName = "http://vendor.example/download/codeit.right/enterprise";
                }
                
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                
                Process process = Process.Start(startInfo);
            }
            catch (Exception exception)
            {
                // Errors are only logged; the close below still runs.
                UpdateCheckProgram.LogException(exception);
            }

            Form form = this.FindForm();
            
            if (form != null)
            {
                form.Close();
            }
        }

        /// <summary>
        /// Sets the shared flag and pumps messages. DownloadArchive's read loop does not test the
        /// flag, so a transfer already under way finishes and the cancel takes effect at the next
        /// check in DownloadRuleUpdates or OnWizardActivated.
        /// </summary>
        internal void OnCancelDownloadClicked(object sender, EventArgs e)
        {
            cancelDownload = true;

            Application.DoEvents();
        }

        /// <summary>
        /// Shared by both "More information" links and opens the sender's Tag through the shell; a
        /// null Tag throws on ToString and any failure is only logged.
        /// </summary>
        private void webSiteUpdateLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName        = ((LinkLabel)sender).Tag.ToString();
                startInfo.WindowStyle     = ProcessWindowStyle.Normal;

                Process process = Process.Start(startInfo);
            }
            catch (Exception exception)
            {
                UpdateCheckProgram.LogException(exception);
            }
        }

        /// <summary>
        /// Fills the page from the hosting wizard before it is shown. It copies PendingRules and
        /// the update URLs, hides all wizard buttons, then configures the page for Mode 'c'
        /// (program update) or 'r' (rule update); any other Mode leaves only the buttons hidden.
        /// The early returns in publish mode skip the final CenterPanel_Resize call, so in that
        /// mode controls keep the positions set in this method.
        /// </summary>
        public override void PrepareData()
        {
            UpdateWizardWindow wizardForm = this.FindForm() as UpdateWizardWindow;
            
            if (wizardForm != null)
            {
                this.servicePackCollection = wizardForm.PendingRules;

                // An empty Tag makes the link handler start a process with an empty file name,
                // which throws and is logged.
                this.webSiteUpdateLink.Tag = (wizardForm.NewRuleUpdate != null) ? wizardForm.NewRuleUpdate.UpdateUrl : string.Empty;
                
                string downloadUrl = (wizardForm.UpdateInfo != null) ? wizardForm.UpdateInfo.GetUrl() : string.Empty;
                string version     = (wizardForm.UpdateInfo != null) ? wizardForm.UpdateInfo.GetVersion() : string.Empty;
                // The warning text is later handed to SetSoftwareStatus as the heading shown next
                // to the icon.
                string decsription = (wizardForm.UpdateInfo != null) ? wizardForm.UpdateInfo.GetWarning() : string.Empty;
                
                wizardForm.CancelButtonVisible  = false;
                wizardForm.PrevButtonVisible    = false;
                wizardForm.NextButtonVisible    = false;
                wizardForm.FinishButtonVisible  = false;

                switch (wizardForm.Mode)
                {
                    // Program update: acts only when UpdateInfo supplied a non-empty download URL,
                    // otherwise the page keeps its rule-update layout with all buttons hidden.
                    case 'c':
                    {
                        if (downloadUrl != null)
                        {
                            if (downloadUrl.Length > 0)
                            {
                                bool forcePublish = false;

                                if (Constants.Property.IsAdmin() == false || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder() == true)
                                {
                                    forcePublish = true;
                                }

                                this.ccrUpdateAvailableLabel.Visible     = false;
                                this.webSiteUpdateLink.Visible           = false;
                                this.updateAvailableCommentLabel.Visible = false;
                                this.cirUpdateLinkLabel.Tag    = downloadUrl;
                                this.cirUpdateAvailableLabel.Visible = true;
                                // The label's current text serves as the format string, e.g. "-
                                // ... v{0} update" with version "5.0" becomes "-  ... v5.0
                                // update".
                                this.cirUpdateAvailableLabel.Text = string.Format(CultureInfo.CurrentCulture, cirUpdateAvailableLabel.Text, version);
                                this.cirUpdateAvailableCommentLabel.Visible = true;

                                if (forcePublish == false)
                                {
                                    if (wizardForm.UpdateInfo != null)
                                    {
                                        if (wizardForm.UpdateInfo.GetUpdateDetails() != null)
                                        {
                                            if (wizardForm.UpdateInfo.GetUpdateDetails().Length > 0)
                                            {
                                                this.whatsNewLabel.Visible   = true;
                                                this.webBrowser.Visible      = true;

                                                // Lets the browser become visible and create its
                                                // handle before Navigate is called.
                                                Application.DoEvents();

                                                // Set before Navigate so the DocumentCompleted
                                                // handler finds the HTML when about:blank finishes
                                                // loading.
                                                this.webBrowser.Tag          = wizardForm.UpdateInfo.GetUpdateDetails();

                                                this.webBrowser.Navigate("about:blank");
                                            }
                                        }
                                    }
                                }

                                wizardForm.FinishButtonVisible         = false;
                                wizardForm.DownloadCircleButtonVisible = true;
                                wizardForm.LaterButtonVisible          = true;

                                // SPECIAL ACTION to handle "Publish" distributions 
                                if (forcePublish == true)
                                {
                                    this.cirUpdateLinkLabel.Visible = false;
                                    this.cirUpdateAvailableCommentLabel.Text = "This update should be downloaded from the publish directory and installed manually.";
                                }
                                else
                                {
                                    this.cirUpdateLinkLabel.Visible = true;
                                    // Outside publish mode these fixed positions are starting
                                    // points that CenterPanel_Resize refines at the end of this
                                    // method.
                                    this.cirUpdateAvailableCommentLabel.Location = new Point(31, 60);
                                    this.whatsNewLabel.Location     = new Point(13, 97);
                                    this.webBrowser.Location        = new Point(13, 117);
                                }

                                // Publish mode stops here, so neither the subscription check nor
                                // the warning status runs for it.
                                if (Constants.Property.IsAdmin() == false || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder() == true)
                                {
                                    return;
                                }

                                // Must come before SetSoftwareStatus, which places the icon and
                                // warning text directly under infoLabel's position as
                                // CheckSubscription left it.
                                CheckSubscription();
                                SetSoftwareStatus(decsription);
                            }
                        }
                    }
                    break;

                    // Rule update: Finish and Later are shown because the rule update can be
                    // installed from within the wizard.
                    case 'r':
                    {
                        wizardForm.FinishButtonVisible = true;
                        wizardForm.LaterButtonVisible  = true;
                        
                        if (Constants.Property.IsAdmin() == false || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder() == true)
                        {
                            this.webSiteUpdateLink.Visible    = false;
                            return;
                        }

                        CheckSubscription();
                        
                        // An infoLabel made visible by CheckSubscription (valid subscription with
                        // no updates, or an expired one) suppresses the details browser.
                        if (this.infoLabel.Visible == false)
                        {
                            if (wizardForm.NewRuleUpdate != null)
                            {
                                if (wizardForm.NewRuleUpdate.UpdateDetails != null)
                                {
                                    if (wizardForm.NewRuleUpdate.UpdateDetails.Length > 0)
                                    {
                                        this.whatsNewLabel.Text      = "&What's New in rule update:";
                                        this.whatsNewLabel.Visible   = true;
                                        this.webBrowser.Visible      = true;
                                        
                                        Application.DoEvents();

                                        this.webBrowser.Tag          = wizardForm.NewRuleUpdate.UpdateDetails;

                                        this.webBrowser.Navigate("about:blank");

                                        // Set after Navigate; the browser keeps loading while it
                                        // is moved, and CenterPanel_Resize adjusts both controls
                                        // again below.
                                        this.whatsNewLabel.Location  = new Point(13, 92);
                                        this.webBrowser.Location     = new Point(13, 112);
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }

            // Re-stacks the controls now that their visibility and text are final.
            CenterPanel_Resize(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Decides whether there is anything to install and records it on the wizard. Items whose
        /// File is non-empty and whose Name is an empty string mark the run as a service-pack run.
        /// SyncRuleUpdateCollection builds the modified-rule collection, which goes to
        /// wizardForm.RuleUpdates. An empty result ends the wizard differently by mode: publish
        /// mode shows a success screen and returns true, the normal path shows a message and closes
        /// with Ignore. Any exception is logged and yields false.
        /// </summary>
        public override bool ValidateData()
        {
            try
            {
                UpdateWizardWindow wizardForm = this.FindForm() as UpdateWizardWindow;
                RuleUpdateCollection modifedRulesCollection = new RuleUpdateCollection();

                bool useServicePacks = false;
                
                if (wizardForm != null)
                {
                    if (this.servicePackCollection != null)
                    {
                        // Stops at the first qualifying item; an item with a null Name never
                        // counts, because the Length test is guarded by the null check.
                        for (int index = 0; index < this.servicePackCollection.Count; ++index)
                        {
                            RuleAssemblyInformation item = (RuleAssemblyInformation)this.servicePackCollection[index];

                            if (item.File != null && item.File.Length > 0)
                            {
                                if (item.Name != null)
                                {
                                    if (item.Name.Length == 0)
                                    {
                                        useServicePacks = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // The third argument is false here; its meaning lies in
                    // SyncRuleUpdateCollection itself.
                    modifedRulesCollection = SyncRuleUpdateCollection(
                        this.servicePackCollection, 
                        wizardForm.FindForm(), 
                        false);

                    if (modifedRulesCollection == null || modifedRulesCollection.Count == 0)
                    {
                        UnhandledExceptionManager.LogHandler("DownloadUpdatesPage->ValidateData modifiedRulesCollection is empty");
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("DownloadUpdatesPage->ValidateData modifiedRulesCollection  count = " + modifedRulesCollection.Count.ToString());
                    }

                    // A service-pack run skips this block, so an empty collection is handled
                    // further down without the success or message screens.
                    if (useServicePacks == false)
                    {
                        if (modifedRulesCollection == null || modifedRulesCollection.Count == 0)
                        {
                            bool forcePublish = false;

                            if (Constants.Property.IsAdmin() == false || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder() == true)
                            {
                                forcePublish = true;
                            }

                            // In publish mode the items were already fetched individually, so an
                            // empty sync result is reported as a successful install and clearing
                            // NextPage ends the wizard on this page.
                            if (forcePublish == true)
                            {
                                this.downloadCancelButton.Visible = false;
                                wizardForm.PrevButtonEnabled      = false;
                                wizardForm.NextButtonEnabled      = false;
                                wizardForm.CancelButtonEnabled    = true;
                                wizardForm.FinishButtonEnabled    = true;
                                this.progressBarLabel.Visible     = false;
                                this.progressBar1.Visible         = false;
                                this.updateAvailableCommentLabel.Visible = false;
                                this.ccrUpdateAvailableLabel.Visible     = false;
                                this.updatesTitleLabel.Text       = "The update was installed successfully.";
                                
                                this.NextPage                     = null;

                                return true;
                            }
                            else
                            {
                                this.downloadCancelButton.Visible = false;
                                wizardForm.PrevButtonEnabled      = false;
                                wizardForm.NextButtonEnabled      = false;
                                wizardForm.CancelButtonEnabled    = true;
                                wizardForm.CancelButtonEnabled    = false;
                                wizardForm.FinishButtonEnabled    = true;
                                this.progressBarLabel.Visible     = false;
                                this.progressBar1.Visible         = false;

                                DialogResult result = CustomMessageBox.Show(
                                NoUpdateHeader,
                                Constants.ApplicationShortName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);

                                // Ignore tells the caller the wizard ended with nothing installed;
                                // returning false keeps the wizard from moving on.
                                wizardForm.DialogResult = DialogResult.Ignore;
                                wizardForm.Close();
                                
                                return false;
                            }
                        }
                    }
                }

                // If the page is not hosted in an UpdateWizardWindow, this dereference throws and
                // the catch below returns false.
                wizardForm.RuleUpdates = modifedRulesCollection;

                // Only a service-pack run reaches this with an empty collection, since the normal
                // path already returned above.
                if (useServicePacks == true && modifedRulesCollection != null)
                {
                    if (modifedRulesCollection.Count == 0)
                    {
                        wizardForm.DialogResult = DialogResult.Ignore;
                        wizardForm.Close();
                        
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Sums the Size of every RuleAssemblyInformation in the list: 0 for an empty list, and an
        /// exception for a null list or an item of another type.
        /// </summary>
        private long CalculateDownloadFileSize(ArrayList assemblyCollection)
        {
            long fileSize = 0;

            for (int index = 0; index < assemblyCollection.Count; ++index)
            {
                RuleAssemblyInformation item = (RuleAssemblyInformation)assemblyCollection[index];

                fileSize += item.Size;
            }

            return fileSize;
        }

        /// <summary>
        /// Compacts a path to at most width characters using the shell helper, writing into a
        /// 260-character buffer. Whatever the call left in the buffer is returned, including an
        /// empty string.
        /// </summary>
        public static string CompactPath(string path, int width)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(260);

            bool result = PathCompactPathEx(sb, path, width, 0);

            return sb.ToString();
        }

        /// <summary>
        /// Fetches the rule update and reports success. In publish mode each item downloads itself
        /// in order, the first failure stops the run with false, and a null list counts as success.
        /// Otherwise the archive goes into a new temp file and cancellation is checked. The file
        /// must exist and its length must equal fileSize exactly before UnArchiveFiles unpacks it,
        /// and any exception is logged with the file names and turns into false.
        /// </summary>
        public static bool DownloadRuleUpdates(Form owner, string fileName, long fileSize, ArrayList assemblyCollection, CustomProgressBar progressBar)
        {
            bool forcePublish = false;

            // SPECIAL ACTION to handle "Publish" distributions
            if (Constants.Property.IsAdmin() == false || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder() == true)
            {
                forcePublish = true;
            }

            if (forcePublish == true)
            {
                if (assemblyCollection != null)
                {
                    for (int index = 0; index < assemblyCollection.Count; ++index)
                    {
                        RuleAssemblyInformation item = (RuleAssemblyInformation)assemblyCollection[index];

                        if (item.Download() == false)
                        {
                            UpdateCheckProgram.LogMessage("Could not download file: \"" + item.Name + "\"");
                            return false;
                        }
                    }
                }

                return true;
            }

            // GetTempFileName creates an empty file, so the File.Exists check below only fails if
            // something removed it in between.
            string tempFileName = Path.GetTempFileName();

            try
            {
                // download archive
                DownloadArchive(fileName, tempFileName, progressBar);
                
                // Closes the owner right here, so the dialog ends even when the caller is not the
                // page.
                if (DownloadUpdatesPage.cancelDownload == true)
                {
                    if (owner != null)
                    {
                        owner.DialogResult = DialogResult.Cancel;
                        owner.Close();
                    }

                    return false;
                }

                if (File.Exists(tempFileName))
                {
                    FileInfo tempFileInfo = new FileInfo(tempFileName);

                    // check archive
                    if (tempFileInfo.Length == fileSize)
                    {
                        UpdateCheckProgram.LogMessage("Downloaded archive: \"" + Path.GetFileName(fileName) + "\" to: \"" + tempFileName + "\"");

                        return UnArchiveFiles(tempFileName, assemblyCollection);
                    }
                    else
                    {
                        UpdateCheckProgram.LogMessage("Could not download archive: \"" + Path.GetFileName(fileName) + "\" to: \"" + tempFileName + "\", size = " + fileSize);
                    }
                }
                else
                {
                    UpdateCheckProgram.LogMessage("Could not download archive: \"" + Path.GetFileName(fileName) + "\" to: \"" + tempFileName + "\", file doesn't exist");
                }
            }
            catch (Exception exception)
            {
                UpdateCheckProgram.LogException(exception);
                UpdateCheckProgram.LogMessage("fileName:" + Path.GetFileName(fileName) + ", tempFile:" + tempFileName);
            }

            return false;
        }

        /// <summary>
        /// Streams the HTTP GET response into the temp file in 1 KB chunks through the configured
        /// proxy, following redirects. It advances the progress bar by 2 on every second chunk
        /// after the first, i.e. about 1 unit per KB when reads fill the buffer. Example: ten full
        /// 1 KB reads have refreshCnt 0 to 9, and the advance runs at 2, 4, 6 and 8, adding 8.
        /// Network and file errors propagate to DownloadRuleUpdates.
        /// </summary>
        private static void DownloadArchive(string fileName, string tempFileName, CustomProgressBar progressBar)
        {
            HttpWebRequest request = WebRequest.Create(fileName) as HttpWebRequest;

            request.Proxy  = ProxyHelper.GetProxy();            
            request.Method = "GET";
            request.AllowAutoRedirect = true;

            HttpWebResponse response            = request.GetResponse() as HttpWebResponse;
            Stream          stream              = response.GetResponseStream();
            // FileMode.Create truncates the empty file made by GetTempFileName.
            FileStream      fileStream          = new FileStream(tempFileName, FileMode.Create, FileAccess.Write);

            try
            {
                byte[] buffer     = new byte[1024];
                int    readCount  = 0;
                int    refreshCnt = 0;

                while ((readCount = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (refreshCnt > 0 && (refreshCnt % 2) == 0)
                    {
                        if (progressBar != null)
                        {
                            progressBar.Value += 2;
                            // Pumping messages here is what lets the cancel button and repaints
                            // run during the synchronous download.
                            Application.DoEvents();
                        }
                    }

                    fileStream.Write(buffer, 0, readCount);

                    ++refreshCnt;
                }

                // The explicit closes run only on success; the finally below disposes just the
                // file stream.
                fileStream.Close();
                stream.Close();
                response.Close();
            }
            finally
            {
                if (fileStream != null)
                {
                    ((IDisposable)fileStream).Dispose();
                }
            }
        }

        /// <summary>
        /// Walks the zip entries in order and gives each entry whose file name equals an item's
        /// Cache to that item, which reads the entry's bytes from the stream positioned at that
        /// entry; entries with no matching item are skipped. A file of the same name in the
        /// archive's directory is deleted first. The result is true only when every entry is
        /// processed without an item failing and without an exception. The finally deletes the
        /// archive on every path.
        /// </summary>
        private static bool UnArchiveFiles(string archiveName, ArrayList assemblyCollection)
        {
            string tempDirectory = Path.GetDirectoryName(archiveName);

            try
            {
                try
                {
                    using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(archiveName)))
                    {
                        ZipEntry zipFileEntry;

                        while ((zipFileEntry = zipInputStream.GetNextEntry()) != null)
                        {
                            string directoryName = Path.GetDirectoryName(zipFileEntry.Name);
                            string fileName      = Path.GetFileName(zipFileEntry.Name);

                            // Creates the entry's folder part from its relative path.
                            if (directoryName != null && directoryName.Length > 0)
                            {
                                DirectoryInfo directoryInfo = Directory.CreateDirectory(directoryName);
                            }

                            // delete old file if applicable
                            if (File.Exists(Path.Combine(tempDirectory, fileName)))
                            {
                                File.Delete(Path.Combine(tempDirectory, fileName));
                            }

                            RuleAssemblyInformation item = GetRuleAssemblyInformation(fileName, assemblyCollection);

                            if (item != null)
                            {
                                // The zip stream currently exposes this entry's data, so the item
                                // must read it before GetNextEntry moves on.
                                if (item.Download(zipInputStream) == false)
                                {
                                    return false;
                                }
                            }
                        }

                        zipInputStream.Close();
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    UpdateCheckProgram.LogException(exception);
                }
            }
            finally
            {
                File.Delete(archiveName);
            }

            return false;
        }

        /// <summary>
        /// Linear search comparing each item's Cache to the entry file name with an ordinal,
        /// case-sensitive comparison; it returns the first match or null. A null collection throws,
        /// which the catch in UnArchiveFiles logs before returning false.
        /// </summary>
        private static RuleAssemblyInformation GetRuleAssemblyInformation(string name, ArrayList collection)
        {
            for (int index = 0; index < collection.Count; ++index)
            {
                RuleAssemblyInformation item = (RuleAssemblyInformation)collection[index];

                if (string.Equals(item.Cache, name) == true)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets infoLabel from the wizard's subscription record. An expiration on or after the
        /// current date counts as valid, and the label then appears in green only when no updates
        /// are available. Otherwise the label turns red, the comment and details controls are
        /// hidden, and Finish and Download are disabled. An expiration of DateTime.MinValue means
        /// there is no subscription; the missing-subscription text is set only when no updates are
        /// available, otherwise the label keeps its previous text.
        /// </summary>
        private void CheckSubscription()
        {
            // Hidden first so a record that is missing, or valid with updates available, leaves no
            // status line showing.
            this.infoLabel.Visible = false;

            UpdateWizardWindow wizardForm = this.FindForm() as UpdateWizardWindow;

            if (wizardForm != null)
            {
                Update updateSettings = wizardForm.SubscriptionUpdate;

                if (updateSettings != null)
                {
                    DateTime currentDate   = updateSettings.CurrentDate;
                    DateTime expirationDate = updateSettings.ExpirationDate;

                    // expires date
                    if (expirationDate >= currentDate)
                    {
                        // With a valid subscription and updates available, nothing is shown and
                        // the buttons stay as PrepareData set them.
                        if (UpdateCheckProgram.AreUpdatesAvailable() == false)
                        {
                            this.infoLabel.Location = new Point(this.cirUpdateAvailableLabel.Left, this.cirUpdateAvailableLabel.Top + this.cirUpdateAvailableLabel.Height + 4);
                            this.infoLabel.Visible  = true;
                            this.infoLabel.Text     = "Your Software Assurance and Support subscription is good through " + expirationDate.ToShortDateString();
                            this.infoLabel.ForeColor = Color.Green;

                            this.whatsNewLabel.Visible                = false;
                            this.webBrowser.Visible                   = false;

                            return;
                        }
                    }
                    else
                    {
                        this.infoLabel.Visible                   = true;
                        this.updateAvailableCommentLabel.Visible = false;
                        this.cirUpdateAvailableCommentLabel.Visible = false;
                        this.whatsNewLabel.Visible               = false;
                        this.webBrowser.Visible                  = false;

                        if (expirationDate == DateTime.MinValue)
                        {
                            if (UpdateCheckProgram.AreUpdatesAvailable() == false)
                            {
                                this.infoLabel.Text = MissingSubscriptionMessage;
                            }
                        }
                        else
                        {
                            this.infoLabel.Text = "Your Software Assurance and Support subscription expired on " + expirationDate.ToShortDateString();
                            // Only the expired case shows the learn-more link; the no-subscription
                            // case does not.
                            this.linkLabel1.Visible   = true;
                        }

                        this.infoLabel.Location = new Point(this.cirUpdateAvailableLabel.Left, this.cirUpdateAvailableLabel.Top + this.cirUpdateAvailableLabel.Height + 4);
                        this.infoLabel.ForeColor = Color.Red;

                        wizardForm.FinishButtonEnabled         = false;
                        wizardForm.DownloadCircleButtonEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the trimmed heading in black beside the information icon, directly under
        /// infoLabel, with the text 40 pixels right of the icon. A null, empty or whitespace-only
        /// heading hides both controls.
        /// </summary>
        private void SetSoftwareStatus(string heading)
        {
            this.pictureBox1.Visible   = false;
            this.infoSubLabel.Visible  = false;

            if (heading != null)
            {
                if (heading.Trim().Length > 0)
                {
                    this.pictureBox1.Visible  = true;
                    this.infoSubLabel.Visible = true;
                    this.infoSubLabel.Text    = heading.Trim();

                    this.pictureBox1.Location = new Point(this.infoLabel.Location.X,
                        this.infoLabel.Location.Y + this.infoLabel.Height);
                    this.infoSubLabel.Location = new Point(this.pictureBox1.Location.X + 40,
                        this.infoLabel.Location.Y + this.infoLabel.Height);
                    this.infoSubLabel.ForeColor = Color.Black;
                }
            }
        }

        private sealed class BorderedWebBrowser : WebBrowser
        {
            /// <summary>
            /// Adds the window border style to the parameters used when the browser's window handle
            /// is created, so the embedded browser draws a thin frame; it only affects handles
            /// created after this override is in place.
            /// </summary>
            protected override CreateParams CreateParams 
            { 
                get 
                { 
                    CreateParams p = base.CreateParams;

                    p.Style      |= 0x00800000; //WS_BORDER;

                    return p; 
                }
            }
        }
    }
}
