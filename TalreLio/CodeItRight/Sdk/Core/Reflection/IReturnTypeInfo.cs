using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IReturnTypeInfo : IComparable
    {
        string Name { get; }
        string FullyQualifiedName { get; }
        ITypeInfo GetType();
        bool IsNullable { get; }
        bool IsArray { get; }
        bool IsPointer { get; }
        IProjectFileInfo ProjectFile { get; }
        int[] GetArrayRank();
        IReturnTypeInfo[] GetGenericArguments();
        string GetDisplayName(ICodeElementInfo codeElementInfo);
        void Rename(ICodeElementInfo codeElementInfo, string newName);
    }
}
