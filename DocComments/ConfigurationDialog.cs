using System.Drawing;
using System.Windows.Forms;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// The configuration dialog (VsPackage.ShowConfigurationDialog: after an install when a
    /// configuration file is already there, and from the Configuration command): keep that
    /// configuration or start again from the default one; Cancel, offered for the command,
    /// aborts.
    /// </summary>
    internal class ConfigurationDialog : Form
    {
        private readonly Label messageLabel = new Label { AutoSize = false, Bounds = new Rectangle(12, 12, 396, 60) };

        public ConfigurationDialog(bool specificConfiguration)
        {
            Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 116);
            Button keepButton = new Button { Name = "keepButton", Text = "&Keep", DialogResult = DialogResult.Yes, Bounds = new Rectangle(171, 82, 75, 23) };
            Button defaultButton = new Button { Name = "defaultButton", Text = "Use &default", DialogResult = DialogResult.No, Bounds = new Rectangle(252, 82, 75, 23) };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Abort, Bounds = new Rectangle(333, 82, 75, 23), Visible = specificConfiguration };
            Controls.AddRange(new Control[] { messageLabel, keepButton, defaultButton, cancelButton });
            AcceptButton = keepButton;
        }

        /// <summary>The configuration file found on disk; null when there is none.</summary>
        public RuleConfigurationFile ConfigurationDocument { get; set; }

        /// <summary>The package's configuration file.</summary>
        public RuleConfigurationFile OriginalConfiguration { get; set; }

        public void InitializeConfiguration()
        {
            messageLabel.Text = ConfigurationDocument == null
                ? "There is no configuration file yet: the default configuration is used."
                : "Keep the configuration in\r\n" + ConfigurationDocument.FilePath + "\r\nor start again from the default configuration?";
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.No)
            {
                OriginalConfiguration.Configuration.Load(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(RuleConfigurationFile).Assembly.Location), RuleConfigurationFile.RuleConfigurationFileName));
                OriginalConfiguration.Save();
            }
            base.OnFormClosed(e);
        }
    }
}
