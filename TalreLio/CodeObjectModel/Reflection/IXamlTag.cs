namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A tag of a XAML file.
    /// </summary>
    public interface IXamlTag : ITag
    {
        string Prefix { get; }

        string Namespace { get; }

        /// <summary>
        /// Nesting depth of the tag, the root being 0.
        /// </summary>
        int Depth { get; }

        IXamlTag Parent { get; }
    }
}
