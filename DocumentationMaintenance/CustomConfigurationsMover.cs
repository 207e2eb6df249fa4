using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.MoveCustomConfigurations: moves the files of the custom configuration folder
    /// into the backup folder (created when missing); a file of the same name there is replaced.
    /// </summary>
    internal static class CustomConfigurationsMover
    {
        public static readonly Action<string, string> Run = (customConfigDir, backupDir) =>
        {
            Directory.CreateDirectory(backupDir);
            foreach (string file in Directory.GetFiles(customConfigDir))
            {
                string target = Path.Combine(backupDir, Path.GetFileName(file));
                File.Delete(target);
                File.Move(file, target);
            }
        };
    }
}
