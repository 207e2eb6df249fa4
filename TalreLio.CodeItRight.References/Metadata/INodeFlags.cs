namespace Metadata
{
    /// <summary>
    /// A method read from metadata (NodeEntry): signature bytes, parameters, flags and generic arguments.
    /// </summary>
    internal interface INodeFlags : IArchiveItem
    {
        byte[] RawData();
        IParameterInfo[] GetChildren();
        AccessOptions Descriptor();
        NodeKind Kind();
        bool IsPrivate();
        bool IsFamilyAndAssembly();
        bool IsAssembly();
        bool IsFamily();
        bool IsFamilyOrAssembly();
        bool IsPublic();
        bool IsStatic();
        bool IsFinal();
        bool IsVirtual();
        bool IsHideBySig();
        bool IsAbstract();
        bool IsSpecialName();
        bool ChildrenLoaded();
        ITypeInfo[] GetChildNodes();
        bool IsConstructor();
        ArchiveSeverity Flags();
    }
}
