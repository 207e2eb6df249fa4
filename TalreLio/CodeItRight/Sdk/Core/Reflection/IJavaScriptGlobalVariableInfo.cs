using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IJavaScriptGlobalVariableInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        IJavaScriptExpressionInfo InitExpression { get; }
        IProjectFileInfo ProjectFile { get; }
        int Index { get; }
    }
}
