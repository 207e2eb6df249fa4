using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    /// <summary>
    /// Modifiers of a type or member. Flags, with the values of the code object model's
    /// MemberModifiers (FieldInfo casts one to the other).
    /// </summary>
    [Flags]
    public enum MemberInfoModifiers
    {
        None = 0,
        Private = 0x1,
        Internal = 0x2,
        Protected = 0x4,
        Public = 0x8,
        Abstract = 0x10,
        Sealed = 0x20,
        Static = 0x40,
        Virtual = 0x80,
        Override = 0x100,
        ReadOnly = 0x200,
        Const = 0x400,
        New = 0x800,
        Extern = 0x1000,
        Overloads = 0x2000,
        ProtectedAndInternal = 0x4000,
        Async = 0x8000,
        ProtectedInternal = Protected | Internal
    }
}
