namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// One imported namespace or alias of a using directive.
    /// </summary>
    public interface IUsingMember : IDeclarationIdentifiers
    {
        string FullyQualifiedName { get; }

        string Key { get; }

        IUsing Parent { get; }

        void PartialCleanup();
    }
}
