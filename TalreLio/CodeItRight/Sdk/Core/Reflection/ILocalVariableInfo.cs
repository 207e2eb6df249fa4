using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ILocalVariableInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        IStatementInfo Statement { get; }
        IReturnTypeInfo ReturnType { get; }
        IProjectFileInfo ProjectFile { get; }
        IMemberInfo Parent { get; }
    }
}
