using System;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.InitializeComponent: the designer adds no components, so none is created.
    /// </summary>
    internal static class InstallerComponentsInitializer
    {
        public static readonly Action<UpdateInstaller> Run = installer => { };
    }
}
