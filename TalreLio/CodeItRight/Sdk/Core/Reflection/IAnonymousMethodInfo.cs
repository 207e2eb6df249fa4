/*
 * An anonymous method seen as a method, placed by its enclosing member and an index.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IAnonymousMethodInfo : IMethodInfo, IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        IMemberInfo ParentMember { get; }
        int Index { get; }
    }
}
