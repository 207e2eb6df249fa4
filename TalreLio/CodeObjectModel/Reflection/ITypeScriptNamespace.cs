namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript namespace (module) declaration.
    /// </summary>
    public interface ITypeScriptNamespace : IScope, IDeclarationIdentifier
    {
        ITypeScriptCompilationUnit Unit { get; }

        string Name { get; }

        string FullyQualifiedName { get; }

        ITypeScriptNamespace ParentNamespace { get; }

        TypeScriptNamespaceCollection Namespaces { get; }

        TypeScriptTypeCollection Types { get; }

        TypeScriptMemberCollection Members { get; }

        TypeScriptVariableCollection Variables { get; }
    }
}
