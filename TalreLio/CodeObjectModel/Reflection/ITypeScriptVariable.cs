namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript variable.
    /// </summary>
    public interface ITypeScriptVariable : IScope, IDeclarationIdentifier
    {
        ITypeScriptCompilationUnit Unit { get; }

        string Name { get; }

        IScriptExpression InitExpression { get; }

        ITypeScriptNamespace Namespace { get; }

        ITypeScriptType Parent { get; }

        ITypeScriptReturnType ReturnType { get; }
    }
}
