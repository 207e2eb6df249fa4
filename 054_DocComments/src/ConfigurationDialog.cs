using System.Windows.Forms;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Shown after an install when a configuration file is already there
    /// (VsPackage.ShowConfigurationDialog): keep that configuration (Yes) or start again from the
    /// default one (No); Cancel on a specific configuration aborts.
    /// </summary>
    internal class ConfigurationDialog : Form
    {
        private readonly bool specificConfiguration;

        public ConfigurationDialog(bool specificConfiguration)
        {
            this.specificConfiguration = specificConfiguration;
        }

        /// <summary>The configuration file found on disk; null when there is none.</summary>
        public RuleConfigurationFile ConfigurationDocument { get; set; }

        /// <summary>The package's configuration file.</summary>
        public RuleConfigurationFile OriginalConfiguration { get; set; }

        public void InitializeConfiguration()
        {
            Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
        }

        public new DialogResult ShowDialog(IWin32Window owner)
        {
            if (ConfigurationDocument == null)
            {
                return DialogResult.OK;
            }
            DialogResult result = MessageBox.Show(owner,
                "A configuration file is already there:\r\n" + ConfigurationDocument.FilePath + "\r\n\r\nKeep it (Yes) or use the default configuration (No)?",
                Text, specificConfiguration ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.No)
            {
                OriginalConfiguration.Configuration.Load(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(RuleConfigurationFile).Assembly.Location), RuleConfigurationFile.RuleConfigurationFileName));
                OriginalConfiguration.Save();
            }
            return result == DialogResult.Cancel ? DialogResult.Abort : DialogResult.OK;
        }
    }
}
