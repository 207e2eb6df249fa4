/*
 * Builds the about dialog, which shows the product name, the build version, the core library's
 * major version and the current license state. The constructor probes three install directories in
 * turn for the SDK assembly and reads its version through a RemoteLoader. It then queries
 * OptionStore to place the license in one of five states, and a switch on that state fills
 * captions and shows or hides the license controls. Layout, final setup, the helper methods and
 * every event handler pass the form, and any arguments, unchanged to the Invoke method of a static
 * holder object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.Gui.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.References;
using TalreLio.WinForms.Controls;
using RemoteLoader = TalreLio.References.RemoteLoader;

namespace Analysis
{
    internal sealed partial class AboutForm2 : Form
    {
        #region Private fields

        /// <summary>
        /// The constructor uses these controls right after InitializeComponent returns, so each
        /// must be non-null by then or the constructor throws.
        /// </summary>
        private Label lbl_product_name;
        private Label lbl_version;
        private Label lbl_core_version;
        private Label _lblCopyright;
        private Label _lblRights;
        private Label _lblWebsite;
        private LinkLabel _lnkWebsite;
        private LinkLabel _lnkSupport;
        private Label _lblSeparator;
        private GroupBox gbLicense;
        private Label _lblUserName;
        private Label _lblLicenseStatus;
        private Label _lblLicenseNote;
        private PictureBox _pbLogo;
        private ToolTip _toolTip;
        private IContainer components;
        private UltraButton _btnOk;
        private UltraButton _btnPurchase;
        private Label _lblCompany;
        private Label _lblUserCaption;
        private Label _lblCompanyCaption;
        private HyperLabel _hlLicenseDetails;
        private Label _lblSystemCaption;
        private Label _lblSystemInfo;
        private HyperLabel _hlNews;
        private UltraButton _btnMore;
        private Timer _timer;
        private Label _lblRenewal;
        private LinkLabel _lnkRenew;
        private UltraButton _btnRegister;

        /// <summary>
        /// The constructor derives the license state once, and it decides which license controls
        /// are shown and what text they carry.
        /// </summary>
        private enum LicenseStatus
        {
            /// <summary>
            /// Unknown is the first member, so its value is zero and the field starts with it; it
            /// stays Unknown when the FileNotFoundException branch matches neither check.
            /// </summary>
            Unknown,
            Trial,
            Licensed,
            NotFound,
            Invalid
        }

        /// <summary>
        /// Its signature matches ShowReceivedDate, which takes a single date string.
        /// </summary>
        private delegate void DateReceivedHandler(string date);
        private LicenseStatus _licenseStatus;
        /// <summary>
        /// Holds the short-date text of ReadLastUpdated in the Licensed state, and only when that
        /// date is not DateTime.MinValue; otherwise it stays null.
        /// </summary>
        private string _feedbackUrl;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AboutForm2 class.
        /// </summary>
        public AboutForm2()
        {
            InitializeComponent();

            // The timer is created and wired here but not started, so Timer_Tick fires only after
            // something enables it, then once every 1000 milliseconds.
            _timer = new Timer();
            _timer.Tick +=
                new EventHandler(Timer_Tick);

            _timer.Interval = 1000;
            
            lbl_product_name.Text = RefactorDialogUtility.GetOfficialName();
            string version = VersionInfo.BuildVersionString();
            // The format string comes from HashWithMachineKey, and the build version fills its
            // first placeholder.
            lbl_version.Text = string.Format(
                VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.VersionFormat), version);


            // The SDK assembly is looked for first in the IDE directory, then in the IDE private
            // assemblies directory, then in the installed application directory; the last path is
            // used even when no file exists there.
            string config = Path.Combine(FileUtilityService.IdePath,
                "TalreLio.CodeItRight.Sdk.dll");

            if (!File.Exists(config))
                config = Path.Combine(
                    FileUtilityService.IdePrivateAssembliesPath,
                    "TalreLio.CodeItRight.Sdk.dll");

            if (config == null || !File.Exists(config))
                config = Path.Combine(FileUtilityService.InstalledAppPath,
                    "TalreLio.CodeItRight.Sdk.dll");


            RemoteLoader rl = new RemoteLoader();
            // The log file name is passed in along with the assembly path, and the returned string
            // must contain a dot for the next step.
            string versionStr = rl.GetAssemblyVersion(config, UnhandledExceptionManager.LogFileName);
            lbl_core_version.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CoreVersionCaption) + " " + 
                        versionStr.Substring(0, versionStr.IndexOf("."));

            try
            {
                // CheckReady comes first, so a FileNotFoundException it or the reads below throw
                // goes to the first catch and not to the general handler.
                OptionStore.CheckReady();
                // When enabled, the license counts as a trial; otherwise it counts as licensed,
                // whatever else the store holds.
                if (OptionStore.ReadIsEnabled())
                    _licenseStatus = LicenseStatus.Trial;
                else
                {
                    _licenseStatus = LicenseStatus.Licensed;

                    // DateTime.MinValue marks the absence of a date, and in that case no text is
                    // stored.
                    if (OptionStore.ReadLastUpdated() != DateTime.MinValue)                    
                        _feedbackUrl = OptionStore.ReadLastUpdated().ToShortDateString();
                }
            }
            catch (FileNotFoundException)
            {
                // ReadIsDirty is checked before ReadHasLoaded, so NotFound wins when both are
                // true.
                if (OptionStore.ReadIsDirty())
                    _licenseStatus = LicenseStatus.NotFound;
                else if (OptionStore.ReadHasLoaded())
                    _licenseStatus = LicenseStatus.Invalid;
            }
            catch (Exception x)
            {
                // Other exceptions go to the registered handled-exception service, and the dialog
                // still opens with whatever state was assigned before the throw, Unknown if none
                // was.
                IHandledExceptionService cs = (IHandledExceptionService)ServiceManager
                    .Services.GetService(
                    typeof(IHandledExceptionService));
                cs.HandledExceptionHandler(x);
            }

            switch (_licenseStatus)
            {
                case LicenseStatus.NotFound:
                    gbLicense.Text = string.Format(
                        VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicenseHeaderFormat), "CodeIt.Right");
                    _lblLicenseStatus.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicenseNotFoundText);
                    _lblLicenseStatus.Font = new Font(_lblLicenseStatus.Font.FontFamily,
                        _lblLicenseStatus.Font.Size, FontStyle.Bold);
                    // The bold text gets a minimum size of 296 by 44, and the note is placed at a
                    // fixed vertical position of 58 below it.
                    _lblLicenseStatus.MinimumSize = new Size(296, 44);
                    _lblLicenseNote.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicenseNotFoundNote);

                    _lblLicenseNote.Location = new Point(_lblLicenseNote.Location.X, 58);
                    _lblUserName.Visible = false;
                    _lblLicenseNote.Visible = true;
                    _btnPurchase.Visible = true;
                    _btnRegister.Visible = true;
                    _lnkRenew.Visible = false;
                    _lblRenewal.Visible = false;
                    _lblUserCaption.Visible = false;
                    _lblCompany.Visible = false;
                    _lblCompanyCaption.Visible = false;
                    _hlLicenseDetails.Visible = false;
                    break;
                // Unknown and Trial share the purchase and register setup and hide every
                // licensed-user control; only the status text and the renewal link differ.
                case LicenseStatus.Unknown:
                case LicenseStatus.Trial:
                    gbLicense.Text = string.Format(
                        VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicenseHeaderFormat), "CodeIt.Right");
                    _lblUserName.Visible = false;
                    _lblLicenseNote.Visible = true;
                    _btnPurchase.Visible = true;
                    _btnRegister.Visible = true;
                    _lblUserCaption.Visible = false;
                    _lblCompany.Visible = false;
                    _lblCompanyCaption.Visible = false;
                    _hlLicenseDetails.Visible = false;

                    if (_licenseStatus == LicenseStatus.Trial)
                    {
                        // The cached count is the number of trial days left, formatted in the
                        // current culture.
                        int daysLeft = OptionStore.ReadCachedCount();
                        _lblLicenseStatus.Text = string.Format(CultureInfo.CurrentCulture,
                            VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.TrialDaysLeftFormat),
                            new object[] { daysLeft.ToString(CultureInfo.CurrentCulture) });
                        _lnkRenew.Visible = false;
                        _lblRenewal.Visible = false;
                        // The note moves down 14 pixels so it stays clear of the days-left status
                        // line.
                        _lblLicenseNote.Location = new Point(_lblLicenseNote.Location.X,
                            _lblLicenseNote.Location.Y + 14);
                    }
                    else
                    {
                        // The checks run in a fixed order: not activated first, then expired, then
                        // not registered.
                        if (OptionStore.ReadIsInitialized())
                            _lblLicenseStatus.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.NotActivatedText);
                        else if (OptionStore.ReadCurrentIndex() < 0)
                        {
                            // A negative index is a day offset into the past, so -5 yields the
                            // date five days before today.
                            DateTime expiredOn = DateTime.Now.AddDays(OptionStore.ReadCurrentIndex());
                            _lblLicenseStatus.Text = string.Format(
                                VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ExpiredOnFormat),
                                expiredOn.ToShortDateString());
                        }
                        else
                            _lblLicenseStatus.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.NotRegisteredText);

                        _lblLicenseStatus.Font = new Font(_lblLicenseStatus.Font.FontFamily,
                            _lblLicenseStatus.Font.Size, FontStyle.Bold);
                        // Only in the non-trial Unknown case do the renewal caption and link
                        // appear.
                        _lnkRenew.Visible = true;
                        _lblRenewal.Visible = true;
                    }
                    break;                

                case LicenseStatus.Licensed:
                    {
                        _lblUserName.Visible = true;
                        gbLicense.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicensedHeader);
                        _lblUserCaption.Visible = true;
                        _lblCompany.Visible = true;
                        _lblCompanyCaption.Visible = true;
                        _hlLicenseDetails.Visible = true;
                        _lblLicenseNote.Visible = false;
                        _lnkRenew.Visible = false;
                        _lblRenewal.Visible = false;

                        // Both values are read with an empty-string default.
                        string userName = RegistryAccess.GetStringRegistryValue(
                            VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.UserNameValueName), string.Empty);
                        string company = RegistryAccess.GetStringRegistryValue(
                            VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CompanyValueName), string.Empty);

                        // A company that is blank or only whitespace falls back to the global
                        // registry value of the same name.
                        if (company == null || company.Trim().Length == 0)
                            company = RegistryAccess.GetGlobalStringRegistryValue(
                                VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CompanyValueName), string.Empty);

                        company = company.Trim();
                        _lblCompany.Text = string.Empty;
                        _lblUserName.Text = string.Empty;

                        if (userName.Length > 0)
                            _lblUserName.Text = userName;

                        if (company.Length > 0)
                        {
                            _lblCompany.Text = company;
                            // The details HTML is set only when a company name is present, and the
                            // stored default value is wrapped in html and body tags.
                            _hlLicenseDetails.Html = "<html><body>" + OptionStore.ReadDefaultValue() + "</body></html>";
                        }

                        _btnPurchase.Visible = false;
                        _btnRegister.Visible = false;
                    }
                    break;                
            }

            // Runs only after every status text and visibility flag is set, with
            // CompleteInitialization last.
            ApplyLayout();
            CompleteInitialization();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Passes the form to the holder's Invoke; the constructor depends on the controls it
        /// leaves in place.
        /// </summary>
        private void InitializeComponent()
        {
            InstanceHolder046.AlternateInstance.Invoke(this);
        }

        private void ApplyLayout()
        {
            SingletonHolder0592.Singleton.Invoke(this);
        }

        private void UpdateUI()
        {
            SingletonHolder0202.Singleton.Invoke(this);
        }

        private void SetWarningImage()
        {
            SingletonHolder049.Empty.Invoke(this);
        }

        private void CompleteInitialization()
        {
            StaticHolder091.Shared.Invoke(this);
        }

        private void ShowReceivedDate(string date)
        {
            SharedInstanceHolder77.Default.Invoke(this, date);
        }

        /// <summary>
        /// Unlike ShowReceivedDate, which takes the date as a string, this takes a DateTime.
        /// </summary>
        private void ShowDate(DateTime date)
        {
            Forge.Default.Invoke(this, date);
        }

        /// <summary>
        /// Follows the Try pattern: the holder returns whether the text parsed and fills the out
        /// date.
        /// </summary>
        private bool TryParseDate(string text, out DateTime date)
        {
            return SelfHolder082.Instance.Invoke(this, text, out date);
        }

        private bool TryParseDateExact(string text, out DateTime date)
        {
            return QueueHolder.Default.Invoke(this, text, out date);
        }

        #endregion

        #region Event handlers        

        /// <summary>
        /// Every handler below passes the form, the sender and the event arguments on unchanged.
        /// </summary>
        private void _lnkWebsite_LinkClicked(object sender, 
            LinkLabelLinkClickedEventArgs e)
        {
            SharedInstanceHolder85.Default.Invoke(this, sender, e);
        }

        private void AboutForm2_Layout(object sender, LayoutEventArgs e)
        {
            SharedInstanceHolder29.Default.Invoke(this, sender, e);
        }

        private void AboutForm2_Load(object sender, EventArgs e)
        {
            InstanceHolder0444.PrimaryInstance.Invoke(this, sender, e);
        }

        private void _lnkSupport_LinkClicked(object sender, 
            LinkLabelLinkClickedEventArgs e)
        {
            InstanceHolder0873.Default.Invoke(this, sender, e);
        }

        private void _lnkRenew_LinkClicked(object sender, 
            LinkLabelLinkClickedEventArgs e)
        {
            OmegaHolder.Default.Invoke(this, sender, e);
        }

        private void _btnOk_Click(object sender, EventArgs e)
        {
            CurrentHolder017.Current.Invoke(this, sender, e);
        }

        private void _btnPurchase_Click(object sender, EventArgs e)
        {
            GlobalHolder.Default.Invoke(this, sender, e);
        }

        private void _btnRegister_Click(object sender, EventArgs e)
        {
            Collet.Default.Invoke(this, sender, e);
        }

        /// <summary>
        /// Runs once per second, and only after the timer built in the constructor has been
        /// started.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            OffsetTag.Empty.Invoke(this, sender, e);
        }

        /// <summary>
        /// Takes the IAsyncResult of an asynchronous begin and end call and passes it on together
        /// with the form.
        /// </summary>
        private void DateRequestCallback(IAsyncResult result)
        {
            SelfHolder123.Instance.Invoke(this, result);
        }

        #endregion
    }
}
