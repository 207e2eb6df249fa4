using System.IO;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Brings the user's configuration file in line with the machine's: the configuration shipped
    /// beside the package (of the same file name) is copied over it.
    /// </summary>
    internal static class FileUpdateHelper
    {
        public static void SyncWithMachineConfig(string fileName, string configFilePath)
        {
            string machineConfig = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Path.GetFileName(fileName));
            if (File.Exists(machineConfig))
            {
                File.Copy(machineConfig, configFilePath, true);
            }
        }
    }
}
