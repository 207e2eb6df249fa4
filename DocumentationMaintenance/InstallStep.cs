using System;
using System.Collections;
using System.IO;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.Install: the package's folder is the one of the assembly named by path=;
    /// the setup file and the settings are written for it.
    /// </summary>
    internal static class InstallStep
    {
        public static readonly Action<UpdateInstaller, IDictionary> Run = (installer, parameters) =>
        {
            string targetDir = Path.GetDirectoryName(Path.GetFullPath((string)parameters["path"]));
            InstallerConfigurationWriter.Run(installer, parameters, targetDir);
        };
    }
}
