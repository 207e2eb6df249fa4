using System;
using System.Collections;
using System.IO;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.UpdateCustomConfigurations: the configurations of the configuration folder
    /// go into a backup folder of their own (named by the time) under the backup base.
    /// </summary>
    internal static class CustomConfigurationsBackup
    {
        public static readonly Action<UpdateInstaller, IDictionary, string, string, string> Run = (installer, savedState, targetDir, backupDirBase, configurationDir) =>
        {
            if (Directory.Exists(configurationDir))
            {
                CustomConfigurationsMover.Run(configurationDir, Path.Combine(backupDirBase, DateTime.Now.ToString("yyyyMMddHHmmss")));
            }
        };
    }
}
