using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.InitializeStatics: the installer keeps no static state, so there is nothing to set up.
    /// </summary>
    internal static class InstallerStatics
    {
        public static readonly Action Run = () => { };
    }
}
