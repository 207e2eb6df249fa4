using System;
using System.Collections;
using Microsoft.Win32;
using TalreLio.Core;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.InitializeConfiguration: writes the setup file beside the package (the
    /// package reads it on its first start) and the product key with the settings the package
    /// takes over then (EnableSpellChecking, EnableDocumentationHints).
    /// </summary>
    internal static class InstallerConfigurationWriter
    {
        private static readonly string[] Settings = { "EnableSpellChecking", "EnableDocumentationHints" };

        public static readonly Action<UpdateInstaller, IDictionary, string> Run = (installer, savedState, targetDir) =>
        {
            SetupConfigFile.CreateSetupConfigFile(targetDir, null, null, null, null,
                (string)savedState["VS2013"], (string)savedState["VS2014"], (string)savedState["VS2015"], (string)savedState["VS2019"]);
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + Constants.CompanyShortName + @"\" + Constants.ApplicationRegistryKey).Close();
            foreach (string name in Settings)
            {
                if (SavedStateCheck.HasValue(installer, savedState, name))
                {
                    RegistryAccess.SetGlobalStringRegistryValue(name, (string)savedState[name]);
                }
            }
        };
    }
}
