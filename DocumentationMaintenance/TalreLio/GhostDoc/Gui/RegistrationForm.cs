/*
 * Collects a user name, serial and license key, and shows a machine identifier the user can copy.
 * The two-argument constructor fetches the XML user settings service, runs setup, and then fills
 * the user name from the argument or a stored property. It fills the serial from the argument or a
 * stored value, blanking it when a trial-expiry check says so. The parameterless constructor
 * chains to it with two nulls, then puts the form in the taskbar, centred on screen. Handlers,
 * timers and helpers forward to single delegate instances with the form as the first argument.
 */
using DocumentationMaintenance;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeItRight.Gui;
using System;

namespace TalreLio.GhostDoc.Gui
{
    public partial class RegistrationForm : System.Windows.Forms.Form
    {
        private bool isBusy;

        private bool isCompleted;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button registerButton;

        private System.Windows.Forms.Button closeButton;

        private System.Windows.Forms.Label userNameLabel;

        private FlatTextBox userNameTextBox;

        private FlatTextBox serialTextBox;

        private System.Windows.Forms.Label serialLabel;

        private FlatTextBox machineIdTextBox;

        private System.Windows.Forms.Label machineIdLabel;

        private FlatTextBox licenseKeyTextBox;

        private System.Windows.Forms.Label licenseKeyLabel;

        private System.Windows.Forms.ErrorProvider errorProvider;

        private System.Windows.Forms.Button copyMachineIdButton;

        private System.Windows.Forms.Label hintLabel;

        private System.Windows.Forms.Button pasteButton;

        private System.Windows.Forms.Timer activationTimer;

        private System.Windows.Forms.Timer closeTimer;

        /// <summary>
        /// Passing nulls makes both fallbacks in the other constructor read their values from
        /// settings.
        /// </summary>
        public RegistrationForm()
            : this((string)null, (string)null)
        {
            // These lines run after the chained constructor, so they replace whatever setup chose
            // for the taskbar and start position.
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        }

        public RegistrationForm(string userName, string serial)
        {
            // The service is fetched once, before setup, and used for both the user name and
            // serial fallbacks.
            XmlUserSettingsService settingsService = (XmlUserSettingsService)(object)ServiceManager.Services.GetService(
                Type.GetTypeFromHandle(typeof(XmlUserSettingsService).TypeHandle));
            InitializeComponent();
            // A null or empty name falls back to a stored property, which defaults to an empty
            // string.
            if (userName != null && userName.Length > 0)
            {
                userNameTextBox.TextBox.Text = userName;
            }
            else
            {
                string property = settingsService.GetProperty(
                    BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob049),
                    string.Empty);
                userNameTextBox.TextBox.Text = property;
            }
            // A null or empty serial is replaced by the stored string value.
            if (serial == null || serial.Length == 0)
            {
                serial = settingsService.ReadStoredStringValue();
            }
            try
            {
                // Its result is not used. A FileNotFoundException from either check is swallowed
                // and leaves serial unchanged, while any other exception goes to the
                // handled-exception service.
                MachineIdentity.IsDebugMode();
                if (MachineIdentity.IsTrialExpired())
                {
                    // An expired trial blanks the serial, so the serial box starts empty even when
                    // a value was passed in or stored.
                    serial = string.Empty;
                }
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (System.Exception ex)
            {
                ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(object)ServiceManager.Services.GetService(
                        Type.GetTypeFromHandle(typeof(
                                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle)))
                    .HandledExceptionHandler(ex);
            }
            // This is set only after the checks, so the box shows the final serial, possibly
            // emptied.
            serialTextBox.TextBox.Text = serial;
            machineIdTextBox.TextBox.Text = HardwareIds.GetCidFallback();
            // The error icon is resized to a square whose side is 16 scaled by ControlScale.DPI,
            // so it matches the display scaling.
            errorProvider.Icon = ControlScale.ResizeIcon(errorProvider.Icon,
                    new System.Drawing.Size(ControlScale.DPI(16), ControlScale.DPI(16)));
        }

        private void OnOkButtonClick(object sender, System.EventArgs e)
        {
            Holder049.Current.Invoke(this, sender, e);
        }

        private void OnActivationTimerTick(object sender, System.EventArgs e)
        {
            InstanceHolder0084.DefaultInstance.Invoke(this, sender, e);
        }

        private void OnCopyMachineIdClick(object sender, System.EventArgs e)
        {
            StaticHolder51.Empty.Invoke(this, sender, e);
        }

        private void OnPasteClick(object sender, System.EventArgs e)
        {
            SingletonHolder1005.SharedInstance.Invoke(this, sender, e);
        }

        private void OnUserNameTextChanged(object sender, System.EventArgs e)
        {
            OptionGroup137.Empty.Invoke(this, sender, e);
        }

        private void OnSerialTextChanged(object sender, System.EventArgs e)
        {
            InstanceHolder047.Default.Invoke(this, sender, e);
        }

        private void OnCloseTimerTick(object sender, System.EventArgs e)
        {
            RegistrationTimerHandler.Instance.Invoke(this, sender, e);
        }

        private string ComposeMessage(string first, string second, string third, string fourth, string fifth, string sixth)
        {
            return RegistrationMessageComposer.Instance.Invoke(this, first, second, third, fourth, fifth, sixth);
        }

        private string GetLicenseKey()
        {
            return InstanceHolder1092.Shared.Invoke(this);
        }

        private bool ActivateLicense(string userName, string licenseKey)
        {
            return SelfHolder081.Empty.Invoke(this, userName, licenseKey);
        }

        protected override void Dispose(bool disposing)
        {
            // The delegate runs before base.Dispose, so the form's components still exist when it
            // is called.
            SelfHolder065.Empty.Invoke(this, disposing);
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            CurrentHolder01.Current.Invoke(this);
        }
    }
}
