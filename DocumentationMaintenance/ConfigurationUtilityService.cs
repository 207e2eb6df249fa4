using System;
using System.IO;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Where the package keeps the user's configuration file (Configuration.gdc in the application
    /// folder), its loading and the backup of a file that could not be read.
    /// </summary>
    internal static class ConfigurationUtilityService
    {
        public static string GetConfigurationFilePath()
        {
            return Path.Combine(TalreLio.Core.Constants.ApplicationDirectory, RuleConfigurationFile.RuleConfigurationFileName);
        }

        /// <summary>
        /// The file is read when it exists; a file that cannot be read gives null.
        /// </summary>
        public static RuleConfigurationFile LoadConfigurationFile(string filePath)
        {
            try
            {
                RuleConfigurationFile file = new RuleConfigurationFile(filePath);
                if (file.Exists)
                {
                    file.Load();
                }
                return file;
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("LoadConfigurationFile: ", ex);
                return null;
            }
        }

        /// <summary>
        /// Keeps a copy of the file beside it, named with the time ("Configuration.gdc.yyyyMMddHHmmss.bak"),
        /// before the file is written again.
        /// </summary>
        public static void BackupCorruptedConfigFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Copy(filePath, filePath + "." + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak", true);
            }
        }
    }
}
