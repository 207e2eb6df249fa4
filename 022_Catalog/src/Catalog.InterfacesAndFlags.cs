/*
 * Declares the flag enums and interfaces for a metadata catalogue: types, fields, properties and
 * generic instances are described through the IMetaType, IMetaField, IMetaProperty and
 * IMetaGenericType contracts, which reference one another rather than concrete classes. The enums
 * pack access levels and modifiers into one Int32. Some enums use small multi-bit codes read
 * through a mask, while others use independent single bits, so each enum has to be tested the way
 * its values are laid out.
 */
namespace Catalog
{
    [global::System.Flags()]
    internal enum FieldFlags : global::System.Int32
    {
        /// <summary>
        /// Restricted is 3, the union of Private (1) and Assembly (2), so HasFlag(Restricted) holds
        /// only when both bits are set.
        /// </summary>
        Restricted = 3,
        None = 0,
        Private = 1,
        Assembly = 2,
        /// <summary>
        /// VisibilityGroup is 28 = Family (4) + Public (8) + Static (16), so masking with it keeps
        /// those three bits and drops Private and Assembly.
        /// </summary>
        VisibilityGroup = 28,
        Family = 4,
        Public = 8,
        Static = 16,
    }
    /// <summary>
    /// Describes a type and combines identity, navigation to related types, member lookup by name
    /// or by signature, and a long set of boolean classification properties. It also inherits
    /// whatever IRecord requires.
    /// </summary>
    internal interface IMetaType : IRecord
    {
        IResource Module { get; }
        IRecordProvider Assembly { get; }
        global::System.String Namespace { get; }
        global::System.String Name { get; }
        IMetaType DeclaringType { get; }
        /// <summary>
        /// Takes the parameter types and a BitFlags array and returns a single IMetaGenericType for
        /// the match, with no name argument, unlike the FindMethod overload below.
        /// </summary>
        IMetaGenericType ResolveMethod(IMetaType[] parameterTypes, BitFlags[] flags);
        IMetaGenericType[] GetMethods();
        IMetaGenericType FindMethod(global::System.String name, IMetaType[] parameterTypes, BitFlags[] flags);
        IMetaGenericType FindMethod(global::System.String name);
        IMetaGenericType[] GetConstructors();
        IDescriptor2 FindField(global::System.String name);
        IDescriptor2[] GetFields2();
        IMetaType GetNestedType(global::System.String name);
        IMetaType[] GetNestedTypes();
        IMetaType FindNestedType(global::System.String name);
        IRecord GetGenericArgument(global::System.Int32 index);
        IMetaField GetField(global::System.String name);
        IMetaField[] GetDeclaredFields();
        IRecordSet[] FindAttributes(global::System.String name);
        IRecordSet[] GetAllAttributes();
        IMetaType[] GetInterfaces();
        IRecord[] FindMembers(global::System.String name);
        IRecord[] GetAllMembers();
        IRecord[] GetBaseTypes();
        /// <summary>
        /// The attributes here use AccessFlags4, not the TypeFlags enum in this namespace.
        /// </summary>
        AccessFlags4 Attributes { get; }
        global::System.Boolean IsAbstract { get; }
        global::System.Boolean IsSealed { get; }
        global::System.Boolean IsInterface { get; }
        global::System.Boolean IsClass { get; }
        global::System.Boolean IsValueType { get; }
        global::System.Boolean IsEnum { get; }
        global::System.Boolean IsPrimitive { get; }
        global::System.Boolean IsGeneric { get; }
        global::System.Boolean IsNested { get; }
        global::System.Boolean IsArray { get; }
        global::System.Boolean IsPointer { get; }
        global::System.Boolean IsByRef { get; }
        global::System.Boolean IsPublic { get; }
        global::System.Boolean IsPrivate { get; }
        global::System.Boolean IsProtected { get; }
        global::System.Boolean IsStatic { get; }
        global::System.Boolean IsFinal { get; }
        global::System.Boolean IsVirtual { get; }
        global::System.Boolean IsSpecial { get; }
        global::System.Boolean IsHidden { get; }
        global::System.Boolean IsSynchronized { get; }
        global::System.Boolean IsExtern { get; }
        global::System.Boolean IsVisible { get; }
        global::System.Boolean IsSerializable { get; }
        global::System.Boolean IsDefined { get; }
        global::System.Boolean IsConstructor { get; }
        global::System.Boolean IsBoxed { get; }
        global::System.Boolean IsReadOnly { get; }
        global::System.Boolean IsOptional { get; }
        global::System.Boolean IsRequired { get; }
        global::System.Boolean IsLiteral { get; }
        global::System.Boolean IsInitOnly { get; }
        global::System.Boolean IsCompilerGenerated { get; }
        global::System.Boolean IsEventHandler { get; }
        global::System.Boolean IsMarshalled { get; }
        global::System.Boolean IsComObject { get; }
        IMetaType BaseType { get; }
        IGenericTypeDefinition GenericDefinition { get; }
        IMetaType ElementType { get; }
        IMetaType[] NestedTypes();
        IMetaType ContainingType();
        global::System.Boolean IsAssignableFrom(IMetaType other);
        global::System.Boolean IsAssignableFromType(global::System.Type other);
        global::System.Boolean IsFlagsEnum { get; }
        global::System.Int32 Rank { get; }
        IMetaType Root();
        IMetaType[] Children();
        IMetaGenericType GenericInstance { get; }
    }
    /// <summary>
    /// Describes a field whose type, owner and initializer are all exposed as IMetaGenericType,
    /// while its declaring type is an IMetaType.
    /// </summary>
    internal interface IMetaField : IRecord
    {
        IMetaGenericType FieldType { get; }
        IMetaGenericType Owner { get; }
        IMetaGenericType Initializer { get; }
        /// <summary>
        /// Field attributes are typed as BufferOptions, not FieldFlags.
        /// </summary>
        BufferOptions Attributes { get; }
        global::System.Boolean IsConstant { get; }
        IMetaType FieldDeclaringType { get; }
    }
    [global::System.Flags()]
    internal enum TypeFlags : global::System.Int32
    {
        None = 0,
        Public = 1,
        NotPublic = 2,
        Interface = 4,
        Abstract = 8,
        Sealed = 16,
        /// <summary>
        /// FormatMask is 61440 = 4096 + 8192 + 16384 + 32768, exactly Extended, Reserved, Managed
        /// and Unicode, so flags &amp; FormatMask isolates those four bits. The values 1 to 16 are
        /// separate bits outside the mask.
        /// </summary>
        FormatMask = 61440,
        Extended = 4096,
        Reserved = 8192,
        Managed = 16384,
        Unicode = 32768,
    }
    /// <summary>
    /// Adds a Label and a WriteTo overload that takes an extra UInt32 to the IBinaryWritable
    /// contract.
    /// </summary>
    internal interface IPersistable : IBinaryWritable
    {
        global::System.String Label { get; }
        void WriteTo(global::System.IO.BinaryWriter writer, global::System.UInt32 value);
    }
    internal interface IMetaProperty
    {
        global::System.Int32 Token { get; }
        IMetaType PropertyType { get; }
        global::System.String Descriptor { get; }
        global::System.Int32 Position { get; }
        /// <summary>
        /// Property attributes are decoded with TypeFlags, so the same bit values used for types
        /// apply here.
        /// </summary>
        TypeFlags Attributes { get; }
        global::System.Boolean CanRead { get; }
        global::System.Boolean CanWrite { get; }
        global::System.Boolean HasDefault { get; }
        global::System.Boolean HasThis { get; }
        global::System.Boolean IsSpecialProperty { get; }
        global::System.Object DefaultValue { get; }
        IRecord Owner { get; }
        CustomAttribute[] Parameters();
    }
    /// <summary>
    /// Links a generic form to its IMetaType Definition. Instantiate returns another
    /// IMetaGenericType.
    /// </summary>
    internal interface IMetaGenericType : IDescriptor, IRecord
    {
        IMetaType Definition { get; }
        IMetaGenericType Instantiate();
    }
    [global::System.Flags()]
    internal enum MemberFlags : global::System.Int32
    {
        None = 0,
        /// <summary>
        /// Values 1 to 6 are codes within AccessMask (7), not separate bits. Compare (flags &amp;
        /// AccessMask) == Public instead of calling HasFlag. For example, Public (6) would pass
        /// HasFlag(Family), because 6 &amp; 4 == 4.
        /// </summary>
        Private = 1,
        FamilyAndAssembly = 2,
        AssemblyAccess = 3,
        Family = 4,
        FamilyOrAssembly = 5,
        Public = 6,
        Static = 16,
        Final = 32,
        Virtual = 64,
        HideBySig = 128,
        /// <summary>
        /// Abstract and SpecialName are both 256, so a test for either one also matches the other.
        /// </summary>
        Abstract = 256,
        Default = 0,
        SpecialName = 256,
        Reserved = 1024,
        Extern = 2048,
        RtSpecialName = 8192,
        Sealed = 8,
        Inherited = 4096,
        /// <summary>
        /// ExtendedMask is 53248 = Inherited (4096) + Pinned (16384) + Marshalled (32768).
        /// </summary>
        ExtendedMask = 53248,
        Pinned = 16384,
        Marshalled = 32768,
        AccessMask = 7,
    }
    [global::System.Flags()]
    internal enum ParamFlags : global::System.Int32
    {
        None = 0,
        /// <summary>
        /// Access works as in MemberFlags: values 1 to 6 are codes read through ParamAccessMask
        /// (7).
        /// </summary>
        Private = 1,
        FamilyAndAssembly = 2,
        AssemblyAccess = 3,
        Family = 4,
        FamilyOrAssembly = 5,
        Public = 6,
        Static = 16,
        Final = 32,
        Virtual = 64,
        HideBySig = 128,
        Abstract = 512,
        Pinned = 8192,
        /// <summary>
        /// ReservedMask is 38144 = SpecialName (256) + Sealed (1024) + Inherited (4096) + Optional
        /// (32768). It leaves out Abstract (512) and Pinned (8192).
        /// </summary>
        ReservedMask = 38144,
        Sealed = 1024,
        Inherited = 4096,
        Optional = 32768,
        SpecialName = 256,
        ParamAccessMask = 7,
    }
    [global::System.Flags()]
    internal enum EventFlags : global::System.Int32
    {
        /// <summary>
        /// Every non-zero value here is a distinct single bit (1, 2, 4, 8, 16), so plain HasFlag
        /// tests are exact.
        /// </summary>
        None = 0,
        SpecialName = 1,
        RtSpecialName = 2,
        Extended = 8,
        Managed = 16,
        Reserved = 4,
    }
}
