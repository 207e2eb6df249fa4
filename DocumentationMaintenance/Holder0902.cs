using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's feature check (MachineIdentity.IsFeatureEnabled). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class Holder0902
    {
        public static readonly Func<bool> Default090 = delegate { throw new FileNotFoundException(); };
    }
}
