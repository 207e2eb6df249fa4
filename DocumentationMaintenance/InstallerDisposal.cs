using System;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.Dispose: the installer holds no components (see InstallerComponentsInitializer), so nothing is released.
    /// </summary>
    internal static class InstallerDisposal
    {
        public static readonly Action<UpdateInstaller, bool> Run = (installer, disposing) => { };
    }
}
