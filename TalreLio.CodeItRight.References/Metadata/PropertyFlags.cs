using System;

namespace Metadata
{
    /// <summary>
    /// The flags of an Event row (ECMA-335 II.23.1.4).
    /// </summary>
    [Flags]
    internal enum PropertyFlags : ushort
    {
        SpecialName = 0x0200,
        RuntimeSpecialName = 0x0400
    }
}
