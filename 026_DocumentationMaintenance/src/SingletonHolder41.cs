using System;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.Dispose: the installer holds no components (see Marker127), so nothing is released.
    /// </summary>
    internal static class SingletonHolder41
    {
        public static readonly Action<UpdateInstaller, bool> DefaultValue41 = (installer, disposing) => { };
    }
}
