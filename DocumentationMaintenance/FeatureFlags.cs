using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Options of a documenting command (DocumentThisCommand.Flags).
    /// </summary>
    [Flags]
    internal enum FeatureFlags
    {
        None = 0,
        Enabled = 1
    }
}
