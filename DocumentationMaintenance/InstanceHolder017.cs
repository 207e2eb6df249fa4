using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's texts (MachineIdentity.GetText). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class InstanceHolder017
    {
        public static readonly Func<int, string> Default = delegate(int index) { throw new FileNotFoundException(); };
    }
}
