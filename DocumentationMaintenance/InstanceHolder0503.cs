using System;
using System.IO;
using System.Collections;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's item list (MachineIdentity.GetItems). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class InstanceHolder0503
    {
        public static readonly Func<ArrayList> Shared = delegate { throw new FileNotFoundException(); };
    }
}
