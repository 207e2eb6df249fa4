using System;
using M = TalreLio.CodeObjectModel.Reflection.MemberModifiers;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    /// <summary>
    /// Modifiers of a type or member. Flags, with the values of the code object model's
    /// MemberModifiers, taken from it: the Info wrappers cast one to the other.
    /// </summary>
    [Flags]
    public enum MemberInfoModifiers : long
    {
        None = 0,
        Public = (long)M.Public,
        Protected = (long)M.Protected,
        Private = (long)M.Private,
        Internal = (long)M.Internal,
        ProtectedInternal = Protected | Internal,
        ProtectedAndInternal = (long)M.ProtectedPrivate,
        Static = (long)M.Static,
        Abstract = (long)M.Abstract,
        Sealed = (long)M.Sealed,
        Virtual = (long)M.Virtual,
        Override = (long)M.Override,
        New = (long)M.New,
        Extern = (long)M.Extern,
        ReadOnly = (long)M.ReadOnly,
        Const = (long)M.Const,
        Async = (long)M.Async,
        Overloads = (long)M.Overloads,
        /// <summary>An assigned field (IField.IsAssigned).</summary>
        Assigned = (long)M.Assigned,
        // The modifiers under the names of their keywords, as the rules pass them to
        // AmbienceProxy.ConvertModifiers and SetModifier.
        InternalKeyword = Internal,
        NewKeyword = New,
        ReadonlyKeyword = ReadOnly,
        Readonly = ReadOnly,
        SealedKeyword = Sealed
    }
}
