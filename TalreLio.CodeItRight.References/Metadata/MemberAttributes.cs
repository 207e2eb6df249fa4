using System;

namespace Metadata
{
    /// <summary>
    /// The flags of a Param row (ECMA-335 II.23.1.13): In, Out, Lcid, Retval, Optional, HasFieldMarshal.
    /// </summary>
    [Flags]
    internal enum MemberAttributes : ushort
    {
        None2 = 0x0000,
        Static2 = 0x0001,
        Virtual = 0x0002,
        Final = 0x0004,
        Abstract = 0x0008,
        SpecialName2 = 0x0010,
        HasFieldMarshal = 0x2000
    }
}
