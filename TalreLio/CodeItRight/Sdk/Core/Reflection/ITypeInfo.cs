using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ITypeInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        bool CaseSensitive { get; }
        INamespaceInfo Namespace { get; }
        ITypeInfo Parent { get; }
        ClassInfoType ClassType { get; }
        bool IsNestedType { get; }
        MemberInfoModifiers Modifiers { get; }
        bool IsNew { get; }
        bool IsPublic { get; }
        bool IsProtected { get; }
        bool IsInternal { get; }
        bool IsPrivate { get; }
        bool IsAbstract { get; }
        bool IsSealed { get; }
        bool IsStatic { get; }
        IProjectInfo Project { get; }
        IProjectFileInfo[] GetProjectFiles();
        void SetModifier(MemberInfoModifiers newModifier);
        bool IsAssignableFrom(string fullTypeName);
        bool IsImplementsInterface(string fullInterfaceName);
        IAttributeSectionInfo[] GetAttributes();
        void AddAttribute(string attributeName, params string[] arguments);
        void AddAttribute(AttributeTargets targets, string attributeName, string[] arguments);
        ITypeInfo[] GetBaseTypes();
        void Move(string newFileName, string namespaceName);
    }
}
