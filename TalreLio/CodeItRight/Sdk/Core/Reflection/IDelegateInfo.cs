/*
 * A delegate type that gives its return type and a method element for its signature.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IDelegateInfo : ITypeInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        IReturnTypeInfo ReturnType { get; }

        IMethodInfo GetMethod();
    }
}
