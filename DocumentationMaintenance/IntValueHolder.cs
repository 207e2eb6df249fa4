using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's licensed build number (MachineIdentity.GetBuildNumber). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class IntValueHolder
    {
        public static readonly Func<int> Value = delegate { throw new FileNotFoundException(); };
    }
}
