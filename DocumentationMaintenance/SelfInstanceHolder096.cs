using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's licensed version (MachineIdentity.GetVersion). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class SelfInstanceHolder096
    {
        public static readonly Func<string> Instance = delegate { throw new FileNotFoundException(); };
    }
}
