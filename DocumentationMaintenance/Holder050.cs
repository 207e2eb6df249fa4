using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's trial check (MachineIdentity.IsTrialExpired). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class Holder050
    {
        public static readonly Func<bool> Current = delegate { throw new FileNotFoundException(); };
    }
}
