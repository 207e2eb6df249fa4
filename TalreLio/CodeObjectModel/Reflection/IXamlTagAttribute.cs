namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// An attribute of a XAML tag, its name split into prefix and local name.
    /// </summary>
    public interface IXamlTagAttribute : ITagAttribute
    {
        /// <summary>
        /// The name as written, prefix included.
        /// </summary>
        string FullName { get; }

        string Prefix { get; }

        /// <summary>
        /// The XML namespace, set by the owning tag.
        /// </summary>
        string Namespace { get; set; }
    }
}
