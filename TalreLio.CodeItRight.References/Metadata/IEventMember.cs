namespace Metadata
{
    /// <summary>
    /// An event read from metadata as the type writer sees it: its name, declaring type, handler type
    /// and its two accessors (add, then remove).
    /// </summary>
    internal sealed class IEventMember
    {
        private IPropertySource source;

        public IEventMember(IPropertySource source)
        {
            this.source = source;
        }

        public bool IsSpecialName
        {
            get { return source.HasSpecialName(); }
        }

        public ITypeInfo Source()
        {
            return source.Source();
        }

        public string Caption()
        {
            return source.Caption();
        }

        public ITypeInfo EventType()
        {
            return source.ResolveDeclaringType();
        }

        public IArchiveGroup FirstAccessor()
        {
            return source.GetGetMethod();
        }

        public IArchiveGroup SecondAccessor()
        {
            return source.GetSetMethod();
        }
    }
}
