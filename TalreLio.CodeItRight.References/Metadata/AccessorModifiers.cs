using System;

namespace Metadata
{
    /// <summary>
    /// The flags of a Property row (ECMA-335 II.23.1.14).
    /// </summary>
    [Flags]
    internal enum AccessorModifiers : ushort
    {
        PublicAccess = 0x0200,
        FamilyAccess = 0x0400
    }
}
