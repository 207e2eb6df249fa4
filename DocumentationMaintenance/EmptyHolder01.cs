using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's retry count (MachineIdentity.GetRetryCount). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class EmptyHolder01
    {
        public static readonly Func<int> Empty = delegate { throw new FileNotFoundException(); };
    }
}
