using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ITypeMembersInfo : ITypeInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        ITypeInfo[] GetInnerTypes();
        IMemberInfo[] GetFields();
        IMemberInfo[] GetMethods();
        IMemberInfo[] GetMembers();
        IMemberInfo[] GetMembers(bool includeBaseTypeMembers);
        IMemberInfo[] SearchMember(string memberName);
        IMemberInfo[] SearchMember(string memberName, bool includeBaseTypeMembers);
        void ImplementInterface(string fullTypeName);
        void RemoveInterfaceImplementation(string fullTypeName);
        void AddMember(IProjectFileInfo projectFileInfo, string text);
        void InsertMember(IMemberInfo memberInfoToInsertBefore, IProjectFileInfo projectFileInfo, string text);
    }
}
