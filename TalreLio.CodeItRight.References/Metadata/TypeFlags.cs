using System;

namespace Metadata
{
    /// <summary>
    /// The flags of a TypeDef row (ECMA-335 II.23.1.15).
    /// </summary>
    [Flags]
    internal enum TypeFlags : uint
    {
        Default = 0x00000000,
        VisibilityMask = 0x00000007,
        Public = 0x00000001,
        NestedPublic = 0x00000002,
        NestedPrivate = 0x00000003,
        NestedFamily = 0x00000004,
        NestedAssembly = 0x00000005,
        NestedFamANDAssem = 0x00000006,
        LayoutMask = 0x00000018,
        SequentialLayout = 0x00000008,
        ExplicitLayout = 0x00000010,
        Interface = 0x00000020,
        Abstract = 0x00000080,
        Sealed = 0x00000100,
        SpecialName = 0x00000400,
        RTSpecialName = 0x00000800,
        Import = 0x00001000,
        Serializable = 0x00002000,
        StringFormatMask = 0x00030000,
        UnicodeClass = 0x00010000,
        AutoClass = 0x00020000,
        HasSecurity = 0x00040000
    }
}
