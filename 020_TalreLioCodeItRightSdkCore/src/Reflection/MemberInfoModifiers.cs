using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    /// <summary>
    /// Modifiers of a type or member. Flags, with the values of the code object model's
    /// MemberModifiers: the Info wrappers cast one to the other.
    /// </summary>
    [Flags]
    public enum MemberInfoModifiers : long
    {
        None = 0,
        Public = 1L << 1,
        Protected = 1L << 2,
        Private = 1L << 4,
        Internal = 1L << 3,
        ProtectedInternal = Protected | Internal,
        ProtectedAndInternal = 1L << 14,
        Static = 1L << 7,
        Abstract = 1L << 6,
        Sealed = 1L << 5,
        Virtual = 1L << 0,
        Override = 1L << 10,
        New = 1L << 12,
        Extern = 1L << 13,
        ReadOnly = 1L << 8,
        Const = 1L << 17,
        Async = 1L << 19,
        Overloads = 1L << 26,
        /// <summary>An assigned field (IField.IsAssigned).</summary>
        Assigned = 1L << 51,
        // The modifiers under the names of their keywords, as the rules pass them to
        // AmbienceProxy.ConvertModifiers and SetModifier.
        InternalKeyword = Internal,
        NewKeyword = New,
        ReadonlyKeyword = ReadOnly,
        Readonly = ReadOnly,
        SealedKeyword = Sealed
    }
}
