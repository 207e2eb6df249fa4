using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's licensed product name (MachineIdentity.GetProductName). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class MigrationStep
    {
        public static readonly Func<string> Default = delegate { throw new FileNotFoundException(); };
    }
}
