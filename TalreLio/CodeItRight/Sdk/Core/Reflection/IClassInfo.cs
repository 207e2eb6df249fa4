/*
 * A type with members that can also list its nested types.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IClassInfo : ITypeMembersInfo, ITypeInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        ITypeInfo[] GetInnerTypes();
    }
}
