using System;
using System.Collections;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.DisableRemovedPlugins: each plug-in named in the parameters
    /// ("RemovedPlugins", separated by ';') is switched off in the product's settings.
    /// </summary>
    internal static class RemovedPluginsDisabler
    {
        public static readonly Action<UpdateInstaller, IDictionary> Run = (installer, parameters) =>
        {
            if (!SavedStateCheck.HasValue(installer, parameters, "RemovedPlugins"))
            {
                return;
            }
            foreach (string plugin in ((string)parameters["RemovedPlugins"]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                RegistryAccess.SetGlobalStringRegistryValue(plugin, "0");
            }
        };
    }
}
