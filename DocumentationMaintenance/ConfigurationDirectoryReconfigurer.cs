using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.ReconfigureConfigurationDirectory: the configuration folder named in the
    /// state ("ConfigurationDirectory") has its old configurations backed up (under its Backup
    /// folder), after asking when needPrompt is set.
    /// </summary>
    internal static class ConfigurationDirectoryReconfigurer
    {
        public static readonly Action<UpdateInstaller, IDictionary, string, bool> Run = (installer, savedState, targetDir, needPrompt) =>
        {
            if (!SavedStateCheck.HasValue(installer, savedState, "ConfigurationDirectory"))
            {
                return;
            }
            string configurationDir = (string)savedState["ConfigurationDirectory"];
            if (needPrompt && MessageBox.Show("Back up the configurations in " + configurationDir + "?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            CustomConfigurationsBackup.Run(installer, savedState, targetDir, Path.Combine(configurationDir, "Backup"), configurationDir);
        };
    }
}
