namespace Metadata
{
    /// <summary>
    /// A field read from metadata (FieldReference): declaring type, flags and constant value.
    /// </summary>
    internal interface IFieldSource : IArchiveItem
    {
        ITypeInfo GetFieldDeclaringType();
        ArchiveLevels GetAttributes();
        bool HasPrivateAccess();
        bool HasFamilyAccess();
        bool HasAssemblyAccess();
        bool HasFamilyOrAssemblyAccess();
        bool HasFamilyAndAssemblyAccess();
        bool HasPublicAccess();
        bool HasLiteralFlag();
        bool HasInitOnlyFlag();
        bool HasStaticFlag();
        bool HasSpecialNameFlag();
        bool HasRuntimeSpecialName();
        bool HasMarshalFlag();
        bool HasDefaultValueFlag();
        object GetConstantValue();
        byte[] GetSignatureBlob();
    }
}
