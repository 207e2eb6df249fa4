namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The parsed model of one TypeScript file.
    /// </summary>
    public interface ITypeScriptCompilationUnit : ICompilationUnit
    {
        TypeScriptNamespaceCollection Namespaces { get; }

        TypeScriptTypeCollection Types { get; }

        TypeScriptMemberCollection AllMembers { get; }

        TypeScriptMemberCollection Functions { get; }

        TypeScriptVariableCollection Variables { get; }

        CommentCollection Comments { get; }
    }
}
