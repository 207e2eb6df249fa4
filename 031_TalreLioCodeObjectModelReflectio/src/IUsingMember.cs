namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// One imported namespace or alias of a using directive.
    /// </summary>
    public interface IUsingMember : IScope, IDeclarationIdentifiers
    {
        string FullyQualifiedName { get; }

        string Key { get; }

        string Name { get; }

        IUsing Parent { get; }

        void PartialCleanup();
    }
}
