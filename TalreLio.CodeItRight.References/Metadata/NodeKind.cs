using System;

namespace Metadata
{
    /// <summary>
    /// The flags of a MethodDef row (ECMA-335 II.23.1.10): access (TypeMask), Static, Final, Virtual, HideBySig, VtableLayout (KindMask), Abstract, SpecialName, PinvokeImpl.
    /// </summary>
    [Flags]
    internal enum NodeKind : ushort
    {
        TypeMask = 0x0007,
        Plain = 0x0001,
        Separator = 0x0002,
        Folder = 0x0003,
        Link = 0x0004,
        Header = 0x0005,
        Group = 0x0006,
        Visible = 0x0010,
        Enabled = 0x0020,
        Selected = 0x0040,
        Checked = 0x0080,
        KindMask = 0x0100,
        Expanded = 0x0400,
        HasChildrenFlag = 0x0800,
        EightKilo = 0x2000
    }
}
