namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// An indexer (C#) or a parameterised property.
    /// </summary>
    public interface IIndexer : IPropertyBase
    {
    }
}
