using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IJavaScriptFunctionInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        IProjectFileInfo ProjectFile { get; }
        IJavaScriptFunctionInfo ParentFunction { get; }
        int Index { get; }
        IJavaScriptStatementInfo[] Statements { get; }
        IJavaScriptParameterInfo[] GetParameters();
        IJavaScriptVariableInfo[] GetVariables();
    }
}
