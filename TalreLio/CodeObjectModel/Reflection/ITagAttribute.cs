namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// An attribute of a markup tag.
    /// </summary>
    public interface ITagAttribute
    {
        string Name { get; }

        string Value { get; }

        IRegion NameRegion { get; }

        IRegion ValueRegion { get; }

        ITag Parent { get; set; }
    }
}
