using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's licensed company name (MachineIdentity.GetCompanyName). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class InstanceHolder0223
    {
        public static readonly Func<string> Shared = delegate { throw new FileNotFoundException(); };
    }
}
