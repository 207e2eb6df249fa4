using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IJavaScriptParameterInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        IProjectFileInfo ProjectFile { get; }
        IJavaScriptFunctionInfo Parent { get; set; }
        int Index { get; }
    }
}
