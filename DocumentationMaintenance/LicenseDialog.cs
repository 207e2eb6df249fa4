/*
 * Defines a license-entry dialog. Its constructor runs setup, then fills in the product name and a
 * version line made of a decoded prefix and the version text. Button clicks, key text changes, the
 * Shown event and three timer ticks each forward to one delegate instance, with the dialog as the
 * first argument. Neither the constructor nor any handler here touches isBusy, isCompleted or
 * stepStates.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalreLio.GhostDoc.Gui;
using TalreLio.CodeItRight.Gui;

namespace DocumentationMaintenance
{
    internal partial class LicenseDialog : Form
    {
        /// <summary>
        /// A format string with two placeholders. {0} is the old major version, and {1} follows a
        /// literal "20" to form the current one, so arguments 5 and 24 read "v5.x" and "v2024.x".
        /// </summary>
        internal const string LicenseVersionWarning = "You cannot use v{0}.x license with the v20{1}.x of GhostDoc.\n\nEach major version requires a new license code. To retrieve your \nautomatically issued v20{1}.x license code (when eligible) visit";

        internal const string EmptyText = "";

        /// <summary>
        /// The account page address that goes with the warning text.
        /// </summary>
        internal const string LicenseAccountUrl = "https://vendor.example/MyAccount/";

        private bool isBusy;

        private bool[] stepStates;

        private Label productNameLabel;

        private Label versionLabel;

        private Label descriptionLabel;

        private Label infoLabel;

        private PictureBox logoPictureBox;

        private Label licenseKeyLabel;

        private Label statusLabel;

        private FlatTextBox userNameTextBox;

        private FlatTextBox licenseKeyTextBox;

        private Button cancelButton;

        private ToolTip toolTip;

        private IContainer components;

        private LinkLabel accountLinkLabel;

        private Button okButton;

        /// <summary>
        /// Three separate timers each have their own tick handler: activation, polling and closing.
        /// </summary>
        private Timer activationTimer;

        private Timer pollTimer;

        private Timer closeTimer;

        private Label warningLabel;

        private LinkLabel purchaseLinkLabel;

        private Label expirationLabel;

        private Button retryButton;

        private bool isCompleted;

        public LicenseDialog()
        {
            InitializeComponent();
            // This label uses the version-independent name, while the version label below carries
            // the version text.
            productNameLabel.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
            // Built the same way as the version line in the about box: a decoded prefix followed
            // by the version text.
            versionLabel.Text = StringConcatenator.Concat(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob002), TalreLio.GhostDoc.Platform.GhostDoc.VersionText);
        }

        private void InitializeComponent()
        {
            LicenseDialogInitializer.Instance.Invoke(this);
        }

        private void OnAccountLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CurrentHolder03.Current.Invoke(this, sender, e);
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            SingletonHolder051.Shared.Invoke(this, sender, e);
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            StaticHolder122.Empty.Invoke(this, sender, e);
        }

        private void OnActivationTimerTick(object sender, EventArgs e)
        {
            SelfInstanceHolder056.Instance.Invoke(this, sender, e);
        }

        private void OnPollTimerTick(object sender, EventArgs e)
        {
            PollTimerHandler.Instance.Invoke(this, sender, e);
        }

        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            Singleton016.DefaultInstance016.Invoke(this, sender, e);
        }

        private void OnRetryButtonClick(object sender, EventArgs e)
        {
            Holder044.Current.Invoke(this, sender, e);
        }

        private void OnLicenseKeyChanged(object sender, EventArgs e)
        {
            SingletonHolder084.Shared.Invoke(this, sender, e);
        }

        private void OnDialogShown(object sender, EventArgs e)
        {
            InstanceHolder0843.Shared.Invoke(this, sender, e);
        }

        /// <summary>
        /// Returns the bool produced by the delegate, which receives the dialog.
        /// </summary>
        private bool ValidateInput()
        {
            return Marker144.Fallback.Invoke(this);
        }

        private string GetLicenseKey()
        {
            return SingletonHolder1343.DefaultValue134.Invoke(this);
        }

        private bool IsActivated()
        {
            return QueryPlanner.Default.Invoke(this);
        }

        /// <summary>
        /// Both the user name and the key go to the activator along with the dialog, and its bool
        /// result is returned as is.
        /// </summary>
        private bool ActivateLicense(string userName, string licenseKey)
        {
            return LicenseActivator.Instance.Invoke(this, userName, licenseKey);
        }

        /// <summary>
        /// Static, so no dialog state is involved: only the two arguments reach the formatter.
        /// </summary>
        internal static string FormatLicenseKey(string userName, string licenseKey)
        {
            return LicenseKeyFormatter.Instance.Invoke(userName, licenseKey);
        }
    }
}
