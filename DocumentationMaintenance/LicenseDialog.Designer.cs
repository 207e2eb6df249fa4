using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeItRight.Gui;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The bodies LicenseDialog calls through its holders: the designer code that builds the window,
    /// the handlers of its links, buttons and timers, and the activation. The licence server that
    /// activates a code is outside this build: its stand-in here always refuses, so no code is ever
    /// accepted and no key is made.
    /// </summary>
    internal partial class LicenseDialog
    {
        /// <summary>Stands for the designer's InitializeComponent.</summary>
        private sealed class LicenseDialogInitializer
        {
            public static readonly LicenseDialogInitializer Instance = new LicenseDialogInitializer();

            public void Invoke(LicenseDialog form)
            {
                form.components = new System.ComponentModel.Container();
                form.toolTip = new ToolTip(form.components);
                form.logoPictureBox = new PictureBox { Location = new Point(12, 12), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom, Name = "LogoPictureBox" };
                form.productNameLabel = NewLabel(form, 72, 12, "ProductNameLabel", string.Empty);
                form.productNameLabel.Font = new Font(form.Font, FontStyle.Bold);
                form.versionLabel = NewLabel(form, 72, 30, "VersionLabel", string.Empty);
                form.descriptionLabel = NewLabel(form, 72, 48, "DescriptionLabel", "Enter your name and license code to activate the product.");
                form.infoLabel = NewLabel(form, 12, 76, "InfoLabel", "User name:");
                form.userNameTextBox = NewTextBox(form, 110, 72, "UserNameTextBox");
                form.licenseKeyLabel = NewLabel(form, 12, 104, "LicenseKeyLabel", "License code:");
                form.licenseKeyTextBox = NewTextBox(form, 110, 100, "LicenseKeyTextBox");
                form.licenseKeyTextBox.TextBox.TextChanged += form.OnLicenseKeyChanged;
                form.userNameTextBox.TextBox.TextChanged += form.OnLicenseKeyChanged;
                form.statusLabel = NewLabel(form, 12, 132, "StatusLabel", string.Empty);
                form.expirationLabel = NewLabel(form, 12, 150, "ExpirationLabel", string.Empty);
                form.warningLabel = NewLabel(form, 12, 168, "WarningLabel", string.Empty);
                form.warningLabel.ForeColor = Color.DarkRed;
                form.accountLinkLabel = new LinkLabel { Location = new Point(12, 190), AutoSize = true, Name = "AccountLinkLabel", Text = "My Account" };
                form.accountLinkLabel.LinkClicked += form.OnAccountLinkClicked;
                form.purchaseLinkLabel = new LinkLabel { Location = new Point(110, 190), AutoSize = true, Name = "PurchaseLinkLabel", Text = "Purchase" };
                form.purchaseLinkLabel.LinkClicked += form.OnAccountLinkClicked;
                form.retryButton = NewButton(form, 148, 216, "RetryButton", "&Retry", form.OnRetryButtonClick);
                form.retryButton.Visible = false;
                form.okButton = NewButton(form, 229, 216, "OkButton", "&Activate", form.OnOkButtonClick);
                form.okButton.Enabled = false;
                form.cancelButton = NewButton(form, 310, 216, "CancelButton", "Cancel", form.OnCancelButtonClick);
                form.activationTimer = new Timer(form.components) { Interval = 100 };
                form.activationTimer.Tick += form.OnActivationTimerTick;
                form.pollTimer = new Timer(form.components) { Interval = 1000 };
                form.pollTimer.Tick += form.OnPollTimerTick;
                form.closeTimer = new Timer(form.components) { Interval = 1500 };
                form.closeTimer.Tick += form.OnCloseTimerTick;
                form.Controls.Add(form.logoPictureBox);
                form.AcceptButton = form.okButton;
                form.CancelButton = form.cancelButton;
                form.ClientSize = new Size(397, 251);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Name = "LicenseDialog";
                form.Text = "License";
                form.Shown += form.OnDialogShown;
            }

            private static Label NewLabel(Control parent, int x, int y, string name, string text)
            {
                Label label = new Label { Location = new Point(x, y), AutoSize = true, Name = name, Text = text };
                parent.Controls.Add(label);
                return label;
            }

            private static FlatTextBox NewTextBox(Control parent, int x, int y, string name)
            {
                FlatTextBox box = new FlatTextBox { Location = new Point(x, y), Size = new Size(275, 20), Name = name };
                parent.Controls.Add(box);
                return box;
            }

            private static Button NewButton(Control parent, int x, int y, string name, string text, EventHandler click)
            {
                Button button = new Button { Location = new Point(x, y), Size = new Size(75, 23), Name = name, Text = text };
                button.Click += click;
                parent.Controls.Add(button);
                return button;
            }
        }

        /// <summary>Opens the account page named in the version warning.</summary>
        private sealed class CurrentHolder03
        {
            public static readonly CurrentHolder03 Current = new CurrentHolder03();

            public void Invoke(LicenseDialog form, object sender, LinkLabelLinkClickedEventArgs e)
            {
                Process.Start(LicenseAccountUrl);
            }
        }

        /// <summary>OK: with a user name and a code, starts the activation on the activation timer.</summary>
        private sealed class SingletonHolder051
        {
            public static readonly SingletonHolder051 Shared = new SingletonHolder051();

            public void Invoke(LicenseDialog form, object sender, EventArgs e)
            {
                if (form.isBusy || !form.ValidateInput())
                {
                    return;
                }
                form.isBusy = true;
                form.okButton.Enabled = false;
                form.retryButton.Visible = false;
                form.statusLabel.Text = "Activating...";
                form.activationTimer.Start();
            }
        }

        /// <summary>Cancel closes the dialog unless an activation is running.</summary>
        private sealed class StaticHolder122
        {
            public static readonly StaticHolder122 Empty = new StaticHolder122();

            public void Invoke(LicenseDialog form, object sender, EventArgs e)
            {
                if (form.isBusy)
                {
                    return;
                }
                form.DialogResult = DialogResult.Cancel;
                form.Close();
            }
        }

        /// <summary>Runs the activation once and shows its outcome.</summary>
        private sealed class SelfInstanceHolder056
        {
            public static readonly SelfInstanceHolder056 Instance = new SelfInstanceHolder056();

            public void Invoke(LicenseDialog form, object sender, EventArgs e)
            {
                form.activationTimer.Stop();
                bool activated = form.ActivateLicense(form.userNameTextBox.TextBox.Text.Trim(), form.GetLicenseKey());
                form.isBusy = false;
                if (activated)
                {
                    // The licence is in force once the package's own check confirms it.
                    form.pollTimer.Start();
                }
                else
                {
                    form.retryButton.Visible = true;
                    form.okButton.Enabled = form.ValidateInput();
                }
            }
        }

        /// <summary>After an activation, waits until the package's check finds the licence, then closes the dialog.</summary>
        private sealed class PollTimerHandler
        {
            public static readonly PollTimerHandler Instance = new PollTimerHandler();

            public void Invoke(LicenseDialog form, object sender, EventArgs e)
            {
                if (!form.isCompleted && form.IsActivated())
                {
                    form.pollTimer.Stop();
                    form.isCompleted = true;
                    form.statusLabel.Text = "The license was activated.";
                    form.closeTimer.Start();
                }
            }
        }

        /// <summary>Closes the dialog after a completed activation.</summary>
        private sealed class Singleton016
        {
            public static readonly Singleton016 DefaultInstance016 = new Singleton016();

            public void Invoke(LicenseDialog form, object sender, EventArgs e)
            {
                form.closeTimer.Stop();
                form.pollTimer.Stop();
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }

        /// <summary>Retry runs OK again.</summary>
        private sealed class Holder044
        {
            public static readonly Holder044 Current = new Holder044();

            public void Invoke(LicenseDialog form, object sender, EventArgs e)
            {
                form.OnOkButtonClick(sender, e);
            }
        }

        /// <summary>A changed name or code enables OK when both are given.</summary>
        private sealed class SingletonHolder084
        {
            public static readonly SingletonHolder084 Shared = new SingletonHolder084();

            public void Invoke(LicenseDialog form, object sender, EventArgs e)
            {
                form.okButton.Enabled = !form.isBusy && form.ValidateInput();
                form.statusLabel.Text = EmptyText;
            }
        }

        /// <summary>Shown: focuses the name, or the code once a name is given.</summary>
        private sealed class InstanceHolder0843
        {
            public static readonly InstanceHolder0843 Shared = new InstanceHolder0843();

            public void Invoke(LicenseDialog form, object sender, EventArgs e)
            {
                (form.userNameTextBox.TextBox.Text.Length == 0 ? form.userNameTextBox.TextBox : form.licenseKeyTextBox.TextBox).Focus();
            }
        }

        /// <summary>A user name and a code must be given.</summary>
        private sealed class Marker144
        {
            public static readonly Marker144 Fallback = new Marker144();

            public bool Invoke(LicenseDialog form)
            {
                return form.userNameTextBox.TextBox.Text.Trim().Length > 0 && form.GetLicenseKey().Length > 0;
            }
        }

        /// <summary>The code as typed, without surrounding blanks.</summary>
        private sealed class SingletonHolder1343
        {
            public static readonly SingletonHolder1343 DefaultValue134 = new SingletonHolder1343();

            public string Invoke(LicenseDialog form)
            {
                return form.licenseKeyTextBox.TextBox.Text.Trim();
            }
        }

        /// <summary>
        /// Whether the product is licensed: the package's own licence check decides; a missing licence
        /// component (FileNotFoundException, as the package's other checks treat it) means it is not.
        /// </summary>
        private sealed class QueryPlanner
        {
            public static readonly QueryPlanner Default = new QueryPlanner();

            public bool Invoke(LicenseDialog form)
            {
                try
                {
                    return MachineIdentity.HasLicense();
                }
                catch (System.IO.FileNotFoundException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Stands in for the activation web service, a licence server outside this build: it refuses
        /// every code, and nothing is stored.
        /// </summary>
        private sealed class LicenseActivator
        {
            public static readonly LicenseActivator Instance = new LicenseActivator();

            public bool Invoke(LicenseDialog form, string userName, string licenseKey)
            {
                form.statusLabel.Text = "The activation service refused the license code.";
                return false;
            }
        }

        /// <summary>The code as the dialog shows it: blanks removed, in upper case; the name is not part of it.</summary>
        private sealed class LicenseKeyFormatter
        {
            public static readonly LicenseKeyFormatter Instance = new LicenseKeyFormatter();

            public string Invoke(string userName, string licenseKey)
            {
                return licenseKey == null ? EmptyText : licenseKey.Replace(" ", EmptyText).ToUpperInvariant();
            }
        }
    }
}
