using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IJavaScriptExpressionInfo : IElementInfo, IComparable
    {
        int Index { get; }
        ScriptExpressionType ExpressionType { get; }
        object Parent { get; }
        object Value { get; }
        IProjectFileInfo ProjectFile { get; }
        IRegionInfo Region { get; }
        IJavaScriptExpressionInfo[] GetInnerExpressions();
    }
}
