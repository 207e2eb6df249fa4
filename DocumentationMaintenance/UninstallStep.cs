using System;
using System.Collections;
using System.IO;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.Uninstall: removes what Install wrote (the setup file beside the package,
    /// the product's settings).
    /// </summary>
    internal static class UninstallStep
    {
        public static readonly Action<UpdateInstaller, IDictionary> Run = (installer, parameters) =>
        {
            string targetDir = Path.GetDirectoryName(Path.GetFullPath((string)parameters["path"]));
            File.Delete(Path.Combine(targetDir, SetupConfigFile.SetupFileName));
            RegistryAccess.DeleteGlobalStringRegistryValue("EnableSpellChecking");
            RegistryAccess.DeleteGlobalStringRegistryValue("EnableDocumentationHints");
        };
    }
}
