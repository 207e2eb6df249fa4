using System;

namespace Metadata
{
    /// <summary>
    /// The role of a method for its property or event (ECMA-335 II.23.1.12).
    /// </summary>
    [Flags]
    internal enum PropertySemantics : ushort
    {
        Setter = 0x0001,
        Getter = 0x0002,
        Other = 0x0004
    }
}
