/*
 * Builds an about dialog whose layout depends on a license state worked out once, in the
 * constructor. The constructor queries LookupTables inside a try block to choose one of the
 * LicenseState values. A switch over that state then sets the group title, message texts, fonts,
 * sizes, positions and which controls are visible. Only the Checking branch reads the stored user
 * name and key from the XML user settings service and shows the key, user count and title fields.
 * RefreshWindow and SetActivationProgress run last, after every branch, so they see the final text
 * and visibility.
 */
namespace DocumentationMaintenance {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc.Platform;

    internal partial class AboutForm : Form {
        private Label labelProgramName;
        private Label labelProgramVersion;
        private Label labelProgramQuestion;
        private Label labelDownloadAndInstall;
        private Label labelCancelProcessService;
        private Label labelProductInfo;
        private LinkLabel linkEnableAutomaticVersionChecks;
        private LinkLabel linkVisitWebsite;
        private Label labelProgramInfo;
        private GroupBox groupProgram;
        private Label labelUserName;
        private Label labelSubscriptionInfo;
        private Label labelSite;
        private PictureBox pictureBox;
        private ToolTip toolTip;
        private IContainer components;
        private Button buttonClose;
        private Button buttonCancelDownload;
        private Label labelLicenseKey;
        private Label labelTrialPeriodDays;
        private Label labelSubscriptionDays;
        private Label labelUserCount;
        private Label labelProductType;
        private Label labelLicenseTitle;
        private Label labelLastCheck;
        private Label labelLastCheckTime;

        /// <summary>
        /// Assigned after InitializeComponent, so this field holds the constructor's instance,
        /// which ticks every 1000 ms into timer_Tick.
        /// </summary>
        private Timer timer;

        private Label labelDownloadInfo;
        private LinkLabel linkLabel;
        private Button buttonProgramStart;
        private LinkLabel linkLabelRemoteLogin;

        /// <summary>
        /// Unknown is the default value of the state field, so if neither the try block nor the
        /// catch blocks assign state, the form gets the same layout as Licensed.
        /// </summary>
        private enum LicenseState {
            Unknown = 0,
            Licensed = 1,
            Checking = 2,
            Expired = 3,
            Unlicensed = 4
        }

        private LicenseState state;

        /// <summary>
        /// Set only when LookupTables.GetTime() is later than DateTime.MinValue and otherwise left
        /// null; a null or empty value hides both last-check labels in the Checking layout.
        /// </summary>
        private string lastCheckText;

        public AboutForm() {
            InitializeComponent();
            timer = new Timer();
            timer.Tick += timer_Tick;
            timer.Interval = 1000;
            labelProgramName.Text = GhostDoc.VersionIndependentName;
            // The version label joins text produced by ToHexDigest from ResourceBlob002 with the
            // version text.
            labelProgramVersion.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob002) + GhostDoc.VersionText;

            try {
                // A FileNotFoundException from any call in this block is handled below by asking
                // GetVisible and GetReady for the state, not by reporting it.
                LookupTables.IsReady();
                if (LookupTables.GetActive()) {
                    state = LicenseState.Licensed;
                } else {
                    state = LicenseState.Checking;

                    // DateTime.MinValue means no recorded check, so only a later time is kept,
                    // formatted with the current culture's default DateTime.ToString.
                    if (LookupTables.GetTime() > DateTime.MinValue) {
                        lastCheckText = LookupTables.GetTime().ToString();
                    }
                }
            }
            catch (System.IO.FileNotFoundException) {
                // GetVisible is tested before GetReady, so Expired wins when both are true; if
                // neither is true, state keeps whatever value it held when the exception was
                // thrown.
                if (LookupTables.GetVisible()) {
                    state = LicenseState.Expired;
                } else if (LookupTables.GetReady()) {
                    state = LicenseState.Unlicensed;
                }
            }
            catch (Exception ex) {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
            }

