using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IJavaScriptStatementInfo : IElementInfo, IComparable
    {
        int Index { get; }
        ScriptStatementType StatementType { get; }
        IJavaScriptFunctionInfo Function { get; }
        IJavaScriptStatementInfo Parent { get; }
        IRegionInfo Region { get; }
        IJavaScriptStatementInfo[] GetStatements();
        IJavaScriptExpressionInfo[] GetExpressions();
    }
}
