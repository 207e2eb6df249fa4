using System;

namespace DocComments
{
    /// <summary>
    /// Options of a documenting command (DocumentThisCommand.Options).
    /// </summary>
    [Flags]
    internal enum FeatureFlags
    {
        None = 0,
        Enabled = 1
    }
}
