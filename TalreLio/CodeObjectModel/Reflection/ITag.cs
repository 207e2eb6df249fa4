namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A tag of a markup file (ASP.NET, HTML or XAML).
    /// </summary>
    public interface ITag
    {
        string Name { get; }

        IRegion Region { get; }

        /// <summary>
        /// The kind code (see <see cref="TagType"/>).
        /// </summary>
        int Type { get; }

        TagAttributeCollection Attributes { get; }

        /// <summary>
        /// The code blocks (&lt;% %&gt;) inside the tag.
        /// </summary>
        TagCollection CodeBlocks { get; }

        IProjectFile ProjectFile { get; }

        bool RunAtServer { get; }
    }
}
