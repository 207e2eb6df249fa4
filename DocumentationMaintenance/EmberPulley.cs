using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's public key (MachineIdentity.GetPublicKey). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class EmberPulley
    {
        public static readonly Func<string> Default = delegate { throw new FileNotFoundException(); };
    }
}
