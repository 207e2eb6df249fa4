/*
 * Root of the element model: paired IsX flags and ToX conversions let a caller test an element's
 * kind and then view it through a narrower interface, with checks for validity, project file and
 * rule scope.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IElementInfo : IComparable
    {
        bool IsCodeElementInfo { get; }
        bool IsTypeInfo { get; }
        bool IsEnumInfo { get; }
        bool IsClassInfo { get; }
        bool IsMemberInfo { get; }
        bool IsMethodInfo { get; }
        bool IsPropertyInfo { get; }
        bool IsFieldInfo { get; }
        bool IsEnumMemberInfo { get; }
        bool IsParameterInfo { get; }
        bool IsAssemblyInfo { get; }

        /// <summary>
        /// Each ToX conversion here matches an IsX flag above, such as IsFieldInfo with
        /// ToFieldInfo.
        /// </summary>
        ICodeElementInfo ToCodeElementInfo();
        ITypeInfo ToTypeInfo();
        IEnumInfo ToEnumInfo();
        IClassInfo ToClassInfo();
        IMemberInfo ToMemberInfo();
        IMethodInfo ToMethodInfo();
        IPropertyInfo ToPropertyInfo();
        IFieldInfo ToFieldInfo();
        IEnumMemberInfo ToEnumMemberInfo();
        IParameterInfo ToParameterInfo();
        IAssemblyInfo ToAssemblyInfo();

        bool IsValid();
        IProjectFileInfo ResolveProjectFile();
        bool IsInScope(TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes scopes);
    }
}
