/*
 * Wraps a settable expression from the code object model, with a Comment action.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IExpressionElementInfo : IElementInfo, IComparable
    {
        IExpression Expression { get; set; }
        void Comment();
    }
}
