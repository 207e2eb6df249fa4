using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The bodies AboutDialog calls through its holders: the designer code that builds the window,
    /// the layout of the licence box, and the handlers of its links and buttons.
    /// </summary>
    internal partial class AboutDialog
    {
        /// <summary>Stands for the designer's InitializeComponent.</summary>
        private sealed class AboutDialogInitializer
        {
            public static readonly AboutDialogInitializer Instance = new AboutDialogInitializer();

            public void Invoke(AboutDialog form)
            {
                form.components = new System.ComponentModel.Container();
                form.toolTip = new ToolTip(form.components);
                form.logoPictureBox = new PictureBox { Location = new Point(12, 12), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom, Name = "LogoPictureBox" };
                form.Controls.Add(form.logoPictureBox);
                form.productNameLabel = NewLabel(form, 72, 12, "ProductNameLabel", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                form.productNameLabel.Font = new Font(form.Font, FontStyle.Bold);
                form.versionLabel = NewLabel(form, 72, 30, "VersionLabel", string.Empty);
                form.editionLabel = NewLabel(form, 72, 48, "EditionLabel", string.Empty);
                form.descriptionLabel = NewLabel(form, 72, 66, "DescriptionLabel", string.Empty);
                form.copyrightLabel = NewLabel(form, 72, 84, "CopyrightLabel", string.Empty);
                form.infoLabel = NewLabel(form, 12, 110, "InfoLabel", "Website:");
                form.websiteLinkLabel = NewLink(form, 90, 110, "WebsiteLinkLabel", "https://vendor.example/", form.OnWebsiteLinkClicked);
                form.supportLinkLabel = NewLink(form, 90, 128, "SupportLinkLabel", "mailto:support@vendor.example", form.OnSupportLinkClicked);
                form.licenseGroupBox = new GroupBox { Location = new Point(12, 152), Size = new Size(376, 110), Name = "LicenseGroupBox", Text = "License" };
                form.Controls.Add(form.licenseGroupBox);
                form.licenseStatusLabel = NewLabel(form.licenseGroupBox, 12, 20, "LicenseStatusLabel", string.Empty);
                form.licenseDetailsLabel = NewLabel(form.licenseGroupBox, 12, 42, "LicenseDetailsLabel", string.Empty);
                form.renewalLabel = NewLabel(form.licenseGroupBox, 12, 64, "RenewalLabel", string.Empty);
                form.renewLinkLabel = NewLink(form.licenseGroupBox, 12, 84, "RenewLinkLabel", LicenseDialog.LicenseAccountUrl, form.OnRenewLinkClicked);
                form.renewLinkLabel.Text = "Renew";
                form.activateLinkLabel = NewLink(form.licenseGroupBox, 12, 84, "ActivateLinkLabel", null, form.OnActivateLinkClicked);
                form.activateLinkLabel.Text = "Enter license code...";
                form.activateLinkLabel.Visible = false;
                // Subscribed once the box holds its labels, which the handler lays out.
                form.licenseGroupBox.Layout += form.OnGroupBoxLayout;
                form.systemInfoButton = NewButton(form, 12, 274, "SystemInfoButton", "&System Info...", form.OnSystemInfoButtonClick);
                form.registerButton = NewButton(form, 232, 274, "RegisterButton", "&Register...", form.OnRegisterButtonClick);
                form.closeButton = NewButton(form, 313, 274, "CloseButton", "Close", null);
                form.closeButton.DialogResult = DialogResult.Cancel;
                form.AcceptButton = form.closeButton;
                form.CancelButton = form.closeButton;
                form.ClientSize = new Size(400, 309);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Name = "AboutDialog";
                form.Text = "About";
                form.Load += form.OnDialogLoad;
            }

            private static Label NewLabel(Control parent, int x, int y, string name, string text)
            {
                Label label = new Label { Location = new Point(x, y), AutoSize = true, Name = name, Text = text };
                parent.Controls.Add(label);
                return label;
            }

            private static LinkLabel NewLink(Control parent, int x, int y, string name, string url, LinkLabelLinkClickedEventHandler click)
            {
                LinkLabel link = new LinkLabel { Location = new Point(x, y), AutoSize = true, Name = name, Text = url ?? string.Empty, Tag = url };
                link.LinkClicked += click;
                parent.Controls.Add(link);
                return link;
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

        /// <summary>Opens the address a link holds in its Tag.</summary>
        private static void OpenLink(object sender)
        {
            Process.Start((string)((LinkLabel)sender).Tag);
        }

        /// <summary>Website link.</summary>
        private sealed class OptionGroup10
        {
            public static readonly OptionGroup10 Empty = new OptionGroup10();

            public void Invoke(AboutDialog form, object sender, LinkLabelLinkClickedEventArgs e)
            {
                OpenLink(sender);
            }
        }

        /// <summary>Support link.</summary>
        private sealed class SingletonHolder1103
        {
            public static readonly SingletonHolder1103 DefaultValue110 = new SingletonHolder1103();

            public void Invoke(AboutDialog form, object sender, LinkLabelLinkClickedEventArgs e)
            {
                OpenLink(sender);
            }
        }

        /// <summary>Renewal link: the account page.</summary>
        private sealed class InstanceHolder069
        {
            public static readonly InstanceHolder069 Default = new InstanceHolder069();

            public void Invoke(AboutDialog form, object sender, LinkLabelLinkClickedEventArgs e)
            {
                OpenLink(sender);
            }
        }

        /// <summary>The licence box's labels take its width.</summary>
        private sealed class Holder123
        {
            public static readonly Holder123 Current = new Holder123();

            public void Invoke(AboutDialog form, object sender, LayoutEventArgs e)
            {
                int width = form.licenseGroupBox.ClientSize.Width - 24;
                form.licenseStatusLabel.MaximumSize = new Size(width, 0);
                form.licenseDetailsLabel.MaximumSize = new Size(width, 0);
            }
        }

        /// <summary>Load: centers the dialog on its owner.</summary>
        private sealed class Marker107
        {
            public static readonly Marker107 Fallback = new Marker107();

            public void Invoke(AboutDialog form, object sender, EventArgs e)
            {
                CenterOnParent(form);
            }
        }

        /// <summary>The activate link opens the license dialog.</summary>
        private sealed class EmptyHolder03
        {
            public static readonly EmptyHolder03 Empty = new EmptyHolder03();

            public void Invoke(AboutDialog form, object sender, EventArgs e)
            {
                using (LicenseDialog dialog = new LicenseDialog())
                {
                    dialog.ShowDialog(form);
                }
            }
        }

        /// <summary>Register opens the license dialog, as the activate link does.</summary>
        private sealed class CurrentHolder02
        {
            public static readonly CurrentHolder02 Current = new CurrentHolder02();

            public void Invoke(AboutDialog form, object sender, EventArgs e)
            {
                EmptyHolder03.Empty.Invoke(form, sender, e);
            }
        }

        /// <summary>System info: the product version, the system and the runtime in a message box.</summary>
        private sealed class OptionGroup115
        {
            public static readonly OptionGroup115 Empty = new OptionGroup115();

            public void Invoke(AboutDialog form, object sender, EventArgs e)
            {
                string message = form.ComposeMessage(form.productNameLabel.Text + " " + form.versionLabel.Text, Environment.NewLine,
                    Environment.OSVersion.ToString(), Environment.NewLine, ".NET ", Environment.Version.ToString());
                MessageBox.Show(form, message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>Joins the six parts of a message.</summary>
        private sealed class AboutMessageComposer
        {
            public static readonly AboutMessageComposer Instance = new AboutMessageComposer();

            public string Invoke(AboutDialog form, string first, string second, string third, string fourth, string fifth, string sixth)
            {
                return string.Concat(first, second, third, fourth, fifth, sixth);
            }
        }

        /// <summary>Centers a form on its owner, or on the screen when it has none.</summary>
        private sealed class ProgressBarRenderer
        {
            public static readonly ProgressBarRenderer Shared = new ProgressBarRenderer();

            public void Invoke(Form form)
            {
                Form owner = form.Owner;
                Rectangle area = owner != null ? owner.Bounds : Screen.FromControl(form).WorkingArea;
                form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
            }
        }

        /// <summary>Lays out the licence box after its texts changed.</summary>
        private sealed class ProfileSampler
        {
            public static readonly ProfileSampler Default = new ProfileSampler();

            public void Invoke(AboutDialog form)
            {
                form.licenseGroupBox.PerformLayout();
            }
        }
    }
}
