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
    internal static class SingletonHolder182
    {
        public static readonly Action<UpdateInstaller, IDictionary> Default = (installer, parameters) =>
        {
            string targetDir = Path.GetDirectoryName(Path.GetFullPath((string)parameters["path"]));
            SingletonHolder1235.SharedInstance(installer, parameters, targetDir);
        };
    }
}
