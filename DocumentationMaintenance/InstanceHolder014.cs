using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's licence check (MachineIdentity.HasLicense). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class InstanceHolder014
    {
        public static readonly Func<bool> Default = delegate { throw new FileNotFoundException(); };
    }
}