            // Any other exception was passed to the handled-exception service, so the switch still
            // runs with whatever state had been reached, or Unknown if none was.
            switch (state) {
            case LicenseState.Unlicensed:
                groupProgram.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob030) + GhostDoc.VersionIndependentName;
                labelSubscriptionInfo.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob072);

                // The new font copies the existing name and size, so only the style changes to
                // bold; the taller label (46 px) gives the message room, and labelSite moves to y
                // 60 to sit below it.
                labelSubscriptionInfo.Font = new Font(labelSubscriptionInfo.Font.Name, labelSubscriptionInfo.Font.Size, FontStyle.Bold);
                labelSubscriptionInfo.Size = new Size(296, 46);

                labelSite.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob073);
                labelSite.Location = new Point(labelSite.Location.X, 60);

                labelUserName.Visible = false;
                labelSite.Visible = true;
                buttonCancelDownload.Visible = true;
                buttonProgramStart.Visible = true;
                linkLabel.Visible = false;
                labelDownloadInfo.Visible = false;
                labelTrialPeriodDays.Visible = false;
                labelLicenseKey.Visible = false;
                labelSubscriptionDays.Visible = false;
                labelUserCount.Visible = false;
                labelProductType.Visible = false;
                labelLicenseTitle.Visible = false;
                labelLastCheck.Visible = false;
                labelLastCheckTime.Visible = false;
                break;
            // Same layout as Unlicensed but with different messages, a label 2 px shorter (44) and
            // labelSite at y 58.
            case LicenseState.Expired:
                groupProgram.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob030) + GhostDoc.VersionIndependentName;
                labelSubscriptionInfo.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob074);

                labelSubscriptionInfo.Font = new Font(labelSubscriptionInfo.Font.Name, labelSubscriptionInfo.Font.Size, FontStyle.Bold);
                labelSubscriptionInfo.Size = new Size(296, 44);

                labelSite.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob075);
                labelSite.Location = new Point(labelSite.Location.X, 58);

                labelUserName.Visible = false;
                labelSite.Visible = true;
                buttonCancelDownload.Visible = true;
                buttonProgramStart.Visible = true;
                linkLabel.Visible = false;
                labelDownloadInfo.Visible = false;
                labelTrialPeriodDays.Visible = false;
                labelLicenseKey.Visible = false;
                labelSubscriptionDays.Visible = false;
                labelUserCount.Visible = false;
                labelProductType.Visible = false;
                labelLicenseTitle.Visible = false;
                labelLastCheck.Visible = false;
                labelLastCheckTime.Visible = false;
                break;
            // Unknown and Licensed share the group title and the hidden detail fields; the test on
            // state further down splits their messages.
            case LicenseState.Unknown:
            case LicenseState.Licensed:
                groupProgram.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob030) + GhostDoc.VersionIndependentName;

                labelUserName.Visible = false;
                labelSite.Visible = true;
                buttonCancelDownload.Visible = true;
                buttonProgramStart.Visible = true;
                labelTrialPeriodDays.Visible = false;
                labelLicenseKey.Visible = false;
                labelSubscriptionDays.Visible = false;
                labelUserCount.Visible = false;
                labelProductType.Visible = false;
                labelLicenseTitle.Visible = false;
                labelLastCheck.Visible = false;
                labelLastCheckTime.Visible = false;

                if (state == LicenseState.Licensed) {
                    int days = LookupTables.GetCount();
                    // GetCount is passed as the only format argument, already turned into text
                    // with the current culture.
                    labelSubscriptionInfo.Text = string.Format(CultureInfo.CurrentCulture, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob051), new object[] { days.ToString(CultureInfo.CurrentCulture) });
                    linkLabel.Visible = false;
                    labelDownloadInfo.Visible = false;
                    // Moves labelSite 14 px down from its current position, so a label at y 40
                    // ends up at y 54.
                    labelSite.Location = new Point(labelSite.Location.X, labelSite.Location.Y + 14);
                } else {
                    bool ignored = false;
                    labelSubscriptionInfo.Font = new Font(labelSubscriptionInfo.Font.Name, labelSubscriptionInfo.Font.Size, FontStyle.Bold);
                    linkLabel.Visible = false;
                    labelDownloadInfo.Visible = false;

                    // Messages are chosen in order: GetEnabled first, then a negative GetIndex,
                    // and otherwise a fallback that swaps the message for the remote login link.
                    if (LookupTables.GetEnabled()) {
                        labelSubscriptionInfo.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob071);
                    } else if (LookupTables.GetIndex() < 0) {
                        // GetIndex is negative here, so AddDays moves back in time; an index of -5
                        // appends the local time five days before now.
                        labelSubscriptionInfo.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob076) + DateTime.Now.AddDays(LookupTables.GetIndex()).ToString();
                    } else {
                        labelSubscriptionInfo.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob052);
                        ignored = true;
                    }

                    if (ignored) {
                        labelSite.Visible = false;
                        labelSubscriptionInfo.Visible = false;
                        linkLabelRemoteLogin.Visible = true;
                        // The link takes the hidden message label's place, 2 px higher, using Left
                        // and Top read from that label.
                        linkLabelRemoteLogin.Location = new Point(labelSubscriptionInfo.Left, labelSubscriptionInfo.Top - 2);
                    }
                }
                break;
            // The only layout that shows the user name, license key, product type, subscription
            // and trial fields.
            case LicenseState.Checking:
                labelUserName.Visible = true;
                groupProgram.Text = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob055);
                labelTrialPeriodDays.Visible = true;
                labelLicenseKey.Visible = true;
                labelSubscriptionDays.Visible = true;
                labelProductType.Visible = true;
                labelLicenseTitle.Visible = true;
                labelUserCount.Visible = true;

                if (!string.IsNullOrEmpty(lastCheckText)) {
                    labelLastCheck.Visible = true;
                    labelLastCheckTime.Visible = true;
                    labelLastCheckTime.Text = lastCheckText;
                } else {
                    labelLastCheck.Visible = false;
                    labelLastCheckTime.Visible = false;
                }

                labelSite.Visible = false;
                linkLabel.Visible = false;
                labelDownloadInfo.Visible = false;

                XmlUserSettingsService settings = (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
                // The user name is read with string.Empty passed as the default argument.
                string userName = settings.GetProperty(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob049), string.Empty);
                string licenseKey = settings.ReadStoredStringValue();
                licenseKey = licenseKey.Trim();
                // Keys longer than 35 characters keep only the text after the first hyphen, so
                // "AB-" followed by a 34-character key keeps just those 34 characters; with no
                // hyphen IndexOf returns -1 and Substring(0) keeps the whole string.
                if (licenseKey.Length > 35) {
                    licenseKey = licenseKey.Substring(licenseKey.IndexOf("-") + 1);
                }

                // Both labels are cleared first so that no designer text shows when the stored
                // values are empty.
                labelLicenseKey.Text = string.Empty;
                labelUserName.Text = string.Empty;
                if (userName.Length > 0) {
                    labelUserName.Text = userName;
                }
                if (licenseKey.Length > 0) {
                    labelLicenseKey.Text = licenseKey;
                    // GetName is compared as text, so only exactly "1" gets the singular word; "5"
                    // gives "5 users".
                    string users = LookupTables.GetName() == "1" ? "user" : "users";
                    labelUserCount.Text = LookupTables.GetName() + " " + users;
                    labelLicenseTitle.Text = LookupTables.GetTitle();
                }

                // Checking is the only layout that hides the cancel button; every other branch
                // shows it.
                buttonCancelDownload.Visible = false;
                break;
            }

            // Called after the switch so that both calls see the final control texts, positions
            // and visibility.
            RefreshWindow();
            SetActivationProgress();
        }

        private delegate void HtmlDateHandler(string html, DateTime date);
    }
}
