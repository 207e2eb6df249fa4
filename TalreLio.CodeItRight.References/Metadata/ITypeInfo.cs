using System;

namespace Metadata
{
    /// <summary>
    /// A type read from assembly metadata: a type row (RuntimeTypeInfo) or an array, pointer or
    /// by-ref form of one (SymbolType). Name is the full name the assembly lists it under.
    /// </summary>
    internal interface ITypeInfo : IArchiveItem
    {
        ResourceDirectory Module();
        IArchiveNode Assembly();
        string FullName();
        string Namespace();
        ITypeInfo BaseType();
        IArchiveGroup GetConstructor(ITypeInfo[] types, BitSet[] modifiers);
        IArchiveGroup[] GetConstructors();
        IArchiveGroup GetMethod(string name, ITypeInfo[] types, BitSet[] modifiers);
        IArchiveGroup GetMethod(string name);
        IArchiveGroup[] GetMethods();
        IFieldSource GetField(string name);
        IFieldSource[] GetFields();
        ITypeInfo GetInterface(string name);
        ITypeInfo[] GetNestedTypes();
        ITypeInfo GetNestedType(string name);
        IArchiveItem GetMemberAt(int index);
        IArchiveItem[] GetMember(string name);
        IPropertySource GetEvent(string name);
        IPropertySource[] GetEvents();
        ICustomAttributes[] GetPropertiesByName(string name);
        ICustomAttributes[] GetProperties();
        ITypeInfo[] GetInterfaces();
        IArchiveItem[] GetMembers();
        IArchiveItem[] GetDeclaredMembers();
        TypeFlags Flags();
        bool IsNotPublic();
        bool IsPublic();
        /// <summary>Public and not an interface: the metadata's class semantics, which take in value types and enums.</summary>
        bool IsPublicClass { get; }
        bool IsPublicInterface { get; }
        bool IsNestedPublic();
        bool IsNestedPrivate();
        bool IsNestedFamily();
        bool IsNestedAssembly();
        bool IsNestedFamANDAssem();
        bool IsNestedFamORAssem();
        bool IsAutoLayout();
        bool IsSequentialLayout();
        bool IsExplicitLayout();
        bool IsClass();
        bool IsInterface();
        bool IsValueType();
        bool IsAbstract();
        bool IsSealed();
        bool IsEnum();
        bool IsImport();
        bool IsSerializable();
        bool HasSpecialName();
        bool HasSecurity();
        bool HasSpecialFlag();
        bool IsAnsiClass();
        bool IsUnicodeClass();
        bool IsAutoClass();
        bool IsArray();
        bool IsGenericParameter();
        bool ContainsGenericParameters();
        bool IsPointerType();
        bool IsByRefType();
        bool IsGenericType();
        bool IsGenericTypeDefinition();
        bool IsMarshalByRef();
        bool IsVisible();
        bool IsCOMObject();
        bool IsByRefLike();
        bool IsSecurityCritical();
        int ElementSize();
        ITypeInfo GetElementType();
        ITypeInfo[] GetGenericArguments();
        ITypeInfo GetUnderlyingType();
        ArrayShapeFactory GetArrayShape();
        ITypeInfo GetWrappedType();
        ITypeInfo[] GetGenericParameters();
        ITypeInfo GetEnclosingType();
        bool IsSubclassOf(ITypeInfo other);
        bool IsSubclassOf(Type type);
        IArchiveGroup DeclaringMethod();
    }
}
