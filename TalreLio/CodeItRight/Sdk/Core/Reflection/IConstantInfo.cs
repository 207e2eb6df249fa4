/*
 * A constant member whose initializer is given as an expression.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IConstantInfo : IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        IExpressionInfo InitExpression { get; }
    }
}
