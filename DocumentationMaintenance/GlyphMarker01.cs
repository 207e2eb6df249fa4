using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the licence component's offline-mode check (MachineIdentity.IsOfflineMode). That component is not part of this build: the
    /// call throws FileNotFoundException, as LookupTables.IsReady does.
    /// </summary>
    internal static class GlyphMarker01
    {
        public static readonly Func<bool> Primary = delegate { throw new FileNotFoundException(); };
    }
}
