using System;

namespace Metadata
{
    /// <summary>
    /// Where a manifest resource lives: embedded in the assembly file or in a linked file.
    /// </summary>
    internal enum ResourceKind
    {
        Embedded,
        Linked
    }
}
