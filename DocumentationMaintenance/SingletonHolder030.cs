using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's whether the licence host is there (MachineIdentity.IsHostAvailable). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class SingletonHolder030
    {
        public static readonly Func<bool> Shared = delegate { throw new FileNotFoundException(); };
    }
}
