/*
 * An enum member whose initializer is given as an expression.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IEnumMemberInfo : IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        IExpressionInfo InitExpression { get; }
    }
}
