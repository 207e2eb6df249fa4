namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// An identifier that names a type.
    /// </summary>
    public interface ITypeIdentifier : IIdentifier
    {
        string FullyQualifiedName { get; set; }
    }
}
