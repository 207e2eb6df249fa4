using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface INamespaceDeclarationInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        INamespaceDeclarationInfo ParentNamespaceDeclaration { get; }
        INamespaceDeclarationInfo[] NamespaceDeclarations { get; }
        IProjectFileInfo ProjectFile { get; }
        IIdentifierInfo[] GetIdentifiers();
    }
}
