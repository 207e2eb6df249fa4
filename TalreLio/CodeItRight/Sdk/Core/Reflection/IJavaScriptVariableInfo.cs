using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IJavaScriptVariableInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        IJavaScriptFunctionInfo Parent { get; }
        IJavaScriptStatementInfo Statement { get; }
        IProjectFileInfo ProjectFile { get; }
        int Index { get; }
    }
}
