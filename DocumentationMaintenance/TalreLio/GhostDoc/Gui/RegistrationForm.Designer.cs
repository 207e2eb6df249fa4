using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeItRight.Gui;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// The bodies RegistrationForm calls through its holders: the designer code that builds the
    /// window, the handlers of its buttons, boxes and timers, and the activation. The licence server
    /// that activates a code is outside this build: its stand-in here always refuses, so no code is
    /// ever accepted and no key is made.
    /// </summary>
    public partial class RegistrationForm
    {
        /// <summary>Stands for the designer's InitializeComponent.</summary>
        private sealed class CurrentHolder01
        {
            public static readonly CurrentHolder01 Current = new CurrentHolder01();

            public void Invoke(RegistrationForm form)
            {
                form.components = new System.ComponentModel.Container();
                form.errorProvider = new ErrorProvider(form.components) { ContainerControl = form };
                form.hintLabel = NewLabel(form, 12, 12, "HintLabel", "Enter your name, serial number and license code, then click Register.");
                form.userNameLabel = NewLabel(form, 12, 44, "UserNameLabel", "User name:");
                form.userNameTextBox = NewTextBox(form, 110, 40, "UserNameTextBox");
                form.userNameTextBox.TextBox.TextChanged += form.OnUserNameTextChanged;
                form.serialLabel = NewLabel(form, 12, 72, "SerialLabel", "Serial number:");
                form.serialTextBox = NewTextBox(form, 110, 68, "SerialTextBox");
                form.serialTextBox.TextBox.TextChanged += form.OnSerialTextChanged;
                form.machineIdLabel = NewLabel(form, 12, 100, "MachineIdLabel", "Machine ID:");
                form.machineIdTextBox = NewTextBox(form, 110, 96, "MachineIdTextBox");
                form.machineIdTextBox.TextBox.ReadOnly = true;
                form.copyMachineIdButton = NewButton(form, 390, 95, "CopyMachineIdButton", "&Copy", form.OnCopyMachineIdClick);
                form.licenseKeyLabel = NewLabel(form, 12, 128, "LicenseKeyLabel", "License code:");
                form.licenseKeyTextBox = NewTextBox(form, 110, 124, "LicenseKeyTextBox");
                form.pasteButton = NewButton(form, 390, 123, "PasteButton", "&Paste", form.OnPasteClick);
                form.registerButton = NewButton(form, 309, 164, "RegisterButton", "&Register", form.OnOkButtonClick);
                form.closeButton = NewButton(form, 390, 164, "CloseButton", "Close", null);
                form.closeButton.DialogResult = DialogResult.Cancel;
                form.activationTimer = new Timer(form.components) { Interval = 100 };
                form.activationTimer.Tick += form.OnActivationTimerTick;
                form.closeTimer = new Timer(form.components) { Interval = 1500 };
                form.closeTimer.Tick += form.OnCloseTimerTick;
                form.AcceptButton = form.registerButton;
                form.CancelButton = form.closeButton;
                form.ClientSize = new Size(477, 199);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Name = "RegistrationForm";
                form.Text = "Registration";
            }

            private static Label NewLabel(Control parent, int x, int y, string name, string text)
            {
                Label label = new Label { Location = new Point(x, y), AutoSize = true, Name = name, Text = text };
                parent.Controls.Add(label);
                return label;
            }

            private static FlatTextBox NewTextBox(Control parent, int x, int y, string name)
            {
                FlatTextBox box = new FlatTextBox { Location = new Point(x, y), Size = new Size(272, 20), Name = name };
                parent.Controls.Add(box);
                return box;
            }

            private static Button NewButton(Control parent, int x, int y, string name, string text, EventHandler click)
            {
                Button button = new Button { Location = new Point(x, y), Size = new Size(75, 23), Name = name, Text = text };
                if (click != null)
                {
                    button.Click += click;
                }
                parent.Controls.Add(button);
                return button;
            }
        }

        /// <summary>Register: every box must be filled; then the activation runs on the activation timer.</summary>
        private sealed class Holder049
        {
            public static readonly Holder049 Current = new Holder049();

            public void Invoke(RegistrationForm form, object sender, EventArgs e)
            {
                if (form.isBusy)
                {
                    return;
                }
                bool valid = true;
                foreach (FlatTextBox box in new[] { form.userNameTextBox, form.serialTextBox, form.licenseKeyTextBox })
                {
                    bool empty = box.TextBox.Text.Trim().Length == 0;
                    form.errorProvider.SetError(box, empty ? "This value is required." : string.Empty);
                    valid &= !empty;
                }
                if (!valid)
                {
                    return;
                }
                form.isBusy = true;
                form.registerButton.Enabled = false;
                form.activationTimer.Start();
            }
        }

        /// <summary>Runs the activation once and shows its outcome.</summary>
        private sealed class InstanceHolder0084
        {
            public static readonly InstanceHolder0084 DefaultInstance = new InstanceHolder0084();

            public void Invoke(RegistrationForm form, object sender, EventArgs e)
            {
                form.activationTimer.Stop();
                bool activated = form.ActivateLicense(form.userNameTextBox.TextBox.Text.Trim(), form.GetLicenseKey());
                form.isBusy = false;
                form.registerButton.Enabled = !activated;
                if (activated)
                {
                    form.isCompleted = true;
                    form.closeTimer.Start();
                }
            }
        }

        /// <summary>Copies the machine ID to the clipboard.</summary>
        private sealed class StaticHolder51
        {
            public static readonly StaticHolder51 Empty = new StaticHolder51();

            public void Invoke(RegistrationForm form, object sender, EventArgs e)
            {
                Clipboard.SetText(form.machineIdTextBox.TextBox.Text);
            }
        }

        /// <summary>Pastes the clipboard's text as the license code.</summary>
        private sealed class SingletonHolder1005
        {
            public static readonly SingletonHolder1005 SharedInstance = new SingletonHolder1005();

            public void Invoke(RegistrationForm form, object sender, EventArgs e)
            {
                if (Clipboard.ContainsText())
                {
                    form.licenseKeyTextBox.TextBox.Text = Clipboard.GetText().Trim();
                }
            }
        }

        /// <summary>A changed user name clears its error mark.</summary>
        private sealed class OptionGroup137
        {
            public static readonly OptionGroup137 Empty = new OptionGroup137();

            public void Invoke(RegistrationForm form, object sender, EventArgs e)
            {
                form.errorProvider.SetError(form.userNameTextBox, string.Empty);
            }
        }

        /// <summary>A changed serial number clears its error mark.</summary>
        private sealed class InstanceHolder047
        {
            public static readonly InstanceHolder047 Default = new InstanceHolder047();

            public void Invoke(RegistrationForm form, object sender, EventArgs e)
            {
                form.errorProvider.SetError(form.serialTextBox, string.Empty);
            }
        }

        /// <summary>Closes the form after a completed activation.</summary>
        private sealed class RegistrationTimerHandler
        {
            public static readonly RegistrationTimerHandler Instance = new RegistrationTimerHandler();

            public void Invoke(RegistrationForm form, object sender, EventArgs e)
            {
                form.closeTimer.Stop();
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }

        /// <summary>Joins the six parts of a message.</summary>
        private sealed class RegistrationMessageComposer
        {
            public static readonly RegistrationMessageComposer Instance = new RegistrationMessageComposer();

            public string Invoke(RegistrationForm form, string first, string second, string third, string fourth, string fifth, string sixth)
            {
                return string.Concat(first, second, third, fourth, fifth, sixth);
            }
        }

        /// <summary>The code as typed, without surrounding blanks.</summary>
        private sealed class InstanceHolder1092
        {
            public static readonly InstanceHolder1092 Shared = new InstanceHolder1092();

            public string Invoke(RegistrationForm form)
            {
                return form.licenseKeyTextBox.TextBox.Text.Trim();
            }
        }

        /// <summary>
        /// Stands in for the activation web service, a licence server outside this build: it refuses
        /// every code, and nothing is stored.
        /// </summary>
        private sealed class SelfHolder081
        {
            public static readonly SelfHolder081 Empty = new SelfHolder081();

            public bool Invoke(RegistrationForm form, string userName, string licenseKey)
            {
                form.errorProvider.SetError(form.licenseKeyTextBox, "The activation service refused the license code.");
                return false;
            }
        }

        /// <summary>Disposes the form's components.</summary>
        private sealed class SelfHolder065
        {
            public static readonly SelfHolder065 Empty = new SelfHolder065();

            public void Invoke(RegistrationForm form, bool disposing)
            {
                if (disposing && form.components != null)
                {
                    form.components.Dispose();
                }
            }
        }
    }
}
