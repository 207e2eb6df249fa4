/*
 * Wraps a settable script expression from the code object model as an element.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IJavaScriptExpressionElementInfo : IElementInfo, IComparable
    {
        IScriptExpression Expression { get; set; }
    }
}
