namespace Metadata
{
    /// <summary>
    /// A property read from metadata (LazyMemberInfo): its type, accessors and index parameters.
    /// </summary>
    internal interface ICustomAttributes : IArchiveItem
    {
        ITypeInfo ResolvedType();
        IArchiveGroup[] GetAccessors();
        IArchiveGroup Setter();
        IArchiveGroup Getter();
        IParameterInfo[] GetGenericArguments();
        AccessorModifiers Modifiers();
        bool HasVisibilityFlags();
        bool HasSetter();
        bool HasGetter();
    }
}
