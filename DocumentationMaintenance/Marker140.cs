using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's debug-mode check (MachineIdentity.IsDebugMode). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class Marker140
    {
        public static readonly Func<bool> Fallback = delegate { throw new FileNotFoundException(); };
    }
}
