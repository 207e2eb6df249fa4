using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IMemberInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        bool CaseSensitive { get; }
        TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo ReturnType { get; }
        MemberInfoModifiers Modifiers { get; }
        bool IsAbstract { get; }
        bool IsSealed { get; }
        bool IsStatic { get; }
        bool IsVirtual { get; }
        bool IsPublic { get; }
        bool IsProtected { get; }
        bool IsPrivate { get; }
        bool IsInternal { get; }
        bool IsReadonly { get; }
        bool IsProtectedInternal { get; }
        bool IsLiteral { get; }
        bool IsOverride { get; }
        bool IsOverloads { get; }
        bool IsNew { get; }
        bool IsExtern { get; }
        TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo ExplicitInterfaceImplementationType { get; }
        IdentifierCollection InterfaceImplementationIdentifiers { get; }
        TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo ProjectFile { get; }
        TalreLio.CodeItRight.Sdk.Core.Reflection.IIdentifierInfo[] GetIdentifiers();
        void SetModifier(MemberInfoModifiers newModifier);
        TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo[] GetAttributes();
        void AddAttribute(string attributeName, params string[] arguments);
        void AddAttribute(AttributeTargets targets, string attributeName, string[] arguments);
        void ReplaceCodeBlock(IRegion region, string newCode);
        TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo Parent { get; }
    }
}
