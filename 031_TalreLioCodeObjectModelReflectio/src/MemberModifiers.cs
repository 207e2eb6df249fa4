using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Modifiers written on a declaration; a member may carry several.
    /// </summary>
    [Flags]
    public enum MemberModifiers : long
    {
        None = 0,
        Public = 1L << 0,
        Protected = 1L << 1,
        Private = 1L << 2,
        Internal = 1L << 3,
        ProtectedInternal = 1L << 4,
        /// <summary>C# private protected.</summary>
        ProtectedPrivate = 1L << 5,
        Static = 1L << 6,
        Abstract = 1L << 7,
        Sealed = 1L << 8,
        Virtual = 1L << 9,
        Override = 1L << 10,
        /// <summary>Hides an inherited member (VB Shadows).</summary>
        New = 1L << 11,
        Extern = 1L << 12,
        ReadOnly = 1L << 13,
        WriteOnly = 1L << 14,
        Const = 1L << 15,
        Partial = 1L << 16,
        Async = 1L << 17,
        Volatile = 1L << 18,
        Unsafe = 1L << 19,
        Fixed = 1L << 20,
        /// <summary>VB default property.</summary>
        Default = 1L << 21,
        WithEvents = 1L << 22,
        Overloads = 1L << 23,
        Literal = 1L << 24,
        Extension = 1L << 25,
        Generated = 1L << 26,
        TypeParameter = 1L << 27,
        Instance = 1L << 28,
        InOut = 1L << 29,
        AspNetInline = 1L << 30,
        UserDefinedConversionOperator = 1L << 31,
        Declared = 1L << 32,
        Synthetic = 1L << 33,
        Unknown = 1L << 34,
        Generic = 1L << 35,
        Iterator = 1L << 36,
        Event = 1L << 37,
        Params = 1L << 38,
        Set = 1L << 39,
        Explicit = 1L << 40,
        Enum = 1L << 41,
        YieldReturnEnumerator = 1L << 42,
        SpecialName = 1L << 43,
        /// <summary>VB Declare statement.</summary>
        Declare = 1L << 44,
        DocuLoaded = 1L << 45,
        RecordClass = 1L << 46,
        /// <summary>An override that derived types cannot override again (VB NotOverridable, C# sealed override).</summary>
        NotOverridable = 1L << 47,
        /// <summary>An assigned field (IField.IsAssigned).</summary>
        Assigned = 1L << 48
    }
}
