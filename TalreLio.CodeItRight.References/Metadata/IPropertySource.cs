namespace Metadata
{
    /// <summary>
    /// An event read from metadata (PropertyReference): its add, remove and raise methods and its handler type.
    /// </summary>
    internal interface IPropertySource : IArchiveItem
    {
        IArchiveGroup GetGetMethod();
        IArchiveGroup GetSetMethod();
        IArchiveGroup GetOtherMethod();
        PropertyFlags GetAttributes();
        bool HasSpecialName();
        ITypeInfo ResolveDeclaringType();
    }
}
