using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Modifiers written on a declaration; a member may carry several.
    /// The numbers are the ones the code stores and casts back: the reference cache's type flags
    /// (TypeNode: 2 public, 4 protected, 8 internal, 16 private, 32 sealed, 64 abstract, 128 static,
    /// 16384 private protected, 4 | 8 protected internal), 256 for an init-only field and 512 for a
    /// special name, the VB parser's 2048 (Declare), 8388608 (Extension) and 130 (an enum member:
    /// public static). Bits 29 and 30 carry a cached property's getter and setter, and the cache and
    /// the parsers keep 32 bits, so every modifier that is stored stays below bit 29; the rest lie
    /// above bit 31.
    /// </summary>
    [Flags]
    public enum MemberModifiers : long
    {
        None = 0,
        Public = 1L << 1,
        Protected = 1L << 2,
        Private = 1L << 4,
        Internal = 1L << 3,
        ProtectedInternal = Protected | Internal,
        /// <summary>C# private protected.</summary>
        ProtectedPrivate = 1L << 14,
        Static = 1L << 7,
        Abstract = 1L << 6,
        Sealed = 1L << 5,
        Virtual = 1L << 0,
        Override = 1L << 10,
        /// <summary>Hides an inherited member (VB Shadows).</summary>
        New = 1L << 12,
        Extern = 1L << 13,
        ReadOnly = 1L << 8,
        WriteOnly = 1L << 16,
        Const = 1L << 17,
        Partial = 1L << 18,
        Async = 1L << 19,
        Volatile = 1L << 20,
        Unsafe = 1L << 21,
        Fixed = 1L << 22,
        /// <summary>VB default property.</summary>
        Default = 1L << 24,
        WithEvents = 1L << 25,
        Overloads = 1L << 26,
        Literal = 1L << 27,
        Extension = 1L << 23,
        Generated = 1L << 32,
        TypeParameter = 1L << 33,
        Instance = 1L << 34,
        InOut = 1L << 35,
        AspNetInline = 1L << 36,
        UserDefinedConversionOperator = 1L << 37,
        Declared = 1L << 38,
        Synthetic = 1L << 39,
        Unknown = 1L << 40,
        Generic = 1L << 41,
        Iterator = 1L << 42,
        Event = 1L << 43,
        Params = 1L << 44,
        Set = 1L << 45,
        Explicit = 1L << 46,
        Enum = 1L << 47,
        YieldReturnEnumerator = 1L << 48,
        SpecialName = 1L << 9,
        /// <summary>VB Declare statement.</summary>
        Declare = 1L << 11,
        DocuLoaded = 1L << 49,
        RecordClass = 1L << 50,
        /// <summary>An override that derived types cannot override again (VB NotOverridable, C# sealed override).</summary>
        NotOverridable = 1L << 28,
        /// <summary>An assigned field (IField.IsAssigned).</summary>
        Assigned = 1L << 51
    }
}
