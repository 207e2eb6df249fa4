using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's the default value (MachineIdentity.GetDefaultValue). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class SingletonHolder36
    {
        public static readonly Func<string> DefaultValue36 = delegate { throw new FileNotFoundException(); };
    }
}
