using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface INamespaceInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        IProjectInfo[] Projects { get; }
        ITypeInfo[] GetTypes();
    }
}
